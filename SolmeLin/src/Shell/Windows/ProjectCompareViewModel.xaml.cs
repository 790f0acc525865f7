/*
 * Shows the differences between the open project and a second project in a WPF user control,
 * sorted into four categories: ladder diagrams, function blocks, Modbus tables and parameters.
 * Result sets come in through the *Pairs setters, which copy them into lists and raise change
 * notifications for the *Items views the grids bind to. The type and range combo boxes filter
 * those views; a type change also picks which of the four grids is visible and rebuilds the range
 * choices. Selecting a row asks for the compared program's folder password when one exists, then
 * navigates the main editor through the interaction facade and loads the compared side into an
 * embedded viewer. Modbus rows also keep a list of item wrappers built from the compared Modbus
 * model, which is disposed when that model changes or on Reset.
 */
using SolmeLin.Core;
using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SolmeLin.Shell.Windows {
    /// <summary>
    /// 比较工程的用户窗口类
    /// </summary>
    public partial class ProjectCompareViewModel : UserControl, IProjectCompareViewModel, IWindow, System.ComponentModel.INotifyPropertyChanged, SolmeLin.Dock.Interface.IDockContent {
        #region 字段
        /// <summary>
        /// 外观界面的交互对象
        /// </summary>
        private InteractionFacade ifparent;
        /// <summary>
        /// 梯形图的比较结果
        /// </summary>
        private List<CompareLadderPair> ladderpairs;
        /// <summary>
        /// 函数功能块的比较结果
        /// </summary>
        private List<CompareTextPair> textpairs;
        /// <summary>
        /// 比较Modbus通讯的比较结果
        /// </summary>
        private List<CompareModbusPair> modbuspairs;
        /// <summary>
        /// 比较主要参数的比较结果
        /// </summary>
        private List<CompareParamsPair> paramspairs;
        
        /// <summary>
        /// 梯形图显示控件对象
        /// </summary>
        private CompareDiagramViewModel ladderview;
        /// <summary>
        /// 函数功能块显示控件对象
        /// </summary>
        private CompareFuncBlockViewModel funcblockview;
        /// <summary>
        /// 现在显示的Modbus通讯项对应的对象
        /// </summary>
        private CompareModbusModel modbuscore;
        /// <summary>
        /// 现在被选中的比较Modbus通讯项
        /// </summary>
        private CompareModbusPair modbusselectedpair;
        /// <summary>
        /// 现在显示的Modbus通讯的模型项
        /// </summary>
        private List<Cmp_ModbusModelItem> modbusmodelitems;
        #endregion
        #region 属性
        #region 交互及系统属性
        /// <summary>
        /// 外观界面的交互对象
        /// </summary>
        public InteractionFacade IFParent {
            get { return ifparent; }
        }
        /// <summary>
        /// Explicit interface member that exposes the concrete facade to code that only knows
        /// IWindow.
        /// </summary>
        IInteractionFacade IWindow.IFParent => IFParent;
        #endregion
        #region 界面显示属性
        #region 梯形图
        /// <summary>
        /// 梯形图的比较结果
        /// </summary>
        public IEnumerable<CompareLadderPair> LadderPairs {
            get { return ladderpairs; }
            set {
                // The incoming sequence is copied into a new list, so later changes to the
                // caller's collection are not seen; a null value makes ToList throw. The
                // notification names LadderItems because the grid binds to the filtered view, not
                // to this property.
                ladderpairs = value.ToList();

                this.InvokePropertyChanged("LadderItems");
            }
        }
        /// <summary>
        /// 删除比较梯形图中的元素
        /// </summary>
        /// <param name="pair">被删除的元素</param>
        public void RemoveLadderPair(CompareLadderPair pair) {
            // Changes only the backing list and raises no notification, so a bound grid shows the
            // removal the next time LadderItems is notified.
            ladderpairs.Remove(pair);
        }
        /// <summary>
        /// Works through IEnumerable&lt;T&gt; covariance: the list of concrete pairs is returned as
        /// a sequence of interface pairs without copying.
        /// </summary>
        IEnumerable<ICompareLadderPair> IProjectCompareViewModel.LadderPairs => LadderPairs;
        #endregion
        #region 函数功能块
        /// <summary>
        /// 函数功能块的比较结果
        /// </summary>
        public IEnumerable<CompareTextPair> TextPairs {
            get { return textpairs; }
            set {
                // Copied for the same reasons as LadderPairs; TextItems is notified because the
                // function block grid binds to it.
                textpairs = value.ToList();

                this.InvokePropertyChanged("TextItems");
            }
        }
        IEnumerable<ICompareTextPair> IProjectCompareViewModel.TextPairs => TextPairs;
        #endregion
        #region Modbus
        /// <summary>
        /// 比较Modbus通讯的比较结果
        /// </summary>
        public IEnumerable<CompareModbusPair> ModbusPairs {
            get { return modbuspairs; }
            set {
                // Copied into a list; the notification goes to ModbusItems, the filtered view.
                modbuspairs = value.ToList();

                this.InvokePropertyChanged("ModbusItems");
            }
        }
        IEnumerable<ICompareModbusPair> IProjectCompareViewModel.ModbusPairs => ModbusPairs;
        #endregion
        #region 参数
        /// <summary>
        /// 比较主要参数的比较结果
        /// </summary>
        public IEnumerable<CompareParamsPair> ParamsPairs {
            get { return paramspairs; }
            set {
                // Copied into a list; the notification goes to ParamsItems, the filtered view.
                paramspairs = value.ToList();

                this.InvokePropertyChanged("ParamsItems");
            }
        }
        IEnumerable<ICompareParamsPair> IProjectCompareViewModel.ParamsPairs => ParamsPairs;
        #endregion
        #region 列表
        /// <summary>
        /// 梯形图比较结果的列表显示
        /// </summary>
        public IEnumerable<CompareLadderPair> LadderItems {
            get {
                // All returns every pair, Current keeps only pairs for the ladder open in the main
                // editor, and Null or Tree yield an empty array.
                switch (CmpRange) {
                    case CmpRanges.All:
                        
                        return ladderpairs;
                    
                    case CmpRanges.Current:

                        // The Where is deferred, so the current ladder is compared when the grid
                        // enumerates the result. If no ladder is open, the right side is null and
                        // only pairs whose Diagram is null match.
                        return ladderpairs.Where(p => p.Diagram == ifparent?.CurrentLadder?.Core);
                   
                    default:
                        
                        return new CompareLadderPair[0];
                }
            }
        }
        /// <summary>
        /// 文本功能块比较结果的列表显示
        /// </summary>
        public IEnumerable<CompareTextPair> TextItems {
            get {
                switch (CmpRange) {
                    case CmpRanges.All:
                        
                        return textpairs;
                    
                    case CmpRanges.Current:

                        // Same rule as LadderItems: pairs are kept when their Core is the core of
                        // the function block open in the main editor.
                        return textpairs.Where(p => p.Core == ifparent?.CurrentFuncBlock?.Core);
                    
                    default:
                        
                        return new CompareTextPair[0];
                }
            }
        }
        /// <summary>
        /// Modbus比较结果的列表显示
        /// </summary>
        public IEnumerable<CompareModbusPair> ModbusItems {
            get {
                // Modbus supports only the All range, which matches CB_Range_Refresh offering only
                // All for Modbus; any other range gives an empty list.
                if(CmpRange == CmpRanges.All) {
                    
                    return modbuspairs;
                
                } else {
                
                    return new CompareModbusPair[0];
                
                }
            }
        }
        /// <summary>
        /// 参数比较结果的列表显示
        /// </summary>
        public IEnumerable<CompareParamsPair> ParamsItems {
            get {
                // Parameters likewise show only under All.
                if (CmpRange == CmpRanges.All) {
                    
                    return paramspairs;
                
                } else {
                
                    return new CompareParamsPair[0];
                
                }
            }
        }
        /// <summary>
        /// Modbus显示地址信息的Modbus通讯项
        /// </summary>
        public CompareModbusPair ModbusSelectedPair {
            get { return modbusselectedpair; }
        }
        /// <summary>
        /// 显示用Modbus通讯项对应的项
        /// </summary>
        public IList<Cmp_ModbusModelItem> ModbusModelItems {
            get { return modbusmodelitems; }
        }
        #endregion
        #endregion
        /// <summary>
        /// 本类别控件的显示ID
        /// </summary>
        public ushort DockID {
            // Fixed ID that identifies this content type to the docking system.
            get { return 11; }
        }
        /// <summary>
        /// 本类别控件的显示名称
        /// </summary>
        public string Header {
            get { return Properties.Resources.ProjectCompare; }
        }
        /// <summary>
        /// 显示在控件图标上的图标
        /// </summary>
        public ImageSource Icon {
            // No icon is supplied for the dock tab.
            get { return null; }
        }
        #endregion
        #region 构造
        /// <summary>
        /// 建立一个比较工程的用户窗口对象
        /// </summary>
        /// <param name="_ifparent">比较工程的用户窗口对象的交互对象</param>
        public ProjectCompareViewModel(InteractionFacade _ifparent) {
            ifparent = _ifparent;
            // The lists are created before InitializeComponent and the combo box setup, so any
            // binding or selection handler that reads them finds empty lists instead of null.
            ladderpairs = new List<CompareLadderPair>();
            textpairs = new List<CompareTextPair>();
            modbuspairs = new List<CompareModbusPair>();
            paramspairs = new List<CompareParamsPair>();
            modbusmodelitems = new List<Cmp_ModbusModelItem>();

            InitializeComponent();
            // Must follow InitializeComponent because it fills named controls (buttons and the GD_
            // grids) created by the markup.
            ReinitializeComponent();
            // The control is its own binding source, so the grids bind to the *Items properties
            // and PropertyChanged refreshes them.
            this.DataContext = this;

            // Lets the control react to events from other windows; see OnReceiveIWindowEvent.
            ifparent.PostIWindowEvent += OnReceiveIWindowEvent;

            // Type is filled first because CB_Range_Refresh reads CmpType to decide which ranges
            // to offer.
            CB_Type_Refresh();
            CB_Range_Refresh();
        }
        #endregion
        #region 事件引发函数
        /// <summary>
        /// 属性变更通知事件
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性变更通知事件的引发函数
        /// </summary>
        /// <param name="propertyname">变更的属性名称</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void InvokePropertyChanged(String propertyname) {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion
        #region 功能函数
        #region 方法
        #region 重置
        /// <summary>
        /// 清除控件中显示的对象
        /// </summary>
        public void Reset() {
            // Clears both embedded viewers, then empties all four result sets through the setters
            // so each *Items view is notified.
            this.ladderview.Pair = null;
            this.ladderview.Core = null;
            this.funcblockview.Pair = null;
            this.funcblockview.Core = null;
            // Clearing modbuscore means the next Modbus selection always counts as a new model and
            // rebuilds the wrappers.
            this.modbuscore = null;
            this.LadderPairs = new CompareLadderPair[] { };
            this.TextPairs = new CompareTextPair[] { };
            this.ModbusPairs = new CompareModbusPair[] { };
            this.ParamsPairs = new CompareParamsPair[] { };
            this.modbusselectedpair = null;
            // Existing wrappers are disposed before the list is replaced, the same as when the
            // selected Modbus model changes.
            foreach (var item in modbusmodelitems)
                item.Dispose();
            this.modbusmodelitems = new List<Cmp_ModbusModelItem>();
            this.InvokePropertyChanged("ModbusModelItems");

        }
        #endregion
        #region 重初始化
        /// <summary>
        /// 再初始化
        /// </summary>
        private void ReinitializeComponent() {
            // Each toolbar button gets a ToolbarIcon built from the button and a numeric icon
            // index.
            this.BT_Open.Content = new ToolbarIcon(this.BT_Open, 1);
            this.BT_Upload.Content = new ToolbarIcon(this.BT_Upload, 10);
            this.BT_Close.Content = new ToolbarIcon(this.BT_Close, 75);

            // The diagram viewer is created in code with this control as owner and placed in row
            // 0, column 2 of the diagram grid.
            ladderview = new CompareDiagramViewModel(this);
            Grid.SetRow(ladderview, 0);
            Grid.SetColumn(ladderview, 2);
            this.GD_Diagram.Children.Add(ladderview);

            // The function block viewer goes into the same cell of its own grid.
            funcblockview = new CompareFuncBlockViewModel(this);
            Grid.SetRow(funcblockview, 0);
            Grid.SetColumn(funcblockview, 2);
            this.GD_FuncBlock.Children.Add(funcblockview);
        }
        #endregion
        #region 比较模式
        /// <summary>
        /// 比较类型枚举值
        /// </summary>
        public enum CmpTypes {
            /// <summary>
            /// Null stands for "no valid selection" and is what CmpType returns when the combo box
            /// has no typed item.
            /// </summary>
            Null, Diagram, Funcblock, Modbus, Properties,
        }
        /// <summary>
        /// 比较范围枚举值
        /// </summary>
        public enum CmpRanges {
            /// <summary>
            /// Tree is never added by CB_Range_Refresh, so in the *Items getters it only reaches
            /// the empty default branch.
            /// </summary>
            Null, All, Current, Tree,
        }
        /// <summary>
        /// 比较类型
        /// </summary>
        public CmpTypes CmpType {
            get {
                // Returns Null when nothing is selected, for example just after the item list is
                // cleared.
                if (this.CB_Type.SelectedItem is Cmp_ComboBoxItem) {
                    return ((Cmp_ComboBoxItem)this.CB_Type.SelectedItem).Type;
                } else {
                    return CmpTypes.Null;
                }
            }
        }
        /// <summary>
        /// 比较范围
        /// </summary>
        public CmpRanges CmpRange {
            get {
                if (this.CB_Range.SelectedItem is Cmp_ComboBoxItem) {
                    // Range items carry both a type and a range; this reads only the range.
                    return ((Cmp_ComboBoxItem)this.CB_Range.SelectedItem).Range;
                } else {
                    return CmpRanges.Null;
                }
            }
        }
        /// <summary>
        /// 刷新比较类型
        /// </summary>
        protected void CB_Type_Refresh() {
            this.CB_Type.Items.Clear();
            // Type items pass null for the range because a range is chosen in the second combo
            // box.
            this.CB_Type.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Diagram, null));
            this.CB_Type.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Funcblock, null));
            this.CB_Type.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Modbus, null));
            this.CB_Type.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Properties, null));

            // Selecting index 0 makes Diagram the default category.
            this.CB_Type.SelectedIndex = 0;
        }
        /// <summary>
        /// 刷新比较范围
        /// </summary>
        protected void CB_Range_Refresh() {
            // Clearing removes the selection, so CmpRange reports Null until a new item is
            // selected below.
            this.CB_Range.Items.Clear();
            // Diagram and Funcblock get All and Current; Modbus and Properties get only All. With
            // type Null no items are added and the range stays Null, so every *Items view is
            // empty.
            switch (CmpType) {
                case CmpTypes.Diagram:
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Diagram, CmpRanges.All));
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Diagram, CmpRanges.Current));

                    // Each rebuild selects the first entry, so the range falls back to All after
                    // every type change.
                    this.CB_Range.SelectedIndex = 0;

                    break;
                case CmpTypes.Funcblock:
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Funcblock, CmpRanges.All));
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Funcblock, CmpRanges.Current));

                    this.CB_Range.SelectedIndex = 0;
                    break;
                case CmpTypes.Modbus:
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Modbus, CmpRanges.All));

                    this.CB_Range.SelectedIndex = 0;

                    break;
                case CmpTypes.Properties:
                    this.CB_Range.Items.Add(new Cmp_ComboBoxItem(CmpTypes.Properties, CmpRanges.All));

                    this.CB_Range.SelectedIndex = 0;

                    break;
                default:
                    break;
            }
        }
        #endregion
        #endregion
        #endregion
        #region 各控件的事件处理函数
        #region 比较类型与比较范围
        /// <summary>
        /// 比较类型选择发生变更时的执行函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void CB_Type_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Category changes re-notify all four lists before the grids' visibility changes and
            // the range list is rebuilt.
            this.InvokePropertyChanged("LadderItems");
            this.InvokePropertyChanged("TextItems");
            this.InvokePropertyChanged("ModbusItems");
            this.InvokePropertyChanged("ParamsItems");

            // Only the grid that matches the type is visible. Hidden rather than Collapsed keeps
            // the layout space reserved.
            this.GD_Diagram.Visibility = (CmpType == CmpTypes.Diagram) ? Visibility.Visible : Visibility.Hidden;
            this.GD_FuncBlock.Visibility = (CmpType == CmpTypes.Funcblock) ? Visibility.Visible : Visibility.Hidden;
            this.GD_Modbus.Visibility = (CmpType == CmpTypes.Modbus) ? Visibility.Visible : Visibility.Hidden;
            this.GD_PLC.Visibility = (CmpType == CmpTypes.Properties) ? Visibility.Visible : Visibility.Hidden;

            // Rebuilt last, so the range choices match the newly selected type.
            this.CB_Range_Refresh();
        }
        /// <summary>
        /// 比较范围选择发生变更时的执行函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void CB_Range_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The range filter changes what LadderItems and TextItems return, so all lists are
            // notified again.
            this.InvokePropertyChanged("LadderItems");
            this.InvokePropertyChanged("TextItems");
            this.InvokePropertyChanged("ModbusItems");
            this.InvokePropertyChanged("ParamsItems");

        }
        #endregion
        #region 工具栏按键
        /// <summary>
        /// 上传并比较按钮的单击事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void BT_Upload_Click(object sender, RoutedEventArgs e) {
            // Upload and comparison are done by the facade; results presumably come back through
            // the *Pairs setters.
            ifparent.UploadAndCompare();
        }
        /// <summary>
        /// 打开比较工程按钮的单击事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void BT_Open_Click(object sender, RoutedEventArgs e) {
            // Opening the comparison project is likewise handed to the facade.
            ifparent.ShowOpenCompareProjectDialog();
        }
        /// <summary>
        /// 退出比较按钮的单击事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void BT_Close_Click(object sender, RoutedEventArgs e) {
            // Ending the comparison is handed to the facade.
            ifparent.CloseCompare();
        }
        #endregion
        #region 列表
        #region 梯形图
        /// <summary>
        /// 梯形图区域列表的选择发生变更的事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void DG_Diagram_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only the first newly selected item is used; other added items are ignored.
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is CompareLadderPair) {
                CompareLadderPair ladderpair = (CompareLadderPair)e.AddedItems[0];
                // Password gate: the typed password is checked against the first folder password
                // only. A wrong entry shows a message and keeps the dialog open; closing it
                // without a match leaves accepted false and skips navigation.
                if (ladderpair.CompareDiagram.FolderPasswords.Count > 0) {
                    bool accepted = false;
                    PasswordDialog pwdialog = new PasswordDialog("比较工程密码输入", String.Format("请输入程序{0}的密码：", ladderpair.CompareDiagram.Name), false);
                    pwdialog.EnsureButtonClick += (sender2, e2) => {
                        if (pwdialog.Password != ladderpair.CompareDiagram.FolderPasswords[0]) {
                            LocalizedMessageBox.Show("密码输入错误。");
                        } else {
                            accepted = true;
                            pwdialog.Close();
                        }
                    };
                    pwdialog.ShowDialog();
                    if (!accepted) {
                        return;
                    } else {
                        // Clearing the passwords means later selections that point at the same
                        // compared diagram no longer prompt.
                        ladderpair.CompareDiagram.FolderPasswords.Clear();
                    }
                }
                // Main path for a well-ordered range whose start network exists: navigate to (X1,
                // Y1), but only when that cell is inside the column capacity and the network's row
                // count.
                if (ladderpair.NetStart <= ladderpair.NetEnd && ladderpair.X1 <= ladderpair.X2 &&
                    ladderpair.NetStart >= 0 && ladderpair.NetStart < ladderpair.Diagram.NetworkCount) {
                    LadderNetworkModel network = ladderpair.Diagram.Children[ladderpair.NetStart];
                    if (ladderpair.X1 >= 0 && ladderpair.X1 < GlobalSetting.LadderXCapacity &&
                        ladderpair.Y1 >= 0 && ladderpair.Y1 < network.RowCount) {
                        this.ifparent.Navigate(network, ladderpair.X1, ladderpair.Y1);
                    }
                } else {
                    // Fallback: the network comes from NetStart, else NetEnd; the column from X1,
                    // else X2; the row from Y1, else Y2, checked against that network's rows.
                    // Example: NetStart -1, NetEnd 3, X1 2, X2 5 fails the first test (NetStart <
                    // 0), so network 3, column 2 and Y1 if valid are used.
                    int indexNet = -1;
                    int indexX = -1;
                    int indexY = -1;
                    if (ladderpair.NetStart >= 0 && ladderpair.NetStart < ladderpair.Diagram.NetworkCount) {
                        indexNet = ladderpair.NetStart;
                    } else if (ladderpair.NetEnd >= 0 && ladderpair.NetEnd < ladderpair.Diagram.NetworkCount) {
                        indexNet = ladderpair.NetEnd;
                    }
                    if (ladderpair.X1 >= 0 && ladderpair.X1 < GlobalSetting.LadderXCapacity) {
                        indexX = ladderpair.X1;
                    } else if (ladderpair.X2 >= 0 && ladderpair.X2 < GlobalSetting.LadderXCapacity) {
                        indexX = ladderpair.X2;
                    }
                    if (indexNet >= 0 && indexNet < ladderpair.Diagram.NetworkCount) {
                        LadderNetworkModel network = ladderpair.Diagram.Children[indexNet];
                        if (ladderpair.Y1 >= 0 && ladderpair.Y1 < network.RowCount) {
                            indexY = ladderpair.Y1;
                        } else if (ladderpair.Y2 >= 0 && ladderpair.Y2 < network.RowCount) {
                            indexY = ladderpair.Y2;
                        }
                        // If any index is still -1, nothing is navigated.
                        if (network != null &&
                            indexX >= 0 && indexY >= 0 && indexX < GlobalSetting.LadderXCapacity && indexY < network.RowCount) {
                            ifparent.Navigate(network, indexX, indexY);
                        }
                    }
                }
                // The compared diagram is loaded into the side viewer only when the main editor is
                // now showing the pair's diagram; otherwise the viewer keeps its previous content.
                if(ifparent.CurrentLadder?.Core == ladderpair.Diagram) {
                    this.ladderview.Core = ladderpair.CompareDiagram;
                    this.ladderview.Pair = ladderpair;
                }
            }
        }
        #endregion
        #region 函数功能块
        /// <summary>
        /// 函数功能块区域列表的选择发生变更的事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void DG_FuncBlock_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is CompareTextPair) {
                CompareTextPair pair = (CompareTextPair)e.AddedItems[0];
                if (pair.CmpCore.FolderPasswords.Count > 0) {
                    bool accepted = false;
                    PasswordDialog pwdialog = new PasswordDialog("比较工程密码输入", String.Format("请输入函数功能块{0}的密码：", pair.CmpCore.Name), false);
                    pwdialog.EnsureButtonClick += (sender2, e2) => {
                        if (pwdialog.Password != pair.CmpCore.FolderPasswords[0]) {
                            LocalizedMessageBox.Show("密码输入错误。");
                        } else {
                            accepted = true;
                            pwdialog.Close();
                        }
                    };
                    pwdialog.ShowDialog();
                    if (!accepted) {
                        return;
                    } else {
                        pair.CmpCore.FolderPasswords.Clear();
                    }
                }
                // Opens the pair's function block in the main editor at its Start position.
                this.ifparent.Navigate(pair.Core, pair.Start);

                // The compared block is shown only when the main editor ends up on the pair's
                // function block.
                if (ifparent.CurrentFuncBlock?.Core == pair.Core) {
                    this.funcblockview.Core = pair.CmpCore;
                    this.funcblockview.Pair = pair;
                }
            }

        }
        #endregion
        #region Modbus通讯
        /// <summary>
        /// Modbus通讯区域列表的选择发生变更时的事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        private void DG_Modbus_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is CompareModbusPair) {
                CompareModbusPair pair = (CompareModbusPair)e.AddedItems[0];

                // Stored for the ModbusSelectedPair property; no change notification is raised
                // here.
                this.modbusselectedpair = pair;
                // Highlights the differing Start to End range in the main project's Modbus table.
                ifparent.Select(pair.Core, pair.Start, pair.End);
                
                // When the compared model differs from the one on display, the old wrappers are
                // disposed and one new wrapper is built for each child of the new model, with this
                // control as owner; the list is then notified.
                if (pair.CmpCore != this.modbuscore) {
                    foreach (var item in modbusmodelitems) {
                        item.Dispose();
                    }
                    this.modbuscore = pair.CmpCore;
                    this.modbusmodelitems = modbuscore.Children.Select(mi => new Cmp_ModbusModelItem(this, mi)).ToList();
                    this.InvokePropertyChanged("ModbusModelItems");
                    
                } else {
                    // With the same model, the existing wrappers are updated in place instead of
                    // being rebuilt.
                    foreach (var item in modbusmodelitems) {
                        item.Update();
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion
        #region 接口相关
        /// <summary>
        /// 用来注册界面间事件引发的事件处理
        /// </summary>
        public event IWindowEventHandler Post;
        /// <summary>
        /// 接收界面交互内部事件引发的事件处理函数
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">事件的附加信息</param>
        void OnReceiveIWindowEvent(IWindow sender, IWindowEventArgs e) {
            // Only a selection change in the main tab control matters here. It changes the current
            // ladder or function block, which the Current range filters on, so only LadderItems
            // and TextItems are refreshed; the Modbus and parameter views do not depend on it.
            if (sender is IMainTabControl && e is MainTabControlEventArgs && ((MainTabControlEventArgs)e).Action == TabAction.SelectionChanged) {
                this.InvokePropertyChanged("LadderItems");
                this.InvokePropertyChanged("TextItems");
            }
        }
        #endregion
    }
}
