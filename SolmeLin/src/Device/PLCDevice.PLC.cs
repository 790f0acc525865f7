/*
 * Defines the base for PLC models. Subclasses supply per-register address limits, and GetRange
 * maps a value's base (and, for X, Y, AI and AO, its offset or extension flag) onto the matching
 * limit. A static constructor builds one shared default device and one max-range device before any
 * static member is used. IsMini classifies models by their PLC type. The IPLCDevice members
 * forward to the typed overloads after a cast or type test.
 */
using System;
using System.Collections.Generic;
using SolmeLin.Utility;
using SolmeLin.Core.Models;

namespace SolmeLin.Device
{
    public abstract class PLCDevice : Device, IPLCDevice
    {
        /// <summary>
        /// Created in the static constructor as an FGs32MTDevice of type FGs_32MT_A and exposed
        /// through DefaultDevice.
        /// </summary>
        private static PLCDevice _defaultDevice;
        private static MaxRangeDevice _maxRangeDevice;
        /// <summary>
        /// Public and static, so it is shared by every device; nothing in this class assigns it.
        /// </summary>
        public static List<SpecialRegister> SpecialRegisters;

        public abstract String DeviceName { get; }
        public abstract int BitNumber { get; }
        public abstract IntRange XRange { get; }
        public abstract IntRange YRange { get; }
        public abstract IntRange MRange { get; }
        public abstract IntRange CRange { get; }
        public abstract IntRange TRange { get; }
        public abstract IntRange SRange { get; }
        public abstract IntRange DRange { get; }
        public abstract IntRange CVRange { get; }
        public abstract IntRange TVRange { get; }
        public abstract IntRange AIRange { get; }
        public abstract IntRange AORange { get; }
        public abstract IntRange EAIRange { get; }
        public abstract IntRange EAORange { get; }
        public abstract IntRange VRange { get; }
        public abstract IntRange ZRange { get; }
        public abstract IntRange CV16Range { get; }
        public abstract IntRange CV32Range { get; }
        public abstract IntRange EXRange { get; }
        public abstract IntRange EYRange { get; }
        /// <summary>
        /// Virtual with a 0 to 14 default. Like SMRange and SDRange, it builds a new IntRange on
        /// every read.
        /// </summary>
        public virtual IntRange ItrpRange { get { return new IntRange(0, 14); } }
        public abstract IntRange PulseRange { get; }

        /// <summary>
        /// Not virtual, so all models share these special-register limits.
        /// </summary>
        public IntRange SMRange { get { return new IntRange(0, 40); } }
        public IntRange SDRange { get { return new IntRange(0, 200); } }

        public virtual PLCType Type { get { return PLCType.FGs_16MR_A; } }

        public override EnumSeries ProductSeries { get { return EnumSeries.FGs; } }

        public static PLCDevice DefaultDevice { get { return _defaultDevice; } }
        public static PLCDevice MaxRangeDevice { get { return _maxRangeDevice; } }

        /// <summary>
        /// True only for the six listed EnumPLCType values. The value is read from Type, so a
        /// subclass changes the answer by overriding Type.
        /// </summary>
        public bool IsMini
        {
            get
            {
                var type = this.Type.Type;
                return type == EnumPLCType.EA_GC043_16M ||
                        type == EnumPLCType.EA_GC043_16M4AI ||
                        type == EnumPLCType.EA_GC043_16MAI ||
                        type == EnumPLCType.SK_GC043_16M4AI_Ⅱ ||
                        type == EnumPLCType.SK_GC043_16MAI_Ⅱ ||
                        type == EnumPLCType.SK_GC043_16M_Ⅱ;
            }
        }

        static PLCDevice()
        {
            _defaultDevice = new FGs32MTDevice(PLCType.FGs_32MT_A);
            _maxRangeDevice = new MaxRangeDevice();
        }

        #region GetRange
        /// <summary>
        /// X and Y offsets of 128 or more (octal X200 and up) count as expansion addresses, e.g.
        /// X1000 is checked against EXRange and X100 against XRange.
        /// </summary>
        public IntRange GetRange(ValueModel value)
        {
            // Example on FGs16MRDevice: an X value with offset 130 returns EXRange (512 to 1536),
            // and one with offset 40 returns XRange (0 to 64). A D value falls to the default
            // branch and gets DRange.
            switch (value.Base)
            {
                case ValueModel.Bases.X:
                    {
                        if(value.Offset >= 128)
                        {
                            return EXRange;
                        }
                        else
                        {
                            return XRange;
                        }
                    }
                case ValueModel.Bases.Y:
                    {
                        if(value.Offset >= 128)
                        {
                            return EYRange;
                        }
                        else
                        {
                            return YRange;
                        }
                    }
                case ValueModel.Bases.AI:
                    {
                        // AI and AO choose their range by the IsExtend flag, not by offset as X
                        // and Y do.
                        if(!value.IsExtend)
                        {
                            return AIRange;
                        }
                        else
                        {
                            return EAIRange;
                        }
                    }
                case ValueModel.Bases.AO:
                    {
                        if(!value.IsExtend)
                        {
                            return AORange;
                        }
                        else
                        {
                            return EAORange;
                        }
                    }
                default:
                    // Remaining bases use the base-only overload, which returns IntRange(0, 0) for
                    // any base it does not list.
                    return GetRange(value.Base);
            }
        }

        IntRange IPLCDevice.GetRange(IValueModel value)
        {
            // The explicit cast throws InvalidCastException when value is some other IValueModel
            // implementation.
            return GetRange (( ValueModel) value);
        }

        /// <summary>
        /// Returns only expansion limits; any base without an expansion area gets IntRange(0, 0).
        /// </summary>
        public IntRange GetRangeEx(ValueModel.Bases bas)
        {
            switch (bas)
            {
                case ValueModel.Bases.X: return EXRange;
                case ValueModel.Bases.Y: return EYRange;
                case ValueModel.Bases.AI:return EAIRange;
                case ValueModel.Bases.AO:return EAORange;
            }
            return new IntRange(0, 0);
        }

        /// <summary>
        /// Ignores offsets, so X and Y always get the base ranges here, never EXRange or EYRange.
        /// </summary>
        public IntRange GetRange(ValueModel.Bases bas)
        {
            switch (bas)
            {
                case ValueModel.Bases.X: return XRange;
                case ValueModel.Bases.Y: return YRange;
                case ValueModel.Bases.M: return MRange;
                case ValueModel.Bases.S: return SRange;
                case ValueModel.Bases.C: return CRange;
                case ValueModel.Bases.T: return TRange;
                case ValueModel.Bases.D: return DRange;
                case ValueModel.Bases.CV: return CVRange;
                case ValueModel.Bases.TV: return TVRange;
                case ValueModel.Bases.AI: return AIRange;
                case ValueModel.Bases.AO: return AORange;
                case ValueModel.Bases.V: return VRange;
                case ValueModel.Bases.Z: return ZRange;
                case ValueModel.Bases.SD:return SDRange;
                case ValueModel.Bases.SM: return SMRange;
            }
            return new IntRange(0, 0);
        }

        IntRange IPLCDevice.GetRange(Enum type)
        {
            // A null or non-Bases enum fails the type test and gets a default-constructed
            // IntRange.
            if (type is ValueModel.Bases)
                return GetRange((ValueModel.Bases)type);
            else
                return new IntRange();
        }

        #endregion
    }
}
