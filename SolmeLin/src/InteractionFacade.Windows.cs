using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Generate;
using SolmeLin.Core.Models;
using SolmeLin.Dock;
using SolmeLin.Shell;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Windows;
using SolmeLin.Utility.DXF;

namespace SolmeLin
{
    /// <summary>
    /// 主窗口的各面板：工程树、标签页、错误列表、监视表、字符串监视、脉冲监视、数值趋势、工程比较、状态栏
    /// </summary>
    public partial class InteractionFacade
    {
        #region 面板
        private DockManager dockmanager;
        private MainTabControl tcmain;
        private QuickTreeView ptview;
        private ErrorReportWindow wnderror;
        private MonitorWindow_New wndmonitor;
        private StringMonitorWindow wndstrmonitor;
        private ValueLineWindow wndvalueline;
        private ProjectCompareViewModel wndcompare;
        private UnderBar underbar;

        private MonitorModel mdmonitor;
        private StringMonitorCore mdstrmonitor;
        private ValueLineModel mdvalueline;
        private MonitorDiagramModel mdpulse;
        private MonitorDiagramWindow wndpulse;

        public DockManager DockManager { get { return dockmanager; } }
        public MainTabControl TCMain { get { return tcmain; } }
        public QuickTreeView PTView { get { return ptview; } }
        public ErrorReportWindow WNDError { get { return wnderror; } }
        public UnderBar UnderBar { get { return underbar; } }
        /// <summary>
        /// Null when no project is open.
        /// </summary>
        public ValueManager MNGValue { get { return mdProj?.ValueManager; } }

        /// <summary>当前标签页中的程序，没有时为空</summary>
        public LadderDiagramViewModel CurrentLadder { get { return (tcmain?.CurrentItem as MainTabDiagramItem)?.LDVModel; } }
        /// <summary>当前标签页中的函数块，没有时为空</summary>
        public FuncBlockViewModel CurrentFuncBlock { get { return tcmain?.CurrentItem as FuncBlockViewModel; } }

        /// <summary>各窗口发出的事件，转发给所有窗口</summary>
        public event IWindowEventHandler PostIWindowEvent = delegate { };

        private void OnWindowPost(IWindow sender, IWindowEventArgs e)
        {
            // Tree events are handled here first and then forwarded to every window like any other
            // event.
            if (e is ProjectTreeViewEventArgs treeargs) OnTreeEvent(treeargs);
            PostIWindowEvent(sender, e);
        }

        /// <summary>
        /// 建立主窗口的面板并放入主窗口；在主窗口建立后调用一次
        /// </summary>
        public void InitializeWindows()
        {
            dockmanager = new DockManager(wndMain);
            tcmain = new MainTabControl(this);
            underbar = new UnderBar(this);
            ptview = new QuickTreeView(this);
            wnderror = new ErrorReportWindow(this);
            wndmonitor = new MonitorWindow_New(this);
            wndstrmonitor = new StringMonitorWindow(this);
            wndvalueline = new ValueLineWindow(this);
            wndcompare = new ProjectCompareViewModel(this);
            // Every panel is hooked to OnWindowPost before it is handed to the main window.
            tcmain.Post += OnWindowPost;
            underbar.Post += OnWindowPost;
            ptview.Post += OnWindowPost;
            wnderror.Post += OnWindowPost;
            wndmonitor.Post += OnWindowPost;
            wndstrmonitor.Post += OnWindowPost;
            wndvalueline.Post += OnWindowPost;
            wndcompare.Post += OnWindowPost;
            wndMain.InitializePanels(tcmain, underbar, dockmanager, ptview, wnderror, wndmonitor, wndstrmonitor, wndvalueline, wndcompare);
        }

