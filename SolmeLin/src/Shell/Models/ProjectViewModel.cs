using SolmeLin.Core.Models;
using SolmeLin.Shell.Windows;

namespace SolmeLin.Shell.Models
{
    /// <summary>
    /// 工程的视图模型，是其他视图的根
    /// </summary>
    public class ProjectViewModel : IViewModel
    {
        private ProjectModel core;

        public ProjectViewModel(ProjectModel _core)
        {
            Core = _core;
        }

        public ProjectModel Core
        {
            get { return core; }
            set
            {
                // Equality returns early, so the callback from the View setter below ends here
                // instead of looping.
                if (core == value) return;
                ProjectModel old = core;
                // Core is cleared before old.View is reset, so a re-entrant call from the old
                // project sees null and stops at the equality check.
                core = null;
                if (old != null && old.View == this) old.View = null;
                core = value;
                // The check avoids setting View again when the project already points here.
                if (core != null && core.View != this) core.View = this;
            }
        }

        IModel IViewModel.Core
        {
            get { return Core; }
            set { Core = (ProjectModel)value; }
        }

        public IViewModel ViewParent { get { return null; } }

        private SFCLadderViewModel sfcladder;
        /// <summary>顺控图的标签页，第一次用到时建立</summary>
        public SFCLadderViewModel SFCLadder
        {
            get
            {
                // Stays null while the project has no Parent, and is retried on the next read.
                if (sfcladder == null && core?.Parent != null)
                    sfcladder = new SFCLadderViewModel(core.Parent.TCMain, core.SFCLadder);
                return sfcladder;
            }
        }

        public LadderModes LadderMode
        {
            // With no project, the mode is reported as SERIAL.
            get { return core != null ? core.LadderMode : LadderModes.SERIAL; }
        }

        public void Dispose()
        {
            sfcladder?.Dispose();
            // Unlinks the project's View as well.
            Core = null;
        }
    }
}
