/*
 * Holds the name, unit code and unit flag of a macro template as bindable properties. Each setter
 * stores the value and then calls IvProp, so PropertyChanged fires on every assignment, including
 * one that leaves the value unchanged.
 */
using System.ComponentModel;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 基于KV汇编能力将部分功能指令展开的宏命令模板
    /// </summary>
    public class KVSConvertFunctionalMacro : INotifyPropertyChanged
    {
        #region Properties
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                IvProp("Name");
            }
        }

        private ushort unitcode;
        public ushort UnitCode
        {
            get { return unitcode; }
            set
            {
                unitcode = value;
                IvProp("UnitCode");
            }
        }

        private uint unitflag;
        public uint UnitFlag
        {
            get { return unitflag; }
            set
            {
                unitflag = value;
                IvProp("UnitFlag");
            }
        }
        #endregion

        #region PropertyChangedEvents
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
