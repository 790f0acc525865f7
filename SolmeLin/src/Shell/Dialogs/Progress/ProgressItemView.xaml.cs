/*
 * Shows one ProgressItem taken from the DataContext. Update redraws the text, colours, progress
 * bar, buttons and phrase labels from the item's Status and YesNo flag. When the DataContext
 * changes, the old item's View link and PropertyChanged subscription are removed and the new item
 * gets both, so any property change on the item redraws the control. The Yes and No buttons pass
 * the answer to the item's Parent, together with the typed password when a password or identity is
 * requested.
 */
namespace SolmeLin.Shell.Dialogs.Progress
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// ProgressItemView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressItemView : UserControl
    {
        public ProgressItemView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Null whenever the DataContext is not a ProgressItem.
        /// </summary>
        public ProgressItem Core
        {
            get
            {
                if (!(this.DataContext is ProgressItem))
                    return null;
                return this.DataContext as ProgressItem;
            }
        }
        /// <summary>
        /// Created the first time a password or identity is requested, then kept in the grid and
        /// only hidden after that.
        /// </summary>
        CustomPasswordBox ui_pswd;

        /// <summary>
        /// Returns null if no password or identity request has happened yet.
        /// </summary>
        public string GetInputPassword()
        {
            if (ui_pswd == null)
                return null;
            return ui_pswd.Password;
        }

        /// <summary>
        /// With no item, every Status comparison is false: the text is empty and black, the bar
        /// shows 0 and is hidden, and the buttons and phrase labels are hidden.
        /// </summary>
        public void Update()
        {
            this.TL_Text.Text = this.Core?.Text ?? string.Empty;
            // Error uses Brush_Error, Warning uses Brush_Warning, and any other status uses black.
            this.TL_Text.Foreground = this.Core?.Status == ProgressStatus.Error ? Brush_Error : this.Core?.Status == ProgressStatus.Warning ? Brush_Warning : Brushes.Black;
            this.TL_Text.FontWeight = this.Core?.Status == ProgressStatus.Error ? FontWeights.Bold : FontWeights.Normal;
            this.UI_Bar.Percentage = this.Core?.Percentage ?? 0;
            this.UI_Bar.IsScrolling = this.Core?.Status == ProgressStatus.Scrolling;
            this.UI_Bar.Visibility = this.Core?.Status == ProgressStatus.Percentage || this.Core?.Status == ProgressStatus.Scrolling ? Visibility.Visible : Visibility.Hidden;
            // The YesNo flag shows the Yes button whatever the Status is.
            this.BN_Yes.Visibility = this.Core?.Status == ProgressStatus.Ok || this.Core?.Status == ProgressStatus.YesNo || this.Core?.Status == ProgressStatus.Finish || this.Core?.Status == ProgressStatus.RequestPassword || this.Core?.Status == ProgressStatus.RequestIdentity || (this.Core?.YesNo ?? false) ? Visibility.Visible : Visibility.Hidden;
            this.BN_No.Visibility = this.Core?.Status == ProgressStatus.YesNo || (this.Core?.YesNo ?? false) ? Visibility.Visible : Visibility.Hidden;
            this.TL_Yes.Visibility = this.Core?.Status == ProgressStatus.YesPhrase ? Visibility.Visible : Visibility.Hidden;
            this.TL_No.Visibility = this.Core?.Status == ProgressStatus.NoPhrase ? Visibility.Visible : Visibility.Hidden;
            this.TL_Ok.Visibility = this.Core?.Status == ProgressStatus.OkPhrase ? Visibility.Visible : Visibility.Hidden;
            // The Finish status shows a fixed caption, and every other status shows the Ensure
            // resource text.
            this.BN_Yes.Content = this.Core?.Status == ProgressStatus.Finish ? "完成" : Properties.Resources.Ensure;
            if (this.Core?.Status == ProgressStatus.RequestPassword || this.Core?.Status == ProgressStatus.RequestIdentity)
            {
                if (ui_pswd == null)
                {
                    ui_pswd = new CustomPasswordBox();
                    ui_pswd.Width = 240;
                    ui_pswd.Height = 23;
                    ui_pswd.Margin = new Thickness(4, 0, 0, 0);
                    ui_pswd.HorizontalAlignment = HorizontalAlignment.Left;
                    ui_pswd.VerticalAlignment = VerticalAlignment.Center;
                    // The box shares column 0 with the text, and Update hides TL_Text while the
                    // box is shown.
                    Grid.SetColumn(ui_pswd, 0);
                    this.GD_Main.Children.Add(ui_pswd);
                }
            }
            if (ui_pswd != null)
            {
                // The password is cleared on every Update, so any property change on the item
                // discards what the user has typed.
                ui_pswd.Password = string.Empty;
                ui_pswd.Visibility = this.Core?.Status == ProgressStatus.RequestPassword || this.Core?.Status == ProgressStatus.RequestIdentity ? Visibility.Visible : Visibility.Hidden;
                this.TL_Text.Visibility = this.Core?.Status == ProgressStatus.RequestPassword || this.Core?.Status == ProgressStatus.RequestIdentity ? Visibility.Hidden : Visibility.Visible;
            }
        }

        protected static readonly Brush Brush_Warning = new SolidColorBrush(Color.FromArgb(255, 84, 82, 9));
        protected static readonly Brush Brush_Error = new SolidColorBrush(Color.FromArgb(255, 109, 7, 5));

        /// <summary>
        /// Redraws when the DataContext changes and when the control goes from hidden to visible.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // Unhooks the previous item, so it stops pointing at this view and its changes
                // stop redrawing it.
                if (e.OldValue is ProgressItem)
                {
                    (e.OldValue as ProgressItem).View = null;
                    (e.OldValue as ProgressItem).PropertyChanged -= OnCorePropertyChanged;
                }
                if (e.NewValue is ProgressItem)
                {
                    (e.NewValue as ProgressItem).View = this;
                    (e.NewValue as ProgressItem).PropertyChanged += OnCorePropertyChanged;
                }
                this.Update();
            }
            else if (e.Property == IsVisibleProperty)
            {
                if (e.OldValue is bool && e.NewValue is bool)
                {
                    // Only the change from false to true redraws; hiding the control does not.
                    if (!(bool)(e.OldValue) && (bool)(e.NewValue))
                    {
                        this.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Every property name triggers a full Update.
        /// </summary>
        private void OnCorePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.Update();
        }

        /// <summary>
        /// In the password and identity statuses, Update has already created ui_pswd, so its text
        /// can be read here. Any other status sends a plain yes.
        /// </summary>
        private void BN_Yes_Click(object sender, RoutedEventArgs e)
        {
            if (this.Core?.Status == ProgressStatus.RequestPassword)
                this.Core?.Parent?.SubmitPassword(this.ui_pswd.Password);
            else if (this.Core?.Status == ProgressStatus.RequestIdentity)
                this.Core?.Parent?.SubmitIdentify(this.ui_pswd.Password);
            else
                this.Core?.Parent?.InvokeYes();
        }

        /// <summary>
        /// Sends no to the item's Parent; nothing happens if there is no item or no Parent.
        /// </summary>
        private void BN_No_Click(object sender, RoutedEventArgs e)
        {
            this.Core?.Parent?.InvokeNo();
        }
    }
}
