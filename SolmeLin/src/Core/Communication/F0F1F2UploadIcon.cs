namespace SolmeLin.Core.Communication
{
    public class F0F1F2UploadIcon : F0F1F2YesOrExce
    {
        /// <summary>
        /// Requests the icon with no payload and a fixed reply length.
        /// </summary>
        public F0F1F2UploadIcon() : base(8, 27, 129)
        {

        }
    }
}
