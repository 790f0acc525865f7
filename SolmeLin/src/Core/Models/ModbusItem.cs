using System.Linq;
using System;
using System.ComponentModel;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// Modbus表中的一条主站通信：从站号、功能码、从站寄存器及个数、主站（本机）寄存器
    /// </summary>
    public class ModbusItem : INotifyPropertyChanged
    {
        /// <summary>功能码，与SelectedHandleCodes()一一对应</summary>
        private static readonly byte[] handlecodes = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x0F, 0x10 };
        /// <summary>功能码的显示文本</summary>
        private static readonly string[] handlecodenames =
        {
            "0x01 (读线圈)", "0x02 (读离散输入)", "0x03 (读保持寄存器)", "0x04 (读输入寄存器)",
            "0x05 (写单个线圈)", "0x06 (写单个寄存器)", "0x0F (写多个线圈)", "0x10 (写多个寄存器)",
        };

        #region 成员变量
        private ModbusModel parent;
        private string slaveid;
        private int handlecodeindex;
        private string slaveregister;
        private string slavecount;
        private string masteregister;
        #endregion

        public ModbusItem(ModbusModel _parent)
        {
            parent = _parent;
            slaveid = "1";
            handlecodeindex = 0;
            slaveregister = "0";
            slavecount = "1";
            masteregister = string.Empty;
        }

        /// <summary>
        /// An empty handler, so PropertyChanged can be raised without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            // Every property change also marks the parent modified. HandleCodeIndex raises two
            // events, so the parent is notified twice.
            parent?.InvokeModify();
        }

        #region 属性
        public ModbusModel Parent { get { return parent; } }
        /// <summary>从站号</summary>
        public string SlaveID { get { return slaveid; } set { slaveid = value ?? string.Empty; InvokePropertyChanged("SlaveID"); } }
        /// <summary>各功能码的数值</summary>
        public byte[] HandleCodes { get { return handlecodes; } }
        /// <summary>所选功能码的序号</summary>
        public int HandleCodeIndex
        {
            get { return handlecodeindex; }
            set
            {
                // Out-of-range values throw rather than clamp. The valid range is 0 to 7, parallel
                // to handlecodenames.
                if (value < 0 || value >= handlecodes.Length) throw new ArgumentOutOfRangeException("HandleCodeIndex");
                handlecodeindex = value;
                InvokePropertyChanged("HandleCodeIndex");
                InvokePropertyChanged("HandleCode");
            }
        }
        /// <summary>所选功能码的显示文本，设置为不认识的文本时不变</summary>
        public string HandleCode
        {
            get { return handlecodenames[handlecodeindex]; }
            set
            {
                // Unknown text gives -1 and leaves the selection unchanged.
                int index = Array.IndexOf(handlecodenames, value);
                if (index >= 0) HandleCodeIndex = index;
            }
        }
        /// <summary>从站寄存器地址</summary>
        public string SlaveRegister { get { return slaveregister; } set { slaveregister = value ?? string.Empty; InvokePropertyChanged("SlaveRegister"); } }
        /// <summary>从站寄存器个数</summary>
        public string SlaveCount { get { return slavecount; } set { slavecount = value ?? string.Empty; InvokePropertyChanged("SlaveCount"); } }
        /// <summary>主站（本机）寄存器，如D100</summary>
        public string MasteRegister { get { return masteregister; } set { masteregister = value ?? string.Empty; InvokePropertyChanged("MasteRegister"); } }
        #endregion

        /// <summary>可选的功能码文本</summary>
        public string[] SelectedHandleCodes()
        {
            // A copy, so callers cannot change the shared static names.
            return (string[])handlecodenames.Clone();
        }

        /// <summary>各功能码的主站寄存器（与SelectedHandleCodes()一一对应），线圈类为位、寄存器类为字</summary>
        public ValueModel[] GetAnalyzerList()
        {
            // Codes 0x03, 0x04, 0x06 and 0x10 get a word operand, the others a bit. For example,
            // index 2 (0x03) gives Word and index 4 (0x05) gives Bit.
            return handlecodes.Select(c => new ValueModel(null, new ValueFormat("MR", c == 0x03 || c == 0x04 || c == 0x06 || c == 0x10 ? ValueModel.Types.Word : ValueModel.Types.Bit))).ToArray();
        }

        public void Save(BinaryWriter writer)
        {
            // The order must match Load. The index is stored, not the code, so reordering the two
            // arrays changes the meaning of saved files.
            writer.Write(slaveid);
            writer.Write(handlecodeindex);
            writer.Write(slaveregister);
            writer.Write(slavecount);
            writer.Write(masteregister);
        }

        public void Load(BinaryReader reader)
        {
            // Fields are set directly, so loading raises no PropertyChanged and does not mark the
            // parent modified.
            slaveid = reader.ReadString();
            int index = reader.ReadInt32();
            // An out-of-range index from the file falls back to 0 (0x01) instead of throwing.
            handlecodeindex = index >= 0 && index < handlecodes.Length ? index : 0;
            slaveregister = reader.ReadString();
            slavecount = reader.ReadString();
            masteregister = reader.ReadString();
        }
    }
}
