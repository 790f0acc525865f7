using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 子程序调用CALL：调用带参数的程序块时，每个参数传入的寄存器
    /// </summary>
    public class CALLModel : LadderUnitModel
    {
        public CALLModel(LadderNetworkModel _parent) : base(_parent, Types.CALL)
        {
            // Items starts empty and holds one element per parameter.
            Items = new List<CALLElement>();
        }

        public IList<CALLElement> Items { get; private set; }
    }
}
