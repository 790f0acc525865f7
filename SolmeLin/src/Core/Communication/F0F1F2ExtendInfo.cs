namespace SolmeLin.Core.Communication
{
    public class F0F1F2ExtendInfo : F0F1F2YesOrExce
    {
        /// <summary>
        /// Asks for the details of the expansion module with the given id.
        /// </summary>
        public F0F1F2ExtendInfo(byte id) : base(9, 31, 133) { SendAppend(id); CRCCreate(); }

    }
}
