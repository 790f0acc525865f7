using System.Linq;
using SolmeLin.Device;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Identity of the connected PLC, read from the reply of the communication test (code 0x01):
    /// bytes 7-8 hold the model code, low byte first (the number of its EnumPLCType).
    /// </summary>
    public class PLCMessage
    {
        private byte[] plctypearray = new byte[2];
        private PLCType plctype;

        public PLCMessage(ICommunicationCommand testcmd)
        {
            byte[] data = testcmd.ResponseCommand;
            if (testcmd.IsSuccess && data != null && data.Length >= 11)
                plctypearray = new byte[] { data[7], data[8] };
            plctype = GetPLCType(plctypearray);
        }

        /// <summary>
        /// The two model bytes as received; the download, reset and IAP frames send them back.
        /// </summary>
        public byte[] PLCTypeArray { get { return plctypearray; } }

        /// <summary>
        /// The model the two bytes name; null when the program does not know it.
        /// </summary>
        public PLCType PLCType { get { return plctype; } }

        /// <summary>
        /// Takes the identity of another reading, so holders of this object see the new PLC.
        /// </summary>
        public void Load(PLCMessage other)
        {
            plctypearray = (byte[])other.plctypearray.Clone();
            plctype = other.plctype;
        }

        public static PLCType GetPLCType(byte[] typearray)
        {
            int code = typearray[0] | (typearray[1] << 8);
            return PLCType.Get((EnumPLCType)code);
        }
    }
}
