using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出不支持的指令的页面，没有不支持的指令时跳过。
    /// </summary>
    public class SamWizardKVSUnsupportedInstructionPage : SamWizardKVSProjectPage
    {
        public SamWizardKVSUnsupportedInstructionPage(SamWizardCore _core)
            : base(_core) { }

        public override bool CanSkip()
        {
            // Core is checked before UnInsts is read; the page is also skipped when every
            // instruction can be converted.
            return Core == null || Core.UnInsts.Count() == 0 || base.CanSkip();
        }
    }
}
