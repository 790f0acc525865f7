/*
 * Offers the simulated serial ports of other running PLC-mode application instances as link
 * targets for this instance's RS-232 and RS-485 ports. Both combo boxes get the same list: a
 * leading Empty entry, then one entry for each free port of each other instance. Each entry wraps
 * a SimuCommSelectItem in a Label whose tooltip shows the port format. Select232 and Select485
 * unwrap the chosen item. The Ensure, Cancel and Help buttons only re-raise their events with the
 * dialog as sender, so the caller handles them.
 */
using System;
using System.Windows;
using SolmeLin.Utility;
using System.Windows.Controls;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Core.Communication;
using SolmeLin.Threads;
using SolmeLin.Core.Simulate;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// SimuCommBuildDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SimuCommBuildDialog : Window, IDisposable
    {
        #region Members
        private InteractionFacade ifparent;
        #endregion

        public InteractionFacade IFParent { get { return ifparent; } }

        #region Functions
        public SimuCommBuildDialog(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            InitializeComponent();
            // Both boxes are filled the same way. Picking the same remote port in each is not
            // prevented here.
            InitializeComboBox(CB_COM232);
            InitializeComboBox(CB_COM485);
        }

        public void Dispose()
        {
            ifparent = null;
        }

        private void InitializeComboBox(ComboBox cbox)
        {
            // The Empty entry is added first, and SelectedIndex 0 later makes it the default
            // choice.
            cbox.Items.Add(CreateLabel(new SimuCommSelectItem(SimuCommSelectItem.Types.Empty, null, 0)));
            foreach (AppInteractionInfo _info in App.MNGAppInact.AppInfos)
            {
                // Skips this instance's own ID and any instance that is not in PLC ladder mode.
                if (_info.AppID != App.MNGAppInact.AppID && _info.LadderMode == Shell.Models.LadderModes.PLC)
                {
                    SimuCommSelectItem item = null;
                    string tooltip = null;
                    if (_info.COM232.Type == AppInteractionInfo.COMInfo.Types.Free)
                    {
                        // COMID 0 marks the other instance's COM232 and COMID 1 marks its COM485.
                        // An instance with both ports free adds two entries.
                        item = new SimuCommSelectItem(SimuCommSelectItem.Types.Simulate, _info, 0);
                        tooltip = SerialPortManager.GetFormat(_info.COM232);
                        cbox.Items.Add(CreateLabel(item, tooltip));
                    }
                    if (_info.COM485.Type == AppInteractionInfo.COMInfo.Types.Free)
                    {
                        item = new SimuCommSelectItem(SimuCommSelectItem.Types.Simulate, _info, 1);
                        tooltip = SerialPortManager.GetFormat(_info.COM485);
                        cbox.Items.Add(CreateLabel(item, tooltip));
                    }
                }
            }
            cbox.SelectedIndex = 0;
        }

        private Label CreateLabel(SimuCommSelectItem content, string tooltip=null)
        {
            Label label = new Label();
            label.Content = content;
            if (tooltip != null)
                label.ToolTip = tooltip;
            return label;
        }

        public SimuCommSelectItem Select232 
        {
            get
            {
                // Items are always Labels created by CreateLabel, so the casts rely on the boxes
                // being filled only through InitializeComboBox.
                if (CB_COM232.SelectedItem == null) return null;
                else return ((SimuCommSelectItem)(((Label)CB_COM232.SelectedItem).Content));
            } 
        }

        public SimuCommSelectItem Select485 
        {
            get
            {
                if (CB_COM485.SelectedItem == null) return null;
                else return ((SimuCommSelectItem)(((Label)CB_COM485.SelectedItem).Content));
            } 
        }
        #endregion

        #region Events
        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event RoutedEventHandler Ensure = delegate { };
        public event RoutedEventHandler Cancel = delegate { };
        public event RoutedEventHandler Help = delegate { };

        private void BT_Ensure_Click(object sender, RoutedEventArgs e)
        {
            Ensure(this, e);
        }
        private void BT_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel(this, e);
        }
        private void BT_Help_Click(object sender, RoutedEventArgs e)
        {
            Help(this, e);
        }
        #endregion
    }
}
