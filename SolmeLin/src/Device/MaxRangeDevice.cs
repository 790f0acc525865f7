/*
 * Describes a public 32-bit PLC device whose per-area IntRange fields and pass-through properties
 * carry the same values as FGs32MRDevice, except for a pulse bound of 10. It has no PLCType
 * constructor and no Type override, so Type comes from PLCDevice. Unlike the other device classes
 * shown, it is declared public.
 */
using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
	public class MaxRangeDevice : PLCDevice
	{
        /// <summary>
        /// Fields are built once per instance and returned as the same objects by the properties;
        /// since they are protected and writable, a subclass can swap any of them.
        /// </summary>
        protected IntRange _AIRange = new IntRange(0, 32);
        protected IntRange _AORange = new IntRange(0, 32);
        protected IntRange _CRange = new IntRange(0, 256);
        protected IntRange _CV16Range = new IntRange(0, 200);
        /// <summary>
        /// CV16 and CV32 meet at 200 and together cover CVRange's 0 to 256.
        /// </summary>
        protected IntRange _CV32Range = new IntRange(200, 256);
        protected IntRange _CVRange = new IntRange(0, 256);
        protected IntRange _DRange = new IntRange(0, 8304);
        protected IntRange _MRange = new IntRange(0, 8256);
        protected IntRange _SRange = new IntRange(0, 1000);
        protected IntRange _TRange = new IntRange(0, 384);
        protected IntRange _TVRange = new IntRange(0, 384);
        protected IntRange _VRange = new IntRange(0, 8);
        protected IntRange _XRange = new IntRange(0, 128);
        protected IntRange _YRange = new IntRange(0, 128);
        protected IntRange _ZRange = new IntRange(0, 8);
        /// <summary>
        /// 10 rather than FGs32MRDevice's 2, equal to the pulse bound of FGs48MTDevice.
        /// </summary>
        protected IntRange _PulseRange = new IntRange(0, 10);
        /// <summary>
        /// Extension ranges start above the base ones: EX/EY at 512, past X/Y's 128, and EAI/EAO at
        /// 100, past AI/AO's 32.
        /// </summary>
        protected IntRange _EXRange = new IntRange(512, 1536);
        protected IntRange _EYRange = new IntRange(512, 1536);
        protected IntRange _EAIRange = new IntRange(100, 260);
        protected IntRange _EAORange = new IntRange(100, 260);
        
        /// <summary>
        /// The base is constructed with no arguments, and no model type is stored.
        /// </summary>
        public MaxRangeDevice():base()
		{
		}
        
        public override int BitNumber
        {
            get { return 32; }
        }
        
        public override IntRange AIRange
        {
            get { return _AIRange; }
        }

        public override IntRange AORange
        {
            get { return _AORange; }
        }

        public override IntRange CRange
        {
			get { return _CRange; }
        }

        public override IntRange CV16Range
        {
            get { return _CV16Range; }
        }

        public override IntRange CV32Range
        {
            get { return _CV32Range; }
        }

        public override IntRange CVRange
        {
            get { return _CVRange; }
        }

        /// <summary>
        /// string.Format with no format arguments and no braces in the text returns it unchanged,
        /// so the name is constant.
        /// </summary>
        public override string DeviceName
        {
            get { return string.Format("MaxRangeDevice"); }
        }

        public override IntRange DRange
        {
            get { return _DRange; }
        }

        public override IntRange MRange
        {
            get { return _MRange; }
        }

        public override IntRange SRange
        {
            get { return _SRange; }
        }

        public override IntRange TRange
        {
            get { return _TRange; }
        }

        public override IntRange TVRange
        {
            get { return _TVRange; }
        }

        public override IntRange VRange
        {
            get { return _VRange; }
        }

        public override IntRange XRange
        {
            get { return _XRange; }
        }

        public override IntRange YRange
        {
            get { return _YRange; }
        }

        public override IntRange ZRange
        {
            get { return _ZRange; }
        }

        public override IntRange PulseRange
        {
            get { return _PulseRange; }
        }

        public override IntRange EXRange
        {
            get { return _EXRange; }
        }

        public override IntRange EYRange
        {
            get { return _EYRange; }
        }

        public override IntRange EAIRange
        {
            get { return _EAIRange; }
        }

        public override IntRange EAORange
        {
            get { return _EAORange; }
        }
    }
}
