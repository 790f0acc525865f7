/*
 * Hosts a value-trend chart (GP_Main) and a grid (DG_Value) listing the ValueStory series of a
 * ValueLineModel, with toolbar actions to add, remove, export and import series. Assigning Core
 * makes the model the chart's drawing source and links the model's View back to this control.
 * Items exposes the model's Children for binding and is re-announced through PropertyChanged after
 * each change. Button enablement depends on the parent facade having a project (MDProj) and, for
 * remove and export, on a grid selection, so UpdateButtonEnable runs again after core, selection
 * or content changes. Export and import convert between ValueStory points and CSV line objects
 * read and written by CSVFileHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;
using SolmeLin.Core.Models;
using SolmeLin.Core.Helpers;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// ValueLineWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ValueLineWindow : UserControl, IValueLineWindow, IDisposable
    {
        /// <summary>
        /// Parent facade that supplies project state, dialogs and messages; Dispose clears it,
        /// after which the null-conditional checks in UpdateButtonEnable turn every toolbar button
        /// off.
        /// </summary>
        private InteractionFacade ifparent;
        public ValueLineWindow(InteractionFacade _ifparent)
        {
            InitializeComponent();
            ifparent = _ifparent;
            ifparent.PostIWindowEvent += new IWindowEventHandler(OnReceiveIWindowEvent);
            BT_Add.Content = new ToolbarIcon(BT_Add, 76, 24, 24);
            BT_Remove.Content = new ToolbarIcon(BT_Remove, 34, 24, 24);
            BT_Export.Content = new ToolbarIcon(BT_Export, 72, 24, 24);
            BT_Import.Content = new ToolbarIcon(BT_Import, 73, 24, 24);
            BT_LockView.Content = new ToolbarIcon(BT_LockView, 78, 24, 24);
            // 滚轮缩放、方向键平移；缩放或平移后视图锁定，取消锁定时回到跟随数据的全部范围
            GP_Main.Focusable = true;
            // Keyboard panning depends on this: KeyDown reaches GP_Main only while it holds focus,
            // so a click on the chart must give it focus first.
            GP_Main.MouseDown += (sender, e) => GP_Main.Focus();
            // A Delta of exactly zero also goes to ZoomOut. The wheel path calls ZoomIn with its
            // fixed arguments, so the zoom does not depend on where the pointer is.
            GP_Main.MouseWheel += (sender, e) => { if (e.Delta > 0) ZoomIn(); else ZoomOut(); BT_LockView.IsChecked = true; };
            GP_Main.KeyDown += OnChartKeyDown;
            // Only unchecking acts here: checking the button by hand keeps the current view, while
            // unchecking calls ResetView.
            BT_LockView.Click += (sender, e) => { if (BT_LockView.IsChecked != true) GP_Main.ResetView(); };
            // Runs before any core is assigned, so at this point it reflects only whether the
            // parent already has a project.
            UpdateButtonEnable();
            DataContext = this;
        }

        public void Dispose()
        {
            // Drops the binding source and the parent reference; IFParent and ViewParent then
            // return null.
            DataContext = null;
            ifparent = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. The class uses it with "Items" so
        /// bindings re-read the series list.
        /// </summary>
        protected void InvokePropertyChanged(String propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        public ushort DockID
        {
            get { return 12; }
        }
        public string Header
        {
            get { return Properties.Resources.ValueTendency; }
        }
        public System.Windows.Media.ImageSource Icon
        {
            get { return null; }
        }
        public InteractionFacade IFParent
        {
            get { return ifparent; }
        }
        IInteractionFacade IWindow.IFParent
        {
            get { return IFParent; }
        }

        private ValueLineModel core;
        /// <summary>
        /// The setter detaches the old model by giving the chart a DefaultGridPenningSource and
        /// clearing the old model's View, then attaches the new one. Because the field is nulled
        /// first and View is set only when it differs, a model whose View setter assigns Core back
        /// ends the exchange at the equality check. Setting null leaves the chart on the default
        /// source.
        /// </summary>
        public ValueLineModel Core
        {
            get { return core; }
            set
            {
                if (core == value)
                    return;
                var _oldcore = core;
                core = null;
                if (_oldcore != null)
                {
                    GP_Main.DrawingSource = new DefaultGridPenningSource();
                    if (_oldcore.View != null)
                        _oldcore.View = null;
                }
                core = value;
                if (core != null)
                {
                    GP_Main.DrawingSource = core;
                    if (core.View != this)
                        core.View = this;
                }
                UpdateButtonEnable();
                InvokePropertyChanged("Items");
            }
        }
        IModel IViewModel.Core
        {
            get { return Core; }
            // Any IModel that is not a ValueLineModel throws InvalidCastException here; null
            // passes through and detaches the current model.
            set { Core = (ValueLineModel)value; }
        }
        IViewModel IViewModel.ViewParent
        {
            get { return ifparent?.VMDProj; }
        }

        /// <summary>
        /// Returns the live Children list when a core is set, otherwise a new empty array, so
        /// bindings never see null. That fallback array has a fixed size.
        /// </summary>
        public IList<ValueStory> Items
        {
            get
            {
                if (core != null)
                    return core.Children;
                return new ValueStory[0];
            }
        }

        public void ZoomIn()
        {
            GP_Main.ZoomIn(0.5, 0.5);
        }

        public void ZoomOut()
        {
            GP_Main.ZoomOut();
        }

        public void MoveUp()
        {
            GP_Main.MoveUp();
        }
        public void MoveDown()
        {
            GP_Main.MoveDown();
        }
        public void MoveLeft()
        {
            GP_Main.MoveLeft();
        }
        public void MoveRight()
        {
            GP_Main.MoveRight();
        }

        /// <summary>
        /// Only the four arrow keys are handled. Any other key returns before the view is locked
        /// and leaves e.Handled false, so the key keeps routing to other handlers.
        /// </summary>
        private void OnChartKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up: MoveUp(); break;
                case Key.Down: MoveDown(); break;
                case Key.Left: MoveLeft(); break;
                case Key.Right: MoveRight(); break;
                default: return;
            }
            BT_LockView.IsChecked = true;
            // Marking arrow keys handled stops ordinary handlers further along the route from also
            // acting on them.
            e.Handled = true;
        }

        public event IWindowEventHandler Post;
        private void OnReceiveIWindowEvent(IWindow sender, IWindowEventArgs e)
        {
        }

        public void UpdateButtonEnable()
        {
            BT_Add.IsEnabled = ifparent?.MDProj != null;
            BT_Import.IsEnabled = ifparent?.MDProj != null;
            // Remove and export also need a grid selection, so DG_Value_SelectionChanged calls
            // this method again.
            BT_Remove.IsEnabled = ifparent?.MDProj != null && DG_Value.SelectedItem != null;
            BT_Export.IsEnabled = ifparent?.MDProj != null && DG_Value.SelectedItem != null;
        }

        private void BT_Add_Click(object sender, RoutedEventArgs e)
        {
            // The callback adds the dialog result to the model, announces Items so the grid
            // refreshes, and returns true to the dialog.
            ifparent.ShowAddMonitorValueDialog(result =>
            {
                core.Add(result);
                InvokePropertyChanged("Items");
                return true;
            });
            UpdateButtonEnable();
        }

        private void BT_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (DG_Value.SelectedItems == null)
                return;
            // The selection is copied with ToArray before removal, because removing series from
            // the bound model can change SelectedItems while it is being enumerated.
            foreach (var valuestory in DG_Value.SelectedItems.Cast<ValueStory>().ToArray())
                core.Remove(valuestory);
            InvokePropertyChanged("Items");
            UpdateButtonEnable();
        }

        private void BT_Export_Click(object sender, RoutedEventArgs e)
        {
            if (DG_Value.SelectedItems == null)
                return;
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "csv文件|*.csv";
            if (dialog.ShowDialog() == true)
            {
                var filename = dialog.FileName;
                var csvlines = new List<ICSVValueLine>();
                try
                {
                    foreach (ValueStory vs in DG_Value.SelectedItems)
                    {
                        // Each selected series becomes one CSV line. The address fields are
                        // narrowed by casts that truncate: for example, an Offset of 70000 becomes
                        // 4464 as a ushort.
                        var csvinfo = new CSVValueInfo((byte)vs.Base, (ushort)vs.Offset,
                                                     (byte)vs.Intra, (byte)vs.IntraOffset,
                                                     (byte)vs.Flag, (byte)vs.DataType);
                        var csvtimes = new List<uint>();
                        // IsFloat picks both the point type each entry is cast to and the CSV line
                        // class. Times and values go into parallel lists with one entry per point.
                        if (vs.IsFloat)
                        {
                            var csvvalues = new List<float>();
                            for (int i = 0; i < vs.Count; i++)
                            {
                                var vspoint = (ValueStoryFloatPoint)vs[i];
                                // TimeMS is cast to uint, so a negative time wraps to a large
                                // value.
                                csvtimes.Add((uint)vspoint.TimeMS);
                                csvvalues.Add(vspoint.ValueF);
                            }
                            var csvline = new CSVValueLineF(csvinfo, csvtimes, csvvalues);
                            csvlines.Add(csvline);
                        }
                        else
                        {
                            var csvvalues = new List<int>();
                            for (int i = 0; i < vs.Count; i++)
                            {
                                var vspoint = (ValueStoryIntPoint)vs[i];
                                csvtimes.Add((uint)vspoint.TimeMS);
                                csvvalues.Add(vspoint.ValueI);
                            }
                            var csvline = new CSVValueLineI(csvinfo, csvtimes, csvvalues);
                            csvlines.Add(csvline);
                        }
                    }
                    CSVFileHelper.ExportValueLine(filename, csvlines);
                }
                catch(Exception ex)
                {
                    // Any failure while building the lines or writing the file, including a point
                    // of the wrong type for the cast, is shown as one warning with the exception
                    // message in parentheses.
                    ifparent.ShowWarning(String.Format("{0}({1})", Properties.Resources.Export_Failed, ex.Message));
                }
            }
        }

        private void BT_Import_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "csv文件|*.csv";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                int countTotal = 0, countSuccess = 0, countFailure = 0;
                // Each chosen file counts once toward the total and once toward either success or
                // failure. Lines applied before an exception in the same file stay applied.
                foreach(var filename in dialog.FileNames)
                {
                    countTotal++;
                    try
                    {
                        foreach (var csvline in CSVFileHelper.ImportValueLine(filename))
                        {
                            // A CSV line matches an existing series only when all six address and
                            // type fields are equal after the same narrowing casts used by export.
                            var valueStory = core.Children.FirstOrDefault(vs => (byte)vs.DataType == csvline.ValueInfo.DataType &&
                            (byte)vs.Base == csvline.ValueInfo.BaseAddress &&
                            (ushort)vs.Offset == csvline.ValueInfo.Offset &&
                            (byte)vs.Intra == csvline.ValueInfo.IntraAddress &&
                            (byte)vs.IntraOffset == csvline.ValueInfo.IntraOffset &&
                            (byte)vs.Flag == csvline.ValueInfo.Flag);

                            // With no match, a new monitored value is built from the CSV fields
                            // and added, and the series that Add appends is taken as the last
                            // child.
                            if (valueStory == null)
                            {
                                var addmvresult = new AddMonitorValueDialog_Result((ValueModel.Bases)(int)csvline.ValueInfo.BaseAddress,
                                                                                   (int)csvline.ValueInfo.Offset,
                                                                                   (ValueModel.Bases)(int)csvline.ValueInfo.IntraAddress,
                                                                                   (int)csvline.ValueInfo.IntraOffset,
                                                                                   (ValueModel.Types)(int)csvline.ValueInfo.DataType,
                                                                                   (int)csvline.ValueInfo.Flag,
                                                                                   1);
                                core.Add(addmvresult);
                                valueStory = core.Children.LastOrDefault();
                            }
                            // Clearing first makes import replace a matched series' points rather
                            // than append to them. When two lines share an address, the later one
                            // wins.
                            valueStory.Clear();
                            if(csvline is ICSVValueLineF)
                            {
                                var vff = (ICSVValueLineF)csvline;
                                // Pairs are read up to the shorter of the times and values lists:
                                // with 5 times and 3 values, only 3 points are added. Times are
                                // cast from uint to int.
                                for (int i = 0; i < Math.Min(csvline.Times.Count, vff.Values.Count); i++)
                                {
                                    valueStory.AddF((int)csvline.Times[i], vff.Values[i]);
                                }
                            }
                            else if(csvline is ICSVValueLineI)
                            {
                                var vii = (ICSVValueLineI)csvline;
                                for (int i = 0; i < Math.Min(csvline.Times.Count, vii.Values.Count); i++)
                                {
                                    valueStory.AddI((int)csvline.Times[i], vii.Values[i]);
                                }
                            }
                        }
                        countSuccess++;
                    }
                    catch (Exception)
                    {
                        countFailure++;
                    }
                }
                // The summary text is chosen by the UI culture: Chinese text when CultureIsZH_CN
                // is true, English otherwise.
                ifparent.ShowInfo(String.Format(App.CultureIsZH_CN() ? "共导入{0}个文件，{1}成功，{2}失败。" : "{0} files imported, {1} success and {2} failed.", countTotal, countSuccess, countFailure));
                // Called once after all files, even when every file failed, so the model reports a
                // single reset for the whole import.
                core.InvokeEntityReset();
            }
        }

        private void DG_Value_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the remove and export buttons in step with whether anything is selected.
            UpdateButtonEnable();
        }

    }
}
