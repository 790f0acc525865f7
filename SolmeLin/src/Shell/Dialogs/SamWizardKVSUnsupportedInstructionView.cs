namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 列出工程中用到而无法转换的指令。
    /// </summary>
    public class SamWizardKVSUnsupportedInstructionView : SamWizardKVSRemapView
    {
        /// <summary>
        /// UnInsts are listed as they are, not flattened, and null makes both columns read-only.
        /// </summary>
        public SamWizardKVSUnsupportedInstructionView()
            : base(core => core.UnInsts, null, new[] { "指令", "Inst" }, new[] { "名称", "Name" })
        {
        }
    }
}
