/*
 * Edits the Ethernet settings of a NetParams object and hosts a serial-port panel built from the
 * parent's second serial port parameters. Setting Core moves the ComType change subscription to
 * the new parent and calls Load, which copies the model into the radio buttons, IP boxes and port
 * text boxes. Save copies the controls back into the model. Radio-button handlers keep the
 * controls consistent with each other: the serial panel's master or slave choice pushes the work
 * mode to a matching option. The ComType setting decides whether Listen and Client can be chosen
 * at all.
 */
using Lierda.WPFHelper;
using SolmeLin.Core.Communication;
using SolmeLin.Core.Models;
using SolmeLin.Properties;
using SolmeLin.Shell.Models;
using SolmeLin.Threads;
using SolmeLin.Utility;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// NetSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class NetSettingWidget : UserControl, IDisposable
    {
        /// <summary>
        /// Serial-port panel created on the first Load that has a Core, then reused by later Load
        /// calls. It is disposed in Dispose.
        /// </summary>
        BaseCommunicationInterface ui_com485;

        protected static readonly DependencyProperty CoreProperty = DependencyProperty.Register
            ("Core", typeof(NetParams), typeof(NetSettingWidget), new PropertyMetadata(null, OnPropertyChanged_Core));

        public NetSettingWidget()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            if (this.ui_com485 != null)
                ui_com485.Dispose();
            // Setting Core to null runs OnCoreChanged, which unsubscribes from the old parent's
            // port parameters. The Load call that follows then returns early.
            Core = null;
        }

        #region Core & Properties

        public NetParams Core
        {
            get
            {
                return (NetParams)GetValue(CoreProperty);
            }
            set
            {
                SetValue(CoreProperty, value);
            }
        }

        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NetSettingWidget)
            {
                (d as NetSettingWidget).OnCoreChanged(e);
            }
        }

        /// <summary>
        /// Detaches the handler from the old model's PARACom2 before attaching it to the new one,
        /// so a replaced model no longer drives this widget. It then reloads every control from the
        /// new value.
        /// </summary>
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            if(e.OldValue is NetParams)
            {
                ((e.OldValue as NetParams).Parent.PARACom2).PropertyChanged -= OnCom2PropertyChanged;
            }
            if(e.NewValue is NetParams)
            {
                ((e.NewValue as NetParams).Parent.PARACom2).PropertyChanged += OnCom2PropertyChanged;
            }
            Load();
        }

        #endregion

        #region Load & Save

        public void Load()
        {
            if (Core == null)
                return;
            
            // 初始化485界面
            if (this.ui_com485 == null)
            {
                // The panel is bound to the Core present at creation. A later Core whose Parent
                // has a different PARACom2 does not rebuild it.
                this.ui_com485 = new BaseCommunicationInterface(Core.Parent.PARACom2, this);
                this.ui_com485.Master.Checked += UI_Com485_Master_Checked;
                this.ui_com485.Slave.Checked += UI_Com485_Slave_Checked;
                this.ui_com485.TCPIPMaster.Checked += UI_Com485_TCPIPMaster_Checked;
                this.ui_com485.TCPIPSlave.Checked += UI_Com485_TCPIPSlave_Checked;
                GD_Net.Children.Add(ui_com485);
            }

            // 初始化网口界面
            switch (Core.WorkMode)
            {
                case NetWorkModes.Listen:
                    RB_Wk_0.IsChecked = true;
                    break;
                case NetWorkModes.Client:
                    RB_Wk_1.IsChecked = true;
                    break;
                case NetWorkModes.Server:
                    RB_Wk_2.IsChecked = true;
                    break;
                case NetWorkModes.UDP:
                    RB_Wk_3.IsChecked = true;
                    break;
            }
            if (Core.IsUsed)
                RB_Co_1.IsChecked = true;
            else RB_Co_0.IsChecked = true;
            IP_Source.IPv4 = Core.IPSource;
            IP_Source.IPMask = 0b_1111;
            IP_Target.IPv4 = Core.IPTarget;
            IP_Target.IPMask = 0b_1111;
            IP_Mask.IPv4 = Core.SubNetMask;
            IP_Mask.IPMask = 0b_1111;
            IP_Gate.IPv4 = Core.Gateway;
            IP_Gate.IPMask = 0b_1111;
            TX_PortSource.Text = Core.PortSource.ToString();
            TX_PortTarget.Text = Core.PortTarget.ToString();
            // Listen and Client can only be selected when the serial port type is FreePort. For
            // any other type, only Server and UDP stay available.
            this.RB_Wk_0.IsEnabled = this.RB_Wk_1.IsEnabled = Core.Parent.PARACom2.ComType == CommunicationInterfaceParams.ComTypes.FreePort;
        }

        public void Save()
        {
            if (Core == null)
                return;
            // The serial panel saves its own parameters first. The rest of the method then writes
            // the Ethernet fields of Core.
            ui_com485?.Save();
            Core.IsUsed = RB_Co_1.IsChecked == true;
            // If no work-mode button is checked, WorkMode keeps its previous value.
            if (RB_Wk_0.IsChecked == true)
                Core.WorkMode = NetWorkModes.Listen;
            if (RB_Wk_1.IsChecked == true)
                Core.WorkMode = NetWorkModes.Client;
            if (RB_Wk_2.IsChecked == true)
                Core.WorkMode = NetWorkModes.Server;
            if (RB_Wk_3.IsChecked == true)
                Core.WorkMode = NetWorkModes.UDP;
            int sport = Core.PortSource, tport = Core.PortTarget;
            // TryParse sets its out value to 0 on failure, so each port is reset to the model's
            // current value. For example, the text "abc" leaves PortSource unchanged instead of
            // writing 0.
            if (!int.TryParse(TX_PortSource.Text.Trim(), out sport))
                sport = Core.PortSource;
            if (!int.TryParse(TX_PortTarget.Text.Trim(), out tport))
                tport = Core.PortTarget;
            Core.IPSource = IP_Source.IPv4;
            Core.IPTarget = IP_Target.IPv4;
            Core.SubNetMask = IP_Mask.IPv4;
            Core.Gateway = IP_Gate.IPv4;
            Core.PortSource = sport;
            Core.PortTarget = tport;
        }
        #endregion

        public void UpdateTargetIPVisible()
        {
            // The target IP and target port rows show only when the model uses a destination IP
            // and the mode is Client or UDP. Otherwise they are Hidden, not Collapsed, so they
            // still take up layout space.
            this.SP_TgPort.Visibility = this.SP_TgIP.Visibility = (this.Core?.UsedDestIP == true && (this.RB_Wk_1?.IsChecked == true || this.RB_Wk_3?.IsChecked == true)) ? Visibility.Visible : Visibility.Hidden;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Visibility is recomputed each time the widget is shown. UsedDestIP may have changed
            // while it was hidden.
            if (e.Property == IsVisibleProperty)
                UpdateTargetIPVisible();
        }

        /// <summary>
        /// Network not used: the Ethernet fields are hidden, the group header switches to the
        /// communication-parameters text, and the serial panel is shown.
        /// </summary>
        private void RB_Co_0_Checked(object sender, RoutedEventArgs e)
        {
            WP_Net.Visibility = Visibility.Hidden;
            SP_NetWk.Visibility = Visibility.Collapsed;
            GB_Net.Header = Properties.Resources.PLC_Communication_Parameters;
            if (ui_com485 != null)
                ui_com485.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Network used: the Ethernet fields are shown, the header switches to the Ethernet text,
        /// and the serial panel is hidden.
        /// </summary>
        private void RB_Co_1_Checked(object sender, RoutedEventArgs e)
        {
            WP_Net.Visibility = Visibility.Visible;
            SP_NetWk.Visibility = Visibility.Visible;
            GB_Net.Header = Properties.Resources.PLC_Ethernet_Parameters;
            if (ui_com485 != null)
                ui_com485.Visibility = Visibility.Hidden;
        }

        private void RB_Wk_0_Checked(object sender, RoutedEventArgs e)
        {
            UpdateTargetIPVisible();
        }

        private void RB_Wk_1_Checked(object sender, RoutedEventArgs e)
        {
            UpdateTargetIPVisible();
        }

        private void RB_Wk_2_Checked(object sender, RoutedEventArgs e)
        {
            UpdateTargetIPVisible();
        }

        private void RB_Wk_3_Checked(object sender, RoutedEventArgs e)
        {
            UpdateTargetIPVisible();
        }

        /// <summary>
        /// With the serial panel acting as master, the network side moves to an active mode: Listen
        /// becomes Client and Server becomes UDP. The same mapping is used for TCP/IP master below.
        /// </summary>
        private void UI_Com485_Master_Checked(object sender, RoutedEventArgs e)
        {
            if (RB_Wk_0.IsChecked == true)
                this.RB_Wk_1.IsChecked = true;
            if (RB_Wk_2.IsChecked == true)
                this.RB_Wk_3.IsChecked = true;
        }

        /// <summary>
        /// With the serial panel acting as slave, Client falls back to Listen and UDP falls back to
        /// Server. The same mapping is used for TCP/IP slave below.
        /// </summary>
        private void UI_Com485_Slave_Checked(object sender, RoutedEventArgs e)
        {
            if (RB_Wk_1.IsChecked == true)
                this.RB_Wk_0.IsChecked = true;
            if (RB_Wk_3.IsChecked == true)
                this.RB_Wk_2.IsChecked = true;
        }

        private void UI_Com485_TCPIPSlave_Checked(object sender, RoutedEventArgs e)
        {
            if (RB_Wk_1.IsChecked == true)
                this.RB_Wk_0.IsChecked = true;
            if (RB_Wk_3.IsChecked == true)
                this.RB_Wk_2.IsChecked = true;
        }

        private void UI_Com485_TCPIPMaster_Checked(object sender, RoutedEventArgs e)
        {
            if (RB_Wk_0.IsChecked == true)
                this.RB_Wk_1.IsChecked = true;
            if (RB_Wk_2.IsChecked == true)
                this.RB_Wk_3.IsChecked = true;
        }

        private void OnCom2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the serial port type sends the work mode back to Listen when Listen is
            // enabled, otherwise to Server.
            if (e.PropertyName.Equals("ComType"))
            {
                // This recomputes the same FreePort rule used by Load, so the enabled state
                // follows the live port type.
                this.RB_Wk_0.IsEnabled = this.RB_Wk_1.IsEnabled = Core.Parent.PARACom2.ComType == CommunicationInterfaceParams.ComTypes.FreePort;
                if (this.RB_Wk_0.IsEnabled)
                    this.RB_Wk_0.IsChecked = true;
                else
                    this.RB_Wk_2.IsChecked = true;
            }
        }

        private void BN_GetPC_Click(object sender, RoutedEventArgs e)
        {
            // Takes the address and port of the application's current communication settings and
            // fills them in as the source IP and source port.
            var ifparent = SolmeLin.Utility.App.IFParent as InteractionFacade;
            var param = ifparent.MNGComu.PARACom;
            var ip = param.IPAddress.GetAddressBytes();
            int port = param.PortNumber;
            if(ip.Length >= 4)
            {
                IP_Source.IPv4 = (ip[0] << 24) + (ip[1] << 16) + (ip[2] << 8) + ip[3];
                TX_PortSource.Text = param.PortNumber.ToString();
                ifparent.ShowInfo("设置成功！");
            }
        }
    }
}
