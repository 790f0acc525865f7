/*
 * Empty grid that serves as the search panel's dock content, with fixed dock id 3, a localized
 * header from resources and no icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolmeLin.Dock.Interface;
using System.ComponentModel;
using SolmeLin.Properties;

namespace SolmeLin.Shell.Windows {
    public class FindWindowGrid : Grid, IDockContent, INotifyPropertyChanged {
        public ushort DockID {
            get { return 3; }
        }
        public String Header {
            get { return SolmeLin.Properties.Resources.MainWindow_Search; }
        }
        public ImageSource Icon {
            get { return null; }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
