using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// One converted instruction: its target type, edge and sign flags, argument strings, position
    /// relative to the current start point, and the instruction it drives.
    /// </summary>
    public class KVSConvertUnit
    {
        /// <summary>
        /// 指令类型
        /// </summary>
        private LadderUnitModel.Types insttype;

        public LadderUnitModel.Types InstType
        {
            get { return insttype; }
            set { insttype = value; }
        }
        public LadderUnitFormat Format
        {
            // Indexes LadderUnitModel.Formats by the enum's integer value, so the enum order and
            // that table must stay aligned.
            get { return LadderUnitModel.Formats[(int)insttype]; }
        }

        /// <summary>
        /// 指令是否为上升沿脉冲
        /// </summary>
        private bool ispulselize;

        public bool IsPulselize
        {
            get { return ispulselize; }
            set { ispulselize = value; }
        }

        /// <summary>
        /// 指令是否为下降沿脉冲
        /// </summary>
        private bool isinvert;

        public bool IsInvert
        {
            get { return isinvert; }
            set { isinvert = value; }
        }

        /// <summary>
        /// 指令是否为无符号
        /// </summary>
        private bool isunsigned;

        public bool IsUnsigned
        {
            get { return isunsigned; }
            set { isunsigned = value; }
        }

        /// <summary>
        /// 指令参数
        /// </summary>
        private List<string> args = new List<string>();

        public IList<string> Args
        {
            get { return args; }
        }

        /// <summary>
        /// 相对于当前起点的X位置
        /// </summary>
        private int relatex;

        public int RelateX
        {
            get { return relatex; }
            set { relatex = value; }
        }

        /// <summary>
        /// 相对于当前起点的Y位置
        /// </summary>
        private int relatey;

        public int RelateY
        {
            get { return relatey; }
            set { relatey = value; }
        }

        /// <summary>
        /// 该指令驱动的下一个指令
        /// </summary>
        private KVSConvertUnit next;

        public KVSConvertUnit Next
        {
            get { return next; }
            set { next = value; }
        }

        /// <summary>
        /// 克隆当前指令
        /// </summary>
        /// <returns></returns>
        public KVSConvertUnit Clone()
        {
            // The copy gets its own argument list, so adding arguments to it leaves the template
            // untouched. RelateX and RelateY are copied and Next is cleared, so the copy
            // starts detached.
            KVSConvertUnit _newunit = new KVSConvertUnit()
            {
                InstType = InstType,
                IsPulselize = IsPulselize,
                IsInvert = IsInvert,
                IsUnsigned = IsUnsigned,
                RelateX = RelateX,
                RelateY = RelateY,
                Next = null
            };
            _newunit.args.AddRange(args);
            return _newunit;
        }

        /// <summary>
        /// 转换为阶梯指令
        /// </summary>
        /// <param name="network"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public LadderUnitModel ToUnit(LadderNetworkModel network, int x, int y)
        {
            LadderUnitModel _unit = LadderUnitModel.Create(network, insttype);
            // Only the rising-edge flag is passed on here. IsInvert and IsUnsigned are not applied
            // to the unit in this method.
            _unit.IsRisingEdge = ispulselize;
            _unit.Parse(args.ToArray(), true, true);
            _unit.X = x;
            _unit.Y = y;
            return _unit;
        }
    }
}
