using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7 转换可选的机型，第一个为默认</summary>
    public static class S7Translator
    {
        public static readonly IList<S7Device> Devices;

        static S7Translator()
        {
            // Series ranges are shared by every model of the family; ranges that differ per model
            // go on the CPU.
            var series = new S7Device { Name = "S7-200" };
            series.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_MEM_SYSM, Start = 0, End = 2399 });
            series.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_TIMER, Start = 0, End = 255 });
            series.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_COUNTER, Start = 0, End = 255 });
            series.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_COUNTER_HSCODE, Start = 0, End = 5 });
            series.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_LOCALSTACK, Start = 0, End = 511 });
            var cpu = new S7Device { Name = "CPU 224", Series = series };
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_INPUT, Start = 0, End = 127 });
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_OUTPUT, Start = 0, End = 127 });
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_MEM, Start = 0, End = 255 });
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_MEM_DB, Start = 0, End = 10239 });
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_ANALOG_INPUT, Start = 0, End = 31 });
            cpu.Ranges.Add(new S7DeviceValueRange { E = Enum_S7BaseType.BIT_ANALOG_OUTPUT, Start = 0, End = 31 });
            // The list holds one model, which is therefore the default, and is read-only.
            Devices = new List<S7Device> { cpu }.AsReadOnly();
        }
    }
}
