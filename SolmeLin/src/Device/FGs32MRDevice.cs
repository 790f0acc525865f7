/*
 * Describes a 32-bit PLC model by holding one IntRange per address area in protected fields
 * created with the instance, and handing those same objects back from its overridden properties.
 * The model type given to the constructor is kept in _type and returned by Type, while the name
 * stays fixed.
 */
using System;
using System.Windows;
using SolmeLin.Device;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    class FGs32MRDevice : PLCDevice
    {
        /// <summary>
        /// Each field is created once per instance and returned as-is by its property; the fields
        /// are protected and not readonly, so reassigning one changes what later reads return.
        /// </summary>
        protected IntRange _AIRange = new IntRange(0, 32);
        protected IntRange _AORange = new IntRange(0, 32);
        protected IntRange _CRange = new IntRange(0, 256);
        /// <summary>
        /// CV16 (0 to 200) and CV32 (200 to 256) split CVRange (0 to 256) at 200.
        /// </summary>
        protected IntRange _CV16Range = new IntRange(0, 200);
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
        protected IntRange _PulseRange = new IntRange(0, 2);
        /// <summary>
        /// Extension areas sit apart from the base ones: EX/EY run 512 to 1536, above X/Y's 0 to
        /// 128, and EAI/EAO run 100 to 260, above AI/AO's 0 to 32.
        /// </summary>
        protected IntRange _EXRange = new IntRange(512, 1536);
        protected IntRange _EYRange = new IntRange(512, 1536);
        protected IntRange _EAIRange = new IntRange(100, 260);
        protected IntRange _EAORange = new IntRange(100, 260);

		private PLCType _type;

		/// <summary>
		/// Leaves _type unset, so Type returns default(PLCType).
		/// </summary>
		public FGs32MRDevice() : base() { }
        /// <summary>
        /// The type is not passed to the base; it lives only in _type and is read back through
        /// Type.
        /// </summary>
        public FGs32MRDevice(PLCType type) : base()
		{
			_type = type;
		}

		/// <summary>
		/// Fixed at 32 whatever PLCType was given.
		/// </summary>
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

        public override string DeviceName
        {
            get { return "FGs32MR"; }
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

		public override PLCType Type
		{
			get { return _type; }
		}

        /// <summary>
        /// Pulse bound 2 here, against 4 in the C8X models and 10 in MaxRangeDevice.
        /// </summary>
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