        /// <summary>
        /// 工程打开、新建或关闭后调用：各面板改为显示新工程
        /// </summary>
        public void OnProjectChanged()
        {
            // Before InitializeWindows there are no panels to reset.
            if (tcmain == null) return;
            tcmain.Reset();
            CloseCompareProject();
            // The pulse window is dropped because its model is disposed below. ShowPulseMonitor
            // builds a new one on the next use.
            wndpulse = null;
            // The cores are detached before the old models are disposed or dropped.
            wndmonitor.Core = null;
            wndstrmonitor.Core = null;
            wndvalueline.Core = null;
            // Only the string monitor and pulse models are created here, so only they are
            // disposed. The monitor and value line models belong to the project.
            mdstrmonitor?.Dispose();
            mdpulse?.Dispose();
            mdmonitor = null; mdstrmonitor = null; mdvalueline = null; mdpulse = null;
            ptview.Reset();
            if (mdProj != null)
            {
                mdmonitor = mdProj.Monitor;
                // The monitor always has at least one table.
                if (mdmonitor.Children.Count == 0) mdmonitor.Children.Add(new MonitorTable(mdmonitor, Properties.Resources.PTV_Table));
                mdstrmonitor = new StringMonitorCore(mdProj);
                // 字符串监视要用交互中心的软元件表，所以由这里读出、随工程的头结点区保存
                var root = mdProj.LoadedHeader as Core.Files.ProjectHeader_Version_2_3_23;
                // Other header versions, or a negative position, mean no string monitor was saved,
                // and it starts empty.
                if (root != null && root.lpSMonCore >= 0)
                    mdstrmonitor.Load((Core.Files.StringMonitorCoreHeader)Core.Files.FileFormat.GetHeader(root.lpSMonCore, Core.Files.FileHeaderTypes.SMonCore));
                // On every save a new header block is allocated and its position is stored in the
                // project header. The cast requires that the header being saved is that version.
                mdProj.HeaderSaving += header =>
                {
                    var located = Core.Files.FileFormat.AllocHeader(Core.Files.FileHeaderTypes.SMonCore);
                    ((Core.Files.ProjectHeader_Version_2_3_23)header).lpSMonCore = located.LPHeader;
                    mdstrmonitor.Save((Core.Files.StringMonitorCoreHeader)located.Header);
                };
                mdvalueline = mdProj.ValueLine;
                mdpulse = new MonitorDiagramModel(mdProj);
                wndmonitor.Core = mdmonitor;
                // 改了机型时工程去掉新机型没有的监视行：所选的表重新选一次，表格重新列出它的行
                mdProj.PropertyChanged += (sender, e) => { if (e.PropertyName == "Device") { var table = wndmonitor.CurrentTable; wndmonitor.CurrentTable = null; wndmonitor.CurrentTable = table; } };
                wndstrmonitor.Core = mdstrmonitor;
                wndvalueline.Core = mdvalueline;
                ptview.ReinitializeComponent();
                // The tree restores its layout only for a project loaded from a file.
                if (mdProj.LoadedHeader != null) ptview.Load(mdProj.LoadedHeader);
                // The tree's state is saved with the project header.
                mdProj.HeaderSaving += ptview.Save;
                ShowLadder(mdProj.MainDiagram);
            }
            else ptview.RefreshItems(false);
            // The error list is cleared on every project change, including close.
            wnderror.Update(new ErrorReportElement[0]);
            underbar.SetStatus(UnderBarStatus.Normal, mdProj?.ProjName ?? string.Empty);
        }
        #endregion

        #region 打开面板
        public void ShowProjectTree() { dockmanager.Show(ptview); }
        public void ShowErrorList() { dockmanager.Show(wnderror); }
        /// <summary>
        /// The monitor panels open only with a project, because their cores are null otherwise.
        /// </summary>
        public void ShowMonitorTable() { if (mdProj != null) dockmanager.Show(wndmonitor); }
        public void ShowStringMonitor() { if (mdProj != null) dockmanager.Show(wndstrmonitor); }
        public void ShowValueLine() { if (mdProj != null) dockmanager.Show(wndvalueline); }
        public void ShowCompare() { dockmanager.Show(wndcompare); }

        /// <summary>脉冲监视页</summary>
        public void ShowPulseMonitor()
        {
            if (mdProj == null) return;
            // The window is rebuilt if its tab disposed it.
            if (wndpulse == null || wndpulse.IsDisposed) wndpulse = new MonitorDiagramWindow(vmdProj, tcmain, mdpulse);
            tcmain.ShowItem(wndpulse);
        }

