namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>脚本中的标签（局部变量）。ValueType：1 位、2/4 字、3/5 双字、6 浮点</summary>
    public class KVSScriptLabel
    {
        public string Name { get; set; }
        public int ValueType { get; set; }
    }
}
