/*
 * Holds one request frame and its reply buffer for a request/response exchange. The constructor
 * writes the header, and subclasses append their payload through SendAppend and then call
 * CRCCreate. Incoming bytes are added with RecvAppend, which drops leading 0xFF bytes. IsComplete
 * decides from the reply's length field or the buffer limit whether the reply is whole, and
 * IsSuccess and IsFailed then judge it by CRC and reply code. After that, RecvReadStart and the
 * RecvRead methods pull values out of the reply in little-endian order through a shared read
 * position.
 */
using System;
using System.Linq;

using Norrotor.Protocol;

namespace SolmeLin.Core.Communication
{
    public class F0F1F2Command : IF0F1F2Command
    {
        protected byte[] senddata;        
        protected int sendindex;
        public byte[] SendData { get { return senddata; } }
        public int SendIndex { get { return sendindex; } }
        /// <summary>
        /// The length is read from bytes 3 and 4, low byte first.
        /// </summary>
        public int SendCount { get { return senddata[3] + (senddata[4] << 8); } }
        public byte SendCode { get { return senddata[5]; } }

        protected byte[] recvdata;
        protected int recvindex;
        public byte[] RecvData { get { return recvdata; } }
        public int RecvIndex { get { return recvindex; } }
        public int RecvCount { get { return recvdata[3] + (recvdata[4] << 8); } }
        public byte RecvCode { get { return recvdata[5]; } }
        protected int readindex;
        public int ReadIndex { get { return readindex; } }
        /// <summary>
        /// sendcount is the whole frame size, including the two CRC bytes.
        /// </summary>
        public F0F1F2Command(int sendcount, int recvcount,byte funccode)
        {
            senddata = new byte[sendcount];
            // The buffer is twice the expected reply size; IsComplete treats half its length, the
            // expected size, as a hard limit.
            recvdata = new byte[recvcount*2];
            sendindex = 6;
            recvindex = 0;
            senddata[0] = CommunicationDataDefine.CMD_COMMU_FLAGS[0];
            senddata[1] = CommunicationDataDefine.CMD_COMMU_FLAGS[1];
            senddata[2] = CommunicationDataDefine.CMD_COMMU_FLAGS[2];
            senddata[3] = (byte)(sendcount & 0xFF);
            senddata[4] = (byte)((sendcount >> 8) & 0xFF);
            senddata[5] = funccode;
            // A frame of 8 bytes or fewer has no room for a payload (6 header + 2 CRC), so its CRC
            // can be written at once. Longer frames must call CRCCreate after appending.
            if(sendcount <= 8)
            {
                CRCCreate();
            }
        }
        /// <summary>
        /// Once five bytes are in, the reply's own length field decides completion; for example a
        /// length of 7 completes at 7 bytes. This resets readindex, leaving it at 5.
        /// </summary>
        public virtual bool IsComplete
        {
            get
            {
                if (recvindex >= recvdata.Length / 2) return true;
                if (recvindex >= 5)
                {
                    readindex = 3;
                    ushort len = RecvReadUShort();
                    return recvindex >= len;
                }
                return false;
            }
        }
        /// <summary>
        /// Both are false until the reply is complete. After that, exactly one of them is true.
        /// </summary>
        public virtual bool IsSuccess
        {
            get
            {
                return IsComplete && CRCCheck() && RecvCheck();
            }
        }

        public virtual bool IsFailed
        {
            get
            {
                return IsComplete && !(CRCCheck() && RecvCheck());
            }
        }
        protected void CRCCreate()
        {
            // Writes the CRC of everything before the last two bytes into those two bytes, so the
            // payload must be complete first.
            CRC16.WriteCRC(senddata, 0, senddata.Length - 2, senddata, senddata.Length-2);
        }
        protected bool CRCCheck()
        {
            byte[] c = new byte[2];
            // The last two received bytes are taken as the CRC, and everything before them is
            // checked.
            CRC16.WriteCRC(recvdata, 0, recvindex - 2, c,0);            
            return (c[0] == recvdata[recvindex - 2]) && (c[1] == recvdata[recvindex - 1]);
        }

