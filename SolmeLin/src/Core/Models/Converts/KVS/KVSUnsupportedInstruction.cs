/*
 * Holds one KVS instruction the converter has no mapping for: its code, instruction text, name and
 * a visited flag. Each setter stores the value, then raises PropertyChanged with the property's
 * name so bound views refresh.
 */
using System.ComponentModel;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSUnsupportedInstruction : INotifyPropertyChanged
    {
        private ushort code;    
        public ushort Code
        {
            get { return code; }
            set
            {
                code = value;
                IvProp("Code");
            }
        }
        private string inst;
        public string Inst
        {
            get { return inst; }
            set
            {
                inst = value;
                IvProp("Inst");
            }
        }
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
        private bool hasvisit;
        public bool HasVisit
        {
            get { return hasvisit; }
            set
            {
                hasvisit = value;
                IvProp("HasVisit");
            }
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached; setters call it even when the new
        /// value equals the old one.
        /// </summary>
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
