namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7 指令的一个操作数（存储区的元件或常数）</summary>
    public abstract class S7ValueBase
    {
    }
}
