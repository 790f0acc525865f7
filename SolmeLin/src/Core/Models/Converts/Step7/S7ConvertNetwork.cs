using SolmeLin.Utility.Files.Step7;

namespace SolmeLin.Core.Models.Converts.Step7
{
    /// <summary>
    /// S7 程序网络转换关系
    /// </summary>
    public class S7ConvertNetwork
    {
        /// <summary>
        /// Source network from the S7 program; Target is null until the converted network is
        /// assigned.
        /// </summary>
        SolmeLin.Utility.Files.Step7.S7Network source;
        LadderNetworkModel target;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_source"></param>
        public S7ConvertNetwork(SolmeLin.Utility.Files.Step7.S7Network _source)
        {
            source = _source;
            target = null;
        }

        /// <summary>
        /// 源 S7 网络
        /// </summary>
        public S7Network Source
        {
            get { return source; }
        }

        /// <summary>
        /// 目标梯形图网络
        /// </summary>
        public LadderNetworkModel Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
