using System;

namespace SolmeLin.Device
{
    /// <summary>
    /// 64-point relay model: the bounds of FGs32MRDevice (X/Y offsets from 128 go to the expansion
    /// ranges) under its own name; FGs48MR derives from it.
    /// </summary>
    class FGs64MRDevice : FGs32MRDevice
    {
        public FGs64MRDevice() : base()
        {
        }

        public FGs64MRDevice(PLCType type) : base(type)
        {
        }

        public override String DeviceName { get { return "FGs64MR"; } }
    }
}
