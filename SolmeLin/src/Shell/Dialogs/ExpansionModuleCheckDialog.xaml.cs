 /*
  * Lets the user test the link to a PLC and list its expansion modules. A check runs inside the
  * CheckLink callback. It sends a communication test command up to three times, refreshes the
  * stored PLC message and empties the module list. It then asks for the module count and for each
  * module's details, adding every module that answers to Modules and to the combo box. Progress
  * and failures go to a scrolling message panel through tips posted to the dispatcher at
  * background priority. Closing the window aborts all communication and drops the facade
  * reference.
  */
 using System;
 using System.Collections.Generic;
 using System.ComponentModel;
 using System.Threading;
 using System.Windows;
 using System.Windows.Controls;

using SolmeLin.Core.Models;
using SolmeLin.Utility;
using SolmeLin.Core.Communication;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleCheckDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleCheckDialog : Window
    {
        private InteractionFacade ifParent;

        private List<ModuleInfo> modules;

        public ExpansionModuleCheckDialog(InteractionFacade ifParent)
        {
            InitializeComponent();
            this.ifParent = ifParent;
            Modules = new List<ModuleInfo>();
            this.DataContext = this;

			this.BTN_Setting.Click += new RoutedEventHandler(BTN_Setting_Click);
			this.BTN_Check.Click += new RoutedEventHandler(BTN_Check_Click);
        }

		/// <summary>
		/// Maps the combo box selection onto Modules. It is null when nothing is selected (index
		/// -1) or when the index lies past the end of the list.
		/// </summary>
		public ModuleInfo CurrentModule
		{
			get 
			{
				if (this.CB_Module.SelectedIndex <= this.Modules.Count - 1 && this.CB_Module.SelectedIndex >= 0)
				{
					return this.Modules[this.CB_Module.SelectedIndex];
				} 
				else
				{
					return null;
				}
			}
		}

		#region Main Handler

		private void BTN_Check_Click(object sender, RoutedEventArgs e)
		{
            // The button stays disabled until the finally block in the CheckLink callback
            // re-enables it, so only one check runs at a time.
            this.BTN_Check.IsEnabled = false;
            _Check();
		}

        private void _Check()
        {
            ifParent.MNGComu.CheckLink(result =>
            {
              try
              {
                if (result)
                {
                    var cct = new CommunicationTestCommand();
                    int cnt = 0;
                    // Three tries, 50 ms apart. cnt reaches 3 only when all three tries fail. If
                    // the first two fail and the third succeeds, cnt ends at 2 and the check goes
                    // on.
                    while (cnt < 3 && !ifParent.MNGComu.CommunicationHandle(cct))
                    {
                        Thread.Sleep(50);
                        cnt++;
                    }
                    if (cnt >= 3)                 
                    {
                        UpdateTip(Properties.Resources.MessageBox_Communication_Failed);
                        // This return skips AbortAll below, but the finally block still re-enables
                        // the Check button.
                        return;
                    }
                    else
                    {
                        // The reply to the successful test command becomes the stored PLC message.
                        // It is either created new or loaded into the existing object.
                        if (ifParent.MNGComu.PLCMessage == null) ifParent.MNGComu.PLCMessage = new PLCMessage(cct);
                        else ifParent.MNGComu.PLCMessage.Load(new PLCMessage(cct));
                        // Replacing Modules first clears the old list (see the setter). The count
                        // box and the combo box are then reset on the dispatcher to match.
                        Modules = new List<ModuleInfo>();
                        this.Dispatcher.Invoke(new Action(() => { this.TB_Number.Text = "0"; this.CB_Module.Items.Clear(); }));
                        // ClearTips is queued at background priority before any tip from this
                        // check. The old messages are removed first, and the new ones stay.
                        ClearTips();
                        _ModuleCheckHandle();
                    }
                }
                else
                {
                    if (ifParent.MNGComu.MNGCurrent.Error == Norrotor.Protocol.CommuicationError.comportOccupied)
                    {
                        LocalizedMessageBox.Show(Properties.Resources.SerialPort_Occupied, LocalizedMessageIcon.Error, ifParent.WNDMain, false);
                    }
                    else
                    {
                        LocalizedMessageBox.Show(Properties.Resources.MessageBox_Communication_Failed, LocalizedMessageIcon.Error, ifParent.WNDMain, false);
                    }
                }
                // Runs after a successful check and after a failed link alike.
                ifParent.MNGComu.AbortAll();
              }
              finally
              {
                // The check is over (on every path): the button may start another one.
                this.Dispatcher.BeginInvoke(new Action(() => this.BTN_Check.IsEnabled = true));
              }
            }, this, true);
        }
		private void BTN_Setting_Click(object sender, RoutedEventArgs e)
		{
			// Opens the settings dialog in test mode on the shared PARACom. Its settings button
			// opens the detailed params dialog on the same object.
			using (var dlg = new CommunicationSettingDialog(ifParent.MNGComu.PARACom, CommunicationSettingDialogMode.TEST))
			{
                dlg.Owner = this;
				dlg.GetBaseSetting().SettingButtonClick += (sender1, e1) =>
					{
						using (var dlg1 = new CommunicationParamsDialog(ifParent.MNGComu.PARACom))
						{
							dlg1.ShowDialog();
						}
					};
				dlg.CommunicationTest += new RoutedEventHandler(ifParent.OnCommunicationTest);
				dlg.Ensure += (sender3, e3) =>
				{
                    // Confirming checks the link. Success shows a message and closes the settings
                    // dialog. Failure tells a busy serial port apart from other failures. AbortAll
                    // runs on either path.
                    ifParent.MNGComu.CheckLink(result =>
                    {
                        if (result)
                        {
                            LocalizedMessageBox.Show(Properties.Resources.MessageBox_Communication_Success, LocalizedMessageIcon.Information, ifParent.WNDMain, false);
                            dlg.Close();
                        }
                        else
                        {
                            if (ifParent.MNGComu.MNGCurrent.Error == Norrotor.Protocol.CommuicationError.comportOccupied)
                            {
                                LocalizedMessageBox.Show(Properties.Resources.SerialPort_Occupied, LocalizedMessageIcon.Error, ifParent.WNDMain, false);
                            }
                            else
                            {
                                LocalizedMessageBox.Show(Properties.Resources.MessageBox_Communication_Failed, LocalizedMessageIcon.Error, ifParent.WNDMain, false);
                            }
                        }
                        ifParent.MNGComu.AbortAll();
                    }, this, true);
                    
				};
				dlg.ShowDialog();
			}
		}
		#endregion

		#region Tip Methods

		private void UpdateTip(String message)
		{
			// Each message becomes a new TextBox at the bottom of SP_Message, and the view scrolls
			// to it. The work is queued, so the caller does not wait.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate
			{
				TextBox tb = new TextBox();
				tb.Text = message;
				this.SP_Message.Children.Add(tb);
				this.SV_scroll.ScrollToEnd();
			}));
		}

		private void ClearTips()
		{
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate
            {
                this.SP_Message.Children.Clear();
			}));
		}

		#endregion

		private void AddModule(ModuleInfo module)
		{
			// Invoke waits until the list, the combo box and the count box are updated. This keeps
			// them in step for each added module, in the order the loop queries them.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate
			{

                modules.Add(module);
                this.CB_Module.Items.Add(module);
                this.TB_Number.Text = modules.Count.ToString();
                // Selects the newest entry. Count - 1 is its index, so 0 after the first module.
                this.CB_Module.SelectedIndex = modules.Count - 1;
                if (App.CultureIsZH_CN())
                {
                    this.UpdateTip(String.Format("模块ID : {0}", module.ID));
                    this.UpdateTip(String.Format("模块类型 : {0}", module.Type));
                    this.UpdateTip(String.Format("模块条形码 : {0}", module.BarCode_String));
                }
                else
                {
                    this.UpdateTip(String.Format("module ID : {0}", module.ID));
                    this.UpdateTip(String.Format("module Type : {0}", module.Type));
                    this.UpdateTip(String.Format("module BarCode : {0}", module.BarCode_String));
                }
			}));
		}

		public List<ModuleInfo> Modules
		{
			get { return modules; }
			set
			{
				// The old list is emptied before it is replaced, so any other holder of that list
				// sees it cleared.
				if (modules != null) modules.Clear();
				modules = value;
			}
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateMessage();
		}

		private void UpdateMessage()
		{
			this.TB_BarCode.Text = this.CurrentModule == null ? null : this.CurrentModule.BarCode_String;
			this.TB_ID.Text = this.CurrentModule == null ? null : this.CurrentModule.ID.ToString();
		}

		private void _ModuleCheckHandle()
		{
			int number = 0;
			// The module count is read first. If it cannot be read, the check stops with the
			// download-failure tip. A count of zero reports the tip and skips the loop.
			ICommunicationCommand command = new ModuleNumberCommand();
			if (ifParent.MNGComu.CommunicationHandle(command))
			{
				number = (command as ModuleNumberCommand).Number;
			}
			else
			{
                UpdateTip(Properties.Resources.Download_Fail);
				return;
			}
			if (App.CultureIsZH_CN())
			{
				UpdateTip(String.Format("已检测到{0}个模块", number));
			}
			else
			{
				UpdateTip(String.Format("Has detected {0} modules", number));
			}

            // Modules are queried by index, from 0 to number - 1. A failed index gets a tip and
            // the loop moves on, so the list can end up shorter than number.
            for (int i = 0; i < number; i++)
            {
                command = new ModuleMessageCommand(i);
                if (ifParent.MNGComu.CommunicationHandle(command))
                {
                    AddModule((command as ModuleMessageCommand).ModuleInfo);
                }
                else if (App.CultureIsZH_CN())
                {
                    UpdateTip(String.Format("模块{0}检测失败！", i));
                }
                else
                {
                    UpdateTip(String.Format("Detect module {0} failed!", i));
                }
            }
		}

		/// <summary>
		/// Closing aborts any communication still running and drops the ifParent reference.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
		    base.OnClosing(e);
		    Dispose();
		}

        public void Dispose()
		{
			ifParent.MNGComu.AbortAll();
            ifParent = null;
		}
	}
}
