/*
 * Shows a modal notice before a project opens, with group boxes for a clause, an older or newer
 * project version, a library and a password, each selected by bits in Flags. The constructor
 * builds the version messages and sets which groups are visible, once. Afterwards, the clause
 * choice and the password check raise PropertyChanged so bindings re-read IsEnsureEnable. Callers
 * attach to Ensure and Cancel, which forward to the button clicks, and then read
 * IsPasswordAccepted and IsLibraryRemoving.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;

using SolmeLin.Core.Models;
using SolmeLin.Utility;
using SolmeLin.Properties;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// OpenProjectNotionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OpenProjectNotionDialog : CustomDialog, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Bit flags combined with |; each bit is tested separately with &amp;, so several groups
        /// can show at once.
        /// </summary>
        public enum Flags
        {
            None = 0x0,
            Clause = 0x1,
            LowerVersion = 0x2,
            LaterVersion = 0x4,
            Library = 0x8,
            Password = 0x10,
            NotSupportedVersion = 0x20,
        }

        /// <summary>
        /// Starts with an empty handler so the class can raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        private ProjectModel core;
        private Flags flag;
        private string clausemessage;
        private string lowerversionmessage;
        private string laterversionmessage;
        private bool ispasswordaccepted;
        public OpenProjectNotionDialog(ProjectModel _core, Flags _flag)
        {
            core = _core;
            flag = _flag;
            clausemessage = "";
            lowerversionmessage = "";
            // Builds a numbered list of update messages from every known version newer than the
            // project; with two newer versions holding one message each, the text reads "1.first"
            // and "2.second" on separate lines. If no newer version has messages, the no-influence
            // text is used instead.
            if (core.Version < App.Version_App)
            {
                int interruptNum = 0;
                StringBuilder message_stb = new StringBuilder();
                foreach (VersionInfo vinfo in VersionInfo.VersionInfos)
                {
                    if (vinfo.Version <= core.Version)
                        continue;
                    // The culture check selects UpdateMessages, otherwise UpdateMessages_EN; the
                    // counter runs across all versions, so the numbering never restarts.
                    foreach (string message in App.CultureIsZH_CN() ? vinfo.UpdateMessages : vinfo.UpdateMessages_EN)
                    {
                        message_stb.Append(string.Format("{0:d}.{1:s}\n",
                            ++interruptNum, message));
                    }
                }
                if (interruptNum <= 0)
                {
                    lowerversionmessage = string.Format(Properties.Resources.Message_LowerVersion_NoInfluence,
                        App.Version_App.Ver_Main, App.Version_App.Ver_Sub, App.Version_App.Ver_Modify,
                        core.Version.Ver_Main, core.Version.Ver_Sub, core.Version.Ver_Modify
                        );
                }
                else
                {
                    lowerversionmessage = string.Format(Properties.Resources.Message_LowerVersion,
                        App.Version_App.Ver_Main, App.Version_App.Ver_Sub, App.Version_App.Ver_Modify,
                        core.Version.Ver_Main, core.Version.Ver_Sub, core.Version.Ver_Modify
                        ) + "\n" + message_stb.ToString();
                }
            }
            laterversionmessage = Properties.Resources.Message_LaterVersion;
            // NotSupportedVersion replaces the generic later-version text with the project's
            // minimum app version and the barrier reason.
            if ((flag & Flags.NotSupportedVersion) != 0)
            {
                laterversionmessage =
                    string.Format(Properties.Resources.Message_NotSupportedVersion,
                    core.MinorAppVersion.Ver_Main, core.MinorAppVersion.Ver_Sub, core.MinorAppVersion.Ver_Modify) + "\n" + ProjectModel.VersionBarrierReason;
            }
            // Without the Password flag the password counts as accepted from the start.
            ispasswordaccepted = ((flag & Flags.Password) == 0);
            // init
            InitializeComponent();
            GB_Clause.Visibility = (flag & Flags.Clause) != 0 ? Visibility.Visible : Visibility.Collapsed;
            GB_LowerVersion.Visibility = (flag & Flags.LowerVersion) != 0 ? Visibility.Visible : Visibility.Collapsed;
            GB_LaterVersion.Visibility = (flag & (Flags.LaterVersion | Flags.NotSupportedVersion)) != 0 ? Visibility.Visible : Visibility.Collapsed;
            GB_Library.Visibility = (flag & Flags.Library) != 0 ? Visibility.Visible : Visibility.Collapsed;
            // The password box stays hidden under NotSupportedVersion even when Password is set,
            // since that flag already makes IsEnsureEnable false.
            GB_Password.Visibility = ((flag & Flags.Password) == 0 || (flag & Flags.NotSupportedVersion) != 0) ? Visibility.Collapsed : Visibility.Visible;
            SP_Main.SizeChanged += SP_Main_SizeChanged;
            // IsEnsureEnable is a plain getter, so a radio-button click must announce its change
            // here for bindings to update.
            RB_Clause_Accpeted.Click += (sender, e) => PropertyChanged(this, new PropertyChangedEventArgs("IsEnsureEnable"));
            DataContext = this;
        }
        public void Dispose()
        {
            core = null;
            flag = Flags.None;
            clausemessage = null;
            lowerversionmessage = null;
            laterversionmessage = null;
        }
        public ProjectModel Core
        {
            get { return core; }
        }
        public InteractionFacade IFParent
        {
            get { return core?.Parent; }
        }
        public Flags Flag
        {
            get { return flag; }
        }
        public string ClauseMessage
        {
            get { return clausemessage; }
        }
        public string LowerVersionMessage
        {
            get { return lowerversionmessage; }
        }
        public string LaterVersionMessage
        {
            get { return laterversionmessage; }
        }
        public string Password
        {
            get { return PW_Password.Password; }
            set { PW_Password.Password = value; PropertyChanged(this, new PropertyChangedEventArgs("Password")); }
        }
        public bool IsPasswordAccepted
        {
            get { return ispasswordaccepted; }
        }
        public bool IsLibraryRemoving
        {
            get { return CK_Library_Remove.IsChecked == true; }
        }
        /// <summary>
        /// True only when the password is accepted, NotSupportedVersion is absent and, if Clause is
        /// set, the accept radio button is checked.
        /// </summary>
        public bool IsEnsureEnable
        {
            get { return ispasswordaccepted && (flag & Flags.NotSupportedVersion) == 0 && ((flag & Flags.Clause) == 0 || RB_Clause_Accpeted.IsChecked == true); }
        }
        public event RoutedEventHandler Ensure
        {
            add { BT_Ensure.Click += value; }
            remove { BT_Ensure.Click -= value; }
        }
        public event RoutedEventHandler Cancel
        {
            add { BT_Cancel.Click += value; }
            remove { BT_Cancel.Click -= value; }
        }
        /// <summary>
        /// Fits the window to the content height plus 48, capped at 450: a 300-high panel gives
        /// 348, and a 500-high one gives 450.
        /// </summary>
        private void SP_Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // adjust height
            Height = Math.Min(450, e.NewSize.Height + 48);
        }
        /// <summary>
        /// Opens the full lower-version text in a modal child dialog; Ensure and Cancel both close
        /// it, and the website action is skipped when core or its parent is null. The using block
        /// disposes the dialog after ShowDialog returns.
        /// </summary>
        private void BT_LowerVersion_MoreInfo_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new VersionMessageDialog(lowerversionmessage))
            {
                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Ensure += ((sender1, e1) => dialog.Close());
                dialog.Cancel += ((sender1, e1) => dialog.Close());
                dialog.Webside += ((sender1, e1) => IFParent?.ShowWebsite("www.plcvendor.example/index.html"));
                dialog.ShowDialog();
            }
        }
        /// <summary>
        /// Same as the lower-version handler, but shows the later-version or not-supported text.
        /// </summary>
        private void BT_LaterVersion_MoreInfo_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new VersionMessageDialog(laterversionmessage))
            {
                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Ensure += ((sender1, e1) => dialog.Close());
                dialog.Cancel += ((sender1, e1) => dialog.Close());
                dialog.Webside += ((sender1, e1) => IFParent?.ShowWebsite("www.plcvendor.example/index.html"));
                dialog.ShowDialog();
            }
        }
        /// <summary>
        /// Acceptance is one-way: once it is true it is never reset, so later clicks return at
        /// once. A mismatch against core.Password shows an error and announces no change.
        /// </summary>
        private void CK_Password_Assert_Click(object sender, RoutedEventArgs e)
        {
            if (ispasswordaccepted)
                return;
            if (!Password.Equals(core.Password))
            {
                ispasswordaccepted = false;
                LocalizedMessageBox.Show(Properties.Resources.Password_Error, LocalizedMessageIcon.Error, this, false);
                return;
            }
            ispasswordaccepted = true;
            PropertyChanged(this, new PropertyChangedEventArgs("IsPasswordAccepted"));
            PropertyChanged(this, new PropertyChangedEventArgs("IsEnsureEnable"));
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so its change is relayed as a change of the
        /// Password property.
        /// </summary>
        private void PW_Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Password"));
        }
    }
}
