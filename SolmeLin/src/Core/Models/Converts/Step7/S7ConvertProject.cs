/*
 * Holds the conversion state for one S7 project: the source, the target project, the target
 * device, one remap per S7 storage base and one S7ConvertDiagram per source program.
 * RemapInitialize walks the project's value table and builds the remaps from the device's S7
 * ranges and the target device's address areas, so Target must be set before it is called. Remap
 * then turns each S7 operand into target operand text through the remap whose OldBase matches the
 * operand's base. M-system operands go through two dedicated remaps, constants become K-prefixed
 * text, and anything unmapped becomes "???".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeLin.Utility.Files.Step7;

namespace SolmeLin.Core.Models.Converts.Step7
{
    /// <summary>
    /// S7 程序转换关系
    /// </summary>
    public class S7ConvertProject
    {
        SolmeLin.Utility.Files.Step7.S7Project source;
        ProjectModel target;
        SolmeLin.Utility.Files.Step7.S7Device device;
        /// <summary>
        /// RemapInitialize rebuilds this list. It keeps a base's remap only when that remap has a
        /// non-empty target base and neither of its ranges is inverted, and it always adds the
        /// system D remap.
        /// </summary>
        List<ValueConvertRemap> remaps;
        List<S7ConvertDiagram> diagrams;

        /// <summary>
        /// Both are set only when the value table has a BIT_MEM_SYSM entry, and both are reset to
        /// null at the start of RemapInitialize.
        /// </summary>
        ValueConvertRemap remapsysm;        // 特殊存储区域映射
        ValueConvertRemap remapsysd;        // 特殊存储区域映射

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_source"></param>
        public S7ConvertProject(SolmeLin.Utility.Files.Step7.S7Project _source)
        {
            source = _source;
            target = null;
            device = SolmeLin.Utility.Files.Step7.S7Translator.Devices.FirstOrDefault();
            remaps = new List<ValueConvertRemap>();
            diagrams = source.Progs.Select(prog => new S7ConvertDiagram(prog)).ToList();
        }

        /// <summary>
        /// 源 S7 程序
        /// </summary>
        public S7Project Source
        {
            get { return source; }
        }

        /// <summary>
        /// 目标工程
        /// </summary>
        public ProjectModel Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// 目标 PLC 类型
        /// </summary>
        public S7Device Device
        {
            get { return device; }
            set { device = value; }
        }

        /// <summary>
        /// 全局软件元件映射
        /// </summary>
        public IList<ValueConvertRemap> Remaps
        {
            get { return remaps; }
        }

        /// <summary>
        /// 程序组转换关系
        /// </summary>
        public IList<S7ConvertDiagram> Diagrams
        {
            get { return diagrams; }
        }

        /// <summary>
        /// 创建全局软件元件关系
        /// </summary>
        public void RemapInitialize()
        {
            // Clearing first lets the method be rerun: remaps and the system pair are rebuilt from
            // scratch rather than appended to the previous run's.
            remaps.Clear();
            remapsysm = null;
            remapsysd = null;
            ValueConvertRemap convert = null;
            bool result = false;
            foreach (S7ValueInfo vi in source.VIs.Values)
            {
                // A new remap starts only when this entry's base differs from the previous
                // entry's. Consecutive entries of one base share one remap, and a base that
                // appears again after another base gets a fresh one.
                if (convert == null || !vi.Bas.ToString().Equals(convert.OldBase))
                {
                    // Device-specific ranges take precedence over the series ranges. If neither
                    // lists the base, oldStart 0 and oldEnd -1 make an inverted range, so the
                    // check below keeps the remap out of remaps even though entries are still
                    // added to it.
                    S7DeviceValueRange range = 
                        device.Ranges.FirstOrDefault(r => r.E == vi.Bas) ?? 
                        device.Series.Ranges.FirstOrDefault(r => r.E == vi.Bas);
                    int oldStart = range?.Start ?? 0;
                    int oldEnd = range?.End ?? -1;
                    int samStart, samEnd;
                    // This call reads target.Device, so Target must be non-null here. A base that
                    // ToSamBase does not handle yields an empty target base, which also keeps the
                    // remap out of remaps.
                    string samBase = ToSamBase(vi.Bas, out samStart, out samEnd);
                    switch(vi.Bas)
                    {
                        case Enum_S7BaseType.BIT_TIMER:
                            convert = new ValueConvertRemapT(vi.Bas.ToString(), oldStart, oldEnd); break;
                        case Enum_S7BaseType.BIT_COUNTER:
                            convert = new ValueConvertRemapC(vi.Bas.ToString(), oldStart, oldEnd); break;
                        case Enum_S7BaseType.BIT_COUNTER_HSCODE:
                            convert = new ValueConvertRemapHC(vi.Bas.ToString(), oldStart, oldEnd); break;
                        case Enum_S7BaseType.BIT_MEM_SYSM:
                            convert = new ValueConvertRemapSys(vi.Bas.ToString(), oldStart, oldEnd, samBase, samStart, samEnd); break;
                        default:
                            convert = new ValueConvertRemap(vi.Bas.ToString(), oldStart, oldEnd, samBase, samStart, samEnd); break;
                    }
                    if (!string.IsNullOrEmpty(convert.SamBase) &&
                        convert.OldStart <= convert.OldEnd && 
                        convert.SamStart <= convert.SamEnd)
                    {
                        remaps.Add(convert);
                    }
                    // For the M-system base, a second remap that targets D 8000 to 8223 is created
                    // and always added to remaps. The fixed offset pairs below are then loaded
                    // into both remaps.
                    if (convert is ValueConvertRemapSys)
                    {
                        remapsysm = (ValueConvertRemapSys)convert;
                        remapsysd = new ValueConvertRemapSys(vi.Bas.ToString(), oldStart, oldEnd, "D", 8000, 8223);
                        remaps.Add(remapsysd);
                        remapsysm.Add(0, 8151, 1, out result);
                        remapsysm.Add(1, 8150, 1, out result);
                        remapsysm.Add(2, 8163, 1, out result);
                        remapsysm.Add(3, 8150, 1, out result);
                        remapsysm.Add(4, 8161, 1, out result);
                        remapsysm.Add(5, 8160, 1, out result);
                        remapsysm.Add(6, 7999, 1, out result);
                        remapsysm.Add(7, 8153, 1, out result);
                        remapsysm.Add(8, 8171, 1, out result);
                        remapsysm.Add(9, 8169, 1, out result);
                        remapsysm.Add(10, 8170, 1, out result);
                        remapsysm.Add(11, 8172, 1, out result);
                        remapsysm.Add(14, 8168, 1, out result);
                        remapsysm.Add(35, 8174, 1, out result);
                        remapsysm.Add(36, 7998, 1, out result);
                        remapsysm.Add(40, 8155, 1, out result);
                        remapsysd.Add(176, 8175, 1, out result);
                        remapsysd.Add(208, 8177, 1, out result);
                        remapsysd.Add(272, 8173, 1, out result);
                        remapsysd.Add(280, 8174, 1, out result);
                    }
                }
                // Timer entries are split by offset among the three Add methods. Offsets 0, 32, 64
                // and 96 go to Add1ms; 1 to 4, 33 to 36, 65 to 68 and 97 to 100 go to Add10ms;
                // every other offset goes to Add100ms. For example, offset 35 goes to Add10ms and
                // offset 40 goes to Add100ms.
                if (vi.Bas == Enum_S7BaseType.BIT_TIMER)
                {
                    ValueConvertRemapT tremap = (ValueConvertRemapT)convert;
                    if (vi.Ofs == 0 || vi.Ofs == 32 || vi.Ofs == 64 || vi.Ofs == 96)
                    {
                        tremap.Add1ms(vi.Ofs, out result);
                    }
                    else if ((vi.Ofs >= 1 && vi.Ofs <= 4) ||
                             (vi.Ofs >= 33 && vi.Ofs <= 36) ||
                             (vi.Ofs >= 65 && vi.Ofs <= 68) ||
                             (vi.Ofs >= 97 && vi.Ofs <= 100))
                    {
                        tremap.Add10ms(vi.Ofs, out result);
                    }
                    else
                    {
                        tremap.Add100ms(vi.Ofs, out result);
                    }
                }
                else
                {
                    // Non-timer entries pass the same offset as both the first and second
                    // argument, unlike the system pairs above, where the two differ.
                    convert.Add(vi.Ofs, vi.Ofs, 1, out result);
                }
            }
            // Arrange runs once per kept remap, after all entries are in. Remaps that failed the
            // range check are never arranged.
            foreach (ValueConvertRemap remap in remaps)
            {
                remap.Arrange();
            }
        }

        /// <summary>
        /// 转换值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Remap(S7ValueBase value)
        {
            // Only S7Value and S7Const are handled; any other S7ValueBase subtype falls through to
            // "???".
            if (value is S7Value)
            {
                S7Value value2 = (S7Value)value;
                // An M-system offset is tried in remapsysm first and goes to remapsysd only when
                // that yields null. Both are null if RemapInitialize never saw this base, which
                // gives "???".
                if (value2.BaseType == Enum_S7BaseType.BIT_MEM_SYSM)
                {
                    // 特殊区域
                    return remapsysm?.Remap(value2.Offset) ?? remapsysd?.Remap(value2.Offset) ?? "???";
                }
                else
                {
                    // 普通元件
                    var convert = remaps.FirstOrDefault(_remap => _remap.OldBase.Equals(value2.BaseType.ToString()));
                    // Remaps are matched by the enum name of the base against OldBase, and the
                    // first remap in list order wins.
                    return convert?.Remap(value2.Offset) ?? "???";
                }
            }
            if (value is S7Const)
            {
                S7Const value2 = (S7Const)value;
                // A constant is rendered as K followed by its data; for example, ConstData 100
                // gives "K100".
                return string.Format("K{0}", value2.ConstData);
            }
            return "???";
        }

        /// <summary>
        /// S7 存储区转变为目标地址区
        /// </summary>
        /// <param name="s7bas"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private string ToSamBase(Enum_S7BaseType s7bas, out int start, out int end)
        {
            // Each case copies the target device's start and end for that area, cast to int.
            // High-speed counters and ordinary counters both map to C, but high-speed counters
            // start at 235 while sharing the end of the C range.
            switch (s7bas)
            {
                case Enum_S7BaseType.BIT_INPUT:
                    start = (int)target.Device.XRange.Start;
                    end = (int)target.Device.XRange.End;
                    return "X";
                case Enum_S7BaseType.BIT_OUTPUT:
                    start = (int)target.Device.YRange.Start;
                    end = (int)target.Device.YRange.End;
                    return "Y";
                case Enum_S7BaseType.BIT_MEM_DB:
                    start = (int)target.Device.DRange.Start;
                    end = (int)target.Device.DRange.End;
                    return "D";
                case Enum_S7BaseType.BIT_MEM:
                case Enum_S7BaseType.BIT_MEM_SYSM:
                    start = (int)target.Device.MRange.Start;
                    end = (int)target.Device.MRange.End;
                    return "M";
                case Enum_S7BaseType.BIT_COUNTER:
                    start = (int)target.Device.CRange.Start;
                    end = (int)target.Device.CRange.End;
                    return "C";
                case Enum_S7BaseType.BIT_TIMER:
                    start = (int)target.Device.TRange.Start;
                    end = (int)target.Device.TRange.End;
                    return "T";
                case Enum_S7BaseType.BIT_ANALOG_INPUT:
                    start = (int)target.Device.AIRange.Start;
                    end = (int)target.Device.AIRange.End;
                    return "AI";
                case Enum_S7BaseType.BIT_ANALOG_OUTPUT:
                    start = (int)target.Device.AORange.Start;
                    end = (int)target.Device.AORange.End;
                    return "AO";
                case Enum_S7BaseType.BIT_COUNTER_HSCODE:
                    start = 235;
                    end = (int)target.Device.CRange.End;
                    return "C";
                case Enum_S7BaseType.BIT_LOCALSTACK:
                    start = (int)target.Device.SRange.Start;
                    end = (int)target.Device.SRange.End;
                    return "S";
            }
            // Unhandled bases report an empty base and a range of 0 to 0, which RemapInitialize
            // treats as a remap not to keep.
            start = end = 0;
            return string.Empty;
        }
    }
}
