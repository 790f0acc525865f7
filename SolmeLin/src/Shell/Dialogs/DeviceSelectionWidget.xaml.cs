/*
 * Shows every PLC model the program knows in a list and displays the address ranges of the chosen
 * model. The choice is written back in two steps. Picking an entry only stores the new device in
 * the shared ProjectPropertyParams and refreshes the text boxes. The project model itself changes
 * only when Save is called. Before any pick, the boxes show the device the manager returns for
 * type index 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using SolmeLin.Utility;

//===================================================================
//DeviceSelectionWidget.xaml.cs
//工程属性配置中的类型选择界面
//添加了类型选择改变的响应函数,并且提供了保存接口
//===================================================================
namespace SolmeLin.Shell.Dialogs
{
	/// <summary>
	/// Interaction logic for DeviceSelectionWidget.xaml
	/// </summary>
	public partial class DeviceSelectionWidget : UserControl, IDisposable
	{
		private ProjectModel core;
		private ProjectPropertyParams para;

		/// <summary>
		/// Both arguments are kept by reference: para receives each new pick, and core is changed
		/// by Save.
		/// </summary>
		public DeviceSelectionWidget(ProjectModel _core, ProjectPropertyParams _para)
		{
			InitializeComponent();
			core = _core;
			para = _para;
			this.DataContext = DeviceManager.GetPLCDeviceManager();
			// 可选的机型：程序知道的全部机型
			MainList.ItemsSource = PLCType.List;
			UpdateMessage(DeviceManager.GetDeviceByType(DeviceManager.GetPLCDeviceManager().GetTypeByIndex(1)));
		}

		/// <summary>
		/// Save dereferences core, so it has to run before Dispose.
		/// </summary>
		public void Dispose()
		{
			core = null;
			this.DataContext = null;
		}

		/// <summary>
		/// ListBox的选项出现变化的响应函数
		/// </summary>
		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox list = sender as ListBox;
			if (list.SelectedItem == null)
			{
				return;
			}
			PLCType type;
			// A selected item that is not a PLCType falls back to FGs_32MT_A instead of throwing.
			try
			{
				type = (PLCType)list.SelectedItem;
			}
			catch (Exception)
			{
				type = PLCType.FGs_32MT_A;
			}
			PLCDevice device = DeviceManager.GetDeviceByType(type);

			para.NewDevice = device;
			UpdateMessage(device);
		}

		/// <summary>
		/// 更新界面内容
		/// </summary>
		/// <param name="device">界面中选中的机型</param>
		private void UpdateMessage(PLCDevice device)
		{
			TB_XL.Text = ValueConverter.IntToDex((int)device.XRange.Start).ToString();
			TB_YL.Text = ValueConverter.IntToDex((int)device.YRange.Start).ToString();
			TB_ML.Text = device.MRange.Start.ToString();
			TB_SL.Text = device.SRange.Start.ToString();
			TB_CL.Text = device.CRange.Start.ToString();
			TB_TL.Text = device.TRange.Start.ToString();
			TB_DL.Text = device.DRange.Start.ToString();
			TB_CVL.Text = device.CVRange.Start.ToString();
			TB_TVL.Text = device.TVRange.Start.ToString();
			TB_AIL.Text = device.AIRange.Start.ToString();
			TB_AOL.Text = device.AORange.Start.ToString();

			TB_XR.Text = (ValueConverter.IntToDex((int)device.XRange.End - 1)).ToString();
			TB_YR.Text = (ValueConverter.IntToDex((int)device.YRange.End - 1)).ToString();
			TB_MR.Text = (device.MRange.End - 1).ToString();
			TB_SR.Text = (device.SRange.End - 1).ToString();
			TB_CR.Text = (device.CRange.End - 1).ToString();
			TB_TR.Text = (device.TRange.End - 1).ToString();
			TB_DR.Text = (device.DRange.End - 1).ToString();
			TB_CVR.Text = (device.CVRange.End - 1).ToString();
			TB_TVR.Text = (device.TVRange.End - 1).ToString();
			TB_AIR.Text = (device.AIRange.End - 1).ToString();
			TB_AOR.Text = (device.AORange.End - 1).ToString();
		}

		/// <summary>
		/// 保存机型
		/// </summary>
		public void Save()
		{
			// With nothing selected the project keeps its device.
			if (MainList.SelectedItem == null) return;
			// The manager records the selection first, and core.Device then takes the manager's
			// SelectDevice.
			DeviceManager.GetPLCDeviceManager().SetSelectDeviceType(MainList.SelectedItem);
			core.Device = DeviceManager.GetPLCDeviceManager().SelectDevice;
		}
	}
}
