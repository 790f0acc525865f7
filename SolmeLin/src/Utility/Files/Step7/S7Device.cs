using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7 机型：本机型的存储区范围，Series 为其系列的公共范围</summary>
    public class S7Device
    {
        public string Name { get; set; }
        public List<S7DeviceValueRange> Ranges { get; } = new List<S7DeviceValueRange>();
        /// <summary>
        /// Series holds the ranges common to the family; for a series itself it is null.
        /// </summary>
        public S7Device Series { get; set; }
    }
}
