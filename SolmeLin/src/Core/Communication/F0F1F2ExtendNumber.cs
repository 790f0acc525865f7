namespace SolmeLin.Core.Communication
{
    public class F0F1F2ExtendNumber : F0F1F2YesOrExce
    {
        /// <summary>
        /// Asks for the number of expansion modules, sending no payload.
        /// </summary>
        public F0F1F2ExtendNumber() : base(8, 10, 130) { }
    }
}
