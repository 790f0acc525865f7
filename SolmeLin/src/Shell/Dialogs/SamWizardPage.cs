namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 向导中的一页：序号、名称、标题与显示的内容；CanSkip 为真时前进、后退都会跳过这一页
    /// </summary>
    public class SamWizardPage
    {
        public SamWizardPage(SamWizardCore _core)
        {
            core = _core;
        }
        private SamWizardCore core;
        public SamWizardCore WizardCore { get { return core; } }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public object Content { get; set; }

        /// <summary>基类的页面不跳过</summary>
        public virtual bool CanSkip()
        {
            return false;
        }

        public override string ToString()
        {
            // Lists that show pages display their Name; this returns null until Name is set.
            return Name;
        }
    }
}
