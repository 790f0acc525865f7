namespace SolmeLin.Core.Models
{
    /// <summary>
    /// PID参数区的一个寄存器：地址、名称、类型和说明
    /// </summary>
    public class EPIDArg
    {
        /// <summary>
        /// All four values are fixed here, because the setters are private.
        /// </summary>
        public EPIDArg(string _addr, string _name, string _type, string _hint)
        {
            Addr = _addr;
            Name = _name;
            Type = _type;
            Hint = _hint;
        }

        public string Addr { get; private set; }
        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Hint { get; private set; }
    }
}
