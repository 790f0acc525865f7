namespace SolmeLin.Utility.Files.FP
{
    /// <summary>目标指令一个操作数的来源</summary>
    public abstract class FPItemConvert
    {
    }
}
