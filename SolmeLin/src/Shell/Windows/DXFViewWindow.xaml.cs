/*
 * Shows a DXFModel inside the SV_Image scroll viewer through a DXFImagePanel and lets the user
 * change its zoom. Ctrl plus the mouse wheel only moves the CB_Scale selection;
 * CB_Scale_SelectionChanged then turns the selected label into a scale factor. Which way the wheel
 * zooms therefore depends on the order of the combo entries. The window is its own DataContext so
 * XAML can bind to IsShowDash.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;
using SolmeLin.Utility.DXF;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// DXFViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DXFViewWindow : Window ,IDisposable , INotifyPropertyChanged
    {
        private DXFModel model = null;
        private DXFImagePanel image = null;

        /// <summary>
        /// Starting with an empty handler lets the IsShowDash setter raise the event without a null
        /// check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = new PropertyChangedEventHandler((a,b) => { });
        
        public DXFViewWindow(DXFModel _model)
        {
            InitializeComponent();
            model = _model;

            // This must come after InitializeComponent, because SV_Image is assigned there.
            image = new DXFImagePanel(model);
            SV_Image.Content = image;

            this.DataContext = this;
        }

        public void Dispose()
        {
            // Detaches the bindings and the panel from the viewer before the references are
            // dropped. IsShowDash then has no panel and must not be used afterwards.
            this.DataContext = null;
            SV_Image.Content = null;
            model = null;
            image = null;
        }

        public DXFModel Model
        {
            get { return model; }
        }

        public DXFImagePanel Image
        {
            get { return image; }
        }

        public bool IsShowDash
        {
            get { return image.IsShowDash; }
            set
            {
                image.IsShowDash = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsShowDash"));
            }
        }

        private void CB_Scale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while there is no panel, for example after Dispose.
            if (image == null)
                return;
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // The item's ToString must equal one of these labels exactly; any other text
                // leaves the scale unchanged. Example: "66.7%" sets a scale of 0.667.
                switch (e.AddedItems[0].ToString())
                {
                    case "800%": image.Scale = 8; break;
                    case "400%": image.Scale = 4; break;
                    case "200%": image.Scale = 2; break;
                    case "150%": image.Scale = 1.5; break;
                    case "100%": image.Scale = 1; break;
                    case "66.7%": image.Scale = .667; break;
                    case "50%": image.Scale = .5; break;
                    case "33.3%": image.Scale = .333; break;
                    case "25%": image.Scale = .25; break;
                    case "12.5%": image.Scale = .125; break;
                }
            }
        }

        private void SV_Image_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Equality means Control alone; Ctrl+Shift does not zoom. Without Control the event is
            // left to the viewer for normal scrolling.
            if(Keyboard.PrimaryDevice.Modifiers == ModifierKeys.Control)
            {
                if(e.Delta > 0)
                {
                    // Marked handled even at the first entry, so the viewer does not scroll when
                    // the zoom is already at its limit.
                    e.Handled = true;
                    if (CB_Scale.SelectedIndex > 0)
                        CB_Scale.SelectedIndex--;
                }
                else if(e.Delta < 0)
                {
                    e.Handled = true;
                    if (CB_Scale.SelectedIndex < CB_Scale.Items.Count - 1)
                        CB_Scale.SelectedIndex++;
                }
            }
        }
    }
}
