namespace SolmeLin.Core.Communication
{
    public class F0F1F2BinEnd_USB : F0F1F2YesOrExce
    {
        /// <summary>
        /// Closes a bin transfer, sending the package id and a sum over the data.
        /// </summary>
        public F0F1F2BinEnd_USB(ushort id, int sum) : base(14, 11, 0x17)
        {
            SendAppend(id);
            SendAppend(sum);
            CRCCreate();
        }
    }
}
