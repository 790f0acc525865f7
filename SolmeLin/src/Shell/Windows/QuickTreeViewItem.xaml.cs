/*
 * A Canvas row whose DataContext is a QuickTreeViewInfo. It owns a container that draws the row
 * and keeps the info's Item back-reference on whichever row currently shows that info. It turns
 * mouse input into expand toggles and double-click notifications. All rows share one static rename
 * TextBox and one error TextBlock, moved to the row held in RenameOwner. Pressing Enter or leaving
 * the box reports the typed name to the root view.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using SolmeLin.Shell.Models;


namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// QuickTreeViewItem.xaml 的交互逻辑
    /// </summary>
    public partial class QuickTreeViewItem : Canvas, IViewModel, IDisposable
    {
        private QuickTreeViewContainer container;
        /// <summary>
        /// The info shown before the latest DataContext change, kept so its Item back-reference can
        /// be released.
        /// </summary>
        private QuickTreeViewInfo oldinfo;
        /// <summary>
        /// A single instance for all rows, so at most one row can show a rename box at a time.
        /// </summary>
        private static TextBox TB_Rename;
        private static TextBlock TB_ErrorMsg;
        private static QuickTreeViewItem RenameOwner;

        public QuickTreeViewItem()
        {
            InitializeComponent();
            container = new QuickTreeViewContainer(this);
            oldinfo = null;
            this.Children.Add(container);
            this.Height = 18;
            this.Background = Brushes.Transparent;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.Focusable = true;
        }

        #region IDisposable

        public void Dispose()
        {
            // The container leaves the canvas before it is disposed and its drawing child is
            // detached.
            this.Children.Clear();
            this.Container?.Dispose();
            this.container = null;
        }

        #endregion

        #region 公有成员

        public QuickTreeViewContainer Container
        {
            get { return container; }
        }

        public QuickTreeViewInner Inner
        {
            get { return Container?.ViewContent; }
        }

        public QuickTreeViewInfo Info
        {
            get
            {
                // Any other DataContext, null included, reads as no info, which is why callers use
                // ?.
                if (!(this.DataContext is QuickTreeViewInfo))
                    return null;
                return (QuickTreeViewInfo)(this.DataContext);
            }
        }

        #region IViewModel 成员

        SolmeLin.Core.Models.IModel IViewModel.Core
        {
            get { return Info; }
            // The assigned value is ignored; the core is always derived from DataContext.
            set { }
        }

        IViewModel IViewModel.ViewParent
        {
            get { return Info?.Parent?.Item; }
        }

        #endregion

        #endregion

        #region 重命名功能

        /// <summary>
        /// Runs each time the shared box is added to a row, so the name is focused and fully
        /// selected, ready to be replaced.
        /// </summary>
        private static void OnRenameTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (RenameOwner != null)
            {
                TB_Rename.Focus();
                TB_Rename.SelectAll();
            }
        }
        private static void OnRenameTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (RenameOwner != null)
            {
                // Only Enter commits; other keys just edit the text.
                if (e.Key == Key.Return)
                {
                    RenameOwner.Info?.RootView?.InvokeRenamed(
                        RenameOwner.Info,
                        TB_Rename.Text);
                }
            }
        }
        /// <summary>
        /// Leaving the box also commits, so clicking elsewhere acts like pressing Enter.
        /// </summary>
        private static void OnRenameTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (RenameOwner != null)
            {                
                RenameOwner.Info?.RootView?.InvokeRenamed(
                    RenameOwner.Info,
                    TB_Rename.Text);
            }
        }

        static QuickTreeViewItem()
        {
            TB_Rename = new TextBox()
            {
                Width = 300,
                Height = 21,
                VerticalContentAlignment = VerticalAlignment.Top,
                FontSize = 12
            };
            TB_ErrorMsg = new TextBlock()
            {
                Height = 18,
                TextWrapping = TextWrapping.Wrap,
                Foreground = Brushes.Red
            };
            RenameOwner = null;
            TB_Rename.VerticalContentAlignment = VerticalAlignment.Top;
            TB_Rename.Loaded += new RoutedEventHandler(OnRenameTextBoxLoaded);
            TB_Rename.KeyDown += new KeyEventHandler(OnRenameTextBoxKeyDown);
            TB_Rename.LostKeyboardFocus += 
                new KeyboardFocusChangedEventHandler(OnRenameTextBoxLostKeyboardFocus);
        }

        public string GetRenameText()
        {
            return TB_Rename.Text;
        }

        public void OpenRenameTextBox(string errormsg)
        {
            // Another row's rename session is ended first, and its info is told before the shared
            // box is taken from it.
            if (RenameOwner != null && RenameOwner != this)
            {
                RenameOwner?.Info?.RenameClose();
                RenameOwner?.CloseRenameTextBox();
            }
            RenameOwner = this;
            // Worked example at Level 1: the error text goes to left 20, top 19, just below the
            // 18-high row. The box goes to 20 + 22 + 24 = 66, lining up with the drawn row text.
            double x = QuickTreeViewInner.LevelWidth * Info.Level;
            Canvas.SetLeft(TB_ErrorMsg, x);
            Canvas.SetTop(TB_ErrorMsg, 19);
            x += QuickTreeViewInner.ExpandAllWidth;
            x += QuickTreeViewInner.IconAllWidth;
            Canvas.SetLeft(TB_Rename, x);
            Canvas.SetTop(TB_Rename, 0);
            // The name is copied from Info only when the box is newly added. Reopening it, for
            // example to show an error, keeps the typed text and reselects it.
            if (!this.Children.Contains(TB_Rename))
            {
                TB_Rename.Text = Info.Text;
                this.Children.Add(TB_Rename);
            }
            else
            {
                TB_Rename.Focus();
                TB_Rename.SelectAll();
            }
            // Height 36 makes room for the error line under the box; otherwise 21 fits the box
            // alone.
            if(errormsg != null)
            {
                TB_ErrorMsg.Text = errormsg;
                if (!this.Children.Contains(TB_ErrorMsg))
                    this.Children.Add(TB_ErrorMsg);
                this.Height = 36;
            }
            else
            {
                TB_ErrorMsg.Text = "";
                if (this.Children.Contains(TB_ErrorMsg))
                    this.Children.Remove(TB_ErrorMsg);
                this.Height = 21;
            }
        }

        public void CloseRenameTextBox()
        {
            // Clears the owner and restores the plain 18-high row. It does not notify the info.
            RenameOwner = null;
            if (this.Children.Contains(TB_Rename))
                this.Children.Remove(TB_Rename);
            if (this.Children.Contains(TB_ErrorMsg))
                this.Children.Remove(TB_ErrorMsg);
            this.Height = 18;
        }

        #endregion

        #region 布局事件重载
        
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A DataContext change means this row now shows another info, or none.
            if (e.Property.Name.Equals("DataContext"))
            {
                if (oldinfo != null)
                {
                    // The back-reference is cleared only if it still points here, since another
                    // row may already have claimed that info.
                    if (oldinfo.Item == this)
                        oldinfo.Item = null;
                }
                if (Info != null)
                {
                    if (Info.Item != this)
                        Info.Item = this;
                    // The new info is mid-rename, so the shared box moves here with its current
                    // text and error. Its Loaded handler refocuses it.
                    if (Info.IsRenaming)
                    {
                        RenameOwner?.CloseRenameTextBox();
                        RenameOwner = this;
                        if (!this.Children.Contains(TB_Rename))
                            this.Children.Add(TB_Rename);
                        if(TB_ErrorMsg.Text.Length > 0)
                        {
                            if (!this.Children.Contains(TB_ErrorMsg))
                                this.Children.Add(TB_ErrorMsg);
                            this.Height = 36;
                        }
                        else
                        {
                            if (this.Children.Contains(TB_ErrorMsg))
                                this.Children.Remove(TB_ErrorMsg);
                            this.Height = 18;
                        }
                    }
                    else if (RenameOwner == this)
                    {
                        CloseRenameTextBox();
                    }

                }
                oldinfo = Info;
                // Redraws for the new info, or clears the drawing when there is none.
                Container?.Update();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Info != null)
            {
                Point p = e.GetPosition(this);
                double x = QuickTreeViewInner.LevelWidth * Info.Level;
                bool isin = true;
                // Expand-slot hover is turned off while any rename is active. The slot is [x,
                // x+22), so at Level 1 it covers 20 ≤ X < 42.
                isin &= !QuickTreeViewInfo.HasRenaming;
                isin &= p.X >= x && p.X < x + QuickTreeViewInner.ExpandAllWidth;
                Info.IsMouseInExpand = isin;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (Info != null)
            {
                Info.IsMouseInExpand = false;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click inside the expand slot toggles the row, then asks the root view to rebuild
            // its items.
            if (Info?.IsMouseInExpand == true)
            {
                Info.IsExpanded = !Info.IsExpanded;
                Info.RootView.RefreshItems(true);
            }
            // The second press of a double click also notifies the root view.
            if(e.ClickCount == 2)
            {
                Info?.RootView?.InvokeDoubleClick(Info);
            }
        }

        #endregion
    }
}
