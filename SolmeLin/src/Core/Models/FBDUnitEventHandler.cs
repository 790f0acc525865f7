namespace SolmeLin.Core.Models
{
    /// <summary>
    /// Signature of FBDUnitModel.Post, which passes the unit itself as sender.
    /// </summary>
    public delegate void FBDUnitEventHandler(object sender, FBDUnitEventArgs e);
}
