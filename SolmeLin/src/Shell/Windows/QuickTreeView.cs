/*
 * Builds and runs the dockable project tree: a ListBox shows the visible nodes of a
 * QuickTreeViewInfo hierarchy, and ReinitializeComponent builds the root and fixed branches of
 * that hierarchy from the ProjectModel. Routine, function-block, network and Modbus nodes are kept
 * in step with their models by Handle, which receives collection-change notifications, and by the
 * Rebuild overloads. Mouse, keyboard, drag-and-drop and context-menu input is routed into
 * InvokeContextMenu, InvokeRenamed, InvokeDoubleClick and OnDrop. The newparent and importingitem
 * fields carry a target folder from a create or import request to the Handle call that adds the
 * node, and ispasting makes Handle stand aside while pasted nodes build themselves. Each read of
 * Items renumbers node IDs in display order, and selection, dragging and scrolling all rely on
 * those IDs.
 */
using SolmeLin.Core.Files;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;
using SolmeLin.Global;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using SolmeLin.Dock.Interface;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// QuickTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class QuickTreeView : UserControl, INotifyPropertyChanged, IWindow, IDockContent
    {
        /// <summary>
        /// 属性改变时发生的通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Set once in the constructor from the interface argument by a hard cast, so the facade
        /// passed in must be an InteractionFacade.
        /// </summary>
        private InteractionFacade ifparent;                                                                             // 交互类
        /// <summary>
        /// 交互类
        /// </summary>
        public InteractionFacade IFParent
        {
            get { return ifparent; }
        }
        /// <summary>
        /// Explicit IWindow implementation that returns the same facade under its interface type.
        /// </summary>
        IInteractionFacade IWindow.IFParent
        {
            get { return ifparent; }
        }

        /// <summary>
        /// 项目模型
        /// </summary>
        public ProjectModel Project
        {
            // Read through the facade on every access, so it reflects whichever project the facade
            // holds at the time rather than one captured at construction.
            get { return ifparent.MDProj; }
        }

        /// <summary>
        /// 项目树停靠窗口编号
        /// </summary>
        public ushort DockID
        {
            // Fixed identifier this window reports to the dock manager.
            get { return 1; }
        }

        /// <summary>
        /// 项目树停靠窗口标题
        /// </summary>
        public string Header
        {
            // Read from resources on each access, so the title follows the current UI language.
            get { return Properties.Resources.MainWindow_Project_Explorer; }
        }

        /// <summary>
        /// 项目树停靠窗口图标
        /// </summary>
        public ImageSource Icon
        {
            // No icon is supplied for the dock tab.
            get { return null; }
        }

        /// <summary>
        /// 事件处理
        /// </summary>
        /// <param name="sender"> 对象 </param>
        /// <param name="e"> 参数 </param>
        public event IWindowEventHandler Post = delegate { };

        /// <summary>
        /// Extensions accepted when a directory is imported as function blocks; files with any
        /// other extension are skipped by _ImportFuncBlockFolder.
        /// </summary>
        private string[] FuncBlockExtensions = new string[] { ".c", ".h", ".cpp", ".txt" };

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuickTreeView(IInteractionFacade _ifparent)
        {
            // InitializeComponent creates LB_Main and the other XAML parts, so it must run before
            // anything below touches them.
            InitializeComponent();

            //初始化
            ifparent = (InteractionFacade)_ifparent;
            // Events the facade posts to windows are routed to OnReceiveIWindowEvent, which
            // currently does nothing with them.
            ifparent.PostIWindowEvent += new IWindowEventHandler(OnReceiveIWindowEvent);

            // Bindings in the XAML resolve against this control itself, which is how the ListBox
            // gets Items and how IsUserFocused reaches the view.
            this.DataContext = this;

            // The buffer that the Items getter refills; it must exist before the first
            // RefreshItems raises a change for Items.
            items = new List<QuickTreeViewInfo>();

            //右键菜单初始化
            contextmenu = new QuickTreeViewContextMenu(this);
            // The same menu instance is reused for every node; OnContextMenuOpening points its
            // Core at the selected node before it is shown.
            this.ContextMenu = contextmenu;

            // When the UI language changes, OnLanaguageChanged renames the fixed nodes built by
            // ReinitializeComponent.
            ResourceExtension.ResourceLanaguageChanged += OnLanaguageChanged;
        }

        /// <summary>
        /// Top of the hierarchy; null until ReinitializeComponent runs and again after Reset, and
        /// both Items and AllItems return nothing while it is null.
        /// </summary>
        private QuickTreeViewInfo root;                                     // 结点根
        /// <summary>
        /// Reusable buffer for the visible nodes; the Items getter clears and refills it on each
        /// read and returns a copy, so callers never hold the buffer itself.
        /// </summary>
        private List<QuickTreeViewInfo> items;                              // 列表框中所有结点
        /// <summary>
        /// 列表框中所有结点
        /// </summary>
        /// <returns> 所有结点集合 </returns>
        public IList<QuickTreeViewInfo> Items
        {
            // Walks the tree depth-first, takes a node's children only when that node is expanded,
            // and gives each node its position as ID. For example, root (0) expanded with Program
            // (1) expanded and Modbus collapsed gives Program's children IDs 2, 3, 4 and Modbus
            // the next number. GetSelectedItems, DragItems and OnDragOver sort or index by these
            // IDs, so IDs are only valid after the latest read of Items.
            get
            {
                items.Clear();
                if (root == null) return items;
                _GetVisibleItems(root);
                for (int i = 0; i < items.Count(); ++i)
                    items[i].ID = i;
                return items.ToArray<QuickTreeViewInfo>();
            }
        }
        /// <summary>
        /// 列表框中所有结点
        /// </summary>
        /// <returns> 所有结点集合 </returns>
        public IEnumerable<QuickTreeViewInfo> AllItems
        {
            // Breadth-first walk over every node, expanded or not, produced lazily. A caller that
            // removes or disposes nodes while walking must copy the sequence first, as Reset does
            // with ToArray.
            get
            {
                if (root == null) yield break;
                var queue = new Queue<QuickTreeViewInfo>();
                queue.Enqueue(root);
                while (queue.Count() > 0)
                {
                    var item = queue.Dequeue();
                    yield return item;
                    foreach (var child in item.Children) queue.Enqueue(child);
                }
            }
        }
        /// <summary>
        /// Pre-order recursion that adds the node first and then its children, but only for
        /// expanded nodes; this order is what makes ID match the ListBox row.
        /// </summary>
        private void _GetVisibleItems(QuickTreeViewInfo current)
        {
            items.Add(current);
            if (current != null && current.IsExpanded)
                foreach (var item in current.Children)
                    _GetVisibleItems(item);
        }
        /// <summary>
        /// 刷新所有列表框中的结点
        /// </summary>
        public void RefreshItems(bool selectionfocus = true)
        {
            // Raising the change for Items makes the binding call the getter again, which rebuilds
            // the visible list and renumbers IDs.
            PropertyChanged(this, new PropertyChangedEventArgs("Items"));
            // After the list is rebuilt the selected node's container is new, so focus is put back
            // on the selected node unless the caller passes false, as tree rebuilds during
            // initialization and model updates do.
            if (selectionfocus && LB_Main.SelectedItem != null)
                ((QuickTreeViewInfo)LB_Main.SelectedItem).Focus();
        }
        /// <summary>
        /// 迭代获取列表框中被选中的结点集合
        /// </summary>
        /// <returns> 被选中的结点集合 </returns>
        public IEnumerable<QuickTreeViewInfo> GetSelectedItems()
        {
            // Returns only the top-most selected nodes: a selected node is dropped when a node
            // yielded before it is one of its ancestors, so an action on a folder does not act
            // again on its selected contents.
            if (LB_Main.SelectedItems == null) yield break;
            // 让列表框结点按照坐标排序
            var selectedItems = LB_Main.SelectedItems.Cast<QuickTreeViewInfo>().ToArray<QuickTreeViewInfo>();
            // Sorting by ID puts the selection into display order, so an ancestor always comes
            // before its visible descendants; this needs IDs from the latest Items read.
            Array.Sort(selectedItems, (i1, i2) => i1.ID.CompareTo(i2.ID));
            // Holds the most recently yielded node. Only that one node is checked as an ancestor,
            // which is enough because in display order the descendants of a yielded node follow it
            // directly.
            QuickTreeViewInfo ancestor = null;
            foreach (var item in selectedItems)
            {
                // Example: with folder F (ID 3), its child R (ID 4) and sibling G (ID 7) selected,
                // F is yielded, R is skipped because F is found on R's parent chain, and G is
                // yielded and becomes the new ancestor.
                if (ancestor != null)
                {
                    var who = item.Parent;
                    while (who != null)
                        if (who == ancestor)
                            break;
                        else
                            who = who.Parent;
                    // The walk stops either at the ancestor or at null past the root, so equality
                    // here means the ancestor was found.
                    if (who == ancestor) continue;
                    ancestor = item;
                    yield return item;
                }
                else
                {
                    ancestor = item;
                    yield return item;
                }
            }
        }

        // 这个函数用来判断是不是相同的类型
        private bool _IsSameType(IEnumerable<QuickTreeViewInfo> items)
        {
            // An empty sequence counts as not of the same type, so bulk remove, export and drag
            // treat an empty selection as not allowed.
            var item = items.FirstOrDefault();
            if (item == null) return false;
            var type = item.Type;
            // The first node's type sets the group every other node must belong to, and no node
            // may be critical.
            switch (type)
            {
            // Routines and routine folders count as one group, so a mixed selection of both can be
            // moved or removed together.
            case QuickTreeViewInfo.Types.RoutineFolder:
            case QuickTreeViewInfo.Types.Routine:
                return items.All(i => !i.IsCritical && (i.Type == QuickTreeViewInfo.Types.Routine || i.Type == QuickTreeViewInfo.Types.RoutineFolder));
            // Function blocks and their folders form a second mixed group, in the same way.
            case QuickTreeViewInfo.Types.FuncBlockFolder:
            case QuickTreeViewInfo.Types.FuncBlock:
                return items.All(i => !i.IsCritical && (i.Type == QuickTreeViewInfo.Types.FuncBlock || i.Type == QuickTreeViewInfo.Types.FuncBlockFolder));
            // Any other type needs every node to have exactly the first node's type.
            default:
                return items.All(i => !i.IsCritical && i.Type == type);
            }
        }

        /// <summary>
        /// 能否复制结点
        /// </summary>
        /// <param name="items"> 结点集合 </param>
        /// <returns> true为可以，false为不可以 </returns>
        private bool _CanCopy(IEnumerable<QuickTreeViewInfo> items)
        {
            // Same grouping as _IsSameType, but the routine and function-block groups allow
            // critical nodes. The main routine is created critical and still carries the Copy
            // flag, so this is what lets it be copied.
            var item = items.FirstOrDefault();
            if (item == null) return false;
            var type = item.Type;
            switch (type)
            {
            case QuickTreeViewInfo.Types.RoutineFolder:
            case QuickTreeViewInfo.Types.Routine:
                return items.All(i => i.Type == QuickTreeViewInfo.Types.Routine || i.Type == QuickTreeViewInfo.Types.RoutineFolder);
            case QuickTreeViewInfo.Types.FuncBlockFolder:
            case QuickTreeViewInfo.Types.FuncBlock:
                return items.All(i => i.Type == QuickTreeViewInfo.Types.FuncBlock || i.Type == QuickTreeViewInfo.Types.FuncBlockFolder);
            default:
                // For other types critical nodes are still refused, as in _IsSameType.
                return items.All(i => !i.IsCritical && i.Type == type);
            }
        }

        /// <summary>
        /// 程序树指令基本类型
        /// </summary>
        public static string[] QTVIH_Insts
        {
            // A new array of localized names is built on every access, so the names follow the
            // current language. A node's position in this array is the group index that
            // LadderUnitModel formats give as their Outline.
            get
            {
                // The order of these entries is the order of QTVI_Insts, so inserting or
                // reordering one moves instructions to different groups.
                return new string[] {
                    Properties.Resources.Inst_Bit,
                    Properties.Resources.Inst_Compare,
                    Properties.Resources.Inst_Convert,
                    Properties.Resources.Inst_LogicOperation,
                    Properties.Resources.Inst_Move,
                    Properties.Resources.Inst_FloatCalculation,
                    Properties.Resources.Inst_IntegerCalculation,
                    Properties.Resources.Inst_Timer,
                    Properties.Resources.Inst_Counter,
                    Properties.Resources.Inst_List,
                    Properties.Resources.Inst_ProgramControl,
                    Properties.Resources.Inst_Shift,
                    Properties.Resources.Inst_Interrupt,
                    Properties.Resources.Inst_RealTime,
                    Properties.Resources.Inst_Communication,
                    Properties.Resources.Inst_Pulse,
                    Properties.Resources.Inst_HighCount,
                    Properties.Resources.Inst_Auxiliar,
                    Properties.Resources.Inst_PID,
                    Properties.Resources.Inst_DataControl,
                    Properties.Resources.ExternalIO,
                    Properties.Resources.Inst_String,
                };
            }
        }
        /// <summary>
        /// The fields below hold the fixed nodes built by ReinitializeComponent. AddNewSubRoutines,
        /// Handle, Load and OnLanaguageChanged reach them directly, so they are null and unusable
        /// until that method has run.
        /// </summary>
        private QuickTreeViewInfo QTVI_Program;                     // 程序树程序结点
        private QuickTreeViewInfo QTVI_MainRoutineFolder;           // 程序树主程序文件夹结点
        private QuickTreeViewInfo QTVI_MainRoutine;                 // 程序树主程序结点
        private QuickTreeViewInfo QTVI_SubRoutines;                 // 程序树子程序文件夹结点
        private QuickTreeViewInfo QTVI_FuncBlocks;                  // 程序树函数块文件夹结点
        private QuickTreeViewInfo QTVI_LibFuncBlock;                // 程序树库函数块结点
        private QuickTreeViewInfo QTVI_ElementList;                 // 程序树元件清单结点
        private QuickTreeViewInfo QTVI_ElementInit;                 // 程序树元件初始化结点
        private QuickTreeViewInfo QTVI_SFCEditor;                   // 程序树SFC编辑器
        /// <summary>
        /// Top-level node whose relative object is the project's Modbus table, so CreateItem fills
        /// it with one child per Modbus model.
        /// </summary>
        private QuickTreeViewInfo QTVI_Modbus;                      // 程序树数据组态结点

        private QuickTreeViewInfo QTVI_Ladders;                     // 程序树指令结点
        private QuickTreeViewInfo QTVI_SysVals;                     // 程序树系统变量结点
        private QuickTreeViewInfo QTVI_SysM;                        // 程序树辅助继电器变量结点
        private QuickTreeViewInfo QTVI_SysD;                        // 程序树数据寄存器变量结点

        /// <summary>
        /// One group node per entry of QTVIH_Insts, indexed by the Outline value of each
        /// instruction format.
        /// </summary>
        private QuickTreeViewInfo[] QTVI_Insts;                     // 程序树指令结点子结点

        /// <summary>
        /// 重新为树结点初始化
        /// </summary>
        public void ReinitializeComponent()
        {
            // Rebuilds the whole tree from the project. The root carries the Property flag and the
            // ProjectModel as relative object; the context menu for this flag posts a Property
            // event.
            root = CreateItem(null, QuickTreeViewInfo.Types.Root, QuickTreeViewInfo.Flags.Property, Project);

            root.IsExpanded = true;

            QTVI_Program = CreateItem(root, QuickTreeViewInfo.Types.Program, QuickTreeViewInfo.Flags.Empty, Properties.Resources.Routine);
            {
                QTVI_Program.IsExpanded = true;

                // The main-routine folder is ordered, so its children are inserted in sorted
                // position by CreateItem instead of appended.
                QTVI_MainRoutineFolder = CreateItem(QTVI_Program, QuickTreeViewInfo.Types.RoutineFolder, QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(Properties.Resources.MainRoutine, true), isorder: true);
                // Passing MainDiagram triggers Rebuild, which creates one child node per network.
                // The node is critical and has no Remove, Rename or Cut flag, so it cannot be
                // removed, renamed or moved.
                QTVI_MainRoutine = CreateItem(QTVI_MainRoutineFolder, QuickTreeViewInfo.Types.Routine, QuickTreeViewInfo.Flags.CreateNetwork | QuickTreeViewInfo.Flags.Import | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Config, Project.MainDiagram, iscritical: true);
                // Default parent for new subroutines; Handle and Load fall back to it when no
                // other folder is given.
                QTVI_SubRoutines = CreateItem(QTVI_Program, QuickTreeViewInfo.Types.RoutineFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateRoutine | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(Properties.Resources.SubRoutine, true));

                // Default parent for function blocks, imports and pasted items of that group.
                QTVI_FuncBlocks = CreateItem(QTVI_Program, QuickTreeViewInfo.Types.FuncBlockFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateFuncBlock | QuickTreeViewInfo.Flags.CreateLadderFunc | QuickTreeViewInfo.Flags.ImportFolder | QuickTreeViewInfo.Flags.Export | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(Properties.Resources.FuncBlock, true));
                // The library block node is only created when the project has a library; it has
                // the Empty flag, so no context menu opens for it.
                if (!Project.Nolibrary)
                    QTVI_LibFuncBlock = CreateItem(QTVI_FuncBlocks, QuickTreeViewInfo.Types.FuncBlock, QuickTreeViewInfo.Flags.Empty, Project.LibFuncBlock);
            }
            QTVI_Modbus = CreateItem(root, QuickTreeViewInfo.Types.ModbusFolder, QuickTreeViewInfo.Flags.CreateModbus | QuickTreeViewInfo.Flags.Config, Project.Modbus);
            QTVI_SFCEditor = CreateItem(root, QuickTreeViewInfo.Types.SFCEditor, QuickTreeViewInfo.Flags.Empty, Project.View.SFCLadder);
            QTVI_ElementList = CreateItem(root, QuickTreeViewInfo.Types.ElementList, QuickTreeViewInfo.Flags.Empty, Properties.Resources.MainWindow_Element_List);
            QTVI_ElementInit = CreateItem(root, QuickTreeViewInfo.Types.ElementInitialize, QuickTreeViewInfo.Flags.Empty, Properties.Resources.MainWindow_Soft_Element_Init);

            // The IconID values are handed to QuickTreeSpObject and are only meaningful to it.
            QTVI_SysVals = CreateItem(root, QuickTreeViewInfo.Types.Const, QuickTreeViewInfo.Flags.Empty, new QuickTreeSpObject() { Text = Properties.Resources.SystemRegister, IconID = 28 });
            {
                QTVI_SysM = CreateItem(QTVI_SysVals, QuickTreeViewInfo.Types.Const, QuickTreeViewInfo.Flags.Empty, new QuickTreeSpObject() { Text = Properties.Resources.SystemM, IconID = 29 });
                QTVI_SysD = CreateItem(QTVI_SysVals, QuickTreeViewInfo.Types.Const, QuickTreeViewInfo.Flags.Empty, new QuickTreeSpObject() { Text = Properties.Resources.SystemD, IconID = 30 });
            }
            QTVI_Ladders = CreateItem(root, QuickTreeViewInfo.Types.Ladders, QuickTreeViewInfo.Flags.Empty, Properties.Resources.Instruction);
            {
                QTVI_Ladders.IsExpanded = true;
                // Sized from a fresh QTVIH_Insts array, so there is exactly one group node per
                // entry.
                QTVI_Insts = new QuickTreeViewInfo[QTVIH_Insts.Length];
                for (int i = 0; i < QTVIH_Insts.Length; ++i)
                    QTVI_Insts[i] = CreateItem(QTVI_Ladders, QuickTreeViewInfo.Types.Ladders, QuickTreeViewInfo.Flags.Empty, i);

                // Removes the group built from the entry at index 17 of QTVIH_Insts. Its relative
                // object is an int, so RemoveItem falls through to _RemoveItem, which detaches and
                // disposes the node.
                RemoveItem(QTVI_Insts[17]);

                // Instruction types listed here get the CreateParamsFunc flag, which gives their
                // nodes a context-menu entry that posts a CreateParamsFuncBlock event.
                var funcs_sep = new int[] { 117, 123, 118, 138 };
                // The loop runs over the first 340 entries of LadderUnitModel.Formats and assumes
                // the table is at least that long.
                for (int i = 0; i < 340; ++i)
                {
                    var format = LadderUnitModel.Formats[i];
                    if (format.IsUsed)
                    {
                        // Outline chooses the group node; a value outside the QTVI_Insts range
                        // would throw here.
                        int n = (int)format.Outline;
                        // Each instruction's relative object is its LadderUnitModel.Types value,
                        // cast from the format index.
                        if (funcs_sep.Contains(i)) CreateItem(QTVI_Insts[n], QuickTreeViewInfo.Types.Instruction, QuickTreeViewInfo.Flags.CreateParamsFunc, (LadderUnitModel.Types)i, iscritical: false);
                        else CreateItem(QTVI_Insts[n], QuickTreeViewInfo.Types.Instruction, QuickTreeViewInfo.Flags.Empty, (LadderUnitModel.Types)i, iscritical: false);
                    }
                }
                // Only values flagged IsSystem are listed. Values based on SM go under QTVI_SysM
                // and every other base goes under QTVI_SysD.
                foreach (var systemval in ifparent.MNGValue) if (systemval.IsSystem)
                        CreateItem(systemval.Prototype.Base == ValueModel.Bases.SM ? QTVI_SysM : QTVI_SysD, QuickTreeViewInfo.Types.Register, QuickTreeViewInfo.Flags.Empty, systemval, iscritical: false);
            }

            // Rebuilds the folder path of each subroutine from its dotted Path. The main ladder is
            // skipped because it already sits under the main-routine folder.
            foreach (var ldmodel in Project.Diagrams) if (!ldmodel.IsMainLadder)
            {
                    // A diagram with no path is placed directly under the subroutine folder.
                    var path = ldmodel.Path;
                    QuickTreeViewInfo folder = QTVI_SubRoutines;
                    if (path != null)
                    {
                        // The first four dotted segments are taken off the path, and the fourth
                        // becomes the first folder name. Example: for "a.b.c.d.e.f", folders d and
                        // then e are found or created below the subroutine folder, and the last
                        // segment f names the routine itself and is never used as a folder.
                        var foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        // next looks one segment ahead, so the loop stops before the last segment.
                        var next = PathMove(ref path);
                        // If the path has four or fewer segments, next is null at once and the
                        // routine goes directly under the subroutine folder.
                        while (next != null)
                        {
                            // Reuses a folder that an earlier routine already created with the
                            // same text, so routines that share a path end up in the same folder.
                            var find = folder.Children.FirstOrDefault(qtvi => qtvi.Text.Equals(foldername));
                            if (find != null) folder = find;
                            else folder = CreateItem(folder, QuickTreeViewInfo.Types.RoutineFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateRoutine | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(foldername, false), iscritical: false);
                            // Moves one segment down the path.
                            foldername = next;
                            next = PathMove(ref path);
                        }
                    }
                    // QTVItem ties the model back to its node; Handle reads it to find the node to
                    // remove when the diagram leaves the project.
                    ldmodel.QTVItem = CreateItem(folder, QuickTreeViewInfo.Types.Routine, QuickTreeViewInfo.Flags.CreateNetwork | QuickTreeViewInfo.Flags.Import | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Config | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.RCopy, ldmodel, iscritical: false);
                }
            // Same path rebuild for user function blocks; library blocks are skipped because the
            // library node was created above.
            foreach (var fbmodel in Project.FuncBlocks) if (!fbmodel.IsLibrary)
                {
                    var path = fbmodel.Path;
                    QuickTreeViewInfo folder = QTVI_FuncBlocks;
                    if (path != null)
                    {
                        var foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        foldername = PathMove(ref path);
                        var next = PathMove(ref path);
                        while (next != null)
                        {
                            var find = folder.Children.FirstOrDefault(qtvi => qtvi.Text.Equals(foldername));
                            if (find != null) folder = find;
                            else folder = CreateItem(folder, QuickTreeViewInfo.Types.FuncBlockFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateFuncBlock | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.CreateLadderFunc | QuickTreeViewInfo.Flags.ImportFolder | QuickTreeViewInfo.Flags.Export | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(foldername, false), iscritical: false);
                            foldername = next;
                            next = PathMove(ref path);
                        }
                    }
                    // Stored in QTVItem for the same reason as routines.
                    fbmodel.QTVItem = CreateItem(folder, QuickTreeViewInfo.Types.FuncBlock, QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Export | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Cut, fbmodel, iscritical: false);
                }
            //程序树初始化完成

            RefreshItems(false);
        }
        /// <summary>
        /// Takes the text before the first '.' off the front of path and returns it. When there is
        /// no dot, it returns the whole rest and sets path to null, and every later call then
        /// returns null. Example: "a.b" returns "a" and leaves "b", then returns "b" and leaves
        /// null.
        /// </summary>
        private string PathMove(ref string path)
        {
            if (path == null) return null;
            string result = null;
            var pos = path.IndexOf('.');
            if (pos == -1)
            {
                result = path;
                path = null;
            }
            else
            {
                result = path.Substring(0, pos);
                path = path.Substring(pos + 1);
            }
            return result;
        }

        /// <summary>
        /// 创建一个结点
        /// </summary>
        /// <param name="parent"> 父亲结点 </param>
        /// <param name="type"> 结点种类 </param>
        /// <param name="flag"> 结点属性 </param>
        /// <param name="relativeobject"> 关联的逻辑对象 </param>
        /// <param name="insertpos"> 插入位置 </param>
        /// <returns> 返回结点 </returns>
        public QuickTreeViewInfo CreateItem(QuickTreeViewInfo parent, QuickTreeViewInfo.Types type, QuickTreeViewInfo.Flags flag, object relativeobject, int insertpos = -1, bool iscritical = true, bool isorder = false)
        {
            // The constructor is given both this view and the parent, but the node only joins the
            // parent's Children through the insertion below.
            var item = new QuickTreeViewInfo(this, parent)
            {
                Type = type,
                Flag = flag,
                RelativeObject = relativeobject,
                IsCritical = iscritical,
                IsOrder = isorder,
            };
            // The relative object's type decides whether children are built: a diagram gets one
            // node per network.
            if (relativeobject is LadderDiagramModel)
            {
                LadderDiagramModel ldmodel = relativeobject as LadderDiagramModel;
                Rebuild(item, ldmodel);
            }
            // A function block gets one node per function, or a placeholder, and starts collapsed.
            if (relativeobject is FuncBlockModel)
            {
                FuncBlockModel fbmodel = relativeobject as FuncBlockModel;
                Rebuild(item, fbmodel);
                item.IsExpanded = false;
            }
            // A Modbus table gets one node per Modbus model.
            if (relativeobject is ModbusTableModel)
            {
                ModbusTableModel mtmodel = relativeobject as ModbusTableModel;
                Rebuild(item, mtmodel);
            }
            // With no parent, as for the root, the node is returned without being attached.
            if (parent != null)
            {
                // In an ordered parent the node goes before the first child that it compares less
                // than or equal to, which keeps the children sorted by CompareTo. For children A
                // and C, a new B lands at index 1. An equal child is placed after the new node.
                if (parent.IsOrder)
                {
                    for (int i = 0; i < parent.Children.Count; ++i)
                        if (item.CompareTo(parent.Children[i]) <= 0)
                        {
                            parent.Children.Insert(i, item);
                            return item;
                        }
                    // Comes after every existing child, or the parent was empty.
                    parent.Children.Add(item);
                }
                else if (insertpos >= 0 && insertpos <= parent.Children.Count) parent.Children.Insert(insertpos, item);
                else parent.Children.Add(item);
            }
            return item;
        }
        /// <summary>
        /// Builds a node by reading its saved form from reader, as used by paste. Apart from the
        /// reader it places the node like the other overload, but it has no explicit insert
        /// position.
        /// </summary>
        public QuickTreeViewInfo CreateItem(QuickTreeViewInfo parent, BinaryReader reader)
        {
            var item = new QuickTreeViewInfo(this, parent);
            item.Load(reader);
            if (parent != null)
            {
                if (parent.IsOrder)
                {
                    for (int i = 0; i < parent.Children.Count; ++i)
                        if (item.CompareTo(parent.Children[i]) <= 0)
                        {
                            parent.Children.Insert(i, item);
                            return item;
                        }
                    parent.Children.Add(item);
                }
                else parent.Children.Add(item);
            }
            return item;
        }
        /// <summary>
        /// 通过结点创建逻辑对象
        /// </summary>
        /// <param name="item"> 结点 </param>
        /// <param name="reader"> 读取器 </param>
        /// <returns> 逻辑对象 </returns>
        public object CreateRelativeObject(QuickTreeViewInfo item, BinaryReader reader)
        {
            // Turns a pasted node's saved object into a new model of the node's type, adds it to
            // the project and returns it; any other type reads nothing and returns null.
            string name = null;
            int i = 0;
            object result = null;
            switch (item.Type)
            {
            case QuickTreeViewInfo.Types.Routine:
                {
                    var ldmodel = new LadderDiagramModel(Project, "", false);
                    ldmodel.Load(reader);
                    ldmodel.IsMainLadder = false;
                    name = ldmodel.Name;
                    // Adds _1, _2 and so on to the loaded name until no other diagram has it.
                    // Example: pasting "Sub" when "Sub" and "Sub_1" exist gives "Sub_2".
                    while (Project.Diagrams.FirstOrDefault(d => d != ldmodel && d.Name.Equals(ldmodel.Name)) != null)
                        ldmodel.Name = string.Format("{0:s}_{1:d}", name, ++i);
                    Project.Diagrams.Add(ldmodel);
                    item.RelativeObject = ldmodel;
                    Rebuild(item, ldmodel);
                    result = ldmodel;
                }
                break;
            case QuickTreeViewInfo.Types.FuncBlock:
                {
                    // Constructed straight from the reader, and made unique the same way as
                    // diagrams.
                    var fbmodel = new FuncBlockModel(Project, reader);
                    name = fbmodel.Name;
                    while (Project.FuncBlocks.FirstOrDefault(f => f != fbmodel && f.Name.Equals(fbmodel.Name)) != null)
                        fbmodel.Name = string.Format("{0:s}_{1:d}", name, ++i);
                    Project.FuncBlocks.Add(fbmodel);
                    item.RelativeObject = fbmodel;
                    Rebuild(item, fbmodel);
                    result = fbmodel;
                }
                break;
            case QuickTreeViewInfo.Types.Modbus:
                {
                    var mmodel = new ModbusModel(Project.Modbus, "");
                    mmodel.Load(reader);
                    name = mmodel.Name;
                    // Names only need to be unique within the project's Modbus table. No Rebuild
                    // is needed because a Modbus model node has no children.
                    while (Project.Modbus.Children.FirstOrDefault(m => m != mmodel && m.Name.Equals(mmodel.Name)) != null)
                        mmodel.Name = string.Format("{0:s}_{1:d}", name, ++i);
                    Project.Modbus.Children.Add(mmodel);
                    item.RelativeObject = mmodel;
                    result = mmodel;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 克隆一个文件夹
        /// </summary>
        /// <param name="oldfolder"> 旧文件夹 </param>
        /// <param name="newname"> 新文件夹名 </param>
        /// <returns> 克隆文件夹 </returns>
        public QuickTreeFolder CloneFolder(QuickTreeFolder oldfolder, string newname)
        {
            // Makes a new folder with a different name that keeps the read-only setting and
            // password of the old one; OnLanaguageChanged uses it to rename the fixed folders.
            return new QuickTreeFolder(newname, oldfolder.NameReadOnly)
            {
                PasswordEnable = oldfolder.PasswordEnable,
                Password = oldfolder.Password,
            };
        }
        /// <summary>
        /// 重构一个结点
        /// </summary>
        /// <param name="item"> 结点 </param>
        /// <param name="ldmodel"> 梯形图模型 </param>
        public void Rebuild(QuickTreeViewInfo item, LadderDiagramModel ldmodel)
        {
            // Replaces all children of a routine node with fresh network nodes taken from the
            // diagram.
            item.RelativeObject = ldmodel;
            // Each child is detached through _RemoveItem on a copied list, because removing
            // changes Children during the loop. Network models are not deleted by this, only their
            // nodes.
            foreach (var child in item.Children.ToArray())
                _RemoveItem(child);
            // Clears anything _RemoveItem did not remove from the list.
            item.Children.Clear();
            // 创建程序树程序段子结点
            foreach (var network in ldmodel.Children)
                CreateItem(item, QuickTreeViewInfo.Types.Network, QuickTreeViewInfo.Flags.CreateNetworkBefore | QuickTreeViewInfo.Flags.CreateNetworkAfter | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.Config, network, iscritical: false);
        }
        /// <summary>
        /// 重构一个结点
        /// </summary>
        /// <param name="item"> 结点 </param>
        /// <param name="fbmodel"> 函数块模型 </param>
        public void Rebuild(QuickTreeViewInfo item, FuncBlockModel fbmodel)
        {
            // Replaces the children of a function-block node with one node per function in the
            // block.
            item.RelativeObject = fbmodel;
            // 创建函数块函数子结点
            foreach (var child in item.Children.ToArray())
                _RemoveItem(child);
            // Funcs is read once here; Count and the loop below both read this same sequence.
            var funcs = fbmodel.Funcs;
            var num = funcs.Count();
            // An empty block gets one placeholder Const node with the no-function text.
            // InvokeDoubleClick sends a double-click on this placeholder to the block itself.
            if (num == 0)
                CreateItem(item, QuickTreeViewInfo.Types.Const, QuickTreeViewInfo.Flags.Empty, Properties.Resources.PTV_No_Function);
            foreach (var func in funcs)
                CreateItem(item, QuickTreeViewInfo.Types.Func, QuickTreeViewInfo.Flags.Empty, func, iscritical: false);
        }
        /// <summary>
        /// 重构一个结点
        /// </summary>
        /// <param name="item"> 结点 </param>
        /// <param name="mtmodel"> modbus表单 </param>
        public void Rebuild(QuickTreeViewInfo item, ModbusTableModel mtmodel)
        {
            // Replaces the children of the Modbus table node with one node per Modbus model; these
            // children can be renamed, cut, copied and removed.
            item.RelativeObject = mtmodel;
            foreach (var child in item.Children.ToArray())
                _RemoveItem(child);
            foreach (var modbus in mtmodel.Children)
            {
                CreateItem(item, QuickTreeViewInfo.Types.Modbus, QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Remove, modbus, iscritical: false);
            }
        }

        /// <summary>
        /// 添加一个新子程序
        /// </summary>
        public void AddNewSubRoutines()
        {
            // Picks the folder a new subroutine will be placed in; Handle reads newparent when the
            // diagram is added and then clears it.
            newparent = (LB_Main.SelectedItem is QuickTreeViewInfo ? (QuickTreeViewInfo)LB_Main.SelectedItem : QTVI_SubRoutines);
            // A selection that is not a routine folder, such as a routine or network, falls back
            // to the subroutine folder.
            if (newparent.Type != QuickTreeViewInfo.Types.RoutineFolder)
                newparent = QTVI_SubRoutines;
            // The dialog is expected to end with the new diagram being added to the project, which
            // Handle then places under newparent.
            IFParent.ShowCreateSubRoutineDialog();
        }
        /// <summary>
        /// 添加一个新函数块
        /// </summary>
        public void AddNewFuncBlock()
        {
            // Same target selection as for subroutines, for function-block folders.
            newparent = (LB_Main.SelectedItem is QuickTreeViewInfo ? (QuickTreeViewInfo)LB_Main.SelectedItem : QTVI_FuncBlocks);
            if (newparent.Type != QuickTreeViewInfo.Types.FuncBlockFolder)
                newparent = QTVI_FuncBlocks;
            IFParent.ShowCreateFuncBlockDialog();
        }

        /// <summary>
        /// Opens the Modbus table in the same way as a double-click on its node, then starts its
        /// dialog at index 0.
        /// </summary>
        public void AddNewModbus()
        {
            InvokeDoubleClick(QTVI_Modbus);
            Project.Modbus.View.InitializeDialog(0);
        }
        /// <summary>
        /// 重置整个树
        /// </summary>
        public void Reset()
        {
            // Copies the breadth-first list first, because disposing nodes while the lazy walk is
            // still running would change the children it enumerates.
            foreach (var item in AllItems.ToArray())
                DisposeItem(item);
            // With root null, Items and AllItems return nothing until ReinitializeComponent runs
            // again.
            root = null;
        }
        /// <summary>
        /// 清理结点
        /// </summary>
        /// <param name="item"> 准备清理的结点 </param>
        private void DisposeItem(QuickTreeViewInfo item)
        {
            // Only disposal; detaching from the parent is done by _RemoveItem.
            item.Dispose();
        }
        /// <summary>
        /// 删除结点
        /// </summary>
        /// <param name="item"> 结点 </param>
        public void RemoveItem(QuickTreeViewInfo item)
        {
            // Deletes the object behind a node. A null node or one already disposed is ignored, so
            // removing the same node twice has no further effect.
            if (item == null || item.IsDisposed) return;

            // For a diagram, the model leaves the project here. The node itself is detached by
            // Handle's routine branch, which looks up QTVItem for each removed diagram.
            if (item.RelativeObject is LadderDiagramModel)
            {
                var ldmodel = (LadderDiagramModel)item.RelativeObject;
                Project.Diagrams.Remove(ldmodel);
            }
            else if (item.RelativeObject is FuncBlockModel)
            {
                var fbmodel = (FuncBlockModel)item.RelativeObject;
                Project.FuncBlocks.Remove(fbmodel);
            }
            else if (item.RelativeObject is ModbusModel)
            {
                var mmodel = (ModbusModel)item.RelativeObject;
                mmodel.Parent.Children.Remove(mmodel);
            }
            else if (item.RelativeObject is LadderNetworkModel)
            {
                var ntmodel = (LadderNetworkModel)item.RelativeObject;
                var ldmodel = ntmodel.Parent;
                // A network is removed only when it and its diagram are still alive; the diagram's
                // network change then rebuilds its node in Handle.
                if (ldmodel != null && !ntmodel.IsDisposed && !ldmodel.IsDisposed) ldmodel.RemoveN(ntmodel.ID, ntmodel);
            }
            else _RemoveItem(item);
        }
        /// <summary>
        /// 清理 | 删除结点
        /// </summary>
        /// <param name="item"> 准备清理 | 删除的结点 </param>
        private void _RemoveItem(QuickTreeViewInfo item)
        {
            // Detaches a node and disposes it together with its subtree. Skipping disposed nodes
            // makes repeated calls harmless.
            if (item == null || item.IsDisposed) return;
            // Children go through RemoveItem, so the routines and function blocks inside a removed
            // folder are removed from the project too, not only from the tree.
            foreach (var child in item.Children.ToArray())
                RemoveItem(child);
            // Detaching comes before disposal.
            if (item.Parent != null) item.Parent.Children.Remove(item);
            DisposeItem(item);
        }
        /// <summary>
        /// 导入一个函数块文件夹
        /// </summary>
        /// <param name="item"> 函数块结点 </param>
        /// <param name="filepath"> 文件路径 </param>
        private void _ImportFuncBlockFolder(QuickTreeViewInfo item, string filepath)
        {
            // A path that is not a directory is imported as a single file when it exists, and
            // ignored when it does not.
            if (!Directory.Exists(filepath))
            {
                if (File.Exists(filepath)) _ImportFuncBlock(item, filepath);
                return;
            }
            // 文件导入
            foreach (var i in Directory.EnumerateFiles(filepath))
            {
                // Path.GetExtension keeps the leading dot, which is how FuncBlockExtensions stores
                // its entries.
                var ext = Path.GetExtension(i);
                // Each file becomes a function block placed in item through importingitem.
                if (FuncBlockExtensions.Contains(ext)) _ImportFuncBlock(item, i);
            }
            // 文件夹导入
            foreach (var i in Directory.EnumerateDirectories(filepath))
            {
                // Each subdirectory becomes an ordered child folder named after the directory,
                // with its name string as relative object, and is filled recursively.
                var itemnew = CreateItem(item, item.Type, item.Flag | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove, Path.GetFileName(i), iscritical: false, isorder: true);
                _ImportFuncBlockFolder(itemnew, i);
            }
        }
        /// <summary>
        /// 导入多个函数块
        /// </summary>
        /// <param name="item"> 函数块结点 </param>
        /// <param name="filepaths"> 函数块文件路径集合 </param>
        private void _ImportFuncBlock(QuickTreeViewInfo item, string[] filepaths)
        {
            // Imports the files one after another into the same node.
            foreach (var path in filepaths) _ImportFuncBlock(item, path);
        }
        /// <summary>
        /// 导入函数块
        /// </summary>
        /// <param name="item"> 函数块结点 </param>
        /// <param name="filepath"> 文件路径 </param>
        private void _ImportFuncBlock(QuickTreeViewInfo item, string filepath)
        {
            // Handle reads importingitem to choose the parent for the function block added below,
            // so it must be set before Project.FuncBlocks.Add.
            importingitem = item;
            // The whole file is read as the block's code, and its name without extension becomes
            // the block name.
            var reader = new StreamReader(filepath);
            var name = Path.GetFileNameWithoutExtension(filepath);
            var code = reader.ReadToEnd();
            reader.Close();
            try
            {
                // The FuncBlockModel constructor throws when it cannot use the code; that skips
                // the Add, so nothing is added for this file.
                var fbmodel = new FuncBlockModel(Project, name, code, false);
                Project.FuncBlocks.Add(fbmodel);
            }
            catch (Exception)
            {
                // Reports the failed file by name in Chinese or English depending on the culture,
                // and the import goes on with the next file.
                LocalizedMessageBox.Show(App.CultureIsZH_CN() ? string.Format("{0:s}不是PLC能够支持的函数块代码，无法进行导入。", name) : string.Format("{0:s} is not a funcblock code supported by PLC, which cannot import it.", name), LocalizedMessageIcon.Error, ifparent.WNDMain, false);
            }
            // Reset so later additions outside an import fall back to the default folder.
            importingitem = null;
        }
        /// <summary>
        /// 导出函数块文件夹
        /// </summary>
        /// <param name="item"> 函数块文件夹结点 </param>
        /// <param name="filepath"> 文件夹路径 </param>
        private void _ExportFuncBlockFolder(QuickTreeViewInfo item, string filepath)
        {
            // Writes a function-block folder to disk as a directory with the same text, containing
            // its blocks as .c files and its subfolders as subdirectories.
            var pathnew = string.Format("{0:s}\\{1:s}", filepath, item.Text);
            // When the directory already exists the name gets a number, starting at 0. Example: if
            // "Lib" exists the folder goes to "Lib_0", and if that exists too, to "Lib_1".
            int i = 0;
            while (Directory.Exists(pathnew)) pathnew = string.Format("{0:s}\\{1:s}_{2:d}", filepath, item.Text, i++);
            // Children of other types, such as placeholders, are skipped by the switch below.
            Directory.CreateDirectory(pathnew);
            foreach (var child in item.Children)
                switch (child.Type)
                {
                case QuickTreeViewInfo.Types.FuncBlockFolder:
                    _ExportFuncBlockFolder(child, pathnew);
                    break;
                case QuickTreeViewInfo.Types.FuncBlock:
                    var fbmodel = (FuncBlockModel)child.RelativeObject;
                    // Library blocks are not exported, and each file is named after the block's
                    // Name.
                    if (!fbmodel.IsLibrary) _ExportFuncBlock(child, string.Format("{0:s}\\{1:s}.c", pathnew, fbmodel.Name));
                    break;
                }
        }
        /// <summary>
        /// 导出函数块
        /// </summary>
        /// <param name="item"> 函数块结点 </param>
        /// <param name="filepath"> 文件路径 </param>
        private void _ExportFuncBlock(QuickTreeViewInfo item, string filepath)
        {
            var fbmodel = (FuncBlockModel)item.RelativeObject;
            // If the block is open in an editor, the editor's text is copied into the model first,
            // so the exported file holds what is on screen.
            if (fbmodel.View != null) fbmodel.Code = fbmodel.View.Code;
            var writer = new StreamWriter(filepath);
            writer.Write(fbmodel.Code);
            writer.Close();
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="header"> 项目文件头 </param>
        public void Save(ProjectHeader header)
        {
            // Only project headers of the 2.2.46 layout or a derived one get folder data; for
            // other header types nothing is written.
            if (header is ProjectHeader_Version_2_2_46)
            {
                ProjectHeader_Version_2_2_46 prh = (ProjectHeader_Version_2_2_46)header;
                // Gathers every folder node in breadth-first order: nodes holding a
                // QuickTreeFolder, plus routine and function-block folders whose relative object
                // is something else, such as folders created by a folder import.
                List<QuickTreeViewInfo> folderitems = new List<QuickTreeViewInfo>();
                foreach (var item in AllItems)
                {
                    if (item.RelativeObject is QuickTreeFolder || item.Type == QuickTreeViewInfo.Types.RoutineFolder || item.Type == QuickTreeViewInfo.Types.FuncBlockFolder)
                        folderitems.Add(item);
                }
                // One folder header is allocated per folder, in the same order as folderitems, so
                // index i pairs a header with its node.
                var foldersheader = folderitems.Select((fd) =>
                {
                    return FileFormat.AllocHeader(FileHeaderTypes.FolderHeader, -1);
                }).ToArray();
                // The project header records how many folder headers there are and where the first
                // one is, or -1 when there are none.
                prh.dwFolderCount = foldersheader.Count();
                // Load steps from lpFolder by each header's HeaderSize, so it reads these headers
                // back as one consecutive run.
                prh.lpFolder = foldersheader.Count() > 0 ? foldersheader[0].LPHeader : -1;

                for (int i = 0; i < foldersheader.Count(); ++i)
                {
                    var folder = folderitems[i];
                    // The cast assumes AllocHeader returns headers of the 2.2.46 folder layout or
                    // a derived one.
                    FolderHeader_Version_2_2_46 folderheader = (FolderHeader_Version_2_2_46)foldersheader[i].Header;
                    if (folder.RelativeObject is QuickTreeFolder)
                    {
                        QuickTreeFolder f = (QuickTreeFolder)folder.RelativeObject;
                        // String slot 0 holds the node's dotted path and slot 1 the password; Load
                        // walks this path to find or recreate the folder.
                        FileFormat.AllocHeaderString(folderheader, 0, folder.Path);
                        FileFormat.AllocHeaderString(folderheader, 1, f.Password);
                        folderheader.dwFolderType = (int)folder.Type;
                        folderheader.dwPasswordEnable = f.PasswordEnable ? 1 : 0;
                    }
                    else
                    {
                        FileFormat.AllocHeaderString(folderheader, 0, folder.Path);
                        FileFormat.AllocHeaderString(folderheader, 1, string.Empty);
                        folderheader.dwFolderType = (int)folder.Type;
                        folderheader.dwPasswordEnable = 0;
                    }
                    // The 2.3.22 layout adds the display order of the folder's children, stored by
                    // their texts.
                    if (folderheader is FolderHeader_Version_2_3_22)
                    {
                        FolderHeader_Version_2_3_22 f22 = (FolderHeader_Version_2_3_22)folderheader;
                        // One item header per child, in current child order.
                        var subheader = folder.Children.Select((subitem) =>
                        {
                            return FileFormat.AllocHeader(FileHeaderTypes.FolderItemHeader, -1);
                        }).ToArray();
                        // lpItems is -1 when the folder has no children.
                        f22.dwItemsCount = subheader.Length;
                        f22.lpItems = subheader.FirstOrDefault()?.LPHeader ?? -1;
                        for (int j = 0; j < subheader.Length; j++)
                        {
                            if (j >= folder.Children.Count()) break;
                            var subitem = folder.Children[j];
                            var fih = (FolderItemHeader)subheader[j].Header;
                            // Type and flag are written as 0; only the child's text is used when
                            // the order is read back.
                            fih.bType = (byte)0;
                            fih.bFlag = (byte)0;
                            FileFormat.AllocHeaderString(fih, 0, subitem.Text);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 载入
        /// </summary>
        /// <param name="header"> 项目文件头 </param>
        public void Load(ProjectHeader header)
        {
            // Only 2.2.46 headers and derived ones are read. ReinitializeComponent must have run
            // first, because the fixed folders below are used as starting points.
            if (header is ProjectHeader_Version_2_2_46)
            {
                ProjectHeader_Version_2_2_46 prh = (ProjectHeader_Version_2_2_46)header;
                // Headers are read one after another starting at lpFolder, moving forward by each
                // header's own size.
                int position = prh.lpFolder;
                for (int i = 0; i < prh.dwFolderCount; ++i)
                {
                    var folderheader = (FolderHeader_Version_2_2_46)FileFormat.GetHeader(position, FileHeaderTypes.FolderHeader);
                    // The saved folder type picks the base folder; anything other than a
                    // function-block folder starts from the subroutine folder.
                    var ftype = (QuickTreeViewInfo.Types)folderheader.dwFolderType;
                    string path = FileFormat.GetString(folderheader.spPath);
                    QuickTreeViewInfo folder = null;
                    switch (ftype)
                    {
                    case QuickTreeViewInfo.Types.RoutineFolder:
                        folder = QTVI_SubRoutines; break;
                    case QuickTreeViewInfo.Types.FuncBlockFolder:
                        folder = QTVI_FuncBlocks; break;
                    default:
                        folder = QTVI_SubRoutines; break;
                    }
                    string foldername;
                    // The first three path segments are taken off, and the third is checked
                    // against the two main-routine folder names so that folder's data goes to
                    // QTVI_MainRoutineFolder.
                    foldername = PathMove(ref path);
                    foldername = PathMove(ref path);
                    foldername = PathMove(ref path);
                    // Example: for "a.b.MainRoutine" no segments remain after this, so the
                    // password and child order below apply to the main-routine folder itself.
                    switch (foldername)
                    {
                    case "主程序":
                    case "MainRoutine":
                        folder = QTVI_MainRoutineFolder;
                        break;
                    }
                    // Every remaining segment is a folder, the last one included: each is found by
                    // text or created with the same flags ReinitializeComponent uses for that
                    // type.
                    foldername = PathMove(ref path);
                    while (foldername != null)
                    {
                        var find = folder.Children.FirstOrDefault(qtvi => qtvi.Text.Equals(foldername));
                        if (find != null) folder = find;
                        else
                        {
                            switch (ftype)
                            {
                            case QuickTreeViewInfo.Types.FuncBlockFolder:
                                folder = CreateItem(folder, QuickTreeViewInfo.Types.FuncBlockFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateFuncBlock | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.CreateLadderFunc | QuickTreeViewInfo.Flags.ImportFolder | QuickTreeViewInfo.Flags.Export | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(foldername, false), iscritical: false);
                                break;
                            default:
                                folder = CreateItem(folder, QuickTreeViewInfo.Types.RoutineFolder, QuickTreeViewInfo.Flags.CreateFolder | QuickTreeViewInfo.Flags.CreateRoutine | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Paste | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.Config, new QuickTreeFolder(foldername, false), iscritical: false);
                                break;
                            }
                        }
                        foldername = PathMove(ref path);
                    }
                    // A folder created by a folder import holds only a name string; it gets a
                    // QuickTreeFolder with the same text here so it can carry the password.
                    if (!(folder.RelativeObject is QuickTreeFolder)) folder.RelativeObject = new QuickTreeFolder(folder.Text, false);
                    var f = (QuickTreeFolder)folder.RelativeObject;
                    f.Password = FileFormat.GetString(folderheader.spPassword);
                    f.PasswordEnable = folderheader.dwPasswordEnable > 0;
                    // position moves to the next header even when this one added nothing.
                    position += folderheader.HeaderSize;

                    // Restores the saved child order and leaves out no child.
                    if (folderheader is FolderHeader_Version_2_3_22)
                    {
                        var f22 = (FolderHeader_Version_2_3_22)folderheader;
                        // Children are indexed by text. Duplicate texts are renamed first so every
                        // child has its own key.
                        var itemsName = new Dictionary<string, QuickTreeViewInfo>();
                        var subitempos = f22.lpItems;
                        // Example: two children both named "A": the first keeps "A", the second
                        // becomes "A_0", or "A_1" if "A_0" is already taken. The model, folder or
                        // string behind the node gets the new name too.
                        foreach (var subitem in folder.Children)
                        {
                            int subpos = 0;
                            string subitemname = subitem.Text;
                            string subitemnamenew = string.Format("{0}_{1}", subitemname, subpos);
                            // Only the second and later duplicates are renamed.
                            if (itemsName.ContainsKey(subitemname))
                            {
                                while (itemsName.ContainsKey(subitemnamenew)) subitemnamenew = string.Format("{0}_{1}", subitemname, ++subpos);
                                subitemname = subitemnamenew;
                                if (subitem.RelativeObject is LadderDiagramModel)
                                    ((LadderDiagramModel)subitem.RelativeObject).Name = subitemnamenew;
                                else if (subitem.RelativeObject is FuncBlockModel)
                                    ((FuncBlockModel)subitem.RelativeObject).Name = subitemnamenew;
                                else if (subitem.RelativeObject is QuickTreeFolder)
                                    ((QuickTreeFolder)subitem.RelativeObject).Name = subitemnamenew;
                                else
                                    subitem.RelativeObject = subitemnamenew;
                            }
                            itemsName.Add(subitemname, subitem);
                        }
                        // Children are removed and then added back in the saved order.
                        folder.Children.Clear();
                        // A saved name with no matching child is skipped. Each match is taken off
                        // the dictionary so it is added back only once.
                        for (int j = 0; j < f22.dwItemsCount; j++)
                        {
                            FolderItemHeader fih = FileFormat.GetHeader(subitempos, FileHeaderTypes.FolderItemHeader) as FolderItemHeader;
                            var subitemname = FileFormat.GetString(fih.spName);
                            if (itemsName.ContainsKey(subitemname))
                            {
                                var subitem = itemsName[subitemname];
                                folder.Children.Add(subitem);
                                itemsName.Remove(subitemname);
                            }
                            // Item headers are read as a consecutive run starting at lpItems.
                            subitempos += fih.HeaderSize;
                        }
                        // Children the file did not mention come after the ordered ones.
                        foreach (var item in itemsName.Values)
                        {
                            folder.Children.Add(item);
                        }
                    }
                }
                // Rebuilds the visible list once all folders are loaded.
                RefreshItems();
            }
        }
        /// <summary>
        /// Collects the node and each ancestor whose folder has a password enabled, without
        /// duplicates, from the node up to the root.
        /// </summary>
        protected void _FindPasswordAncestor(QuickTreeViewInfo item, List<QuickTreeViewInfo> pswditems)
        {
            while (item != null)
            {
                if (item.RelativeObject is QuickTreeFolder &&
                    ((QuickTreeFolder)item.RelativeObject).PasswordEnable && !pswditems.Contains(item))
                    pswditems.Add(item);
                item = item.Parent;
            }
        }
        /// <summary>
        /// Collects the node and every folder below it that has a password enabled. Descent only
        /// goes through folders, and a node that is not a folder adds nothing, so a routine is
        /// covered only through its ancestors.
        /// </summary>
        protected void _FindPasswordDescent(QuickTreeViewInfo item, List<QuickTreeViewInfo> pswditems)
        {
            if (!item.IsFolder) return;
            if (item.RelativeObject is QuickTreeFolder &&
                ((QuickTreeFolder)item.RelativeObject).PasswordEnable && !pswditems.Contains(item))
                pswditems.Add(item);
            foreach (var childitem in item.Children)
                if (childitem.IsFolder)
                    _FindPasswordDescent(childitem, pswditems);
        }
        /// <summary>
        /// Asks for the password of each protected folder found, one dialog per folder, and returns
        /// false at the first dialog that fails or is cancelled. Example: dragging a routine out of
        /// protected folder A onto protected folder B asks for A and then for B.
        /// </summary>
        public bool CheckPassword(IEnumerable<QuickTreeViewInfo> items, bool fromancestor, bool fromdescent)
        {
            // A developer start code skips all password checks.
            if (App.SamDrawStartInfo?.Code == SamDrawCode.Developer) return true;
            var pswditems = new List<QuickTreeViewInfo>();
            foreach (var item in items)
            {
                if (fromancestor) _FindPasswordAncestor(item, pswditems);
                if (fromdescent) _FindPasswordDescent(item, pswditems);
            }
            foreach (var pswditem in pswditems)
            {
                var folder = (QuickTreeFolder)pswditem.RelativeObject;
                // The entered password must equal the stored one exactly; the second argument is
                // not used.
                Func<string, string, bool> checkpsw = (password, identify) => password.Equals(folder.Password);
                // Without these lines a folder password would no longer guard copy, remove,
                // export, drag or network creation on the folder's contents.
                if (!IFParent.ShowPasswordDialog(checkpsw, Properties.Resources.FolderPasswordAccess_Title, string.Format(Properties.Resources.FolderPasswordAccess_Message, folder.Name), null))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks the node's protected ancestors and, for folders, its protected descendants.
        /// </summary>
        public bool CheckPassword(QuickTreeViewInfo item) => CheckPassword(new QuickTreeViewInfo[] { item }, true, true);
        /// <summary>
        /// Receives events posted by the facade; no event changes the tree here.
        /// </summary>
        private void OnReceiveIWindowEvent(IWindow sender, IWindowEventArgs e)
        {
        }
        /// <summary>
        /// Focus given to the control is handed on to the list, so keyboard input reaches the
        /// nodes.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            LB_Main.Focus();
        }

        /// <summary>
        /// Shared context menu; Core is the node it acts on and is null while it is closed.
        /// </summary>
        private QuickTreeViewContextMenu contextmenu;                       // 右键菜单
        /// <summary>
        /// Folder chosen for the next new routine or function block. Set by AddNewSubRoutines,
        /// AddNewFuncBlock and InvokeContextMenu, and read once then cleared by Handle.
        /// </summary>
        private QuickTreeViewInfo newparent;
        /// <summary>
        /// Function-block node that receives blocks during a file import; it is set only while
        /// _ImportFuncBlock runs.
        /// </summary>
        private QuickTreeViewInfo importingitem;                            // 正在导入的结点
        /// <summary>
        /// 结点改变的处理函数
        /// </summary>
        /// <param name="sender"> 对象 </param>
        /// <param name="e"> 参数 </param>
        public void Handle(QuickTreeViewInfo sender, NotifyCollectionChangedEventArgs e, QuickTreeViewInfo.Types type)
        {
            // During a paste the pasted nodes build themselves through CreateItem(reader), so
            // reacting here too would add duplicate nodes.
            if (ispasting) return;
            QuickTreeViewInfo item = null, parent = null;
            bool renameaftercreate = false;
            // type says which collection changed: routines and function blocks update nodes under
            // their folders, while networks and Modbus rebuild the sender node.
            switch (type)
            {
            case QuickTreeViewInfo.Types.Routine:
                // For each removed diagram, the node stored in its QTVItem is detached.
                if (e.OldItems != null)
                {
                    foreach (var oldldmodel in e.OldItems)
                    {
                        item = (QuickTreeViewInfo)((LadderDiagramModel)oldldmodel).QTVItem;
                        if (item != null) _RemoveItem(item);
                    }
                }
                // Added diagrams need a node; item stays null unless the removal loop above or an
                // import already set it.
                if (e.NewItems != null)
                {
                    foreach (var newldmodel in e.NewItems)
                    {
                        var ldmodel = (LadderDiagramModel)newldmodel;
                        // Uses the folder chosen by the create request when it still exists,
                        // otherwise the subroutine folder; clearing newparent means each request
                        // places only one diagram.
                        parent = (newparent != null && !newparent.IsDisposed) ? newparent : QTVI_SubRoutines;
                        // An active import supplies the node to use for the new diagram.
                        if (importingitem != null) item = importingitem;
                        if (parent == null) parent = QTVI_SubRoutines;
                        newparent = null;
                        // 如果是新建的则创建一个不冲突的名字
                        if (ldmodel.Name.Equals("# New"))
                        {
                            renameaftercreate = true;
                            // "# New" marks a diagram just created by the dialog. It gets the
                            // localized default name, or that name followed by _0, _1 and so on,
                            // whichever is free first.
                            var name = Properties.Resources.New_Routine;
                            int i = 0;
                            // Example: when the default name and the name with _0 are both taken,
                            // the loop ends at _1.
                            while (Project.Diagrams.Where(d => d != ldmodel && d.Name.Equals(name)).Count() > 0)
                                name = string.Format("{0:s}_{1:d}", Properties.Resources.New_Routine, i++);
                            ldmodel.Name = name;
                        }
                        // A node is only created when item is still null, with the flags used for
                        // subroutines when the tree is built.
                        if (item == null) item = CreateItem(parent, QuickTreeViewInfo.Types.Routine, QuickTreeViewInfo.Flags.CreateNetwork | QuickTreeViewInfo.Flags.Import | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Config | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.RCopy, ldmodel, iscritical: false);
                        // Expands the parent so the new routine is visible.
                        parent.IsExpanded = true;
                    }
                }
                break;
            case QuickTreeViewInfo.Types.FuncBlock:
                if (e.OldItems != null)
                {
                    foreach (var oldfbmodel in e.OldItems)
                    {
                        item = (QuickTreeViewInfo)((FuncBlockModel)oldfbmodel).QTVItem;
                        if (item != null) _RemoveItem(item);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var newfbmodel in e.NewItems)
                    {
                        var fbmodel = (FuncBlockModel)newfbmodel;
                        var name = fbmodel.Name;
                        // An import's node wins over the default folder, and a create request's
                        // folder wins over both.
                        parent = (importingitem != null) ? importingitem : QTVI_FuncBlocks;
                        if (newparent != null && !newparent.IsDisposed) parent = newparent;
                        if (parent == null) parent = QTVI_FuncBlocks;
                        newparent = null;
                        // 如果是新建的则创建一个不冲突的名字
                        if (name.Equals("# New")) { renameaftercreate = true; name = Properties.Resources.New_FuncBlock; }
                        // Every added block, not only a new one, is made unique: name, then _1, _2
                        // and so on. Example: importing "Filter" when "Filter" exists gives
                        // "Filter_1".
                        var newname = name;
                        int i = 0;
                        // The block itself is left out, since it may already be in the collection.
                        while (Project.FuncBlocks.Where(d => d != fbmodel && d.Name.Equals(newname)).Count() > 0)
                            newname = string.Format("{0:s}_{1:d}", name, ++i);
                        fbmodel.Name = newname;
                        item = CreateItem(parent, QuickTreeViewInfo.Types.FuncBlock, QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Export | QuickTreeViewInfo.Flags.Remove | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Cut, fbmodel, iscritical: false);
                        parent.IsExpanded = true;
                    }
                }
                break;
            case QuickTreeViewInfo.Types.Network:
                // X 结点更新
                {
                    // A network change is reported by the routine node whose children changed, so
                    // sender holds the diagram.
                    var ldmodel = (LadderDiagramModel)sender.RelativeObject;
                    // X 如果不是在执行中，则重构
                    if (!ldmodel.IsExecuting && !ldmodel.Inst.IsBlockCreating) Rebuild(sender, ldmodel);
                }
                break;
            case QuickTreeViewInfo.Types.Modbus:
                // Any Modbus change rebuilds the children of the Modbus table node.
                Rebuild(sender, (ModbusTableModel)sender.RelativeObject);
                break;
            }
            // X 树更新
            RefreshItems(false);
            // A routine or block created from the dialog is selected and opened for renaming right
            // away.
            if (renameaftercreate)
            {
                LB_Main.SelectedItem = item;
                item.RenameBegin();
            }
        }

        /// <summary>
        /// 打开右键菜单时的处理函数
        /// </summary>
        /// <param name="e"> 参数 </param>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            // No menu opens when nothing is selected or the project's ladder mode is not Normal.
            if (LB_Main.SelectedItem == null || IFParent.MDProj.LadderMode != LadderModes.Normal)
            {
                contextmenu.Core = null;
                e.Handled = true;
                return;
            }
            var item = (QuickTreeViewInfo)LB_Main.SelectedItem;
            contextmenu.Core = item;
            // Nodes with the Empty flag have no menu entries, so marking the event handled keeps
            // the menu closed for them.
            e.Handled = (item.Flag == QuickTreeViewInfo.Flags.Empty);
        }
        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            base.OnContextMenuClosing(e);
            // Releases the menu's node so the menu does not keep acting on it.
            contextmenu.Core = null;
        }

        /// <summary>
        /// Action held back from mouse-down to mouse-up when an already selected node in a
        /// multi-selection is clicked, so the selection survives long enough to be dragged.
        /// </summary>
        private enum WaitForMouseUpToDo { None, Select, Expand }                // 当鼠标弹起时要做的事
        /// <summary>
        /// 双击的处理函数
        /// </summary>
        /// <param name="item"> 双击的结点 </param>
        public void InvokeDoubleClick(QuickTreeViewInfo item)
        {
            // A double-click on a function block's placeholder node counts as a double-click on
            // the block itself.
            if (item.Type == QuickTreeViewInfo.Types.Const && item.Parent?.Type == QuickTreeViewInfo.Types.FuncBlock)
                item = item.Parent;
            // 传输参数
            var eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.ItemDoubleClick, item.RelativeObject, item);
            // The host receives the node and its object first, and can open an editor for it.
            Post(this, eventtmp);

            // Folder-like nodes also expand or collapse, and the list is rebuilt to show the
            // change.
            switch (item.Type)
            {
            case QuickTreeViewInfo.Types.NetworkFolder:
            case QuickTreeViewInfo.Types.RoutineFolder:
            case QuickTreeViewInfo.Types.FuncBlockFolder:
            case QuickTreeViewInfo.Types.ModbusFolder:
            case QuickTreeViewInfo.Types.Ladders:
                item.IsExpanded = !item.IsExpanded;
                RefreshItems();
                break;
            }
        }
        /// <summary>
        /// 右键菜单结点按钮按下的处理函数
        /// </summary>
        /// <param name="item"> 右键菜单对应结点 </param>
        /// <param name="flag"> 按下的右键菜单结点的属性 </param>
        public void InvokeContextMenu(QuickTreeViewInfo item, QuickTreeViewInfo.Flags flag, bool password = true)
        {
            // Copy, remove, ladder-function creation, network insertion and export need every
            // protected folder above or inside the selection to be unlocked first. Cut reaches
            // this check through its Copy call.
            if (password)
                switch (flag)
                {
                case QuickTreeViewInfo.Flags.Copy:
                case QuickTreeViewInfo.Flags.Remove:
                case QuickTreeViewInfo.Flags.CreateLadderFunc:
                case QuickTreeViewInfo.Flags.CreateNetworkBefore:
                case QuickTreeViewInfo.Flags.CreateNetworkAfter:
                case QuickTreeViewInfo.Flags.Export:
                    if (!CheckPassword(LB_Main.SelectedItems.Cast<QuickTreeViewInfo>(), true, true))
                        return;
                    break;
                }

            // Set only when a folder is created; such a folder opens for renaming at the end.
            QuickTreeViewInfo newitem = null;
            ProjectTreeViewEventArgs eventtmp = null;
            LadderDiagramModel ldmodel = null;
            LadderNetworkModel ntmodel = null;
            // 进入加载界面
            LoadingWindowHandle loadinghandle = null;
            // Each case serves one menu flag. Most change the model or post an event and leave the
            // tree update to Handle or Rebuild.
            switch (flag)
            {
            case QuickTreeViewInfo.Flags.CreateFolder:
                // 创建文件夹
                var newname = Properties.Resources.New_Folder;
                // Picks the first free name among the localized folder name, then that name with
                // _0, _1 and so on, among the node's children.
                int i = 0;
                while (item.Children.FirstOrDefault(e => e.Text.Equals(newname)) != null)
                    newname = string.Format("{0:s}_{1:d}", Properties.Resources.New_Folder, i++);
                // ---- 创建子结点 ----
                newitem = CreateItem(item, item.Type, item.Flag | QuickTreeViewInfo.Flags.Cut | QuickTreeViewInfo.Flags.Copy | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove, new QuickTreeFolder(newname, false), iscritical: false, isorder: true);
                // ----
                item.IsExpanded = true;
                RefreshItems();
                LB_Main.UnselectAll();
                LB_Main.SelectedItem = newitem;
                break;
            // The selected folder becomes the target of the next new subroutine.
            case QuickTreeViewInfo.Flags.CreateRoutine:
                // 创建子程序
                newparent = item;
                IFParent.ShowCreateSubRoutineDialog();
                break;
            case QuickTreeViewInfo.Flags.CreateFuncBlock:
                // 创建函数块
                newparent = item;
                IFParent.ShowCreateFuncBlockDialog();
                break;
            // Adds a network at the end of the diagram, at index NetworkCount.
            case QuickTreeViewInfo.Flags.CreateNetwork:
                // 创建程序段
                ldmodel = (LadderDiagramModel)item.RelativeObject;
                // Network changes come back through Handle, which rebuilds the routine's nodes.
                ldmodel.AddN(ldmodel.NetworkCount, null);
                break;
            case QuickTreeViewInfo.Flags.CreateNetworkBefore:
                // 在上方创建程序段
                ntmodel = (LadderNetworkModel)item.RelativeObject;
                ldmodel = ntmodel.Parent;
                // Inserting at the network's own ID pushes it down by one; for ID 2 the new
                // network takes index 2.
                ldmodel.AddN(ntmodel.ID, null);
                break;
            case QuickTreeViewInfo.Flags.CreateNetworkAfter:
                // 在下方创建程序段
                ntmodel = (LadderNetworkModel)item.RelativeObject;
                ldmodel = ntmodel.Parent;
                // For ID 2 the new network takes index 3, right after the clicked one.
                ldmodel.AddN(ntmodel.ID + 1, null);
                break;
            // Opens the Modbus table as a double-click would, then starts its dialog at index 0.
            case QuickTreeViewInfo.Flags.CreateModbus:
                InvokeDoubleClick(item);
                ((ModbusTableModel)item.RelativeObject).View.InitializeDialog(0);
                break;
            // A folder with a password enabled posts a ChangePassword event instead of starting an
            // inline rename.
            case QuickTreeViewInfo.Flags.Rename:
                // 结点重命名
                if (item.RelativeObject is QuickTreeFolder &&
                    ((QuickTreeFolder)item.RelativeObject).PasswordEnable)
                {
                    eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.ChangePassword, item.RelativeObject, item);
                    Post(this, eventtmp);
                }
                else
                    item.Rename();
                break;
            // Config posts the same ChangePassword event type, for any node.
            case QuickTreeViewInfo.Flags.Config:
                // 传输参数
                eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.ChangePassword, item.RelativeObject, item);
                Post(this, eventtmp);
                break;
            // Networks are removed at once without confirmation; other nodes need confirmation and
            // must not be critical.
            case QuickTreeViewInfo.Flags.Remove:
                // 结点移除
                if (item.RelativeObject is LadderNetworkModel)
                {
                    // The whole selection is read here, not the top-level filtered one.
                    var selection = LB_Main.SelectedItems.Cast<QuickTreeViewInfo>().ToArray();
                    // Networks of a uniform selection are grouped by their diagram, and each
                    // diagram removes its group in one ReplaceN call with nothing put in its
                    // place.
                    if (_IsSameType(selection))
                    {
                        var handles = selection.Select(s => (LadderNetworkModel)s.RelativeObject);
                        // Keyed by diagram so that networks from several routines can be removed
                        // in one action.
                        var ldmodels = new Dictionary<LadderDiagramModel, List<LadderNetworkModel>>();
                        foreach (var handle in handles)
                        {
                            ldmodel = handle.Parent;
                            if (!ldmodels.ContainsKey(ldmodel))
                                ldmodels.Add(ldmodel, new List<LadderNetworkModel> { handle });
                            else ldmodels[ldmodel].Add(handle);
                        }
                        // delete
                        foreach (var kvp in ldmodels)
                            kvp.Key.ReplaceN(kvp.Value, new LadderNetworkModel[] { });
                    }
                    else
                        RemoveItem(item);
                }
                else if (!item.IsCritical)
                {
                    // password is false when called from Cut, which skips the confirmation,
                    // because the user asked to move the items rather than delete them.
                    var result = LocalizedMessageResult.OK;
                    // Nothing is removed unless the user presses OK.
                    if (password) result = LocalizedMessageBox.Show(Properties.Resources.Message_Delete, Properties.Resources.Important, LocalizedMessageButton.OKCancel, LocalizedMessageIcon.Warning, ifparent.WNDMain);
                    if (result == LocalizedMessageResult.OK)
                    {
                        // Only top-level selected nodes are removed, as removing a folder already
                        // removes everything in it.
                        var selection = GetSelectedItems().ToArray();
                        if (_IsSameType(selection))
                        {
                            foreach (var item1 in selection)
                                RemoveItem(item1);
                        }
                        else
                            RemoveItem(item);
                        RefreshItems(false);
                    }
                }
                break;
            // Copies the top-level selection when it can be copied as a group, otherwise only the
            // clicked node when it can be copied alone; if neither can, nothing is copied.
            case QuickTreeViewInfo.Flags.Copy:
                // 结点复制
                // X 写入剪贴板
                var seldata = GetSelectedItems().ToArray();
                // _CanCopy allows critical nodes such as the main routine in the routine and
                // function-block groups.
                if (_CanCopy(seldata))
                    LocalizedClipboard.Copy(seldata);
                else if (_CanCopy(new QuickTreeViewInfo[] { item })) LocalizedClipboard.Copy(new QuickTreeViewInfo[] { item });
                break;
            // Cut is a copy followed by a remove, in that order so the clipboard holds the items
            // before they are deleted.
            case QuickTreeViewInfo.Flags.Cut:
                // 结点剪切
                InvokeContextMenu(item, QuickTreeViewInfo.Flags.Copy);
                // The second call passes false, so it shows no password prompt and no delete
                // confirmation.
                InvokeContextMenu(item, QuickTreeViewInfo.Flags.Remove, false);
                break;
            // Reads the tree clipboard data: a version int, and for version 3 three more ints, the
            // second of which picks how the rest is read.
            case QuickTreeViewInfo.Flags.Paste:
                // 结点粘贴
                // X 读剪贴板
                var reader = LocalizedClipboard.GetBinaryReader("SolmeLin_Clipboard_TreeView");
                // A clipboard of any other version is ignored.
                var version = reader.ReadInt32();
                if (version == 3)
                {
                    var varsize = reader.ReadInt32();
                    var fmt = reader.ReadInt32();
                    var nouse = reader.ReadInt32();
                    // This format holds networks, which are renumbered consecutively from their
                    // insertion point and added to a diagram in one ReplaceN call.
                    if (fmt == 6)
                    {
                        var data = LocalizedClipboard.Paste(item);
                        if (data is LocalizedClipboardData_TreeItems)
                        {
                            var data1 = (LocalizedClipboardData_TreeItems)data;
                            int i1 = 0;
                            // Nodes of other types ignore network data.
                            switch (item.Type)
                            {
                            case QuickTreeViewInfo.Types.Routine:
                                ldmodel = (LadderDiagramModel)item.RelativeObject;
                                foreach (var n in data1.Networks)
                                    n.ID = i1++;
                                // On a routine node the networks get IDs from 0, so they go in at
                                // the top of the diagram.
                                ldmodel.ReplaceN(new LadderNetworkModel[] { }, data1.Networks);
                                break;
                            case QuickTreeViewInfo.Types.Network:
                                ntmodel = (LadderNetworkModel)item.RelativeObject;
                                ldmodel = ntmodel.Parent;
                                // On a network node they follow the clicked network. Example:
                                // pasting three networks after ID 4 gives IDs 5, 6 and 7.
                                i1 = ntmodel.ID + 1;
                                foreach (var n in data1.Networks)
                                    n.ID = i1++;
                                ldmodel.ReplaceN(new LadderNetworkModel[] { }, data1.Networks);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For tree items the stream holds a count, then one saved node per count,
                        // each built under item by CreateItem(reader). Handle stays out meanwhile.
                        ispasting = true;
                        var num = reader.ReadInt32();
                        while (num-- > 0) CreateItem(item, reader);
                        ispasting = false;
                    }
                    // A paste that removed the target node leaves it disposed, so it is not
                    // expanded then.
                    if (!item.IsDisposed) item.IsExpanded = true;
                    RefreshItems();
                }
                break;
            // Imports one or more code files as function blocks into this node.
            case QuickTreeViewInfo.Flags.Import:
                // 结点导入
                // X 创建一个打开文件对话框
                var dialog1 = new OpenFileDialog();
                dialog1.Filter = "c文件|*.c|头文件|*.h|c++文件|*.cpp|txt文件|*.txt";
                dialog1.Multiselect = true;
                if (dialog1.ShowDialog() == true)
                {
                    // X 进入加载界面
                    loadinghandle = new LoadingWindowHandle(Properties.Resources.FuncBlockImporting);
                    loadinghandle.Start();
                    // Dispatcher.Invoke at Background priority from the UI thread lets
                    // higher-priority work queued before it, such as rendering, be processed
                    // before the import runs and blocks.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)(() =>
                    {
                        _ImportFuncBlock(item, dialog1.FileNames);
                        // X 退出加载界面
                        loadinghandle?.Abort();
                        loadinghandle = null;
                    }));
                }
                break;
            // Imports a chosen directory as a new ordered child folder of this node, with
            // subdirectories becoming folders and matching files becoming blocks.
            case QuickTreeViewInfo.Flags.ImportFolder:
                // 文件夹导入
                using (var dialog2 = new System.Windows.Forms.FolderBrowserDialog())
                {
                    var result = dialog2.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
                    {
                        loadinghandle = new LoadingWindowHandle(Properties.Resources.FuncBlockImporting);
                        loadinghandle.Start();
                        var name = Path.GetFileName(dialog2.SelectedPath);
                        int i1 = 0;
                        // When the directory name is taken, the folder gets the localized
                        // new-folder name followed by _0, _1 and so on, not the directory name.
                        while (item.Children.FirstOrDefault(e => e.Text.Equals(name)) != null)
                            name = string.Format("{0:s}_{1:d}", Properties.Resources.New_Folder, i1++);
                        // The folder gets the clicked node's type and flags plus rename and
                        // remove, with a plain name string as relative object.
                        var newitem2 = CreateItem(item, item.Type, item.Flag | QuickTreeViewInfo.Flags.Rename | QuickTreeViewInfo.Flags.Remove, name, iscritical: false, isorder: true);
                        _ImportFuncBlockFolder(newitem2, dialog2.SelectedPath);
                        RefreshItems();
                        loadinghandle?.Abort();
                        loadinghandle = null;
                    }
                }
                break;
            // Exports function blocks and their folders to the file system.
            case QuickTreeViewInfo.Flags.Export:
                // 结点导出
                var seldata1 = GetSelectedItems().ToArray();
                // A uniform top-level selection is exported into one chosen directory: folders as
                // directories and blocks as files named after the node text.
                if (_IsSameType(seldata1))
                {
                    using (var dialog3 = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        var result = dialog3.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
                        {
                            loadinghandle = new LoadingWindowHandle(Properties.Resources.FuncBlockExporting);
                            loadinghandle.Start();
                            foreach (var item1 in seldata1)
                                switch (item1.Type)
                                {
                                case QuickTreeViewInfo.Types.FuncBlockFolder:
                                    _ExportFuncBlockFolder(item1, dialog3.SelectedPath);
                                    break;
                                case QuickTreeViewInfo.Types.FuncBlock:
                                    _ExportFuncBlock(item1, string.Format("{0:s}\\{1:s}.c", dialog3.SelectedPath, item1.Text));
                                    break;
                                }
                            loadinghandle?.Abort();
                            loadinghandle = null;
                        }
                    }
                }
                else
                {
                    // A mixed selection exports only the clicked node, a folder into a chosen
                    // directory or a block into a chosen file.
                    switch (item.Type)
                    {
                    case QuickTreeViewInfo.Types.FuncBlockFolder:
                        using (var dialog3 = new System.Windows.Forms.FolderBrowserDialog())
                        {
                            var result = dialog3.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
                            {
                                loadinghandle = new LoadingWindowHandle(Properties.Resources.FuncBlockExporting);
                                loadinghandle?.Start();
                                _ExportFuncBlockFolder(item, dialog3.SelectedPath);
                                loadinghandle?.Abort();
                                loadinghandle = null;
                            }
                        }
                        break;
                    // A single block is saved through a save dialog limited to .c files.
                    case QuickTreeViewInfo.Types.FuncBlock:
                        var dialog2 = new SaveFileDialog();
                        dialog2.Filter = "c文件|*.c";
                        if (dialog2.ShowDialog() == true)
                        {
                            loadinghandle = new LoadingWindowHandle(Properties.Resources.FuncBlockExporting);
                            loadinghandle?.Start();
                            _ExportFuncBlock(item, dialog2.FileName);
                            loadinghandle?.Abort();
                            loadinghandle = null;
                        }
                        break;
                    }
                }
                break;
            // The cases below only post an event with the node and its object; the host carries
            // out the action.
            case QuickTreeViewInfo.Flags.CreateParamsFunc:
                // 创建带参数的函数
                eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.CreateParamsFuncBlock, item.RelativeObject, item);
                Post(this, eventtmp);
                break;
            case QuickTreeViewInfo.Flags.CreateLadderFunc:
                // 创建梯形图功能块
                eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.CreateLadderFuncBlock, item.RelativeObject, item);
                Post(this, eventtmp);
                break;
            case QuickTreeViewInfo.Flags.Property:
                // 项目属性
                eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.Property, item.RelativeObject, item);
                Post(this, eventtmp);
                break;
            case QuickTreeViewInfo.Flags.Convert:
                // 系统变量替换
                eventtmp = new ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes.Convert, item.RelativeObject, item);
                Post(this, eventtmp);
                break;
            }
            // A folder just created opens for renaming so the user can type its name at once.
            if (newitem != null)
                newitem.RenameBegin();
        }
        /// <summary>
        /// 重命名的处理函数
        /// </summary>
        /// <param name="item"> 重命名的结点 </param>
        /// <param name="newname"> 新名字 </param>
        public void InvokeRenamed(QuickTreeViewInfo item, string newname)
        {
            // X 如果是重复的名字则取消重命名
            QuickTreeViewInfo parent = item.Parent;
            // An empty name keeps the rename open and shows the required-name message through
            // Rename.
            if (newname.Equals(string.Empty))
            {
                item.Rename(Properties.Resources.Message_Name_Needed);
                return;
            }
            // Names with '#' or '@' are refused, and the message quotes the first such character
            // found.
            for (int i = 0; i < newname.Length; ++i)
                switch (newname[i])
                {
                case '#':
                case '@':
                    item.Rename(string.Format("{0}{1}", Properties.Resources.Message_illegal_Char, newname[i]));
                    return;
                }
            // No two siblings may share a text.
            foreach (var e in parent.Children)
            {
                if (e != item && e.Text.Equals(newname))
                {
                    item.Rename(string.Format("{0} {1:s}。", Properties.Resources.Message_Fold_File_Exist, newname));
                    return;
                }
            }
            // Diagram names must also be unique across the whole project, not only within the
            // folder.
            if (item.RelativeObject is LadderDiagramModel)
            {
                var ldmodel = (LadderDiagramModel)item.RelativeObject;
                // Only here is the rename closed and the name set on the model; the node takes its
                // text from the model.
                foreach (var ldm in ldmodel.Parent.Diagrams)
                {
                    if (ldm != ldmodel && ldm.Name.Equals(newname))
                    {
                        item.Rename(string.Format("{0} {1:s}。", Properties.Resources.Message_Subroutine_Exist, newname));
                        return;
                    }
                }
                item.RenameClose();
                ldmodel.Name = newname;
                return;
            }
            if (item.RelativeObject is FuncBlockModel)
            {
                var fbmodel = (FuncBlockModel)item.RelativeObject;
                foreach (var fbm in fbmodel.Parent.FuncBlocks)
                {
                    if (fbm != fbmodel && fbm.Name.Equals(newname))
                    {
                        item.Rename(string.Format("{0} {1:s}。", Properties.Resources.Message_Funcblock_Exist, newname));
                        return;
                    }
                }
                item.RenameClose();
                fbmodel.Name = newname;
                return;
            }
            // Modbus names must be unique within the model's parent collection.
            if (item.RelativeObject is ModbusModel)
            {
                var mmodel = (ModbusModel)item.RelativeObject;
                foreach (var mm in mmodel.Parent.Children)
                {
                    if (mm != mmodel && mm.Name.Equals(newname))
                    {
                        item.Rename(string.Format("{0} {1:s}。", Properties.Resources.Message_Funcblock_Exist, newname));
                        return;
                    }
                }
                item.RenameClose();
                mmodel.Name = newname;
                return;
            }
            // A folder's name is stored in its QuickTreeFolder, so only the sibling check applies.
            if (item.RelativeObject is QuickTreeFolder)
            {
                var qtf = (QuickTreeFolder)item.RelativeObject;
                item.RenameClose();
                qtf.Name = newname;
                return;
            }
            // Nodes that show a plain string get the new string as their relative object.
            if (item.RelativeObject is string)
            {
                item.RenameClose();
                item.RelativeObject = newname;
                return;
            }
            // Any other object just ends the rename without changes.
            item.RenameClose();
        }
        /// <summary>
        /// True only while InvokeContextMenu rebuilds pasted nodes; Handle returns at once while it
        /// is set.
        /// </summary>
        private bool ispasting;                                             // 是不是正在粘贴

        /// <summary>
        /// Nodes being dragged, in display order; null when no drag is running.
        /// </summary>
        private QuickTreeViewInfo[] dragitems;
        /// <summary>
        /// 拖动的结点
        /// </summary>
        public QuickTreeViewInfo[] DragItems
        {
            get { return dragitems; }
            // Setting a non-null value starts a drag and returns only when the drop finishes.
            // OnDrop sets null again at the end.
            set
            {
                // Null just clears the drag state and skips all the checks below.
                if (value == null) { dragitems = null; return; }
                // No drag starts while a node is being renamed or when the project's ladder mode
                // is not Normal.
                if (QuickTreeViewInfo.HasRenaming) return;
                if (ifparent.VMDProj.LadderMode != LadderModes.Normal) return;
                // A mixed selection cannot be dragged, which also refuses empty arrays and
                // critical nodes.
                if (!_IsSameType(value)) return;
                // A drag cancels a select or expand that was waiting for the mouse to come up.
                waitformouseup = WaitForMouseUpToDo.None;
                dragitems = value;
                // Sorting by ID keeps the dragged nodes in display order, which OnDrop keeps when
                // inserting them.
                Array.Sort(dragitems, (i1, i2) => i1.ID.CompareTo(i2.ID));
                // DragDrop.DoDragDrop blocks until the drop or cancel, with the nodes as data and
                // Move as the only effect.
                DragDrop.DoDragDrop(this, dragitems, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Node currently under the pointer during a drag; its IsDragOver shows whether a drop
        /// there is allowed.
        /// </summary>
        private QuickTreeViewInfo dropitem;
        /// <summary>
        /// 放置的结点
        /// </summary>
        public QuickTreeViewInfo DropItem
        {
            get { return dropitem; }
            set
            {
                // Only a change of target does work, so repeated DragOver events over one node
                // cost nothing.
                if (dropitem == value) return;
                // The highlight on the previous target is cleared first.
                if (dropitem != null) dropitem.IsDragOver = false;
                dropitem = value;
                // With no drag running, the target is recorded but not judged.
                if (dragitems == null) return;
                if (dropitem != null)
                {
                    // 判定最顶上的祖先不能是选中的，以及dragitems是否能拖动到dropitem处。
                    bool candroped = true;
                    // A drop is refused on a selected node, and on any node inside a dragged node,
                    // because a node cannot be moved into its own subtree.
                    candroped &= !dropitem.IsSelected;
                    for (var who = dropitem; candroped && who != null; who = who.Parent)
                        candroped &= !dragitems.Contains(who);
                    // The first dragged node decides what kinds of targets are allowed; the setter
                    // of DragItems already made the types uniform.
                    switch (dragitems[0].Type)
                    {
                    // Networks go onto a network (after it) or a routine (at its top).
                    case QuickTreeViewInfo.Types.Network:
                        candroped &= (dropitem.Type == QuickTreeViewInfo.Types.Network || dropitem.Type == QuickTreeViewInfo.Types.Routine);
                        break;
                    // Routines and routine folders stay among routine nodes, and function blocks
                    // among function-block nodes; other types cannot be dropped anywhere.
                    case QuickTreeViewInfo.Types.RoutineFolder:
                    case QuickTreeViewInfo.Types.Routine:
                        candroped &= (dropitem.Type == QuickTreeViewInfo.Types.RoutineFolder || dropitem.Type == QuickTreeViewInfo.Types.Routine);
                        break;
                    case QuickTreeViewInfo.Types.FuncBlockFolder:
                    case QuickTreeViewInfo.Types.FuncBlock:
                        candroped &= (dropitem.Type == QuickTreeViewInfo.Types.FuncBlockFolder || dropitem.Type == QuickTreeViewInfo.Types.FuncBlock);
                        break;
                    default:
                        candroped = false;
                        break;
                    }
                    // OnDrop acts only when this is true.
                    dropitem.IsDragOver = candroped;
                }
            }
        }
        /// <summary>
        /// Climbs the logical Parent chain from an element until a QuickTreeViewItem is found and
        /// returns its node; returns null when the element is not inside a tree row.
        /// </summary>
        private QuickTreeViewInfo _GetItem(object obj)
        {
            if (obj is FrameworkElement)
            {
                var items = (FrameworkElement)obj;
                while (!(items is QuickTreeViewItem) && items.Parent is FrameworkElement) items = (FrameworkElement)items.Parent;
                if (items is QuickTreeViewItem)
                    return ((QuickTreeViewItem)items).Info;
            }
            return null;
        }
        /// <summary>
        /// Passes mouse moves on to the base class; dragging is started in LB_Main_MouseMove.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }
        /// <summary>
        /// Updates the drop target and scrolls while dragging.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var item = _GetItem(e.OriginalSource);
            // The position is relative to this whole control, so the upper half of the window
            // shows the row above the target and the lower half the row below.
            var position = e.GetPosition(this);
            DropItem = item;
            // The target's ID indexes LB_Main.Items, which holds because IDs are display positions
            // from the last Items read.
            if (item != null)
                if (position.Y <= this.ActualHeight / 2) { if (item.ID - 1 >= 0) LB_Main.ScrollIntoView(LB_Main.Items[item.ID - 1]); }
                else { if (item.ID + 1 < LB_Main.Items.Count) LB_Main.ScrollIntoView(LB_Main.Items[item.ID + 1]); }
        }
        /// <summary>
        /// Leaving the control clears the drop target.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            DropItem = null;
            // A window that is neither floating nor docked is hidden when a drag leaves it.
            if (!IFParent.DockManager.IsFloated(this) && !IFParent.DockManager.IsDocked(this))
                IFParent.DockManager.Hide(this);
        }
        /// <summary>
        /// Moves the dragged nodes to the target. Both drag fields are cleared on every path out of
        /// this method.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // A drop on no node or on a refused node does nothing.
            if (DropItem == null || !DropItem.IsDragOver) { DragItems = null; DropItem = null; return; }
            // Protected folders around the dragged nodes, and then the target, must all be
            // unlocked.
            if (!CheckPassword(DragItems.Concat(new[] { DropItem }), true, true))
            {
                DragItems = null; DropItem = null; return;
            }
            // Networks are moved by copying: each is saved and loaded again into the target
            // diagram, and the originals are removed.
            if (DragItems[0].Type == QuickTreeViewInfo.Types.Network)
            {
                var handles = DragItems.Select(i => (LadderNetworkModel)i.RelativeObject);
                var neworders = new List<LadderNetworkModel>();
                var ldmodels = new Dictionary<LadderDiagramModel, List<LadderNetworkModel>>();
                LadderDiagramModel ldmodel_new = null;
                // A drop on a routine inserts at 0, and a drop on a network inserts right after
                // it.
                var insertpos = 0;
                switch (DropItem.Type)
                {
                case QuickTreeViewInfo.Types.Routine:
                    ldmodel_new = (LadderDiagramModel)DropItem.RelativeObject;
                    insertpos = 0;
                    break;
                case QuickTreeViewInfo.Types.Network:
                    var who = (LadderNetworkModel)DropItem.RelativeObject;
                    ldmodel_new = who.Parent;
                    // Example: dropping on network ID 5 gives insertpos 6.
                    insertpos = who.ID + 1;
                    break;
                }
                if (ldmodel_new != null)
                {
                    // Dragged networks of the same diagram that sit before the insertion point
                    // will be gone, so the point moves up by their count. Example: dropping after
                    // ID 5 with IDs 1 and 2 dragged from that diagram gives 4, and the copies get
                    // IDs 4 and 5.
                    insertpos -= handles.Where(n => n.Parent == ldmodel_new && n.ID < insertpos).Count();
                    // One stream serves every copy. It is rewound before each save and again
                    // before each load, so each copy reads only what was just written.
                    var stream = new MemoryStream();
                    var writer = new BinaryWriter(stream);
                    var reader = new BinaryReader(stream);
                    foreach (var handle in handles)
                    {
                        if (!ldmodels.ContainsKey(handle.Parent))
                            ldmodels.Add(handle.Parent, new List<LadderNetworkModel> { handle });
                        else ldmodels[handle.Parent].Add(handle);
                        // The source networks are also grouped by their diagram so each diagram
                        // removes them in one call.
                        stream.Seek(0, SeekOrigin.Begin);
                        handle.Save(writer);
                        stream.Seek(0, SeekOrigin.Begin);
                        // The copy belongs to the target diagram and takes the next insertion
                        // index.
                        var newwho = new LadderNetworkModel(ldmodel_new, reader);
                        newwho.ID = insertpos++;
                        neworders.Add(newwho);
                    }
                    // Other diagrams only lose their networks; the target diagram removes and
                    // inserts in one ReplaceN call, so its numbering is worked out once.
                    foreach (var kvp in ldmodels)
                        if (kvp.Key != ldmodel_new)
                            kvp.Key.ReplaceN(kvp.Value, new LadderNetworkModel[] { });
                    if (!ldmodels.ContainsKey(ldmodel_new))
                        ldmodel_new.ReplaceN(new LadderNetworkModel[] { }, neworders);
                    else ldmodel_new.ReplaceN(ldmodels[ldmodel_new], neworders);
                }
            }
            else
            {
                // 文件一样改名
                var renamedic = new Dictionary<QuickTreeViewInfo, List<QuickTreeViewInfo>>();
                // Map of the target's child texts, used to rename dragged items that would clash
                // in the new folder: the folder dropped on, or the parent of the node dropped on.
                var droptarget = DropItem.IsFolder ? DropItem : DropItem.Parent;
                // Children of the target must have distinct texts, since ToDictionary throws on a
                // repeated key.
                var droptexts = droptarget.Children.ToDictionary(i => i.Text);
                // Dragged nodes are grouped by their old parent so each parent removes its group
                // in one RemoveRange call before anything is added.
                foreach (var item in DragItems)
                {
                    if (!renamedic.ContainsKey(item.Parent))
                        renamedic.Add(item.Parent, new List<QuickTreeViewInfo> { item });
                    else renamedic[item.Parent].Add(item);
                }
                // Removal comes before insertion, so a node never appears in two parents.
                foreach (var kvp in renamedic) kvp.Key.RemoveRange(kvp.Value);
                // A dragged node whose Parent is not the target and whose text is already used
                // there gets name_0, name_1 and so on, whichever is free. Example: moving "Sub"
                // into a folder that has "Sub" and "Sub_0" gives "Sub_1".
                foreach (var item in DragItems)
                {
                    int num = 0;
                    string itemreallyname = item.Text;
                    string itemreallynamenew = string.Format("{0}_{1}", itemreallyname, num);
                    // The model, folder or string behind the node takes the new name, so the node
                    // shows it.
                    if (item.Parent != droptarget && droptexts.ContainsKey(itemreallyname))
                    {
                        while (droptexts.ContainsKey(itemreallynamenew)) itemreallynamenew = string.Format("{0}_{1}", itemreallyname, ++num);
                        itemreallyname = itemreallynamenew;
                        if (item.RelativeObject is LadderDiagramModel)
                            ((LadderDiagramModel)item.RelativeObject).Name = itemreallynamenew;
                        else if (item.RelativeObject is FuncBlockModel)
                            ((FuncBlockModel)item.RelativeObject).Name = itemreallynamenew;
                        else if (item.RelativeObject is QuickTreeFolder)
                            ((QuickTreeFolder)item.RelativeObject).Name = itemreallynamenew;
                        else
                            item.RelativeObject = itemreallynamenew;
                    }
                    // Recording the final name stops later dragged nodes from taking the same one.
                    if (!droptexts.ContainsKey(itemreallyname))
                        droptexts.Add(itemreallyname, item);
                }
                // A drop on a folder adds the nodes at the end of the folder and expands it.
                if (DropItem.Type == QuickTreeViewInfo.Types.RoutineFolder || DropItem.Type == QuickTreeViewInfo.Types.FuncBlockFolder)
                {
                    DropItem.AddRange(DragItems);
                    DropItem.IsExpanded = true;
                }
                else
                {
                    // A drop on a routine or block inserts the nodes right after it in its parent,
                    // keeping their display order.
                    var parent = DropItem.Parent;
                    var i = parent.Children.IndexOf(DropItem);
                    parent.InsertRange(i + 1, DragItems);
                    parent.IsExpanded = true;
                }
                RefreshItems();
            }
            // Ends the drag, which also clears the target highlight.
            DragItems = null;
            DropItem = null;
        }

        // 处理选择改变
        // ===== 鼠标消息管理部分 ========
        private void LB_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the ListBox selection into each node's IsSelected, which DropItem and the
            // mouse handling read.
            if (e.AddedItems != null) foreach (QuickTreeViewInfo item in e.AddedItems)
                    item.IsSelected = true;
            if (e.RemovedItems != null) foreach (QuickTreeViewInfo item in e.RemovedItems)
                    item.IsSelected = false;
        }

        // 处理KEY, PreviewKeyDown消息，按下回车的处理
        private void LB_Main_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is not handled while a node is being renamed.
            if (QuickTreeViewInfo.HasRenaming) return;
            // Enter acts only with no modifiers and exactly one selected node.
            if (e.Key == Key.Return &&
                e.KeyboardDevice.Modifiers == ModifierKeys.None &&
                LB_Main.SelectedItems != null && LB_Main.SelectedItems.Count == 1
                )
            {
                var item = (QuickTreeViewInfo)LB_Main.SelectedItem;
                // Container types toggle their expansion instead of opening.
                switch (item.Type)
                {
                case QuickTreeViewInfo.Types.NetworkFolder:
                case QuickTreeViewInfo.Types.RoutineFolder:
                case QuickTreeViewInfo.Types.FuncBlockFolder:
                case QuickTreeViewInfo.Types.ModbusFolder:
                case QuickTreeViewInfo.Types.Routine:
                case QuickTreeViewInfo.Types.FuncBlock:
                case QuickTreeViewInfo.Types.Program:
                case QuickTreeViewInfo.Types.Ladders:
                    e.Handled = true;
                    item.IsExpanded = !item.IsExpanded;
                    RefreshItems();
                    break;
                // Enter on an instruction is left unhandled, so it goes on to other handlers.
                case QuickTreeViewInfo.Types.Instruction:
                    break;
                // Other nodes open as if double-clicked.
                default:
                    e.Handled = true;
                    InvokeDoubleClick(item);
                    break;
                }
            }
        }
        /// <summary>
        /// Reacts to no keys.
        /// </summary>
        private void LB_Main_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Whether a left press is active; LB_Main_MouseMove only starts a drag while this is true.
        /// </summary>
        private bool isleftdown;                                            // 判定鼠标方法按键是否按下
        /// <summary>
        /// Action still waiting for the left button to come up; None when nothing waits.
        /// </summary>
        private WaitForMouseUpToDo waitformouseup;                          // 当鼠标弹起时要做的事
        /// <summary>
        /// Where the left press began, relative to this control; the drag threshold is measured
        /// from here.
        /// </summary>
        private Point leftstart;                                            // 鼠标提起一下时的起点
        // 按下左键的处理函数
        private void LB_Main_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // During a rename clicks go to the rename box and are not tracked.
            if (QuickTreeViewInfo.HasRenaming) return;
            // Only the first press sets the start point, until mouse-up or leave resets it.
            if (!isleftdown)
            {
                isleftdown = true;
                leftstart = e.GetPosition(this);
            }
            // Marking the event handled stops the ListBox from collapsing the multi-selection to
            // this node, so the group can still be dragged; the real select or expand waits for
            // mouse-up.
            var item = _GetItem(e.OriginalSource);
            // 如果按下的那个是已经选中的，并且按下的还不是多选修改键，那么就应该等mouseup消息。
            if (item != null && item.IsSelected && LB_Main.SelectedItems.Count > 1 && Keyboard.PrimaryDevice.Modifiers == ModifierKeys.None)
            {
                // A press on the expander toggles expansion on release, and a press elsewhere
                // selects only this node on release.
                if (item.IsMouseInExpand)
                    this.waitformouseup = WaitForMouseUpToDo.Expand;
                else this.waitformouseup = WaitForMouseUpToDo.Select;
                e.Handled = true;
            }
        }
        /// <summary>
        /// A right-click on an unselected node selects it, so the context menu acts on that node; a
        /// right-click inside the current selection keeps it.
        /// </summary>
        private void LB_Main_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // _GetItem returns null outside rows, and then the selection is left alone.
            var item = _GetItem(e.OriginalSource);
            if (item != null && !item.IsSelected)
                LB_Main.SelectedItem = item;
        }
        // 抬起鼠标的处理函数
        private void LB_Main_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the press and resets the start point, which also keeps any drag from starting
            // until the next press.
            if (isleftdown) { isleftdown = false; leftstart = new Point(); }
            var item = _GetItem(e.OriginalSource);
            // If a drag started, DragItems already reset waitformouseup, so nothing happens here.
            if (this.waitformouseup != WaitForMouseUpToDo.None)
            {
                switch (waitformouseup)
                {
                case WaitForMouseUpToDo.Select:
                    if (item != null)
                    {
                        LB_Main.UnselectAll();
                        LB_Main.SelectedItem = item;
                        item.Focus();
                    }
                    break;
                case WaitForMouseUpToDo.Expand:
                    if (item != null)
                    {
                        item.IsExpanded = !item.IsExpanded;
                        RefreshItems();
                        item.Focus();
                    }
                    break;
                }
                this.waitformouseup = WaitForMouseUpToDo.None;
            }
        }
        // 鼠标移动的处理函数
        private void LB_Main_MouseMove(object sender, MouseEventArgs e)
        {
            // No drag while renaming or while the pointer is not over a row.
            if (QuickTreeViewInfo.HasRenaming) return;
            if (_GetItem(e.OriginalSource) == null) return;
            // A drag starts once the pointer has moved at least 5 units from the press point.
            if ((e.GetPosition(this) - leftstart).Length >= 5)
            {
                // Movement without a pressed button clears any drag state instead.
                if (!isleftdown) { DragItems = null; return; }
                // Only the top-level selected nodes are dragged, so a folder carries its contents
                // without listing them twice.
                var selitem = GetSelectedItems().ToArray();
                if (selitem != null && selitem.Length != 0)
                    DragItems = selitem;
            }
        }
        // 鼠标离开的处理函数
        private void LB_Main_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the list ends the press, so coming back without pressing starts no drag.
            if (isleftdown) { isleftdown = false; leftstart = new Point(); }
        }
        /// <summary>
        /// True while the user has focus in the list; bound through DataContext and raised on focus
        /// changes.
        /// </summary>
        private bool isuserfocused;                                         // 用户是否焦点
        public bool IsUserFocused
        {
            get { return isuserfocused; }
        }
        /// <summary>
        /// Set when focus moves to a child of this control, so the GotFocus that follows does not
        /// count as new user focus.
        /// </summary>
        private bool isfocusinnerchanged;
        // 获得焦点
        private void LB_Main_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus moving inside the control takes this exit, leaving IsUserFocused as it was.
            if (isfocusinnerchanged)
            {
                isfocusinnerchanged = false;
                return;
            }
            // The selected rows' containers are updated so they can redraw for the focused state.
            isuserfocused = true;
            PropertyChanged(this, new PropertyChangedEventArgs("IsUserFocused"));
            if (LB_Main.SelectedItems != null)
                foreach (var item in LB_Main.SelectedItems)
                    ((QuickTreeViewInfo)item)?.Item?.Container?.Update();

        }
        // 失去焦点
        private void LB_Main_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nothing is done when there is no main window to ask for the focused element.
            if (ifparent?.WNDMain == null) return;
            var focusctrl = FocusManager.GetFocusedElement(ifparent?.WNDMain);
            // Focus still inside this control is not a real loss, so the flag is set and
            // IsUserFocused stays true.
            if (focusctrl is DependencyObject && this.IsAncestorOf((DependencyObject)focusctrl))
            {
                isfocusinnerchanged = true;
                return;
            }
            // Focus truly left, so the selected rows redraw for the unfocused state.
            isuserfocused = false;
            PropertyChanged(this, new PropertyChangedEventArgs("IsUserFocused"));
            if (LB_Main.SelectedItems != null)
                foreach (var item in LB_Main.SelectedItems)
                    ((QuickTreeViewInfo)item)?.Item?.Container?.Update();
        }

        /// <summary>
        /// Needs the fixed nodes from ReinitializeComponent, and does nothing while there is no
        /// project.
        /// </summary>
        private void OnLanaguageChanged(object sender, EventArgs e)
        {
            // Without a project the tree has not been built and these fields are null.
            if (ifparent.MDProj == null) return;
            //程序树结点初始化
            QTVI_Program.RelativeObject = Properties.Resources.Routine;
            // Folders get new QuickTreeFolder objects named for the new language, keeping their
            // read-only setting and password.
            QTVI_MainRoutineFolder.RelativeObject = CloneFolder((QuickTreeFolder)QTVI_MainRoutineFolder.RelativeObject, Properties.Resources.MainRoutine);
            QTVI_SubRoutines.RelativeObject = CloneFolder((QuickTreeFolder)QTVI_SubRoutines.RelativeObject, Properties.Resources.SubRoutine);
            QTVI_FuncBlocks.RelativeObject = CloneFolder((QuickTreeFolder)QTVI_FuncBlocks.RelativeObject, Properties.Resources.FuncBlock);
            QTVI_ElementList.RelativeObject = Properties.Resources.MainWindow_Element_List;
            QTVI_ElementInit.RelativeObject = Properties.Resources.MainWindow_Soft_Element_Init;
            QTVI_Ladders.RelativeObject = Properties.Resources.Instruction;
            // Rebuilds the visible list so the new names appear.
            RefreshItems();
        }
    }
}
