namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>横线</summary>
    public class DeltaHLine : DeltaUnit
    {
    }
}
