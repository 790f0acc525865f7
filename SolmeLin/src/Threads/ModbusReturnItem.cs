/*
 * Holds one returned Modbus block: a handle code, the master address and length it applies to, and
 * its data bytes. It is encoded as TYPE_M2ITEM with the handle code untagged, followed by the two
 * ints and a byte block.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Threads {
    /// <summary>
    /// 一条返回信息
    /// </summary>
    public class ModbusReturnItem {
        public ModbusReturnItem(byte _handlecode, int _masteraddress, int _masterlength, byte[] _datas) {
            handlecode = _handlecode;
            masteraddress = _masteraddress;
            masterlength = _masterlength;
            datas = _datas;
        }

        private byte handlecode;
        public byte HandleCode {
            get { return handlecode; }
        }
        private int masteraddress;
        public int MasterAddress {
            get { return masteraddress; }
        }
        private int masterlength;
        public int MasterLength {
            get { return masterlength; }
        }
        private byte[] datas;
        public byte[] Datas {
            get { return datas; }
        }
    }
}
