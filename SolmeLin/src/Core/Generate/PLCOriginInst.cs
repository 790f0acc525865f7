using System.Collections.Generic;
using System.Linq;

using SolmeLin.Core.Models;

namespace SolmeLin.Core.Generate
{
    /// <summary>
    /// 生成的指令和产生它的梯形图元件，错误列表由它定位到网络和元件
    /// </summary>
    public class PLCOriginInst
    {
        private PLCInstruction inst;
        private LadderUnitModel prototype;

        /// <summary>
        /// The prototype may be null, and then Network is null too.
        /// </summary>
        public PLCOriginInst(PLCInstruction _inst, LadderUnitModel _prototype)
        {
            inst = _inst;
            prototype = _prototype;
        }

        /// <summary>指令</summary>
        public PLCInstruction Inst { get { return inst; } }
        /// <summary>产生指令的元件</summary>
        public LadderUnitModel ProtoType { get { return prototype; } }
        /// <summary>元件所在的网络</summary>
        public LadderNetworkModel Network { get { return prototype?.Parent; } }

        /// <summary>
        /// 按网络的元件（先行后列，连线不产生指令）生成带来源的指令表，与网络指令表的顺序相同
        /// </summary>
        public static IList<PLCOriginInst> Generate(LadderNetworkModel network)
        {
            // Units without an instruction name, such as connecting lines, are skipped; sorting by
            // row and then column fixes the order.
            return network.Children
                .Where(u => !string.IsNullOrEmpty(u.InstName))
                .OrderBy(u => u.Y).ThenBy(u => u.X)
                .Select(u => new PLCOriginInst(new PLCInstruction(u.ToString()), u))
                .ToList();
        }

        public override string ToString()
        {
            return inst?.ToString() ?? string.Empty;
        }
    }
}
