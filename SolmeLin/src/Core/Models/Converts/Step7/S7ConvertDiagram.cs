/*
 * Pairs one S7 program with the ladder diagram it is converted into, and keeps a matching list of
 * per-network pairs. Target stays null until a caller assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using SolmeLin.Utility.Files.Step7;

namespace SolmeLin.Core.Models.Converts.Step7
{
    /// <summary>
    /// S7 梯形图转换关系
    /// </summary>
    public class S7ConvertDiagram
    {
        SolmeLin.Utility.Files.Step7.S7Program source;
        LadderDiagramModel target;
        List<S7ConvertNetwork> networks;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_source"></param>
        public S7ConvertDiagram(SolmeLin.Utility.Files.Step7.S7Program _source)
        {
            source = _source;
            target = null;
            // Builds one S7ConvertNetwork per source network, in the order of source.Nets. The
            // list is built only here, so networks added to the source later get no pair.
            networks = source.Nets.Select(net => new S7ConvertNetwork(net)).ToList();
        }

        /// <summary>
        /// 源 S7 梯形图
        /// </summary>
        public S7Program Source
        {
            get { return source; }
        }

        /// <summary>
        /// 目标梯形图
        /// </summary>
        public LadderDiagramModel Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// 梯形图网络转换关系
        /// </summary>
        public IList<S7ConvertNetwork> Networks
        {
            get { return networks; }
        }
    }
}
