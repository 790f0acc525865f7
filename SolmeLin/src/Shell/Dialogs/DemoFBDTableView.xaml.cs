/*
 * Builds a fixed preview of a symbol table as a 4-row by 3-column grid: a header row followed by
 * three sample items. The constructor fills `items` and creates each cell as a TextBlock inside a
 * Border placed in `GD_Main`. It then fills every cell through `SetText`, which picks header or
 * body formatted text and copies its text, font and colour onto the TextBlock. `Update` rewrites
 * every cell from the current static text styles and resets `RowHeight`. It relies on `tbs` being
 * stored row by row, so cell (x, y) is at index y*3+x.
 */
using SolmeLin.Shell.Managers;
using SolmeLin.Shell.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// DemoFBDTableView.xaml 的交互逻辑
    /// </summary>
    public partial class DemoFBDTableView : UserControl
    {
        #region 成员
        /// <summary>
        /// 符号表条目集合，不包括示范的表头（VAR名称、DEVICE、COMMENT）
        /// </summary>
        List<Core.Models.IFBDLabelTableItem> items;
        /// <summary>
        /// 格子
        /// </summary>
        List<TextBlock> tbs;
        /// <summary>
        /// 格子边缘
        /// </summary>
        List<Border> bds;
        #endregion

        #region 属性
        public double RowHeight
        {
            // Backed by `RowHeightProperty`, whose default is `FBDViewRow.TableLineHeight` as read
            // when the property is registered.
            get { return (double)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register("RowHeight", typeof(double), typeof(DemoFBDTableView), new PropertyMetadata(FBDViewRow.TableLineHeight, OnPropertyChanged_RowHeight));
        /// <summary>
        /// Forwards property changes to the instance's virtual `OnRowHeightChanged`; the type check
        /// keeps other objects out.
        /// </summary>
        private static void OnPropertyChanged_RowHeight(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DemoFBDTableView)
                ((DemoFBDTableView)d).OnRowHeightChanged(e);
        }
        /// <summary>
        /// Empty hook, so changing `RowHeight` has no effect here unless a subclass overrides this.
        /// </summary>
        protected virtual void OnRowHeightChanged(DependencyPropertyChangedEventArgs e) { }
        #endregion

        #region 方法
        public DemoFBDTableView()
        {
            InitializeComponent();
            items = new List<Core.Models.IFBDLabelTableItem>();
            tbs = new List<TextBlock>();
            bds = new List<Border>();
            // Row 0 is the header and has no item, so rows 1 to 3 create three items and body row
            // y later reads `items[y - 1]`.
            for (int y = 0; y < 4; y++)
            {
                if (y > 0)
                {
                    // The item is added before this row's cells are built, so `SetText` at the end
                    // of the inner loop can already read `items[y - 1]`.
                    DemoFBDLabelTableItem item = new DemoFBDLabelTableItem();
                    // Row y shows VAR{y} and D{y}, so the three body rows read VAR1/D1 through
                    // VAR3/D3.
                    item.Label = string.Format("VAR{0}", y);
                    item.Address = string.Format("D{0}", y);
                    item.Comment = string.Format("第{0}个符号", y);
                    items.Add(item);
                }
                for (int x = 0; x < 3; x++)
                {
                    TextBlock tb = new TextBlock() { SnapsToDevicePixels = true, Margin = new Thickness(4, 1, 4, 1) };
                    // Only header cells get `TableTitleBrush`; body cells get a null background.
                    Border bd = new Border() { SnapsToDevicePixels = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, BorderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 128, 128, 128)), Background = y == 0 ? FBDViewRow.TableTitleBrush : (Brush)null, Child = tb };
                    // Only the top row draws a top edge and only the first column draws a left
                    // edge, so shared edges are not drawn twice; for example, cell x=1, y=2 gets
                    // (0, 0, 0.75, 0.75).
                    bd.BorderThickness = y == 0 && x == 0 ? new Thickness(0.75, 0.75, 0.75, 0.75) : y == 0 && x > 0 ? new Thickness(0.00, 0.75, 0.75, 0.75) : y > 0 && x == 0 ? new Thickness(0.75, 0.00, 0.75, 0.75) : new Thickness(0.00, 0.00, 0.75, 0.75);
                    Grid.SetRow(bd, y);
                    Grid.SetColumn(bd, x);
                    // Cells are appended in row-major order, which is the y*3+x indexing `Update`
                    // depends on.
                    tbs.Add(tb);
                    bds.Add(bd);
                    GD_Main.Children.Add(bd);
                    SetText(x, y, tb);
                }
            }
        }
        public void Update()
        {
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 3; x++)
                    SetText(x, y, tbs[y * 3 + x]);
            // Re-reads the current static line height; the change callback runs only if this value
            // differs from the present one.
            RowHeight = FBDViewRow.TableLineHeight;
        }
        protected void SetTypeface(TextBlock tb, Typeface tf)
        {
            tb.FontFamily = tf.FontFamily;
            tb.FontWeight = tf.Weight;
            tb.FontStretch = tf.Stretch;
            tb.FontStyle = tf.Style;
        }
        protected void SetText(int ix, int iy, TextBlock tb)
        {
            // Row 0 uses the header text for column `ix`; any other row uses item `iy - 1` with
            // column `ix`.
            FormattedText ft = iy == 0 ? (FormattedText)new FBDTableTitleText(ix) : new FBDTableText(items[iy - 1], ix);
            SetText(tb, ft);
        }
        protected void SetText(TextBlock tb, FormattedText ft)
        {
            tb.Text = ft.Text;
            // Two independent type checks: text of any other FormattedText type sets only `Text`
            // and leaves the font unchanged.
            if (ft is FBDTableTitleText)
            {
                SetTypeface(tb, FBDTableTitleText.Typeface);
                tb.FontSize = FBDTableTitleText.FontSize;
                tb.Foreground = FBDTableTitleText.Foreground;
            }
            if (ft is FBDTableText)
            {
                SetTypeface(tb, FBDTableText.Typeface);
                tb.FontSize = FBDTableText.FontSize;
                tb.Foreground = FBDTableText.Foreground;
            }
        }
        #endregion
    }

    /// <summary>
    /// Fixed sample row for the preview: label, address and comment are stored, `ShowValue` is
    /// always empty and `RefCount` always 1 (their setters discard the value), `PropertyChanged` is
    /// never raised and `Dispose` does nothing.
    /// </summary>
    public class DemoFBDLabelTableItem : Core.Models.IFBDLabelTableItem
    {
        #region 成员
        string label;
        string address;
        string comment;
        #endregion

        #region 属性
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public string ShowValue
        {
            get { return string.Empty; }
            set { }
        }
        public int RefCount
        {
            get { return 1; }
            set {  }
        }
        #endregion

        #region 方法
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void Dispose(){}
        #endregion
    }
}
