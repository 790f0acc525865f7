using System.Linq;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出用到的系统软元件及其对应的目标软元件。
    /// </summary>
    public class SamWizardKVSSystemRemapView : SamWizardKVSRemapView
    {
        /// <summary>
        /// Passing null as the editable property makes every column read-only, so system targets
        /// are shown but cannot be changed here.
        /// </summary>
        public SamWizardKVSSystemRemapView()
            : base(core => core.SystemRemaps.SelectMany(r => r.Items), null,
                new[] { "系统软元件", "Origin" }, new[] { "目标软元件", "Target" }, new[] { "注释", "Comment" })
        {
        }
    }
}
