using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 选择目标机型的页面，有转换工程时不跳过。
    /// </summary>
    public class SamWizardKVSProjectPage : SamWizardPage
    {
        public SamWizardKVSProjectPage(SamWizardCore _core)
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
            // A page with no conversion project is always skipped; otherwise the base rule
            // decides, and the base page never skips.
            return core == null || base.CanSkip();
        }
        #endregion
    }
}
