/*
 * WPF view for editing the print fonts held in a PrintFontSettings. Assigning Core hands the
 * settings' Parent printer to the preview control and selects the first font. Selecting a font
 * moves the PropertyChanged subscription to the new font and refreshes the preview, and later
 * margin changes on that font refresh it again. The Font and Color buttons read the current font
 * and brush through Core.GetValue, seed a WinForms dialog with them, and on acceptance write the
 * result back through Core.SetValue before refreshing the preview.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Drawing;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    /// <summary>
    /// PrintFontView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintFontView : UserControl
    {
        public static readonly DependencyProperty CoreProperty, SelectedFontProperty;

        static PrintFontView()
        {
            CoreProperty = DependencyProperty.Register("Core", typeof(PrintFontSettings), typeof(PrintFontView), new PropertyMetadata(null, OnPropertyChanged_Core));
            SelectedFontProperty = DependencyProperty.Register("SelectedFont", typeof(FontEx), typeof(PrintFontView), new PropertyMetadata(null, OnPropertyChanged_SelectedFont));
        }

        public PrintFontView() : base()
        { InitializeComponent(); }

        public PrintFontSettings Core
        {
            get { return GetValue(CoreProperty) as PrintFontSettings; }
            set { SetValue(CoreProperty, value); }
        }
        static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is PrintFontView) { (d as PrintFontView).OnCoreChanged(e); } }
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            // With no settings, the preview gets a null printer and so paints nothing.
            UI_Preview.Printer = Core?.Parent;
            // FirstOrDefault gives null when there are no fonts; if it returns the font already
            // selected, WPF raises no change and the preview is not refreshed here.
            SelectedFont = Core?.FontExs?.FirstOrDefault();
        }

        public FontEx SelectedFont
        {
            get { return GetValue(SelectedFontProperty) as FontEx; }
            set { SetValue(SelectedFontProperty, value); }
        }
        static void OnPropertyChanged_SelectedFont(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { if (d is PrintFontView) { (d as PrintFontView).OnSelectedFontChanged(e); } }
        protected virtual void OnSelectedFontChanged(DependencyPropertyChangedEventArgs e)
        {
            // The handler is moved to the newly selected font so that edits to an earlier font no
            // longer refresh the preview.
            if (e.OldValue is FontEx) { (e.OldValue as FontEx).PropertyChanged -= OnSelectedFontPropertyChanged; }
            if (e.NewValue is FontEx) { (e.NewValue as FontEx).PropertyChanged += OnSelectedFontPropertyChanged; }
            UI_Preview.SelectedFont = SelectedFont;
            UI_Preview.Refresh();
        }
        private void OnSelectedFontPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these three margin names trigger a repaint; every other property change on the
            // font is ignored.
            switch (e.PropertyName)
            {
                case "MarginUp":
                case "MarginDown":
                case "MarginLeft":
                    UI_Preview.Refresh();
                    break;
            }
        }

        private void BN_Font_Click(object sender, RoutedEventArgs e)
        {
            // Without settings or a selected font there is no value to read or write, so the click
            // does nothing.
            if (Core == null || SelectedFont == null) { return; }
            Font f;
            System.Drawing.Brush b;
            // Only the font is used here; the brush output is read and then discarded.
            Core.GetValue(SelectedFont.E, out f, out b);
            using (var dlg = new System.Windows.Forms.FontDialog())
            {
                dlg.Font = f;
                // Yes and OK both count as acceptance; any other result leaves the settings
                // unchanged.
                switch (dlg.ShowDialog())
                {
                    case System.Windows.Forms.DialogResult.Yes:
                    case System.Windows.Forms.DialogResult.OK:
                        f = dlg.Font;
                        Core.SetValue(SelectedFont.E, f);
                        UI_Preview.Refresh();
                        break;
                }
            }
        }

        private void BN_Color_Click(object sender, RoutedEventArgs e)
        {
            if (Core == null || SelectedFont == null) { return; }
            Font f;
            System.Drawing.Brush b;
            Core.GetValue(SelectedFont.E, out f, out b);
            using (var dlg = new System.Windows.Forms.ColorDialog())
            {
                // A brush that is not a SolidBrush, or a null brush, seeds the dialog with the
                // default colour value.
                dlg.Color = (b as SolidBrush)?.Color ?? default(System.Drawing.Color);
                switch (dlg.ShowDialog())
                {
                    case System.Windows.Forms.DialogResult.Yes:
                    case System.Windows.Forms.DialogResult.OK:
                        // A new solid brush is built from the picked colour and stored for the
                        // selected font.
                        b = new SolidBrush(dlg.Color);
                        Core.SetValue(SelectedFont.E, b);
                        UI_Preview.Refresh();
                        break;
                }
            }
        }
    }
}
