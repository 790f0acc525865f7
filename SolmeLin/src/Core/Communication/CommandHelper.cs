using System;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// Reply checking, address codes and the data transform shared by the command classes.
    /// </summary>
    public static class CommandHelper
    {
        #region Reply

        /// <summary>
        /// Judges the reply received so far for an F0F1F2 command and sets IsComplete, IsSuccess and
        /// ErrorCode. Reply forms: OK = F0 F1 F2 | len u16 LE | 0x60 | code | data from [7] | CRC16;
        /// exception = F0 F1 F2 | 07 00 | error code | code (7 bytes, no CRC).
        /// </summary>
        public static void CheckRetData(ICommunicationCommand cmd, byte[] data)
        {
            cmd.IsComplete = false;
            cmd.IsSuccess = false;
            if (data == null || data.Length < 5) return;
            for (int i = 0; i < 3; i++)
            {
                if (data[i] != CommunicationDataDefine.CMD_COMMU_FLAGS[i])
                {
                    // Not a frame of ours: nothing more can make it one.
                    cmd.IsComplete = true;
                    cmd.ErrorCode = FGs_ERR_CODE.FGs_FRAME_ERR;
                    return;
                }
            }
            int len = data[3] | (data[4] << 8);
            if (data.Length < len) return;
            cmd.IsComplete = true;
            if (len == 7)
            {
                cmd.ErrorCode = data[5] == CommunicationDataDefine.RESPONSE_OK ? FGs_ERR_CODE.FGs_FRAME_ERR : GetERRCODEType(data[5]);
                return;
            }
            if (len < 9 || data[5] != CommunicationDataDefine.RESPONSE_OK)
            {
                cmd.ErrorCode = FGs_ERR_CODE.FGs_FRAME_ERR;
                return;
            }
            byte[] crc = new byte[2];
            CRC16.WriteCRC(data, 0, len - 2, crc, 0);
            if (crc[0] != data[len - 2] || crc[1] != data[len - 1])
            {
                cmd.ErrorCode = FGs_ERR_CODE.FGs_CRC_ERR;
                return;
            }
            cmd.FunctionCode = data[6];
            cmd.ErrorCode = FGs_ERR_CODE.FGs_CARRY_OK;
            cmd.IsSuccess = true;
        }

        /// <summary>
        /// The error code a reply byte stands for; bytes outside the table give FGs_UNKNOWN_ERR.
        /// </summary>
        public static FGs_ERR_CODE GetERRCODEType(byte code)
        {
            return Enum.IsDefined(typeof(FGs_ERR_CODE), code) ? (FGs_ERR_CODE)code : FGs_ERR_CODE.FGs_UNKNOWN_ERR;
        }

        #endregion

        #region Address

        /// <summary>
        /// Area code of a register for value writes and force cancel. T and C mean their current
        /// values (TV/CV); C200 and above are the 32-bit counters. Null for what is not a register.
        /// </summary>
        public static byte? GetAddrType(ValueModel.Bases bas, uint offset)
        {
            switch (bas)
            {
                case ValueModel.Bases.T: bas = ValueModel.Bases.TV; break;
                case ValueModel.Bases.C: bas = ValueModel.Bases.CV; break;
            }
            return GetBitWordAddrType(bas, offset);
        }

        /// <summary>
        /// Area code for the single bit/word write: T and C stay the timer/counter contacts.
        /// </summary>
        public static byte? GetBitWordAddrType(ValueModel.Bases bas, uint offset)
        {
            switch (bas)
            {
                case ValueModel.Bases.X: return 0x01;
                case ValueModel.Bases.Y: return 0x02;
                case ValueModel.Bases.M: return 0x03;
                case ValueModel.Bases.S: return 0x04;
                case ValueModel.Bases.T: return 0x05;
                case ValueModel.Bases.C: return 0x06;
                case ValueModel.Bases.D: return 0x07;
                case ValueModel.Bases.TV: return 0x08;
                case ValueModel.Bases.CV: return (byte)(offset >= 200 ? 0x0A : 0x09);
                case ValueModel.Bases.AI: return 0x0B;
                case ValueModel.Bases.AO: return 0x0C;
                case ValueModel.Bases.V: return 0x0D;
                case ValueModel.Bases.Z: return 0x0E;
                case ValueModel.Bases.SM: return 0x0F;
                case ValueModel.Bases.SD: return 0x10;
                default: return null;
            }
        }

        #endregion

        #region Transform

        /// <summary>
        /// Scrambles a data package in place before it is sent; the firmware undoes it with the
        /// package id. XOR with a keystream seeded by id, so the same call also restores it.
        /// </summary>
        public static void Encrypt(int id, byte[] data)
        {
            uint seed = unchecked((uint)id * 2654435761u) ^ 0x5A3C96E1u;
            for (int i = 0; i < data.Length; i++)
            {
                seed = unchecked(seed * 1103515245u + 12345u);
                data[i] ^= (byte)(seed >> 16);
            }
        }

        /// <summary>
        /// Undoes Encrypt with the same id (firmware images are stored scrambled with id 2).
        /// </summary>
        public static void Decrypt(int id, byte[] data)
        {
            Encrypt(id, data);
        }

        #endregion
    }
}
