using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolmeLin.Device
{
    /// <summary>
    /// A selectable controller model: its EnumPLCType plus the name shown in lists and passed to
    /// the linker. Two PLCType objects are equal when their Type is equal.
    /// </summary>
    public class PLCType : IEquatable<PLCType>
    {
        #region Models
        public static readonly PLCType FGs_16MR_A = new PLCType(EnumPLCType.FGs_16MR_A, "FGs_16MR_A");
        public static readonly PLCType FGs_32MT_A = new PLCType(EnumPLCType.FGs_32MT_A, "FGs_32MT_A");
        public static readonly PLCType FGm_64MT_A = new PLCType(EnumPLCType.FGm_64MT_A, "FGm_64MT_A");
        /// <summary>
        /// GC models picked from an EA panel map to the EA_ line of EnumPLCType, and the S models
        /// picked from an SK panel to the SK_ line.
        /// </summary>
        public static readonly PLCType GC043_16M4AI = new PLCType(EnumPLCType.EA_GC043_16M4AI, "GC043_16M4AI");
        public static readonly PLCType GC050_32MAI = new PLCType(EnumPLCType.EA_GC050_32MAI, "GC050_32MAI");
        public static readonly PLCType GC070_24MAI = new PLCType(EnumPLCType.EA_GC070_24MAI, "GC070_24MAI");
        public static readonly PLCType GC070_24MAA = new PLCType(EnumPLCType.EA_GC070_24MAA, "GC070_24MAA");
        public static readonly PLCType GC070_32MAA = new PLCType(EnumPLCType.EA_GC070_32MAA, "GC070_32MAA");
        public static readonly PLCType GC043S_16M4AA = new PLCType(EnumPLCType.SK_GC043_16M4AA, "GC043S_16M4AA");
        public static readonly PLCType GC070S_32MAA = new PLCType(EnumPLCType.SK_GC070_32MAA, "GC070S_32MAA");
        public static readonly PLCType GC043_16M4AI_V2_5 = new PLCType(EnumPLCType.EA_GC043_16M4AI_V2_5, "GC043_16M4AI_V2_5");
        public static readonly PLCType GC050_32MAI_V2_5 = new PLCType(EnumPLCType.EA_GC050_32MAI_V2_5, "GC050_32MAI_V2_5");
        public static readonly PLCType GC070_24MAA_V2_5 = new PLCType(EnumPLCType.EA_GC070_24MAA_V2_5, "GC070_24MAA_V2_5");
        public static readonly PLCType GC070_32MAA_V2_5 = new PLCType(EnumPLCType.EA_GC070_32MAA_V2_5, "GC070_32MAA_V2_5");
        public static readonly PLCType GC070S_32MAA_V2_5 = new PLCType(EnumPLCType.SK_GC070_32MAA_V2_5, "GC070S_32MAA_V2_5");

        /// <summary>
        /// All models above in declaration order, read-only: the models the program has a device
        /// for, offered by the model pickers. It must stay below them, since static fields are set
        /// in textual order.
        /// </summary>
        public static readonly IList<PLCType> List = new ReadOnlyCollection<PLCType>(new PLCType[]
        {
            FGs_16MR_A, FGs_32MT_A, FGm_64MT_A,
            GC043_16M4AI, GC050_32MAI, GC070_24MAI, GC070_24MAA, GC070_32MAA,
            GC043S_16M4AA, GC070S_32MAA,
            GC043_16M4AI_V2_5, GC050_32MAI_V2_5, GC070_24MAA_V2_5, GC070_32MAA_V2_5, GC070S_32MAA_V2_5
        });

        /// <summary>
        /// The model of an EnumPLCType value (as a PLC reports it): one of List, or for the other
        /// models a type named as their member; null for a number EnumPLCType does not name.
        /// </summary>
        public static PLCType Get(EnumPLCType type)
        {
            if (!Enum.IsDefined(typeof(EnumPLCType), type)) return null;
            return List.FirstOrDefault(t => t.type == type) ?? new PLCType(type, type.ToString());
        }
        #endregion

        private readonly EnumPLCType type;
        private readonly string name;

        private PLCType(EnumPLCType _type, string _name)
        {
            type = _type;
            name = _name;
        }

        public EnumPLCType Type { get { return type; } }

        public string Name { get { return name; } }

        public override string ToString()
        {
            return name;
        }

        #region Equality
        public bool Equals(PLCType other)
        {
            return !ReferenceEquals(other, null) && other.type == type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PLCType);
        }

        public override int GetHashCode()
        {
            return (int)type;
        }

        public static bool operator ==(PLCType a, PLCType b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(PLCType a, PLCType b)
        {
            return !(a == b);
        }
        #endregion
    }
}
