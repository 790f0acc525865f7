namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD网络中的竖线：画在(X,Y)格的右边，连接第Y行和第Y+1行
    /// </summary>
    public class FBDVLineModel : FBDUnitModel
    {
        /// <summary>
        /// Load creates this subclass for every saved VLINE unit.
        /// </summary>
        public FBDVLineModel(FBDNetworkModel _parent)
            : base(_parent, FBDUnitType.VLINE)
        {
        }
    }
}
