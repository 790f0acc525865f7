/*
 * Sets the device clock and decodes the device's hard-fault reports. WriteRealTimeCommand packs
 * the local time into a CRC-checked frame. HardFaultMessage.Load reads a fault report field by
 * field from an IF0F1F2Command reply, storing register values as plain HardFaultNumbers.
 * HardFaultBase.ToBase can later turn such a number into a base name plus offset, using a list of
 * known bases sorted by address, and ToString/ToDetail then format the result.
 */
using Norrotor.Protocol;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SolmeLin.Core.Communication
{
    public class WriteRealTimeCommand:ICommunicationCommand
    {
        private byte[] _retData;
        public WriteRealTimeCommand()
        {
            // The 22 body bytes are a 6-byte header and eight 2-byte fields; with the CRC the
            // frame is 24 bytes, the value placed in the length field.
            command = new byte[22];
            command[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            command[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            command[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            byte[] tmp = ValueConverter.GetBytes((ushort)(command.Length + 2), true);
            command[3] = tmp[0];
            command[4] = tmp[1];
            command[5] = (byte)(0x89);

            // The time is read once, so every field comes from the same moment and cannot tear
            // across a minute or day boundary.
            var now = DateTime.Now;  //now变量为当前系统时间
            int year = now.Year;
            int month = now.Month;
            int day = now.Day;
            int hour = now.Hour;  //现在的小时数
            int minute = now.Minute;//现在的分钟数
            int second = now.Second;//现在的秒钟数
            // DayOfWeek counts Sunday as 0 and Saturday as 6.
            int dayOfWeek = (int)now.DayOfWeek;

            tmp = ValueConverter.GetBytes((ushort)year, true);
            command[6] = tmp[0];
            command[7] = tmp[1];
            tmp = ValueConverter.GetBytes((ushort)month, true);
            command[8] = tmp[0];
            command[9] = tmp[1];
            tmp = ValueConverter.GetBytes((ushort)day, true);
            command[10] = tmp[0];
            command[11] = tmp[1];
            tmp = ValueConverter.GetBytes((ushort)hour, true);
            command[12] = tmp[0];
            command[13] = tmp[1];
            tmp = ValueConverter.GetBytes((ushort)minute, true);
            command[14] = tmp[0];
            command[15] = tmp[1];
            tmp = ValueConverter.GetBytes((ushort)second, true);
            command[16] = tmp[0];
            command[17] = tmp[1];
            // The 2-byte slot between seconds and day of week is always sent as zero.
            command[18] = 0x00;
            command[19] = 0x00;
            tmp = ValueConverter.GetBytes((ushort)dayOfWeek, true);
            command[20] = tmp[0];
            command[21] = tmp[1];

            this.command = this.command.Concat<byte>(CRC16.GetCRC(command)).ToArray();
        }
        #region IBaseCommand Members

        public bool IsComplete { get; set; }

        public byte FunctionCode { get; set; }

        public bool IsSuccess { get; set; }

        public FGs_ERR_CODE ErrorCode { get; set; }

        public int ResponseLength { get; set; }

        public byte[] ResponseCommand
        {
            get
            {
                return _retData;
            }
            set
            {
                _retData = value;
                CommandHelper.CheckRetData(this, _retData);
            }
        }

        private byte[] command;
        public byte[] GetCommand(bool isNetTransport = false)
        {
            return command;
        }
        #endregion
    }
    /// <summary>
    /// Holds one decoded hard-fault record. Only Load fills the fields whose setters are private;
    /// the register properties can be replaced later, for example with rebased values.
    /// </summary>
    public class HardFaultMessage
    {
        public static HardFaultMessage Load(IF0F1F2Command cmd)
        {
            var p = new HardFaultMessage();
            // The first int read is a length. Whatever is left after subtracting 104 is skipped as
            // trailing bytes once all fields have been read.
            var length = cmd.RecvReadInt();
            length -= 104;
            p.SYMBOL = cmd.RecvReadInt();
            // Registers are stored as plain offsets with no base name. HardFaultBase.ToBase can
            // rebase them later.
            p.R0 = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.R1 = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.R2 = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.R3 = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.R12 = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.LR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.PC = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.PSR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.BFAR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.CFSR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.HFSR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.DFSR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.AFSR = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.SP = HardFaultNumber.FromOffset(cmd.RecvReadInt());
            p.EXC_RETURN = cmd.RecvReadInt();
            p.DEV_MODEL = cmd.RecvReadInt();
            p.APP_VERSION1 = cmd.RecvReadInt();
            p.APP_VERSION2 = cmd.RecvReadInt();
            p.APP_VERSION3 = cmd.RecvReadInt();
            p.YEAR = cmd.RecvReadInt();
            p.MONTH = cmd.RecvReadInt();
            p.DAY = cmd.RecvReadInt();
            p.HOUR = cmd.RecvReadInt();
            p.MINUTE = cmd.RecvReadInt();
            // For example, a length of 120 discards 16 trailing bytes. A length of 104 or less
            // skips nothing, because the loop test fails at once.
            for (; length-- > 0;)
                cmd.RecvReadByte();
            return p;
        }
        public int SYMBOL
        {
            get;
            private set;
        }
        public HardFaultNumber R0
        {
            get;
            set;
        }
        public HardFaultNumber R1
        {
            get;
            set;
        }
        public HardFaultNumber R2
        {
            get;
            set;
        }
        public HardFaultNumber R3
        {
            get;
            set;
        }
        public HardFaultNumber R12
        {
            get;
            set;
        }
        public HardFaultNumber LR
        {
            get;
            set;
        }
        public HardFaultNumber PC
        {
            get;
            set;
        }
        public HardFaultNumber PSR
        {
            get;
            set;
        }
        public HardFaultNumber BFAR
        {
            get;
            set;
        }
        public HardFaultNumber CFSR
        {
            get;
            set;
        }
        public HardFaultNumber HFSR
        {
            get;
            set;
        }
        public HardFaultNumber DFSR
        {
            get;
            set;
        }
        public HardFaultNumber AFSR
        {
            get;
            set;
        }
        public HardFaultNumber SP
        {
            get;
            set;
        }
        public int EXC_RETURN
        {
            get;
            private set;
        }
        public int DEV_MODEL
        {
            get;
            private set;
        }
        public int APP_VERSION1
        {
            get;
            private set;
        }
        public int APP_VERSION2
        {
            get;
            private set;
        }
        public int APP_VERSION3
        {
            get;
            private set;
        }
        public int YEAR
        {
            get;
            private set;
        }
        public int MONTH
        {
            get;
            private set;
        }
        public int DAY
        {
            get;
            private set;
        }
        public int HOUR
        {
            get;
            private set;
        }
        public int MINUTE
        {
            get;
            private set;
        }
        /// <summary>
        /// Gives a one-line summary: the fault time with hour and minute padded to two digits, then
        /// PC if it has a base name, otherwise SYMBOL in 8-digit hex. A PC left as Load set it has
        /// no base, so SYMBOL is shown.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("[{0}/{1}/{2} {3:d2}:{4:d2}]", YEAR, MONTH, DAY, HOUR, MINUTE));
            if (PC.HasBase())
                sb.Append(string.Format("{0}", PC));
            else
                sb.Append(string.Format("SYMBOL=0x{0:x8}", SYMBOL));
            return sb.ToString();
        }
        /// <summary>
        /// Gives a multi-line dump of every field, one per line, with the time last.
        /// </summary>
        public string ToDetail()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("SYMBOL=0x{0:x8}\n", SYMBOL));
            sb.Append(string.Format("LR={0}\nPC={1}\nSP={2}\n", LR, PC, SP));
            sb.Append(string.Format("R0={0}\nR1={1}\nR2={2}\nR3={3}\nR12={4}\n", R0, R1, R2, R3, R12));
            sb.Append(string.Format("PSR={0}\nBFAR={1}\nCFSR={2}\nHFSR={3}\nDFSR={4}\nAFSR={5}\n", PSR, BFAR, CFSR, HFSR, DFSR, AFSR));
            sb.Append(string.Format("EXC_RETURN=0x{0:x8}\nDEV_MODEL=0x{1:x8}\n", EXC_RETURN, DEV_MODEL));
            sb.Append(string.Format("APP_VERSION={0}.{1}.{2}\n", APP_VERSION1, APP_VERSION2, APP_VERSION3));
            sb.Append(string.Format("[{0}/{1}/{2} {3:d2}:{4:d2}]\n", YEAR, MONTH, DAY, HOUR, MINUTE));
            return sb.ToString();
        }
    }
    /// <summary>
    /// A value that is either a raw 32-bit number or an offset from a named base. The default
    /// instance has a null Base and Offset 0.
    /// </summary>
    public struct HardFaultNumber
    {
        //基址寄存器名字
        public string Base
        {
            get;
            private set;
        }
        //偏移量
        public int Offset
        {
            get;
            private set;
        }
        public override string ToString()
        {
            // With a base, the sign goes before the hex magnitude, so base "X" with offset -16
            // prints "X-0x00000010".
            if (Base != null && Base.Length > 0)
                return string.Format("{0}{1}0x{2:x8}", Base, Offset >= 0 ? '+' : '-', Math.Abs(Offset));
            // Without a base, a negative value prints in two's complement, so -1 shows as
            // 0xffffffff.
            return string.Format("0x{0:x8}", Offset);
        }
        public bool HasBase()
        {
            return Base != null && Base.Length > 0 ;
        }
        public static HardFaultNumber FromOffset(int _offset)
        {
            return new HardFaultNumber
            {
                Base = null,
                Offset = _offset,
            };
        }
        public static HardFaultNumber FromBaseAndOffset(string _base, int _offset)
        {
            return new HardFaultNumber
            {
                Base = _base,
                Offset = _offset,
            };
        }
    }

    /// <summary>
    /// A named base address. The static helpers sort addresses into inclusive RAM, bit-band and
    /// flash windows and map raw addresses onto the nearest base below them.
    /// </summary>
    public class HardFaultBase
    {
        //基址寄存器名字
        private string basename;
        //基址
        private int address;
        //构造函数
        public HardFaultBase(string _basename, int _address)
        {
            basename = _basename;
            address = _address;
        }

        public string BaseName
        {
            get
            {
                return basename;
            }
        }
        
        public int Address    
        {
            get
            {
                return address;
            }
        }
        public static bool IsRAM(int address){
            return address >= 0x20000000 && address <=0x20020000;
        }
        public static bool IsBitBlt(int address){
            return address >= 0x22000000 && address <=0x22200000;
        }
        public static bool IsFlash(int address){
            return address >= 0x08000000 && address<=0x08080000;
        }
        /// <summary>
        /// An address outside all three windows is never rebased.
        /// </summary>
        public static bool IsValidAddress(int address){
            return IsRAM(address) || IsFlash(address) || IsBitBlt(address);
        }
        /// <summary>
        /// Entry index covers an address only if the address is at or above that entry and below
        /// the next entry (or the entry is the last one), and both addresses fall in the same
        /// window. An index out of range returns false, which covers an empty list.
        /// </summary>
        public static bool Include(int address,int index,IList<HardFaultBase>list){
            if(index >= 0 && index < list.Count){
                if(address >= list[index].Address){
                    if(index + 1 >= list.Count() || address<list[index+1].Address){
                        if(IsRAM(address)^IsRAM(list[index].Address)) return false;
                        if(IsFlash(address)^IsFlash(list[index].Address)) return false;
                        if(IsBitBlt(address)^IsBitBlt(list[index].Address)) return false;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The list must be sorted by ascending Address for the search to work. For example, with
        /// bases A at 0x08000000, B at 0x08001000 and C at 0x20000000, 0x08001234 gives l = 0, r =
        /// 2, mid = 1, then l = 1, and returns B+0x234.
        /// </summary>
        public static HardFaultNumber ToBase(HardFaultNumber old,IList<HardFaultBase>list){
            if(!IsValidAddress(old.Offset))return old;
            // With an empty list r is -1, the loop is skipped, both Include checks fail, and the
            // number comes back unchanged.
            int l = 0,r = list.Count() - 1;
            //从已经知道的基址列表中剔除不可能的选项
            while(r - l > 1){
                int mid = (l+r)>>1;
                if(old.Offset < list[mid].Address)
                    r = mid-1;
                else
                    l = mid;
            }
            // The lower candidate is tried first. If neither candidate passes Include, the
            // original number is returned unchanged.
            if(Include(old.Offset,l,list)) return HardFaultNumber.FromBaseAndOffset(list[l].BaseName,old.Offset-list[l].Address);
            if(Include(old.Offset,r,list)) return HardFaultNumber.FromBaseAndOffset(list[r].BaseName,old.Offset-list[r].Address);
            return old;
        }
    }
}