        #region SEND
        protected void SendAppend(byte b)
        {
            senddata[sendindex++] = b;
        }
        protected void SendAppend(ushort us)
        {
            for (int i = 0; i < 2; i++)
            {
                senddata[sendindex++] = (byte)(us & 0xFF);
                us >>= 8;
            }
        }
        protected void SendAppend(int ui)
        {
            for (int i = 0; i < 4; i++)
            {
                senddata[sendindex++] = (byte)(ui & 0xFF);
                ui >>= 8;
            }
        }
        /// <summary>
        /// Copies at most the space left in the frame; any extra bytes are dropped.
        /// </summary>
        protected void SendAppend(byte[] data, int start, int count)
        {
            count = Math.Min(count, senddata.Length - sendindex);
            Array.Copy(data, start, senddata, sendindex, count);
            sendindex += count;
            
        }
        #endregion

        #region RECV
        public virtual void RecvClear()
        {
            recvindex = 0;
        }
        /// <summary>
        /// Bytes beyond the free space are dropped, so a reply longer than the buffer is cut short.
        /// </summary>
        public virtual void RecvAppend(byte[] data,int start,int count)
        {
            count = Math.Min(count, recvdata.Length - recvindex);
            Array.Copy(data, start, recvdata, recvindex, count);
            recvindex += count;
            RecvShiftFF();
        }
        
        /// <summary>
        /// Only a run of 0xFF at the very start is removed. For example, FF FF 5A becomes 5A with
        /// recvindex reduced by 2.
        /// </summary>
        public virtual void RecvShiftFF()
        {
            int start = 0;
            for (; start < recvindex; start++)
            {
                if (recvdata[start] != 0xFF) break;
            }
            if (start > 0)
            {
                recvindex -= start;
                for (int i = 0; i < recvindex; i++)
                {
                    recvdata[i] = recvdata[i + start];
                }
            }
        }
        public virtual bool RecvCheck()
        {
            return RecvCode== CommunicationDataDefine.RESPONSE_OK;
        }

        /// <summary>
        /// Reply values start at offset 7, after the header.
        /// </summary>
        public virtual void RecvReadStart()
        {
            readindex = 7;
        }
        public virtual void RecvReadEnd()
        {
            readindex = 0;
        }
        public byte RecvReadByte()
        {
            if (readindex < recvdata.Length)
            {
                return recvdata[readindex++];
            }
            return 0;            
        }
        /// <summary>
        /// The shift happens low byte first; if fewer than two bytes remain in the buffer, it
        /// returns 0 without moving the read position.
        /// </summary>
        public ushort RecvReadUShort()
        {
            if (readindex+1 >= recvdata.Length)
            {
                return 0;
            }
            return (ushort)(recvdata[readindex++] | (recvdata[readindex++] << 8));
        }
        public int RecvReadInt()
        {
            if (readindex+3 >= recvdata.Length)
            {
                return 0;
            }
            return (recvdata[readindex++] | (recvdata[readindex++] << 8) | (recvdata[readindex++] << 16) | (recvdata[readindex++] << 24));
        }
        /// <summary>
        /// Returns null when count runs past the buffer, while RecvRead in that case copies
        /// nothing.
        /// </summary>
        public byte[] RecvReadBytes(int count)
        {
            if (readindex + count - 1 >= recvdata.Length)
            {
                return null;
            }
            byte[] ret = new byte[count];
            RecvRead(ret, 0, count);
            return ret;
        }
        public void RecvRead(byte[] data, int start, int count)
        {
            if (readindex + count-1 >= recvdata.Length)
            {
                return;
            }
            Array.Copy(recvdata, readindex, data, start, count);
            readindex += count;
        }
        #endregion
    }
}
