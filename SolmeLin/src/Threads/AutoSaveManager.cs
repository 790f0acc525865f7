/*
 * Saves the open project on a timer. Each tick runs the work on the main window's dispatcher at
 * Background priority. It saves only if timed saving is on and a project is open, then asks WPF to
 * re-query the states of its commands.
 */
using SolmeLin.Core.Models;
using SolmeLin.Global;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolmeLin.Threads {
    public class AutoSaveManager : TimerThreadManager {
        public AutoSaveManager(InteractionFacade _parent) : base("自动保存", false, true) {
            parent = _parent;
            // SaveTimeSpan times 60 times 1000; a setting of 5 gives 300000.
            TimeSpan = GlobalSetting.SaveTimeSpan*60*1000;
        }
        private InteractionFacade parent;
        public InteractionFacade Parent {
            get { return parent; }
        }
        protected override void Handle() {
            try {
                // Invoke blocks this thread until the delegate has run on the dispatcher; any
                // exception is swallowed.
                parent.WNDMain.Dispatcher.Invoke(DispatcherPriority.Background,
                    new ThreadStart(delegate() { if (GlobalSetting.IsSavedByTime && parent.MDProj != null) parent.SaveProject(true); CommandManager.InvalidateRequerySuggested(); }));
            } catch (Exception) { }
        }
    }
}