        /// <summary>选择DXF文件并在单独的窗口中查看</summary>
        public void ShowDXFView()
        {
            var dialog = new OpenFileDialog() { Filter = "DXF (*.dxf)|*.dxf" };
            if (dialog.ShowDialog(wndMain) != true) return;
            DXFModel model;
            try { model = new DXFModel(dialog.FileName); }
            catch (Exception e) { ShowWarning(e.Message); return; }
            var window = new DXFViewWindow(model) { Owner = wndMain, Title = Path.GetFileName(dialog.FileName) };
            // The viewer is disposed when it closes.
            window.Closed += (sender, e) => window.Dispose();
            window.Show();
        }

        /// <summary>打开程序的标签页</summary>
        public LadderDiagramViewModel ShowLadder(LadderDiagramModel diagram)
        {
            // An open tab for the diagram is reused first, then the diagram's own view, and only
            // then is a new view made.
            var item = tcmain.TabItems.OfType<MainTabDiagramItem>().FirstOrDefault(t => t.LDVModel.Core == diagram)
                ?? new MainTabDiagramItem(tcmain, diagram.View as LadderDiagramViewModel ?? new LadderDiagramViewModel(tcmain, diagram));
            tcmain.ShowItem(item);
            return item.LDVModel;
        }

        /// <summary>打开函数块的标签页</summary>
        public FuncBlockViewModel ShowFuncBlock(FuncBlockModel funcblock)
        {
            var view = tcmain.Items.OfType<TabItem>().Select(t => t.Content).OfType<FuncBlockViewModel>().FirstOrDefault(v => v.Core == funcblock)
                ?? new FuncBlockViewModel(tcmain, funcblock);
            tcmain.ShowItem(view);
            return view;
        }

        private void OnTreeEvent(ProjectTreeViewEventArgs e)
        {
            switch (e.Type)
            {
                case ProjectTreeViewOpenTypes.ItemDoubleClick:
                    switch (e.RelativeObject)
                    {
                        case LadderDiagramModel diagram:
                            // The password of the node's folder is checked before opening.
                            if (ptview.CheckPassword(e.Item)) ShowLadder(diagram);
                            break;
                        case LadderNetworkModel network:
                            if (ptview.CheckPassword(e.Item)) Navigate(network, 0, 0);
                            break;
                        case FuncBlockModel funcblock:
                            if (ptview.CheckPassword(e.Item)) ShowFuncBlock(funcblock);
                            break;
                        case FuncModel func:
                            // A function opens only inside its parent function block, at the
                            // function's offset.
                            var owner = e.Item.Parent?.RelativeObject as FuncBlockModel;
                            if (owner != null && ptview.CheckPassword(e.Item)) Navigate(owner, func.Offset);
                            break;
                        default:
                            OpenTreeItem(e.Item);
                            break;
                    }
                    break;
                case ProjectTreeViewOpenTypes.ChangePassword:
                    if (e.RelativeObject is QuickTreeFolder folder && ptview.CheckPassword(e.Item))
                    {
                        var dialog = new PasswordDialog(Properties.Resources.FolderPasswordAccess_Title, folder.Name, false);
                        dialog.EnsureButtonClick += (sender, args) =>
                        {
                            folder.Password = dialog.Password;
                            // An empty password turns protection off.
                            folder.PasswordEnable = dialog.Password.Length > 0;
                            // The project is marked as modified.
                            mdProj?.InvokeModify(folder);
                            dialog.Close();
                        };
                        dialog.ShowDialog();
                    }
                    break;
                default:
                    OnTreeCommand(e);
                    break;
            }
        }

        /// <summary>生成时无法生成的指令列入错误列表，有错误时显示列表并在状态栏提示</summary>
        public void UpdateErrorList(IEnumerable<KeyValuePair<PLCOriginInst, string>> errors)
        {
            if (wnderror == null) return;
            wnderror.Update(errors.Select(e => new ErrorReportElement(e.Key, e.Value)));
            // The list is brought forward only when there are errors. Otherwise the status bar
            // goes back to the project name.
            if (wnderror.ErrorCount > 0) ShowErrorList();
            underbar.SetStatus(wnderror.ErrorCount > 0 ? UnderBarStatus.Error : UnderBarStatus.Normal,
                wnderror.ErrorCount > 0 ? string.Format("{0}: {1}", Properties.Resources.ErrorReportWindow_Error, wnderror.ErrorCount) : mdProj?.ProjName ?? string.Empty);
        }
        #endregion

