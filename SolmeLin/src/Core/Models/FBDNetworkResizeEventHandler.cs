namespace SolmeLin.Core.Models
{
    /// <summary>
    /// Raised after a column and row insertion has shifted later cells.
    /// </summary>
    public delegate void FBDNetworkResizeEventHandler(object sender, FBDNetworkResizeEventArgs e);
}
