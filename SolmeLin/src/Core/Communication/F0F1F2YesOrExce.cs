/*
 * Defines requests whose reply is either the expected answer or a short exception reply.
 * IsComplete accepts either one. Each subclass only fixes the frame size, the expected reply size
 * and the function code, and the ones that carry a payload append it and then write the CRC.
 */
namespace SolmeLin.Core.Communication
{
    public class F0F1F2YesOrExce : F0F1F2Command
    {
        public F0F1F2YesOrExce(int sendcount, int recvcount, byte funccode)
            : base(sendcount, recvcount, funccode)
        { }
        /// <summary>
        /// An exception reply is exactly 7 bytes, has a length field of 7 and has a code other than
        /// RESPONSE_OK. IsSuccess then fails on RecvCheck.
        /// </summary>
        public bool IsException
        {
            get { return RecvIndex == 7 && RecvCode != CommunicationDataDefine.RESPONSE_OK && RecvCount == 7; }
        }
        public override bool IsComplete
        {
            get
            {
                return IsException || base.IsComplete;
            }
        }
    }

    public class F0F1F2Test : F0F1F2YesOrExce
    {
        /// <summary>
        /// Sends a bare 8-byte frame and expects a reply of 0x2F (47) bytes.
        /// </summary>
        public F0F1F2Test()
            : base(8, 0x2F, 0x01)
        { }
    }

    public class F0F1F2PLCRun : F0F1F2YesOrExce
    {
        public F0F1F2PLCRun()
            : base(8, 9, 0x02)
        { }
    }
    public class F0F1F2PLCStop : F0F1F2YesOrExce
    {
        public F0F1F2PLCStop()
            : base(8, 9, 0x03)
        { }
    }
    public class F0F1F2HoldingSection : F0F1F2YesOrExce
    {
        /// <summary>
        /// The frame size is 6 header bytes, plus the payload, plus 2 CRC bytes.
        /// </summary>
        public F0F1F2HoldingSection(byte[] paradata)
            : base(8 + paradata.Length, 9, 0x08)
        {
            SendAppend(paradata, 0, paradata.Length);
            CRCCreate();
        }
    }

    public class F0F1F2Password : F0F1F2YesOrExce
    {
        /// <summary>
        /// The frame holds 6 header bytes, one length byte, one byte for each character and 2 CRC
        /// bytes. For example, "abc" gives 12 bytes.
        /// </summary>
        public F0F1F2Password(string password,byte funccode)
            : base(9 + password.Length, 9,funccode)
        {
            SendAppend((byte)password.Length);
            for (int i = 0; i < password.Length; i++)
            {
                // Each character is cut to its low byte, so only characters below 256 are sent
                // intact.
                SendAppend((byte)password[i]);
            }
            CRCCreate();
        }
    }

    public class F0F1F2DownloadPassword : F0F1F2Password
    {
        public F0F1F2DownloadPassword(string password)
            : base(password, 0x06)
        {

        }
    }
    public class F0F1F2UploadPassword : F0F1F2Password
    {
        public F0F1F2UploadPassword(string password)
            : base(password, 0x05)
        {

        }
    }
    public class F0F1F2MonitorPassword : F0F1F2Password
    {
        public F0F1F2MonitorPassword(string password)
            : base(password, 0x07)
        {

        }
    }

    public class F0F1F2IAPReboot : F0F1F2YesOrExce
    {
        /// <summary>
        /// 6 header bytes, the 2-byte plccode sent low byte first, and 2 CRC bytes give 10.
        /// </summary>
        public F0F1F2IAPReboot(ushort plccode)
            : base(10, 9, 0x10)
        {
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
