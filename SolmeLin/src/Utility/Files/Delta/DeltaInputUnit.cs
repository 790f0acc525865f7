namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>触点。Type：1 常开、2 常闭、3 上升沿、4 下降沿</summary>
    public class DeltaInputUnit : DeltaUnit
    {
        public int Type { get; set; }
        public string DevName { get; set; }
    }
}
