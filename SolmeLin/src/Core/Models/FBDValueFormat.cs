namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件种类的一个引脚：名称、方向、所在行，以及对应的梯形图操作数
    /// </summary>
    public class FBDValueFormat : IFBDValueFormat
    {
        private FBDUnitType parent;
        private int id;
        private string name;
        private Enum_FBDValueIO io;
        private int row;
        /// <summary>
        /// When false, FBDValueModel always stores IsRouteOccupied as false.
        /// </summary>
        private bool canroute;
        private bool islink;
        /// <summary>
        /// Index into the operand list of the parent type's instruction format. -1 means no
        /// operand.
        /// </summary>
        private int ptid;

        /// <param name="_parent">所属元件种类</param>
        /// <param name="_id">在引脚表中的序号</param>
        /// <param name="_name">引脚名</param>
        /// <param name="_io">方向</param>
        /// <param name="_row">在元件内的行</param>
        /// <param name="_canroute">能否连线</param>
        /// <param name="_islink">是否画在元件边上的引脚（否则只是写在元件上的操作数）</param>
        /// <param name="_ptid">对应梯形图指令的操作数序号，-1表示没有</param>
        public FBDValueFormat(FBDUnitType _parent, int _id, string _name, Enum_FBDValueIO _io, int _row, bool _canroute, bool _islink, int _ptid = -1)
        {
            parent = _parent;
            id = _id;
            name = _name;
            io = _io;
            row = _row;
            canroute = _canroute;
            islink = _islink;
            ptid = _ptid;
        }

        public FBDUnitType Parent { get { return parent; } }
        public int ID { get { return id; } }
        public string Name { get { return name; } }
        /// <summary>
        /// Decides the side: INPUT and INOUTPUT draw on the left, OUTPUT and EXEC on the right.
        /// </summary>
        public Enum_FBDValueIO IO { get { return io; } }
        /// <summary>在元件内的行</summary>
        public int Row { get { return row; } }
        public bool CanRoute { get { return canroute; } }
        /// <summary>是否画在元件边上、与相邻格相连的引脚</summary>
        public bool IsLink { get { return islink; } }
        /// <summary>输入类引脚画在左侧，其余在右侧</summary>
        public bool IsLeft { get { return io == Enum_FBDValueIO.INPUT || io == Enum_FBDValueIO.INOUTPUT; } }
        /// <summary>
        /// Only these pins get a VF, and so get text validation in FBDValueModel.
        /// </summary>
        public bool ToPT { get { return ptid >= 0; } }
        public int PTID { get { return ptid; } }

        public override string ToString()
        {
            return name;
        }
    }
}
