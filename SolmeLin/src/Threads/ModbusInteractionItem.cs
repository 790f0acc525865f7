/*
 * Describes one Modbus slave exchange and converts element names to and from a single numeric
 * address space. Each element family owns a band: X from 0, Y from 10000, AI from 20000, AO from
 * 20512, M from 30000, D from 40000, CV from 60000, TV from 60256, C from 60512 and T from 60768.
 * Within these bands ConvertToName reverses ConvertToAddress, and 65535 marks a name that could
 * not be parsed.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Threads {
    /// <summary>
    /// 一条从站信息
    /// </summary>
    public class ModbusInteractionItem {
        /// <summary>
        /// Adds the band base to the number after the one- or two-letter prefix: "D100" gives 40100
        /// and "TV3" gives 60259. An empty name, a missing second letter, a non-numeric remainder
        /// or an unknown prefix all end at 65535, through the catch block or a default branch.
        /// Offsets are not checked against the band sizes.
        /// </summary>
        public static int ConvertToAddress(string name) {
            try {
                switch (name[0]) {
                case 'X':
                    return int.Parse(name.Substring(1));
                case 'Y':
                    return int.Parse(name.Substring(1)) + 10000;
                case 'M':
                    return int.Parse(name.Substring(1)) + 30000;
                case 'T':
                    // The two-letter form is tested first, so "TV3" is not read as T followed by
                    // "V3".
                    if (name[1] == 'V') {
                        return int.Parse(name.Substring(2)) + 60256;
                    } else {
                        return int.Parse(name.Substring(1)) + 60768;
                    }
                case 'C':
                    if (name[1] == 'V') {
                        return int.Parse(name.Substring(2)) + 60000;
                    } else {
                        return int.Parse(name.Substring(1)) + 60512;
                    }
                case 'D':
                    return int.Parse(name.Substring(1)) + 40000;
                case 'A':
                    if (name[1] == 'I') {
                        return int.Parse(name.Substring(2)) + 20000;
                    } else if (name[1] == 'O') {
                        return int.Parse(name.Substring(2)) + 20512;
                    } else {
                        return 65535;
                    }
                default:
                    return 65535;
                }
            } catch (System.Exception) { }
            return 65535;
        }
        /// <summary>
        /// Picks the band by half-open ranges and subtracts its base: 60773 gives "T5" and 20600
        /// gives "AO88". Negative values and anything from 61024 up, including 65535, give "UK".
        /// </summary>
        public static string ConvertToName(int address) {
            if (address >= 0 && address < 10000) {
                return string.Format("X{0:d}", address);
            } else if (address >= 10000 && address < 20000) {
                return string.Format("Y{0:d}", address - 10000);
            } else if (address >= 20000 && address < 20512) {
                return string.Format("AI{0:d}", address - 20000);
            } else if (address >= 20512 && address < 30000) {
                return string.Format("AO{0:d}", address - 20512);
            } else if (address >= 30000 && address < 40000) {
                return string.Format("M{0:d}", address - 30000);
            } else if (address >= 40000 && address < 60000) {
                return string.Format("D{0:d}", address - 40000);
            } else if (address >= 60000 && address < 60256) {
                return string.Format("CV{0:d}", address - 60000);
            } else if (address >= 60256 && address < 60512) {
                return string.Format("TV{0:d}", address - 60256);
            } else if (address >= 60512 && address < 60768) {
                return string.Format("C{0:d}", address - 60512);
            } else if (address >= 60768 && address < 61024) {
                return string.Format("T{0:d}", address - 60768);
            } else {
                return string.Format("UK");
            }
        }
        /// <summary>
        /// Stores the values as given and keeps the data array by reference. When encoded, SlaveID
        /// and HandleCode travel as bare bytes, while the three ints and Datas are tagged values.
        /// </summary>
        public ModbusInteractionItem(
            byte _slaveid, byte _handlecode, int _slaveaddress, int _slavelength, int _masteraddress, byte[] _datas) {
            slaveid = _slaveid;
            handlecode = _handlecode;
            slaveaddress = _slaveaddress;
            slavelength = _slavelength;
            masteraddress = _masteraddress;
            datas = _datas;
        }

        private byte slaveid;
        public byte SlaveID {
            get { return slaveid; }
        }
        private byte handlecode;
        public byte HandleCode {
            get { return handlecode; }
        }
        private int slaveaddress;
        public int SlaveAddress {
            get { return slaveaddress; }
        }
        private int slavelength;
        public int SlaveLength {
            get { return slavelength; }
        }
        private int masteraddress;
        public int MasterAddress {
            get { return masteraddress; }
        }
        private byte[] datas;
        public byte[] Datas {
            get { return datas; }
        }
    }
}
