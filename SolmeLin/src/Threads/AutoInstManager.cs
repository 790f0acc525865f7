/*
 * Rebuilds, on a timer, the instruction lists of ladder networks that have changed. On each tick,
 * if timed generation is enabled, Handle walks every diagram of the current project. It calls
 * Update on each network whose instruction is modified and not being block-created, and refreshes
 * the diagram's instruction view only if at least one network in it was updated.
 */
using SolmeLin.Core.Models;
using SolmeLin.Global;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace SolmeLin.Threads {
    /// <summary>
    /// 自动生成指令表的线程
    /// </summary>
    public class AutoInstManager : TimerThreadManager {
        /// <summary>
        /// The interval is InstTimeSpan scaled by 1000, so a setting of 3 gives 3000. It is read
        /// only here, so a later change to the setting does not affect this instance.
        /// </summary>
        public AutoInstManager(InteractionFacade _parent) : base("自动生成指令表", false, true) {
            parent = _parent;
            TimeSpan = GlobalSetting.InstTimeSpan * 1000;
        }
        private InteractionFacade parent;
        public InteractionFacade Parent {
            get { return parent; }
        }
        protected override void Handle() {
            try {
                if (!GlobalSetting.IsInstByTime) {
                    return;
                }
                ProjectModel proj = parent.MDProj;
                if (proj != null) {
                    foreach (LadderDiagramModel diag in proj.Diagrams) {
                        bool tbool = false;
                        foreach (LadderNetworkModel net in diag.Children) {
                            if (!net.Inst.IsBlockCreating) {
                                if (net.Inst.IsModified) {
                                    net.Inst.Update();
                                    tbool = true;
                                }
                                // Checked after each network and each diagram so the pass ends as
                                // soon as ThAlive or ThActive turns false; the remaining networks
                                // wait for a later tick.
                                if (!ThAlive || !ThActive) {
                                    return;
                                }
                            }
                        }
                        if (tbool) {
                            (diag.Inst?.View as Shell.Models.IInstructionViewModel)?.Update();
                        }
                        if (!ThAlive || !ThActive) {
                            return;
                        }
                    }
                }
            } catch (Exception) { }
        }
    }
}
