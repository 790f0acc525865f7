using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>打开 KVS 文件时可选的原机型，各带其软元件区范围</summary>
    public class KVSPLCType
    {
        /// <summary>
        /// The constructor is private, so these three are the only types, and the list is
        /// read-only.
        /// </summary>
        public static readonly IList<KVSPLCType> Items = new ReadOnlyCollection<KVSPLCType>(new[]
        {
            new KVSPLCType("KV-Nano", 600, 64, 512, 32000),
            new KVSPLCType("KV-3000", 1000, 256, 512, 65535),
            new KVSPLCType("KV-5000", 2000, 512, 3999, 65535),
        });

        /// <param name="rchannels">R 区通道数</param>
        /// <param name="tcount">T、C 个数</param>
        /// <param name="cmcount">CM 个数</param>
        /// <param name="dmcount">DM 个数</param>
        private KVSPLCType(string _name, uint rchannels, uint tcount, uint cmcount, uint dmcount)
        {
            name = _name;
            device = new KVSDevice();
            // R、MR、LR、CR 按 通道*16+位 编码
            // R 分为输入（R000-R415）、输出（R500-R915）与内部继电器三段
            device.VSIList.Add(new KVSValuesInfo { Code = 0, MinOffset = 0, MaxOffset = 79 });
            // Offsets are channel*16+bit: R000–R415 is 0–79 and R500–R915 is 80–159.
            device.VSIList.Add(new KVSValuesInfo { Code = 0, MinOffset = 80, MaxOffset = 159 });
            // The internal range starts at R1000 (offset 160) and ends at the model's last
            // channel; 600 channels give 9599.
            device.VSIList.Add(new KVSValuesInfo { Code = 0, MinOffset = 160, MaxOffset = rchannels * 16 - 1 });
            // CR has 40 channels on every model: offsets 0–639.
            device.VSIList.Add(new KVSValuesInfo { Code = 1, MinOffset = 0, MaxOffset = 40 * 16 - 1 });
            device.VSIList.Add(new KVSValuesInfo { Code = 2, MinOffset = 0, MaxOffset = tcount - 1 });
            // T and C share one count.
            device.VSIList.Add(new KVSValuesInfo { Code = 3, MinOffset = 0, MaxOffset = tcount - 1 });
            device.VSIList.Add(new KVSValuesInfo { Code = 6, MinOffset = 0, MaxOffset = dmcount - 1 });
            device.VSIList.Add(new KVSValuesInfo { Code = 7, MinOffset = 0, MaxOffset = cmcount - 1 });
            // TM is fixed at 512 entries, 0–511, on every model.
            device.VSIList.Add(new KVSValuesInfo { Code = 8, MinOffset = 0, MaxOffset = 511 });
            device.VSIList.Add(new KVSValuesInfo { Code = 17, MinOffset = 0, MaxOffset = rchannels * 16 - 1 });
            device.VSIList.Add(new KVSValuesInfo { Code = 18, MinOffset = 0, MaxOffset = rchannels * 16 - 1 });
        }
        private string name;
        private KVSDevice device;
        public string Name { get { return name; } }
        public KVSDevice Device { get { return device; } }
        public override string ToString() { return name; }
    }
}
