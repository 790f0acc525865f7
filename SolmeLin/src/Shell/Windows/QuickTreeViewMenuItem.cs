/*
 * A context-menu entry tied to one action flag that reconfigures itself whenever an info object is
 * assigned to Core, and passes clicks back to the tree view. The owning context menu assigns Core
 * on every item. The setter hides the item, then shows it only if the info's flag mask contains
 * this item's bit. It picks a localized header from that bit and, for some actions, puts a noun
 * derived from the info's Type in front. A click hands the current info and this item's flag to
 * the root view's InvokeContextMenu.
 */
using SolmeLin.Core.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Windows
{
    public class QuickTreeViewMenuItem : MenuItem
    {
        private QuickTreeViewContextMenu parent;
        /// <summary>
        /// The single action bit this item stands for; it is set at construction and compared
        /// against the info's flag mask.
        /// </summary>
        private QuickTreeViewInfo.Flags flag;
        private QuickTreeViewInfo core;

        public QuickTreeViewMenuItem(QuickTreeViewContextMenu _parent, QuickTreeViewInfo.Flags _flag)
        {
            parent = _parent;
            flag = _flag;
            Core = null;
        }

        public QuickTreeViewContextMenu ViewParent { get { return parent; } }
        public QuickTreeViewInfo.Flags Flag { get { return flag; } }
        public QuickTreeViewInfo Core
        {
            get { return core; }
            set
            {
                // Assigning the same info again does nothing, so the header and the Paste enabled
                // state are not recomputed in that case.
                if (core == value) return;
                QuickTreeViewInfo _old = core;
                // Core reads null while the old binding is being collapsed.
                core = null;
                // An item that was bound before is hidden first; if the new value is null, it
                // stays hidden.
                if (_old != null) Visibility = Visibility.Collapsed;
                core = value;
                if(core != null)
                {
                    // Bitwise test: with a mask of Rename plus Copy, only the two items holding
                    // those bits become visible and all others stay collapsed.
                    if ((core.Flag & flag) != 0)
                    {
                        Visibility = Visibility.Visible;
                        // Stays empty for any Type not listed below, so the Rename, Config and
                        // Convert headers then show only their resource text.
                        string name = string.Empty;
                        switch(core.Type)
                        {
                            case QuickTreeViewInfo.Types.RoutineFolder:
                            case QuickTreeViewInfo.Types.NetworkFolder:
                            case QuickTreeViewInfo.Types.FuncBlockFolder:
                            case QuickTreeViewInfo.Types.ModbusFolder:
                                 name = Properties.Resources.PTV_Folder;
                                break;
                            case QuickTreeViewInfo.Types.Routine:
                                name = Properties.Resources.SubRoutine;
                                break;
                            case QuickTreeViewInfo.Types.Network:
                                name = Properties.Resources.Network;
                                break;
                            case QuickTreeViewInfo.Types.FuncBlock:
                                name = Properties.Resources.FuncBlock;
                                break;
                            case QuickTreeViewInfo.Types.Modbus:
                                name = Properties.Resources.PTV_Table;
                                break;
                        }
                        // A flag without a case keeps whatever Header the item already had.
                        switch (flag)
                        {
                            case QuickTreeViewInfo.Flags.CreateFolder:
                                Header = Properties.Resources.PTV_New_Folder;
                                break;
                            case QuickTreeViewInfo.Flags.CreateRoutine:
                                Header = Properties.Resources.PTV_New_SubRoutine;
                                break;
                            case QuickTreeViewInfo.Flags.CreateNetwork:
                                Header = Properties.Resources.PTV_New_Network;
                                break;
                            case QuickTreeViewInfo.Flags.CreateFuncBlock:
                                Header = Properties.Resources.PTV_New_Funcblock;
                                break;
                            case QuickTreeViewInfo.Flags.CreateModbus:
                                Header = Properties.Resources.PTV_New_Modbus_Table;
                                break;
                            case QuickTreeViewInfo.Flags.CreateNetworkBefore:
                                Header = Properties.Resources.LadderNetwork_Insert_before;
                                break;
                            case QuickTreeViewInfo.Flags.CreateNetworkAfter:
                                Header = Properties.Resources.LadderNetwork_Insert_After;
                                break;
                            case QuickTreeViewInfo.Flags.Rename:
                                // The noun is joined directly in front of the action text, for
                                // example the folder noun followed by the rename text.
                                Header = name + Properties.Resources.PTV_Rename;
                                break;
                            case QuickTreeViewInfo.Flags.Cut:
                                Header = Properties.Resources.MainWindow_Cut;
                                break;
                            case QuickTreeViewInfo.Flags.Copy:
                                Header = Properties.Resources.MainWindow_Copy;
                                break;
                            case QuickTreeViewInfo.Flags.Paste:
                                Header = Properties.Resources.MainWindow_Paste;
                                // Whether Paste is enabled is decided here, when Core is assigned,
                                // from whether the clipboard content suits this info.
                                IsEnabled = LocalizedClipboard.AssertTreeView(Core);
                                break;
                            case QuickTreeViewInfo.Flags.Remove:
                                Header = Properties.Resources.MainWindow_Del;
                                break;
                            case QuickTreeViewInfo.Flags.Import:
                                Header = Properties.Resources.Import;
                                break;
                            case QuickTreeViewInfo.Flags.ImportFolder:
                                Header = Properties.Resources.ImportFolder;
                                break;
                            case QuickTreeViewInfo.Flags.Config:
                                Header = name + Properties.Resources.Property_Proj;
                                break;
                            case QuickTreeViewInfo.Flags.Export:
                                Header = Properties.Resources.Export;
                                break;
                            case QuickTreeViewInfo.Flags.Property:
                                Header = Properties.Resources.Property_Proj;
                                break;
                            case QuickTreeViewInfo.Flags.CreateParamsFunc:
                                Header = Properties.Resources.Create_Params_Func;
                                break;
                            case QuickTreeViewInfo.Flags.CreateLadderFunc:
                                Header = Properties.Resources.Create_Ladder_Func;
                                break;
                            case QuickTreeViewInfo.Flags.Convert:
                                Header = name + Properties.Resources.PTV_Convert;
                                break;
                        }
                    }
                    else Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Passes the click to the root view with this item's flag; nothing happens if Core or its
        /// RootView is null.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            Core?.RootView?.InvokeContextMenu(Core, flag, true);
        }
    }
}
