/*
 * Computes and checks the Modbus CRC-16 (start value 0xFFFF, reflected polynomial 0xA001) over
 * byte frames. GetCRC returns the two check bytes. WriteCRC stores them into another buffer. The
 * CheckCRC overloads recompute them and compare them with a given pair.
 */
using SolmeLin.Utility;
using System.Linq;

namespace SolmeLin.Core.Communication
{
    public class CRC16
    {
        public static byte[] GetCRC(byte[] data)
        {
            int size = data.Length;
            if (size > 0)
            {
                ushort buff = 0xFFFF;
                for (int i = 0; i < size; i++)
                {
                    buff = (ushort)(buff ^ data[i]);
                    for (int j = 0; j < 8; j++)
                    {
                        // One shift per round, XORing in 0xA001 when the bit shifted out was 1;
                        // eight rounds use up one data byte.
                        buff = (buff & 0x0001) != 0 ? (ushort)((buff >> 1) ^ 0xA001) : (ushort)(buff >> 1);
                    }
                }
                // The names are swapped, so the result comes lower byte first: register 0x1234
                // gives {0x34, 0x12}.
                byte low = (byte)((buff & 0xFF00) >> 8);
                byte high = (byte)(buff & 0xFF);
                return new byte[] { high, low };
            }
            // Empty input gives {0, 0}, not the 0xFFFF start value.
            return new byte[2];
        }

        public static void WriteCRC(byte[] src, int srcstart, int srccount, byte[] dst, int dststart)
        {
            // Same sum over src[srcstart] to src[srcstart + srccount - 1]; dst needs room for two
            // bytes at dststart.
            if (srccount > 0)
            {
                ushort buff = 0xFFFF;
                for (int i = srcstart; i < srcstart + srccount; i++)
                {
                    buff = (ushort)(buff ^ src[i]);
                    for (int j = 0; j < 8; j++)
                    {
                        buff = (buff & 0x0001) != 0 ? (ushort)((buff >> 1) ^ 0xA001) : (ushort)(buff >> 1);
                    }
                }
                byte low = (byte)((buff & 0xFF00) >> 8);
                byte high = (byte)(buff & 0xFF);
                dst[dststart] = high;
                dst[dststart + 1] = low;
            }
            else
            {
                dst[dststart] = 0;
                dst[dststart + 1] = 0;
            }
        }

        public static bool CheckCRC(byte[] data, byte[] CRCCode)
        {
            byte[] crc = GetCRC(data);
            return (crc[0] == CRCCode[0] && crc[1] == CRCCode[1]);
        }

        public static bool CheckCRC(ICommunicationCommand command)
        {
            // The reply's last two bytes are taken as its check code, so the reply must hold at
            // least two bytes.
            byte[] data = command.ResponseCommand.Take(command.ResponseCommand.Length - 2).ToArray();
            byte[] code = new byte[]
            {
                command.ResponseCommand[command.ResponseCommand.Length - 2],
                command.ResponseCommand[command.ResponseCommand.Length - 1]
            };
            return CheckCRC(data, code);
        }
    }
}
