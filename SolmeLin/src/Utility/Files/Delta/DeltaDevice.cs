using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>Delta 原机型的软元件区</summary>
    public class DeltaDevice
    {
        public List<DeltaRange> Ranges { get; } = new List<DeltaRange>();

        /// <summary>DVP 系列的常用软元件区</summary>
        public static DeltaDevice CreateDVP()
        {
            // Each range covers Start to Start + Count − 1; M, for example, covers 0 to 4095.
            var dev = new DeltaDevice();
            dev.Ranges.Add(new DeltaRange { Base = "X", Start = 0, Count = 256 });
            dev.Ranges.Add(new DeltaRange { Base = "Y", Start = 0, Count = 256 });
            dev.Ranges.Add(new DeltaRange { Base = "M", Start = 0, Count = 4096 });
            dev.Ranges.Add(new DeltaRange { Base = "S", Start = 0, Count = 1024 });
            dev.Ranges.Add(new DeltaRange { Base = "T", Start = 0, Count = 256 });
            dev.Ranges.Add(new DeltaRange { Base = "C", Start = 0, Count = 256 });
            dev.Ranges.Add(new DeltaRange { Base = "D", Start = 0, Count = 10000 });
            return dev;
        }
    }
}
