/*
 * Backs one error list filter toggle, where id 0 shows the error count and id 1 the warning count
 * read from the owning window. The icon comes from a shared table indexed by id, and Text is
 * rebuilt on every read, so the window calls Update after its counts change to make bindings read
 * it again.
 */
using System;
using System.Windows.Media;
using SolmeLin.Properties;
using System.ComponentModel;

namespace SolmeLin.Shell.Windows {
    public class ErrorReportToggleButtonInfo : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private static ImageSource[] icons = {
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Error.png")),
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Warning.png")),
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Info.png"))
        };
        private ErrorReportWindow parent;
        /// <summary>
        /// Used directly as an index into icons, so only 0 to 2 are valid for Icon.
        /// </summary>
        private int id;
        public ErrorReportToggleButtonInfo(ErrorReportWindow _parent, int _id) {
            parent = _parent;
            id = _id;
        }
        public ErrorReportWindow ViewParent {
            get { return parent; }
        }
        public int ID {
            get { return id; }
        }
        public ImageSource Icon {
            get { return icons[id]; }
        }
        /// <summary>
        /// Any id other than 0 or 1 yields an empty label.
        /// </summary>
        public String Text {
            get {
                switch (id) {
                    case 0:
                        return String.Format("{0:s} {1:d}", Resources.ErrorReportWindow_Error, parent.ErrorCount);
                    case 1:
                        return String.Format("{0:s} {1:d}", Resources.ErrorReportWindow_Warning, parent.WarningCount);
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Notifies only Text; Icon depends on the fixed id and needs no notice.
        /// </summary>
        public void Update() {
            PropertyChanged(this, new PropertyChangedEventArgs("Text"));
        }
    }
}
