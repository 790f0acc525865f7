using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 系统软元件转换的页面，没有用到系统软元件时跳过。
    /// </summary>
    public class SamWizardKVSSystemRemapPage : SamWizardKVSProjectPage
    {
        public SamWizardKVSSystemRemapPage(SamWizardCore _core)
            : base(_core) { }

        public override bool CanSkip()
        {
            // Core is checked before SystemRemaps is read; the page is also skipped when no system
            // device is used.
            return Core == null || Core.SystemRemaps.Count() == 0 || base.CanSkip();
        }
    }
}
