using System;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 一个串口（COM0/COM1/COM2）的设置：协议（自由口/主站/从站/TCPIP主站/TCPIP从站）、站号、
    /// 波特率、数据位、停止位、校验、缓冲位宽、重发次数、超时。Save时写回参数
    /// </summary>
    public class BaseCommunicationInterface : UserControl, IDisposable
    {
        private static readonly string[] BaudRates = { "4800", "9600", "19200", "38400", "57600", "115200" };
        private static readonly string[] DataBits = { "8", "7" };
        private static readonly string[] StopBits = { "1", "2" };
        private static readonly string[] CheckCodes = { "None", "Odd", "Even" };
        private static readonly string[] BufferBits = { "8 bit", "16 bit" };

        private CommunicationInterfaceParams core;
        private FrameworkElement owner;
        private Grid grid;
        private ComboBox cb_baud, cb_data, cb_stop, cb_check, cb_buffer;
        private RangeTextBox tb_station, tb_retrans, tb_timeout;

        public RadioButton FreePort { get; private set; }
        public RadioButton Master { get; private set; }
        public RadioButton Slave { get; private set; }
        public RadioButton TCPIPMaster { get; private set; }
        public RadioButton TCPIPSlave { get; private set; }

        public BaseCommunicationInterface(CommunicationInterfaceParams _core, FrameworkElement _owner)
        {
            core = _core;
            owner = _owner;
            string group = "ComType" + GetHashCode();
            FreePort = new RadioButton { Content = "自由口", GroupName = group, Margin = new Thickness(4) };
            Master = new RadioButton { Content = "Modbus主站", GroupName = group, Margin = new Thickness(4) };
            Slave = new RadioButton { Content = "Modbus从站", GroupName = group, Margin = new Thickness(4) };
            TCPIPMaster = new RadioButton { Content = "TCP/IP主站", GroupName = group, Margin = new Thickness(4) };
            TCPIPSlave = new RadioButton { Content = "TCP/IP从站", GroupName = group, Margin = new Thickness(4) };
            var types = new WrapPanel();
            foreach (var rb in new[] { FreePort, Master, Slave, TCPIPMaster, TCPIPSlave }) types.Children.Add(rb);

            grid = new Grid { Margin = new Thickness(4) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            tb_station = AddRange("站号", 1, 255);
            cb_baud = AddCombo("波特率", BaudRates);
            cb_data = AddCombo("数据位", DataBits);
            cb_stop = AddCombo("停止位", StopBits);
            cb_check = AddCombo("校验", CheckCodes);
            cb_buffer = AddCombo("缓冲位宽", BufferBits);
            tb_retrans = AddRange("重发次数", 0, 10);
            tb_timeout = AddRange("超时(ms)", 1, 65535);

            var panel = new StackPanel();
            panel.Children.Add(types);
            panel.Children.Add(grid);
            Content = panel;

            switch (core.ComType)
            {
                case CommunicationInterfaceParams.ComTypes.FreePort: FreePort.IsChecked = true; break;
                case CommunicationInterfaceParams.ComTypes.Master: Master.IsChecked = true; break;
                case CommunicationInterfaceParams.ComTypes.TCPIPMaster: TCPIPMaster.IsChecked = true; break;
                case CommunicationInterfaceParams.ComTypes.TCPIPSlave: TCPIPSlave.IsChecked = true; break;
                default: Slave.IsChecked = true; break;
            }
            tb_station.NowValue = core.StationNumber;
            cb_baud.SelectedIndex = core.BaudRateIndex;
            cb_data.SelectedIndex = core.DataBitIndex;
            cb_stop.SelectedIndex = core.StopBitIndex;
            cb_check.SelectedIndex = core.CheckCodeIndex;
            cb_buffer.SelectedIndex = core.BufferBitIndex;
            tb_retrans.NowValue = core.Retrans_cnt;
            tb_timeout.NowValue = core.Timeout;
            FreePort.Checked += (s, e) => UpdateEnable();
            Master.Checked += (s, e) => UpdateEnable();
            Slave.Checked += (s, e) => UpdateEnable();
            TCPIPMaster.Checked += (s, e) => UpdateEnable();
            TCPIPSlave.Checked += (s, e) => UpdateEnable();
            UpdateEnable();
        }

        private void AddLabel(string label)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var text = new TextBlock { Text = label, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(text, grid.RowDefinitions.Count - 1);
            grid.Children.Add(text);
        }

        private ComboBox AddCombo(string label, string[] items)
        {
            AddLabel(label);
            var combo = new ComboBox { ItemsSource = items, Margin = new Thickness(4) };
            Grid.SetRow(combo, grid.RowDefinitions.Count - 1);
            Grid.SetColumn(combo, 1);
            grid.Children.Add(combo);
            return combo;
        }

        private RangeTextBox AddRange(string label, int min, int max)
        {
            AddLabel(label);
            var box = new RangeTextBox { MinValue = min, MaxValue = max, Margin = new Thickness(4) };
            Grid.SetRow(box, grid.RowDefinitions.Count - 1);
            Grid.SetColumn(box, 1);
            grid.Children.Add(box);
            return box;
        }

        /// <summary>
        /// 缓冲位宽只用于自由口，站号、重发和超时只用于Modbus
        /// </summary>
        private void UpdateEnable()
        {
            bool free = FreePort.IsChecked == true;
            cb_buffer.IsEnabled = free;
            tb_station.IsEnabled = !free;
            tb_retrans.IsEnabled = Master.IsChecked == true || TCPIPMaster.IsChecked == true;
            tb_timeout.IsEnabled = !free;
        }

        public CommunicationInterfaceParams.ComTypes ComType
        {
            get
            {
                if (FreePort.IsChecked == true) return CommunicationInterfaceParams.ComTypes.FreePort;
                if (Master.IsChecked == true) return CommunicationInterfaceParams.ComTypes.Master;
                if (TCPIPMaster.IsChecked == true) return CommunicationInterfaceParams.ComTypes.TCPIPMaster;
                if (TCPIPSlave.IsChecked == true) return CommunicationInterfaceParams.ComTypes.TCPIPSlave;
                return CommunicationInterfaceParams.ComTypes.Slave;
            }
        }

        /// <summary>
        /// 检查输入并写回参数；有不合法的输入时提示并返回false，参数不变
        /// </summary>
        public bool Save()
        {
            foreach (var box in new[] { tb_station, tb_retrans, tb_timeout })
            {
                if (box.IsEnabled && !box.IsInputValid)
                {
                    LocalizedMessageBox.Show(string.Format("{0} ~ {1}", box.MinValue, box.MaxValue), LocalizedMessageIcon.Error, Window.GetWindow(owner ?? this));
                    box.Focus();
                    return false;
                }
            }
            core.ComType = ComType;
            core.StationNumber = tb_station.NowValue;
            core.BaudRateIndex = Math.Max(0, cb_baud.SelectedIndex);
            core.DataBitIndex = Math.Max(0, cb_data.SelectedIndex);
            core.StopBitIndex = Math.Max(0, cb_stop.SelectedIndex);
            core.CheckCodeIndex = Math.Max(0, cb_check.SelectedIndex);
            core.BufferBitIndex = Math.Max(0, cb_buffer.SelectedIndex);
            core.Retrans_cnt = tb_retrans.NowValue;
            core.Timeout = tb_timeout.NowValue;
            return true;
        }

        public void Dispose()
        {
            core = null;
            owner = null;
        }
    }
}
