/*
 * Dialog for one expansion unit module: it binds the given ExpansionUnitModuleParams to itself and
 * to the message bar, and exposes its three buttons as the Remove, Ensure and Cancel events.
 */
using SolmeLin.Core.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// ExpansionModuleUnitSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExpansionModuleUnitSettingDialog : CustomDialog, IDisposable
    {
        private ExpansionUnitModuleParams core;

        public ExpansionModuleUnitSettingDialog(ExpansionUnitModuleParams _core)
        {
            InitializeComponent();
            core = _core;
            DataContext = core;
            UI_MsgBar.DataContext = core;
        }

        /// <summary>
        /// Setting the message bar's DataContext to null makes the bar unsubscribe from the module
        /// and clear its text.
        /// </summary>
        public void Dispose()
        {
            DataContext = null;
            UI_MsgBar.DataContext = null;
            core = null;
        }

        public ExpansionUnitModuleParams Core { get { return core; } }

        /// <summary>
        /// The new keyword hides the inherited member of the same name. Handlers go straight onto
        /// the button's Click, so the sender they receive is the button, not the dialog.
        /// </summary>
        public new event RoutedEventHandler Remove
        {
            add { BT_Remove.Click += value; }
            remove { BT_Remove.Click -= value; }
        }

        public new event RoutedEventHandler Ensure
        {
            add { BT_Ensure.Click += value; }
            remove { BT_Ensure.Click -= value; }
        }

        public new event RoutedEventHandler Cancel
        {
            add { BT_Cancel.Click += value; }
            remove { BT_Cancel.Click -= value; }
        }
    }
}
