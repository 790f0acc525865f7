using System;
using SolmeLin.Core.Models;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    /// <summary>
    /// Address ranges of a PLC model, as read by code that only holds the interface. Every range
    /// is half-open: End is the first address past the area.
    /// </summary>
    public interface IPLCDevice : IDevice
    {
        IntRange XRange { get; }
        IntRange YRange { get; }
        IntRange AIRange { get; }
        IntRange AORange { get; }
        /// <summary>
        /// Expansion ranges, used for X and Y offsets of 128 or more and for extended AI and AO.
        /// </summary>
        IntRange EXRange { get; }
        IntRange EYRange { get; }
        IntRange EAIRange { get; }
        IntRange EAORange { get; }

        /// <summary>
        /// Range that holds the given address, expansion ranges included.
        /// </summary>
        IntRange GetRange(IValueModel value);

        /// <summary>
        /// Base range of an address area given as a ValueModel.Bases value.
        /// </summary>
        IntRange GetRange(Enum type);
    }
}
