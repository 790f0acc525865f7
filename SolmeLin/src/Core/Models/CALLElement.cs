namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 子程序调用的一个参数和传入的寄存器
    /// </summary>
    public class CALLElement
    {
        public CALLElement(LadderDiagramArgument _argument, string _register)
        {
            Argument = _argument;
            Register = _register;
        }

        public LadderDiagramArgument Argument { get; private set; }
        /// <summary>
        /// Register can be changed later, while Argument stays fixed.
        /// </summary>
        public string Register { get; set; }
    }
}
