/*
 * Tab page that shows a model's pulse curves through its Diagram control and lets the user pick
 * which curves are visible, toggle the two display flags and inspect the pulse-output instructions
 * of the owning project. The window and MonitorDiagramModel point at each other through their Core
 * and Window setters. The window also listens to the model's PropertyChanged to republish
 * IsPulseOnly and IsPulseAuto for its own bindings. Per-pulse check boxes are built from the
 * device's pulse range and write their state both into the model's IsPulseVisibles array and into
 * the diagram drawing. The constructor sets Core before building the boxes, since
 * InitializePulseCheckBox reads and writes the model.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 脉冲信号监控界面
    /// </summary>
    public partial class MonitorDiagramWindow : BaseTabItem
    {
        #region 私有变量
        /// <summary>
        /// 此类是否被销毁
        /// </summary>
        private bool isdisposed;
        /// <summary>
        /// 窗体图标
        /// </summary>
        private static readonly ImageSource icon = new BitmapImage(new Uri(SolmeLin.Properties.Resources.Monitor_Icon_Path, UriKind.Relative));
        /// <summary>
        /// 窗体的父视图
        /// </summary>
        private ProjectViewModel parent;
        /// <summary>
        /// 窗体的核心模型
        /// </summary>
        private MonitorDiagramModel core;
        /// <summary>
        /// 脉冲选择（的选择框）列表
        /// </summary>
        private CheckBox[] CK_Pulses;

        #endregion

        #region 构造与析构
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent"></param>
        /// <param name="_tabcontrol"></param>
        /// <param name="_core"></param>
        public MonitorDiagramWindow(SolmeLin.Shell.Models.ProjectViewModel _parent, SolmeLin.Shell.MainTabControl _tabcontrol, MonitorDiagramModel _core) : base(_tabcontrol)
        {
            InitializeComponent();
            // DataContext is the window itself so XAML bindings reach IsPulseOnly and IsPulseAuto,
            // which forward to the model.
            base.DataContext = this;

            this.parent = _parent;
            this.Core = _core;
            this.Diagram.Core = _core;      // 重要：Core 修改的后于图形库考虑，此处要（重新）设定一遍。

            this.InitializePulseCheckBox();
            this.UpdateInsts();
            // Applied directly once because OnCorePropertyChanged only runs on later changes.
            this.GD_Args.Visibility = this.IsPulseOnly ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取当前实例是否存在或已被销毁
        /// </summary>
        public bool IsDisposed
        {
            get { return this.isdisposed; }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void Dispose()
        {
            if (this.isdisposed)
                return;
            this.isdisposed = true;
            base.Dispose();
            this.Diagram.Dispose();
            // Setting Core to null unsubscribes from the model and clears the model's Window link,
            // so the model no longer references this page.
            this.Core = null;
        }

        /// <summary>
        /// 初始化脉冲选择列表
        /// </summary>
        public void InitializePulseCheckBox()
        {
            // 清除已经生成的 CheckBox
            if (this.CK_Pulses != null)
            {
                // Old handlers are detached so the discarded boxes no longer update the model or
                // the drawing.
                this.GD_Select.Children.Clear();
                foreach (var ck in this.CK_Pulses)
                {
                    ck.Checked -= this.OnPulseChecked;
                    ck.Unchecked -= this.OnPulseUnchecked;
                }
            }
            this.CK_Pulses = null;

            // 添加当前的 CheckBox
            if (this.Project != null)
            {
                // Sizing PulseCount here makes the model allocate a point list for each pulse the
                // device has; the count must stay within the model's ten slots.
                this.core.PulseCount = this.Project.Device.PulseRange.Count;
                this.CK_Pulses = new CheckBox[core.PulseCount];
                for (int i = 0; i < core.PulseCount; i++)
                {
                    CheckBox ck = new CheckBox();
                    // IsChecked is set before the handlers are attached so no Checked event fires
                    // during setup; the drawing is synced by the direct SetTendencyVisible call
                    // instead.
                    ck.IsChecked = this.core.IsPulseVisibles[i];
                    this.Diagram.Drawing.SetTendencyVisible(i, this.core.IsPulseVisibles[i]);
                    ck.Checked += this.OnPulseChecked;
                    ck.Unchecked += this.OnPulseUnchecked;
                    // Five pulses per row, two grid columns each, with the box in the even column
                    // and the label in the odd one; for i = 7 that is row 1, columns 4 and 5.
                    Grid.SetRow(ck, i / 5);
                    Grid.SetColumn(ck, i % 5 * 2);
                    this.GD_Select.Children.Add(ck);
                    this.CK_Pulses[i] = ck;
                    TextBlock tb = new TextBlock();
                    // Indexes 0 to 7 are labelled Y0 to Y7; 8 and 9 become Y10 and Y11.
                    tb.Text = string.Format("Y{0:d}", i > 7 ? 10 + (i - 8) : i);
                    // The label uses the same brush index as its curve, so the two share a color.
                    tb.Foreground = MonitorDiagramDrawer.Diagram_TendencyLineBrushes[i];
                    Grid.SetRow(tb, i / 5);
                    Grid.SetColumn(tb, i % 5 * 2 + 1);
                    this.GD_Select.Children.Add(tb);
                }
            }
        }

        /// <summary>
        /// 获取当前选项卡的页头
        /// </summary>
        public override string Header
        {
            get { return SolmeLin.Properties.Resources.MainWindow_PulseMonitor; }
        }

        /// <summary>
        /// 获取当前选项卡的图标
        /// </summary>
        public override ImageSource Icon
        {
            get { return MonitorDiagramWindow.icon; }
        }

        /// <summary>
        /// 获取当前选项卡的父项目
        /// </summary>
        public SolmeLin.Core.Models.ProjectModel Project
        {
            get { return this.IFParent == null ? null : (SolmeLin.Core.Models.ProjectModel)this.IFParent.Project; }
        }

        /// <summary>
        /// 获取或设置当前选项卡的核心模型
        /// </summary>
        public MonitorDiagramModel Core
        {
            get { return this.core; }
            set
            {
                // 如果要设置的核心模型已经与当前核心模型相同，那么直接返回，不要再处理
                if (this.core == value)
                    return;
                // 首先断开原先的连接，当然断开的前提是存在原先的视图模型
                MonitorDiagramModel mdm = this.core;
                this.core = null;
                if (mdm != null)
                {
                    // Unsubscribing from the old model stops its flag changes from reaching this
                    // page.
                    mdm.PropertyChanged -= this.OnCorePropertyChanged;
                    if (mdm.Window != null)        // 先修改逻辑层属性，若逻辑层属性判断成功则会根据逻辑层的修改来恢复这里的属性
                        mdm.Window = null;
                }
                // 重新设定核心模型
                this.core = value;
                // value 可能为空，因为要重置当前图形库的核心模型，取消原先的关联
                if (this.core != null)
                {
                    this.core.PropertyChanged += this.OnCorePropertyChanged;
                    // The equality check ends the mutual call: the model's Window setter calls
                    // back into this setter, which then sees the same core and returns.
                    if (this.core.Window != this)
                        this.core.Window = this;
                }
            }
        }

        /// <summary>
        /// 当核心模型的某个参数被修改时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCorePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the two flag names are forwarded; InvokePropertyChanged republishes them under
            // the same name so bindings on this page re-read the forwarding properties.
            switch (e.PropertyName)
            {
                case "IsPulseOnly":
                    // 只显示波形时隐藏指令参数栏
                    this.GD_Args.Visibility = this.IsPulseOnly ? Visibility.Collapsed : Visibility.Visible;
                    this.InvokePropertyChanged(e.PropertyName);
                    break;
                case "IsPulseAuto":
                    this.InvokePropertyChanged(e.PropertyName);
                    break;
                default:
                    break;
            }
        }

        #region 即便冗余也不用属性而用函数来获取值信息

        /// <summary>
        /// 当前是否允许显示某个脉冲
        /// </summary>
        /// <param name="pulseid"></param>
        /// <returns></returns>
        public bool IsPulseCheck(int pulseid)
        {
            // False when the boxes are not built yet, when the id is past the last box, or when
            // the box is in the indeterminate (null) state.
            return this.CK_Pulses != null && this.CK_Pulses.Length > pulseid && (this.CK_Pulses[pulseid].IsChecked.HasValue && this.CK_Pulses[pulseid].IsChecked.Value);
        }

        /// <summary>
        /// 是否只显示脉冲
        /// </summary>
        public bool IsPulseOnly
        {
            get { return this.core != null ? this.core.IsPulseOnly : false; }
            // Setting goes to the model, which raises PropertyChanged and returns through
            // OnCorePropertyChanged; without a model the value is dropped and the getter reports
            // false.
            set { if (this.core != null) this.core.IsPulseOnly = value; }
        }

        /// <summary>
        /// 是否自动更新
        /// </summary>
        public bool IsPulseAuto
        {
            get { return this.core != null ? this.core.IsPulseAuto : false; }
            set { if (this.core != null) this.core.IsPulseAuto = value; }
        }

        
        #endregion

        #region 指令参数与按钮
        /// <summary>
        /// 重新列出工程中的脉冲输出类指令，保留原先的选择
        /// </summary>
        private void UpdateInsts()
        {
            object selected = this.CB_Inst.SelectedItem;
            // Collects the children of the children of every diagram in the model's project and
            // keeps those whose format outline is PULSE; with no model or project the source
            // becomes null.
            this.CB_Inst.ItemsSource = this.core?.Parent == null ? null : this.core.Parent.Diagrams
                .SelectMany(d => d.Children).SelectMany(n => n.Children)
                .Where(u => u.Format.Outline == LadderUnitModel.Outlines.PULSE).ToArray();
            // Restoring by reference selects the old item only if that same object is in the new
            // array.
            this.CB_Inst.SelectedItem = selected;
        }

        /// <summary>
        /// 选择指令时，参数表列出它的各参数名与当前写法
        /// </summary>
        private void CB_Inst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LadderUnitModel unit = this.CB_Inst.SelectedItem as LadderUnitModel;
            // Zip pairs each format entry's Name with the matching child's Text in order and stops
            // at the shorter of the two sequences.
            this.DG_Args.ItemsSource = unit == null ? null : unit.Format.Formats
                .Zip(unit.Children, (f, v) => new KeyValuePair<string, string>(f.Name, v.Text)).ToArray();
        }

        /// <summary>
        /// 更新：重新列出指令，并把扫描处移到最后记录的时间
        /// </summary>
        private void BT_Update_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateInsts();
            // int.MinValue from TimeEnd means nothing is recorded, so there is no time to scan to.
            if (this.core != null && this.core.TimeEnd != int.MinValue)
                this.Diagram.XScanTo(this.core.TimeEnd);
        }

        /// <summary>
        /// 清除：清空全部记录并重画
        /// </summary>
        private void BT_Clear_Click(object sender, RoutedEventArgs e)
        {
            if (this.core == null)
                return;
            // Reset empties the lists but keeps them allocated; the drawing is redrawn here
            // because the model raises no event for it.
            this.core.Reset();
            this.Diagram.Drawing.Update();
        }
        #endregion

        /// <summary>
        /// 当用户点击某个脉冲显示按钮时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPulseChecked(object sender, RoutedEventArgs e)
        {
            CheckBox ck = (CheckBox)sender;
            if (this.CK_Pulses.Contains(ck))
            {
                // The box's position in CK_Pulses is its pulse id; the state goes into the model's
                // IsPulseVisibles, which the binary Save stores, and into the drawing.
                int pulseid = Array.IndexOf(this.CK_Pulses, ck);
                this.core.IsPulseVisibles[pulseid] = true;
                this.Diagram.Drawing.SetTendencyVisible(pulseid, true);
            }
        }

        /// <summary>
        /// 当用户取消某个脉冲显示按钮时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPulseUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox ck = (CheckBox)sender;
            if (this.CK_Pulses.Contains(ck))
            {
                // Same lookup as OnPulseChecked, hiding the curve instead.
                int pulseid = Array.IndexOf(this.CK_Pulses, ck);
                this.core.IsPulseVisibles[pulseid] = false;
                this.Diagram.Drawing.SetTendencyVisible(pulseid, false);
            }
        }
        #endregion
    }
}
