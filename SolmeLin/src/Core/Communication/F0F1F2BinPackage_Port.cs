namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// One numbered package of bin data, with its length set by the data it carries.
    /// </summary>
    public class F0F1F2BinPackage_Port : F0F1F2YesOrExce
    {
        public F0F1F2BinPackage_Port(ushort id, byte[] data) : base(10 + data.Length, 11, 0x12)
        {
            // The data array is encrypted in place before it is appended, so the caller's buffer
            // is changed.
            CommandHelper.Encrypt(id, data);
            SendAppend(id);
            SendAppend(data, 0, data.Length);
            CRCCreate();
        }
    }
}
