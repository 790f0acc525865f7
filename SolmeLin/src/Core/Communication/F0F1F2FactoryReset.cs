namespace SolmeLin.Core.Communication
{
    public class F0F1F2FactoryReset : F0F1F2YesOrExce
    {
        /// <summary>
        /// Resets the controller with the given code to factory state.
        /// </summary>
        public F0F1F2FactoryReset(ushort plccode) : base(10, 9, 24)
        {
            SendAppend(plccode);
            CRCCreate();
        }
    }
}
