/*
 * Settings panel for a USB communication parameter object, which serves as its data context while
 * a range box is bound to its Timeout. Save checks the range box value and then writes it and the
 * auto-relink checkbox back. Dispose releases the object and the data context.
 */
using System;
using System.Windows.Controls;

using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// USBCommunicationInterface.xaml 的交互逻辑
    /// </summary>
    public partial class USBCommunicationInterface : UserControl, IDisposable
    {
        private USBCommunicationParams core;
        public USBCommunicationParams Core
        {
            get { return core; }
        }

        public USBCommunicationInterface(USBCommunicationParams usbParams)
        {
            InitializeComponent();
            this.core = usbParams;
            this.DataContext = this.core;
            RT_box.SetBinding(RangeTextBox.NowValueProperty, new System.Windows.Data.Binding() { Source = this.core, Path = new System.Windows.PropertyPath("Timeout") });
        }

        public void Dispose()
        {
            this.core = null;
            this.DataContext = null;
        }

        public bool Save()
        {
            int timeout = RT_box.NowValue;
            // Values outside 30 to 255 make Save return false and leave core unchanged; for
            // example 20 is rejected and 30 is kept.
            if (timeout < 30 || timeout > 255) return false;
            core.Timeout = timeout;
            core.IsAutoRelink = (bool)CB_USBAutoRelink.IsChecked;
            return true;
        }
    }
}
