/*
 * Hosts five communication-setting panels as tabs of one control: three BaseCommunicationInterface
 * panels, a USB panel and a network panel. The constructor builds them in a fixed order, places
 * each in its tab by index, and hides tabs depending on the application's start info. Save walks
 * the panels in that same order, and Dispose releases them together.
 */
using SolmeLin.Core.Models;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// Message returns the text passed to the constructor instead of the base exception's message.
    /// </summary>
    public class ProjectPropertyException : Exception
    {
        private string _message;
        public ProjectPropertyException(string message) { _message = message; }
        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }

    /// <summary>
    /// CommunicationSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class CommunicationSettingWidget : UserControl, IDisposable
    {
        /// <summary>
        /// The order matters: index 0 to 4 is read by the tab assignments below and by Save.
        /// </summary>
        private List<UserControl> _widget = new List<UserControl>();
        public Window Parent { get; private set; }
        public CommunicationSettingWidget(CommunicationInterfaceParams com232, CommunicationInterfaceParams com485, CommunicationInterfaceParams com2rt, USBCommunicationParams usbParams, NetParams paranet, Window parent)
        {
            InitializeComponent();
            _widget.Add(new BaseCommunicationInterface(com232, this));
            _widget.Add(new BaseCommunicationInterface(com485, this));
            _widget.Add(new BaseCommunicationInterface(com2rt, this));
            _widget.Add(new USBCommunicationInterface(usbParams));
            _widget.Add(new NetSettingWidget() { Core = paranet });
            Parent = parent;
            TI_COM0.Content = _widget[0];
            TI_COM1.Content = _widget[1];
            TI_COM2.Content = _widget[2];
            TI_USB.Content = _widget[3];
            TI_Net.Content = _widget[4];
            TC_Main.SelectedIndex = 0;
            // With SamDrawStartInfo set, only the second and third tabs can remain visible, so
            // selection moves to index 1, the second tab, because the first is collapsed.
            if(App.SamDrawStartInfo != null)
            {
                TI_COM0.Visibility = Visibility.Collapsed;
                TI_USB.Visibility = Visibility.Collapsed;
                TI_Net.Visibility = Visibility.Collapsed;
                TC_Main.SelectedIndex = 1;
            }
            // The third BaseCommunicationInterface tab appears only when IsRT1061 is true.
            if (!App.SolmeLinStartInfo.IsRT1061)
                TI_COM2.Visibility = Visibility.Collapsed;
        }
        public void Dispose()
        {
            foreach (var item in _widget) ((IDisposable)item).Dispose();
            _widget.Clear();
            _widget = null;
        }
        public bool Save()
        {
            foreach(var item in _widget)
            {
                if (item is BaseCommunicationInterface)
                {
                    // Returns at the first failed save, so panels after it are not saved.
                    if (!(item as BaseCommunicationInterface).Save()) return false;
                }
                else if (item is NetSettingWidget)
                {
                    (item as NetSettingWidget).Save();
                }
                else
                {
                    // Any panel that is neither kind above is treated as the USB panel.
                    if (!(item as USBCommunicationInterface).Save()) return false;
                }
            }
            return true;
        }
    }
}
