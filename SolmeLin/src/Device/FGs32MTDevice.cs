using System;

namespace SolmeLin.Device
{
    /// <summary>
    /// 32-point transistor model: the bounds of FGs32MRDevice under its own name; the FGRB and FGRS
    /// models derive from it and change the pulse and interrupt ranges.
    /// </summary>
    class FGs32MTDevice : FGs32MRDevice
    {
        public FGs32MTDevice(PLCType type) : base(type)
        {
        }

        public override String DeviceName { get { return "FGs32MT"; } }
    }
}
