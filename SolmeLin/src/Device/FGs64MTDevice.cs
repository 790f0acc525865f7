using System;

namespace SolmeLin.Device
{
    /// <summary>
    /// 64-point transistor model: the bounds of FGs32MRDevice (X/Y offsets from 128 go to the
    /// expansion ranges) under its own name; FGs48MT and FGm64MT derive from it.
    /// </summary>
    class FGs64MTDevice : FGs32MRDevice
    {
        public FGs64MTDevice(PLCType type) : base(type)
        {
        }

        public override String DeviceName { get { return "FGs64MT"; } }
    }
}
