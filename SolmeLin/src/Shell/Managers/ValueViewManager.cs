/*
 * View-side wrapper for a ValueManager. It stays paired with the manager through the core's View
 * property and reaches the project view model through the core's parent.
 */
namespace SolmeLin.Shell.Managers
{
    public class ValueViewManager : Models.IViewModel
    {
        private Core.Models.ValueManager core;

        public ValueViewManager(Core.Models.ValueManager _core)
        {
            Core = _core;
        }
        public void Dispose()
        {
            Core = null;
        }


        public Core.Models.ValueManager Core
        {
            get { return core; }
            set 
            {
                // The old core is detached before the new one is attached. The View != this check
                // avoids setting View again when the core already points here.
                if (core != null) core.View = null;
                core = value;
                if (core != null && core.View != this) core.View = this;
            }
        }

        Core.Models.IModel Models.IViewModel.Core
        {
            get
            {
                return this.Core;
            }
            set
            {
                // A model that is not a ValueManager throws InvalidCastException here.
                Core = (Core.Models.ValueManager)value;
            }
        }

        public Models.ProjectViewModel ViewParent
        {
            get 
            {
                // With no core there is no parent to return.
                if (core == null) return null;
                else return core.Parent.VMDProj;
            }
        }

        Models.IViewModel Models.IViewModel.ViewParent
        {
            get { return (Models.IViewModel)ViewParent; }
        }
    }
}
