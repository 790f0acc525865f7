using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 软元件转换的页面，没有需要转换的软元件区时跳过。
    /// </summary>
    public class SamWizardKVSRemapPage : SamWizardKVSProjectPage
    {
        public SamWizardKVSRemapPage(SamWizardCore _core)
            : base(_core) { }

        public override bool CanSkip()
        {
            // Core is checked before Remaps is read; the page is also skipped when the project has
            // no remap areas.
            return Core == null || Core.Remaps.Count() == 0 || base.CanSkip();
        }
    }
}
