namespace SolmeLin.Core.Communication
{
    public class F0F1F2BinEnd : F0F1F2YesOrExce
    {
        /// <summary>
        /// Ends a bin download for the given controller code.
        /// </summary>
        public F0F1F2BinEnd(ushort plccode) : base(10, 9, 0x13)
        {
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
