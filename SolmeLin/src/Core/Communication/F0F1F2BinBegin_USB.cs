namespace SolmeLin.Core.Communication
{
    public class F0F1F2BinBegin_USB : F0F1F2YesOrExce
    {
        /// <summary>
        /// Opens a bin transfer, sending the package id and the total size.
        /// </summary>
        public F0F1F2BinBegin_USB(ushort id,int size) : base(14, 11, 0x16)
        {
            SendAppend(id);
            SendAppend(size);
            CRCCreate();
        }
    }
}
