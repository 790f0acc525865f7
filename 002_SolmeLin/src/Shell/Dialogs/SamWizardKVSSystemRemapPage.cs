using SolmeLin.Core.Models.Converts.KVS;
using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 系统软元件转换的页面，没有用到系统软元件时跳过。
    /// </summary>
    public class SamWizardKVSSystemRemapPage : SamWizardPage
    {
        public SamWizardKVSSystemRemapPage(SamWizardCore _core)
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
            return core == null || core.SystemRemaps.Count() == 0 || base.CanSkip();
        }
        #endregion
    }
}
