/*
 * Defines the fixed sets of analog channel modes and sample ticks as shared static instances
 * grouped into lists. The parameter classes store a mode or tick as its position in one of these
 * lists. Neither class overrides equality, so IndexOf and Contains find entries by reference. That
 * works because every list reuses the same static instances.
 */
using SolmeLin.Core.Files;
using SolmeLin.Device;
using SolmeLin.Properties;
using SolmeLin.Utility;
using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    public class AIOAnalogMode
    {
        public static readonly AIOAnalogMode Volt0To5 = new AIOAnalogMode(Enum_AIOAnalogMode._0_5_V);
        public static readonly AIOAnalogMode Current4To20 = new AIOAnalogMode(Enum_AIOAnalogMode._4_20_mA);
        public static readonly AIOAnalogMode Volt0To10 = new AIOAnalogMode(Enum_AIOAnalogMode._0_10_V);
        public static readonly AIOAnalogMode K_Hot = new AIOAnalogMode(Enum_AIOAnalogMode.K_Hot);
        public static readonly AIOAnalogMode T_Hot = new AIOAnalogMode(Enum_AIOAnalogMode.T_Hot);
        public static readonly AIOAnalogMode PT100 = new AIOAnalogMode(Enum_AIOAnalogMode.PT100);
        public static readonly AIOAnalogMode NI120 = new AIOAnalogMode(Enum_AIOAnalogMode.NI120);
        /// <summary>
        /// Holds six of the seven modes; NI120 is absent.
        /// </summary>
        public static readonly List<AIOAnalogMode> List =
            new List<AIOAnalogMode>() { Volt0To5, Current4To20, Volt0To10, K_Hot, T_Hot, PT100 };
        public static readonly List<AIOAnalogMode> List_AI_G43_G50 =
            new List<AIOAnalogMode>() { Volt0To5, Current4To20, K_Hot, T_Hot };
        public static readonly List<AIOAnalogMode> List_AI_G70_0_3 =
            new List<AIOAnalogMode>() { Volt0To5, Current4To20, Volt0To10 };
        public static readonly List<AIOAnalogMode> List_AI_G70_4_7 =
            new List<AIOAnalogMode>() { PT100, NI120, K_Hot, T_Hot };
        /// <summary>
        /// Same entries in the same order as List_AI_G70_4_7, held as a separate list.
        /// </summary>
        public static readonly List<AIOAnalogMode> List_AI_G70_4_7_ID =
            new List<AIOAnalogMode>() { PT100, NI120, K_Hot, T_Hot };
        /// <summary>
        /// The output order differs from List_AI_G70_0_3: index 1 here is Volt0To10 but
        /// Current4To20 there, so an index only means something together with its own list.
        /// </summary>
        public static readonly List<AIOAnalogMode> List_AO_G70 =
            new List<AIOAnalogMode>() { Volt0To5, Volt0To10, Current4To20 };
        
        private Enum_AIOAnalogMode e;
        public Enum_AIOAnalogMode E
        {
            get { return e; }
        }

        public AIOAnalogMode(Enum_AIOAnalogMode _e)
        {
            e = _e;
        }

        /// <summary>
        /// Names come from the localized Resources strings, except NI120, which is fixed text. An
        /// enum value with no case falls back to object.ToString, which gives the type name.
        /// </summary>
        public override string ToString()
        {
            switch (e)
            {
                case Enum_AIOAnalogMode._0_5_V:
                    return Resources.AIOAnalogMode_0_5_V;
                case Enum_AIOAnalogMode._4_20_mA:
                    return Resources.AIOAnalogMode_4_20_mA;
                case Enum_AIOAnalogMode._0_10_V:
                    return Resources.AIOAnalogMode_0_10_V;
                case Enum_AIOAnalogMode.K_Hot:
                    return Resources.AIOAnalogMode_K_Hot;
                case Enum_AIOAnalogMode.T_Hot:
                    return Resources.AIOAnalogMode_T_Hot;
                case Enum_AIOAnalogMode.PT100:
                    return Resources.AIOAnalogMode_PT100;
                case Enum_AIOAnalogMode.NI120:
                    return "NI120";
            }
            return base.ToString();
        }
    }

    /// <summary>
    /// One of four sample counts. The headers and the XML store the position in List, so 0 is Tick4
    /// and 3 is Tick32.
    /// </summary>
    public class AIOAnalogSampleTick
    {
        public static readonly AIOAnalogSampleTick Tick4 = new AIOAnalogSampleTick(Enum_AIOAnalogSampleTick._4);
        public static readonly AIOAnalogSampleTick Tick8 = new AIOAnalogSampleTick(Enum_AIOAnalogSampleTick._8);
        public static readonly AIOAnalogSampleTick Tick16 = new AIOAnalogSampleTick(Enum_AIOAnalogSampleTick._16);
        public static readonly AIOAnalogSampleTick Tick32 = new AIOAnalogSampleTick(Enum_AIOAnalogSampleTick._32);
        public static readonly List<AIOAnalogSampleTick> List =
            new List<AIOAnalogSampleTick>() { Tick4, Tick8, Tick16, Tick32 };

        private Enum_AIOAnalogSampleTick e;
        public Enum_AIOAnalogSampleTick E
        {
            get { return e; }
        }

        public AIOAnalogSampleTick(Enum_AIOAnalogSampleTick _e)
        {
            e = _e;
        }

        /// <summary>
        /// Returns the count as digits, such as "16" for Tick16.
        /// </summary>
        public override string ToString()
        {
            switch (e)
            {
                case Enum_AIOAnalogSampleTick._4:
                    return "4";
                case Enum_AIOAnalogSampleTick._8:
                    return "8";
                case Enum_AIOAnalogSampleTick._16:
                    return "16";
                case Enum_AIOAnalogSampleTick._32:
                    return "32";
            }
            return base.ToString();
        }
    }
}
