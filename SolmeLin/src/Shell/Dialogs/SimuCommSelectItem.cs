/*
 * Holds one immutable combo-box choice for simulated serial linking: either no link, or a port of
 * another application instance. ToString supplies the text shown in the Label, because WPF
 * displays non-visual content through ToString.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Core.Communication;
using SolmeLin.Threads;
using SolmeLin.Core.Simulate;

namespace SolmeLin.Shell.Dialogs
{
    public class SimuCommSelectItem
    {
        public enum Types
        {
            Empty,
            Simulate,
        }
        #region Members
        private Types type;
        private AppInteractionInfo info;
        /// <summary>
        /// 0 stands for the instance's COM232 and 1 for its COM485, as set by SimuCommBuildDialog.
        /// </summary>
        private int comid;
        #endregion
        #region Properties
        public Types Type
        {
            get { return type; }
        }
        public AppInteractionInfo Info
        {
            get { return info; }
        }
        public int COMID
        {
            get { return comid; }
        }
        #endregion
        #region Functions
        public SimuCommSelectItem(Types _type, AppInteractionInfo _info, int _comid)
        {
            type = _type;
            info = _info;
            comid = _comid;
        }
        public override string ToString()
        {
            switch (type)
            {
                case Types.Empty:
                    return Properties.Resources.ComboBox_None;
                case Types.Simulate:
                    // For example, project "Pump" with comid 1 shows "Pump -- COM 485". Any comid
                    // other than 0 is shown as 485.
                    return String.Format("{0:s} -- COM {1:d}", info.ProjName, comid == 0 ? 232 : 485);
                default:
                    return base.ToString();
            }
        }
        #endregion
    }
}
