/*
 * Window showing a progress message bound to itself: setting Message raises PropertyChanged so
 * bound controls refresh.
 */
using System.Windows;
using System.ComponentModel;

namespace SolmeLin.Shell.Dialogs
{
    public partial class ProgressBar : Window,INotifyPropertyChanged
    {
        private string message;
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Message"));
            }
        }
        /// <summary>
        /// Starts with an empty handler so the Message setter can invoke it without checking for
        /// null.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        public ProgressBar()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
