/*
 * Wraps each Enum_KVSValueRemapMode value in one shared instance and collects the four in List for
 * pickers. ToString gives each a display label. Kind exposes the wrapped value so callers compare
 * kinds instead of instances.
 */
using System.Collections.Generic;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSValueRemapMode
    {
        public static readonly KVSValueRemapMode AlignFront = new KVSValueRemapMode(Enum_KVSValueRemapMode.AlignFront);
        public static readonly KVSValueRemapMode StayOrigin = new KVSValueRemapMode(Enum_KVSValueRemapMode.StayOrigin);
        public static readonly KVSValueRemapMode StayRelate = new KVSValueRemapMode(Enum_KVSValueRemapMode.StayRelate);
        public static readonly KVSValueRemapMode Setting = new KVSValueRemapMode(Enum_KVSValueRemapMode.Setting);
        /// <summary>
        /// Entries take their modes from this list, so they share these instances; a mode built
        /// elsewhere with the same kind is a separate object.
        /// </summary>
        public static readonly List<KVSValueRemapMode> List = new List<KVSValueRemapMode>()
        {
            AlignFront, StayOrigin, StayRelate, Setting
        };
        private Enum_KVSValueRemapMode e;
        public KVSValueRemapMode(Enum_KVSValueRemapMode _e)
        {
            e = _e;
        }
        public override string ToString()
        {
            switch (e)
            {
                case Enum_KVSValueRemapMode.AlignFront:
                    return "向上对齐";
                case Enum_KVSValueRemapMode.StayOrigin:
                    return "保持原位";
                case Enum_KVSValueRemapMode.StayRelate:
                    return "保持相对";
                case Enum_KVSValueRemapMode.Setting:
                    return "自定义";
                // Any kind outside the four named cases shows the label for none.
                default:
                    return "无";
            }
        }
        public Enum_KVSValueRemapMode Kind
        {
            get { return e; }
        }
    }
}