        #region 窗口调用的功能
        /// <summary>新建函数块：名称为“# New”，由工程树给出不重复的名称并进入重命名</summary>
        public void ShowCreateFuncBlockDialog()
        {
            if (mdProj == null) return;
            // The tree replaces this placeholder with a unique name and starts renaming.
            mdProj.FuncBlocks.Add(new FuncBlockModel(mdProj, "# New", string.Empty, false));
        }

        /// <summary>打开程序段所在的程序并选中单元格</summary>
        public void Navigate(LadderNetworkModel network, int x, int y)
        {
            // A network without a parent diagram is ignored.
            if (network?.Parent == null) return;
            ShowLadder(network.Parent).Select(network, x, y);
        }

        /// <summary>打开函数块并把光标移到字符位置</summary>
        public void Navigate(FuncBlockModel funcblock, int offset)
        {
            ShowFuncBlock(funcblock).Select(offset);
        }

        /// <summary>在工程树中选中Modbus表（表中start..end行为比较得到的不同行）</summary>
        public void Select(ModbusModel modbus, int start, int end)
        {
            var item = ptview.AllItems.FirstOrDefault(i => i.RelativeObject == modbus);
            if (item == null) return;
            // Ancestors are expanded and the tree refreshed so that the item is in the list before
            // it is selected.
            for (var p = item.Parent; p != null; p = p.Parent) p.IsExpanded = true;
            ptview.RefreshItems(false);
            ptview.LB_Main.SelectedItem = item;
            item.Focus();
            underbar.SetStatus(UnderBarStatus.Normal, string.Format("{0}: {1}", modbus.Name, ProjectCompare.RangeText(start, end)));
        }
        #endregion

        #region 工程比较
        /// <summary>
        /// 比较当前工程与另一工程，结果显示在比较面板中；另一工程保留到比较关闭
        /// </summary>
        public void Compare(ProjectModel cmpproject)
        {
            if (mdProj == null || cmpproject == null) return;
            // The previous comparison project is disposed before it is replaced.
            CloseCompareProject();
            mdcompare = cmpproject;
            wndcompare.Reset();
            wndcompare.LadderPairs = ProjectCompare.Ladders(mdProj, cmpproject);
            wndcompare.TextPairs = ProjectCompare.Texts(mdProj, cmpproject);
            wndcompare.ModbusPairs = ProjectCompare.Modbus(mdProj, cmpproject);
            wndcompare.ParamsPairs = ProjectCompare.Params(mdProj, cmpproject);
            ShowCompare();
        }

        public void ShowOpenCompareProjectDialog()
        {
            if (mdProj == null) return;
            var dialog = new OpenFileDialog() { Filter = "Project (*.ssp)|*.ssp" };
            if (dialog.ShowDialog(wndMain) != true) return;
            CompareWithFile(dialog.FileName);
        }

        /// <summary>读入工程文件并与当前工程比较</summary>
        private void CompareWithFile(string filename)
        {
            var cmpproject = new ProjectModel(null, Path.GetFileNameWithoutExtension(filename));
            try { cmpproject.Load(filename); }
            catch (Exception e) { ShowWarning(e.Message); cmpproject.Dispose(); return; }
            Compare(cmpproject);
        }

        /// <summary>上传PLC中的工程（存入临时文件）并与当前工程比较</summary>
        public void UploadAndCompare()
        {
            if (mdProj == null) return;
            // A fixed temp file is used and overwritten on every upload.
            string path = Path.Combine(Path.GetTempPath(), "SolmeLin_Upload.ssp");
            RunPLCJob(() =>
            {
                // The job returns a message on failure and null on success.
                byte[] data = MNGComu.Upload(CommunicationDataDefine.FILE_PROJECT);
                if (data == null) return Properties.Resources.Upload_Fail;
                File.WriteAllBytes(path, data);
                // Loading and comparing run through the main window's dispatcher.
                wndMain.Dispatcher.BeginInvoke(new Action(() => CompareWithFile(path)));
                return null;
            });
        }

        private ProjectModel mdcompare;

        private void CloseCompareProject()
        {
            // The panel is reset before the project it shows is disposed.
            wndcompare.Reset();
            mdcompare?.Dispose();
            mdcompare = null;
        }

        public void CloseCompare()
        {
            CloseCompareProject();
            dockmanager.Hide(wndcompare);
        }
        #endregion
    }
}
