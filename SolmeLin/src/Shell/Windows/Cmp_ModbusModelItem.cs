/*
 * Presents one CompareModbusItem as a row in the project-compare view. It passes the item's fields
 * straight through and colours each column IndianRed when the parent's selected difference pair
 * covers this item and flags that column. The brushes are computed on every read and not stored,
 * so Update must be called after the parent's selection changes for bindings to pick up the new
 * colours.
 */
using SolmeLin.Core.Models;
using System.Windows.Media;
using System.ComponentModel;

namespace SolmeLin.Shell.Windows
{
    public class Cmp_ModbusModelItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Once set, it stays set; Dispose checks it so that a second call does nothing.
        /// </summary>
        private bool isdisposed = false;
        private ProjectCompareViewModel parent = null;
        private CompareModbusItem core = null;

        public Cmp_ModbusModelItem(ProjectCompareViewModel _parent, CompareModbusItem _core)
        {
            parent = _parent;
            core = _core;
        }

        public bool IsDisposed
        {
            get { return isdisposed; }
        }

        public void Dispose()
        {
            if (isdisposed)
                return;
            isdisposed = true;
            parent = null;
            // After this, core is null. The pass-through getters dereference core, so they must
            // not be read on a disposed row.
            core = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        public ProjectCompareViewModel ViewParent
        {
            get { return parent; }
        }

        public CompareModbusItem Core
        {
            get { return core; }
        }

        public int ItemID
        {
            // This ID is compared against the selected pair's inclusive CmpStart..CmpEnd range in
            // IsParentSelected.
            get { return core.ItemID; }
        }

        public string SlaveID
        {
            get { return core.SlaveID; }
        }

        public string HandleCode
        {
            get { return core.HandleCode; }
        }

        public string SlaveRegister
        {
            get { return core.SlaveRegister; }
        }

        public string SlaveCount
        {
            get { return core.SlaveCount; }
        }

        public string MasteRegister
        {
            get { return core.MasteRegister; }
        }

        /// <summary>
        /// Each of the five background getters calls IsParentSelected with the flag for its own
        /// column and differs only in that flag.
        /// </summary>
        public Brush SlaveID_Background
        {
            get
            {
                if (IsParentSelected(CompareModbusPair.DiffFlags.SlaveID))
                    return Brushes.IndianRed;
                else
                    return Brushes.White;
            }
        }

        public Brush HandleCode_Background
        {
            get
            {
                if (IsParentSelected(CompareModbusPair.DiffFlags.HandleCode))
                    return Brushes.IndianRed;
                else
                    return Brushes.White;
            }
        }

        public Brush SlaveRegister_Background
        {
            get
            {
                if (IsParentSelected(CompareModbusPair.DiffFlags.SlaveRegister))
                    return Brushes.IndianRed;
                else
                    return Brushes.White;
            }
        }

        public Brush SlaveCount_Background
        {
            get
            {
                if (IsParentSelected(CompareModbusPair.DiffFlags.SlaveCount))
                    return Brushes.IndianRed;
                else
                    return Brushes.White;
            }
        }

        public Brush MasteRegister_Background
        {
            get
            {
                if (IsParentSelected(CompareModbusPair.DiffFlags.MasteRegister))
                    return Brushes.IndianRed;
                else
                    return Brushes.White;
            }
        }

        /// <summary>
        /// The check passes only if all three tests hold: a pair is selected, ItemID is within
        /// CmpStart..CmpEnd inclusive, and the flag shares a bit with the pair's DiffFlag. Example:
        /// CmpStart 3, CmpEnd 5, ItemID 4 and a DiffFlag containing SlaveID give true for SlaveID.
        /// ItemID 6 gives false.
        /// </summary>
        public bool IsParentSelected(CompareModbusPair.DiffFlags diffflag)
        {
            // After Dispose, parent is null, so the method returns false here before it touches
            // the cleared core.
            CompareModbusPair pair = parent?.ModbusSelectedPair;
            if (pair == null)
                return false;
            if (pair.CmpStart > core.ItemID || core.ItemID > pair.CmpEnd)
                return false;
            // The flags are tested as bits, so a pair can mark several columns at once.
            if ((diffflag & pair.DiffFlag) == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Only the brush properties are raised, because the values they pass through from core are
        /// not refreshed here.
        /// </summary>
        public void Update()
        {
            InvokePropertyChanged("SlaveID_Background");
            InvokePropertyChanged("HandleCode_Background");
            InvokePropertyChanged("SlaveRegister_Background");
            InvokePropertyChanged("SlaveCount_Background");
            InvokePropertyChanged("MasteRegister_Background");
        }
    }
}
