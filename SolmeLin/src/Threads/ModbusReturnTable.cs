/*
 * Groups the return items for one slave. When encoded, the slave id byte goes out untagged before
 * the item count and the items. Both values are stored as given.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Threads {
    /// <summary>
    /// 返回块信息
    /// </summary>
    public class ModbusReturnTable {
        public ModbusReturnTable(byte _slaveid, ModbusReturnItem[] _items) {
            slaveid = _slaveid;
            items = _items;
        }

        private byte slaveid;
        public byte SlaveID {
            get { return slaveid; }
        }
        private ModbusReturnItem[] items;
        public ModbusReturnItem[] Items {
            get { return items; }
        }
    }
}
