/*
 * Keeps a list of the main tab control's visible tabs and refreshes them from a timer thread. Each
 * Handle pass drops entries whose tab is gone or hidden and adds a VisibledTabItem for each newly
 * visible BaseTabItem. It then calls Update on every entry, which refreshes SFC tabs through
 * DynamicUpdate. Ladder diagram tabs are passed to Generate when added and to Destory when
 * dropped. An exception anywhere ends the pass quietly, and the list keeps whatever changes were
 * already made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolmeLin.Shell.Windows;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Threads
{
    public class ViewThreadManager : TimerThreadManager, IViewThreadManager
    {
        /// <summary>
        /// Wraps one tab and exposes it as a ladder diagram or SFC view model by a type test. Each
        /// property is null when the tab is not of its kind.
        /// </summary>
        private class VisibledTabItem
        {
            private BaseTabItem tab;
            public BaseTabItem Tab
            {
                get
                {
                    return tab;
                }
            }
            public LadderDiagramViewModel Diagram
            {
                get
                {
                    if(!(tab is MainTabDiagramItem))
                    {
                        return null; 
                    }
                    return (tab as MainTabDiagramItem).LDVModel;
                }
            }
            public SFCLadderViewModel SFC
            {
                get
                {
                    if(!(tab is SFCLadderViewModel))
                    {
                        return null;
                    }
                    return tab as SFCLadderViewModel;
                }
            }
            public VisibledTabItem(BaseTabItem _tab)
            {
                tab = _tab;
                var diagram = Diagram;
            }
            /// <summary>
            /// Exceptions from DynamicUpdate are swallowed, so one failing tab does not stop the
            /// rest of the update pass.
            /// </summary>
            public void Update()
            {
                try
                {
                    if (SFC != null)
                    {
                        SFC.DynamicUpdate();
                    }
                }
                catch(Exception)
                {
                }
            }
        }
        private InteractionFacade parent;
        private List<VisibledTabItem> visibleds;
        public InteractionFacade Parent
        {
            get
            {
                return parent;
            }
        }

        public ViewThreadManager(InteractionFacade _parent) : base("UI更新", true, true)
        {
            parent = _parent;
            Aborted += OnAborted;
            visibleds = new List<VisibledTabItem>();
            TimeSpan = 50;
        }

        protected override void Handle()
        {
            try
            {
                // ToArray takes a snapshot, so entries can be removed from the list while it is
                // being iterated.
                foreach (var v in visibleds.ToArray())
                {
                    //维护已经不可见的组件（如果存在）
                    if (v.Tab == null || !v.Tab.IsVisible)
                    {
                        if (v.Diagram != null)
                        {
                            Destory(v.Diagram);
                        }
                        visibleds.Remove(v);
                    }
                }
                foreach (var tp in Parent.TCMain.TabItems)
                {
                    if (tp is BaseTabItem)
                    {
                        var t = tp as BaseTabItem;
                        //维护新加载出的组件（如果已有则忽略）
                        if (t.IsVisible && visibleds.FirstOrDefault(v => v.Tab == t) == null)
                        {
                            // The FirstOrDefault check above keeps each tab in the list at most
                            // once, so Generate runs only when a tab first becomes tracked.
                            VisibledTabItem item = new VisibledTabItem(t);
                            if(item.Diagram != null)
                            {
                                Generate(item.Diagram);
                            }
                            visibleds.Add(item);
                        }
                    }
                }
                //更新
                foreach (var v in visibleds.ToArray())
                {
                    v.Update();
                }
            }
            catch(Exception)
            {
            }
        }
        private void Destory(LadderDiagramViewModel _current)
        {
        }

        private void Generate(LadderDiagramViewModel _current)
        {
        }

        private void OnAborted(object sender, RoutedEventArgs e)
        {
        }
    }
}
