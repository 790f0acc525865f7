using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 软元件转换的页面，没有需要转换的软元件区时跳过。
    /// </summary>
    public class SamWizardKVSRemapPage : SamWizardPage
    {
        public SamWizardKVSRemapPage(SamWizardCore _core)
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
            return core == null || core.Remaps.Count() == 0 || base.CanSkip();
        }
        #endregion
    }
}
