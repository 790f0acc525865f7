using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出不支持的指令的页面，没有不支持的指令时跳过。
    /// </summary>
    public class SamWizardKVSUnsupportedInstructionPage : SamWizardPage
    {
        public SamWizardKVSUnsupportedInstructionPage(SamWizardCore _core)
            : base(_core) { }
        #region 成员
        KVSConvertProject core;
        #endregion

        #region 属性
        public KVSConvertProject Core
        {
            get { return core; }
            set { core = value; }
        }
        #endregion

        #region 方法
        public override bool CanSkip()
        {
            return core == null || core.UnInsts.Count() == 0 || base.CanSkip();
        }
        #endregion
    }
}
