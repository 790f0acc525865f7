/*
 * Wraps the array of slave items that is sent as one TYPE_M1TABLE value: a count followed by each
 * item. The array is kept by reference.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Threads {
    /// <summary>
    /// 从站信息
    /// </summary>
    public class ModbusInteractionTable {
        public ModbusInteractionTable(ModbusInteractionItem[] _items) {
            items = _items;
        }

        private ModbusInteractionItem[] items;
        public ModbusInteractionItem[] Items {
            get { return items; }
        }
    }
}
