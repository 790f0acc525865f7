/*
 * Describes a follow motion profile as a row of X segment lengths and a Y ceiling, and turns it
 * into key points and an extent through overrides of DALVATOParams. X is split in order into
 * pre-wait, acceleration, synchronous, deceleration, positive-to-negative, return and
 * negative-to-positive segments; the return length is whatever the total leaves. Y rises over the
 * acceleration, synchronous and deceleration segments by amounts from GetYZone3, then falls back
 * to zero across the return. Each setter raises a property notification and a curve update, and
 * the values travel through a binary stream and through fixed float offsets in key point byte
 * buffers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using Draverio.DALVATO.Curves;
using System.IO;

namespace Draverio.DALVATO.Follows
{
    #region FollowParams
    public class FollowParams
        : DALVATOParams
    {
        /// <summary>
        /// Segment lengths along X and the Y ceiling used by GetYZone3; the return length is not
        /// stored but derived in XBackLen.
        /// </summary>
        private double xtotallen, xprewaitlen;
        private double xaccelen, xsynclen, xdecelen;
        private double xptonlen, xntoplen, ylimitlen;

        /// <summary>
        /// With these defaults the derived return is 1000 - 5*100 - 0 = 500 and the Y rise is 50 +
        /// 100 + 50 = 200, well under the 2000 ceiling.
        /// </summary>
        public FollowParams()
        {
            xtotallen = 1000; xprewaitlen = 0;
            xaccelen = 100; xsynclen = 100; xdecelen = 100;
            xntoplen = 100; xptonlen = 100;
            ylimitlen = 2000;
        }
        public double XTotalLen { get { return xtotallen; } set { _SetXTotalLen(value); } }
        public double XPreWaitLen { get { return xprewaitlen; } set { _SetXPreWaitLen(value); } }
        public double XAcceLen { get { return xaccelen; } set { _SetXAcceLen(value); } }
        public double XSyncLen { get { return xsynclen; } set { _SetXSyncLen(value); } }
        public double XDeceLen { get { return xdecelen; } set { _SetXDeceLen(value); } }
        public double XPToNLen { get { return xptonlen; } set { _SetXPToNLen(value); } }
        public double XNToPLen { get { return xntoplen; } set { _SetXNToPLen(value); } }
        /// <summary>
        /// The total minus every other segment, including the pre-wait, so the X segments always
        /// add up to XTotalLen; GetKeyPoints divides by this value, so it has to stay nonzero.
        /// </summary>
        public double XBackLen
        {
            get
            {
                return xtotallen - xaccelen - xsynclen - xdecelen
                    - xptonlen - xntoplen - xprewaitlen;
            }
        }
        public double YLimitLen { get { return ylimitlen; } set { _SetYLimitLen(value); } }

        /// <summary>
        /// The Y rise takes half the acceleration length, the full synchronous length and half the
        /// deceleration length. If the sum reaches YLimitLen, the synchronous part is kept and the
        /// room left is shared between acceleration and deceleration in their original ratio: with
        /// YLimitLen 150 and the defaults, yaccelen = (150-100)*50/100 = 25 and ydecelen =
        /// 150-100-25 = 25, summing exactly to 150.
        /// </summary>
        protected void GetYZone3(out double yaccelen, out double ysynclen, out double ydecelen)
        {
            yaccelen = xaccelen / 2;
            ysynclen = xsynclen;
            ydecelen = xdecelen / 2;
            if (yaccelen + ysynclen + ydecelen >= YLimitLen)
            {
                yaccelen = (YLimitLen - ysynclen) * yaccelen / (yaccelen + ydecelen);
                // Taking deceleration as the remainder, rather than scaling it too, makes the
                // three parts sum to YLimitLen exactly.
                ydecelen = YLimitLen - ysynclen - yaccelen;
            }
        }

        /// <summary>
        /// Each setter stores the value, then raises the property notification before the curve
        /// update, so listeners see the new value before the curve is redrawn. Changing any one
        /// length can move several key points, because XBackLen and GetYZone3 read all the fields.
        /// </summary>
        protected virtual void _SetXTotalLen(double value)
        {
            xtotallen = value;
            IvProp("XTotalLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXPreWaitLen(double value)
        {
            xprewaitlen = value;
            IvProp("XPreWaitLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXAcceLen(double value)
        {
            xaccelen = value;
            IvProp("XAcceLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXSyncLen(double value)
        {
            xsynclen = value;
            IvProp("XSyncLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXDeceLen(double value)
        {
            xdecelen = value;
            IvProp("XDeceLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXPToNLen(double value)
        {
            xptonlen = value;
            IvProp("XPToNLen");
            IvCurveUpdated();
        }
        protected virtual void _SetXNToPLen(double value)
        {
            xntoplen = value;
            IvProp("XNToPLen");
            IvCurveUpdated();
        }
        protected virtual void _SetYLimitLen(double value)
        {
            ylimitlen = value;
            IvProp("YLimitLen");
            IvCurveUpdated();
        }

        /// <summary>
        /// Builds nine key points by walking a running X and Y position; each segment's length is
        /// added to the previous point, so the order of additions sets the shape. The acceleration,
        /// deceleration and return points use curvetype and curveresolution, the others are
        /// straight lines.
        /// </summary>
        public override IList<KeyPoint> GetKeyPoints()
        {
            var results = new List<KeyPoint>();

            // Positions are kept as int, so each converted segment is added as a whole number.
            int x = 0, y = 0;
            double yaccelen, ysynclen, ydecelen;
            GetYZone3(out yaccelen, out ysynclen, out ydecelen);
            double yzone3 = yaccelen + ysynclen + ydecelen;
            results.Add(new KeyPoint(Enum_KeyPoint.Start,
                x, y, 0, Enum_LineType.Line, 1));

            x += Xmm2pls(xprewaitlen);
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_InitialWait,
                x, y, 0, Enum_LineType.Line, 1));

            // Y climbs only over the acceleration, synchronous and deceleration segments; the
            // points after that keep the peak height yzone3 until the return.
            x += Xmm2pls(xaccelen);
            y += Ymm2pls(yaccelen);
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_Accelerate,
                x, y, XYRate, curvetype, curveresolution));

            x += Xmm2pls(xsynclen);
            y += Ymm2pls(ysynclen);
            // The synchronous point carries XYRate as its slope, as the acceleration point does,
            // while deceleration ends with slope 0.
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_Synchorous,
                x, y, XYRate, Enum_LineType.Line, 1));

            x += Xmm2pls(xdecelen);
            y += Ymm2pls(ydecelen);
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_Decelerate,
                x, y, 0, curvetype, curveresolution));

            x += Xmm2pls(xptonlen);
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_PositiveToNegative,
                x, y, 0, Enum_LineType.Line, 1));

            // The return is split into two halves: the midpoint sits half the rise down, and its
            // slope is twice the average falling slope. With the defaults yzone3 = 200 and
            // XBackLen = 500, so the midpoint drops by 100*XYRate and curvedxy = -2*200/500*XYRate
            // = -0.8*XYRate.
            x += Xmm2pls(XBackLen / 2);
            y -= Xmm2pls(yzone3 / 2 * XYRate);
            double curvedxy = -2 * yzone3 / XBackLen * XYRate;
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_Return,
                x, y, curvedxy, curvetype, curveresolution));

            x += Xmm2pls(XBackLen / 2);
            // Y is set to zero directly rather than subtracted again, so the second half always
            // lands back on the baseline.
            y = 0;
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_Return,
                x, y, 0, curvetype, curveresolution));

            // X is set from the total rather than accumulated; since XBackLen already removed
            // XNToPLen, this last straight segment spans exactly XNToPLen.
            x = Xmm2pls(XTotalLen);
            y = 0;
            results.Add(new KeyPoint(Enum_KeyPoint.Follow_NegativeToPositive,
                x, y, 0, Enum_LineType.Line, 1));

            return results;
        }

        /// <summary>
        /// The extent runs from the origin to the total length in X and to the clamped Y rise from
        /// GetYZone3, matching the peak reached in GetKeyPoints.
        /// </summary>
        public override void GetDimension(out double x0, out double x1, out double y0, out double y1)
        {
            double yaccelen, ysynclen, ydecelen;
            GetYZone3(out yaccelen, out ysynclen, out ydecelen);
            x0 = 0; x1 = Xmm2pls(xtotallen);
            y0 = 0; y1 = Ymm2pls(yaccelen + ysynclen + ydecelen);
        }

        public override ITECAMParams Create()
        {
            return new FollowParams();
        }
        /// <summary>
        /// After the base copy, the eight lengths are copied only when the source is also a
        /// FollowParams; each assignment goes through a setter, so one load raises eight
        /// notifications and eight curve updates.
        /// </summary>
        public override void Load(ITECAMParams _that)
        {
            base.Load(_that);
            if (!(_that is FollowParams))
                return;
            var that = (FollowParams)_that;
            XTotalLen = that.XTotalLen;
            XAcceLen = that.XAcceLen;
            XSyncLen = that.XSyncLen;
            XDeceLen = that.XDeceLen;
            XPToNLen = that.XPToNLen; XNToPLen = that.XNToPLen;
            XPreWaitLen = that.XPreWaitLen;
            YLimitLen = that.YLimitLen;
        }
        /// <summary>
        /// Writes the eight doubles after the base data in a fixed order; Load(BinaryReader) has to
        /// read them back in exactly this order.
        /// </summary>
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write(XTotalLen);
            bw.Write(XAcceLen);
            bw.Write(XSyncLen);
            bw.Write(XDeceLen);
            bw.Write(XPToNLen);
            bw.Write(XNToPLen);
            bw.Write(XPreWaitLen);
            bw.Write(YLimitLen);
        }
        /// <summary>
        /// Reads the same order Save writes; streams written with a different layout would put
        /// values into the wrong lengths.
        /// </summary>
        public override void Load(BinaryReader br)
        {
            base.Load(br);
            XTotalLen = br.ReadDouble();
            XAcceLen = br.ReadDouble();
            XSyncLen = br.ReadDouble();
            XDeceLen = br.ReadDouble();
            XPToNLen = br.ReadDouble();
            XNToPLen = br.ReadDouble();
            XPreWaitLen = br.ReadDouble();
            YLimitLen = br.ReadDouble();
        }

        /// <summary>
        /// Puts yrmov as a float at byte offset 28 before the base writes the rest, so data needs
        /// at least 32 bytes; an empty array fails on data[0].
        /// </summary>
        public unsafe override int WritePara_KeyPoint(byte[] data, IList<KeyPoint> kps)
        {
            fixed (byte* ptr = &data[0])
            {
                *((float*)(ptr + 28)) = (float)yrmov;
            }
            return base.WritePara_KeyPoint(data, kps);
        }
        /// <summary>
        /// The base reads its part first, then YRMov is taken from the float at offset 28, the same
        /// slot WritePara_KeyPoint fills.
        /// </summary>
        public unsafe override void ReadPara_KeyPoint(byte[] data, int bytecount)
        {
            base.ReadPara_KeyPoint(data, bytecount);
            fixed (byte* ptr = &data[0])
            {
                YRMov = *((float*)(ptr + 28));
            }
        }
        /// <summary>
        /// The lengths come back as floats at 4-byte steps in the machine's byte order; offset 28
        /// is skipped here and XPreWaitLen sits after it at 32. Each value goes through its setter,
        /// so a read raises one notification and curve update per field.
        /// </summary>
        public unsafe override void ReadData_KeyPoint(byte[] data, int bytecount)
        {
            base.ReadData_KeyPoint(data, bytecount);
            fixed (byte* ptr = &data[0])
            {
                XTotalLen = *((float*)(ptr));
                XAcceLen = *((float*)(ptr + 4));
                XSyncLen = *((float*)(ptr + 8));
                XDeceLen = *((float*)(ptr + 12));
                XPToNLen = *((float*)(ptr + 16));
                XNToPLen = *((float*)(ptr + 20));
                YLimitLen = *((float*)(ptr + 24));
                XPreWaitLen = *((float*)(ptr + 32));
            }
        }
    }
    #endregion

    #region FollowParamsView
    public partial class FollowParamsView : UserControl
    {
        public FollowParamsView()
        {
            InitializeComponent();
        }

        public FollowParams Params
        {
            get { return (FollowParams)GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }
        public static readonly DependencyProperty ParamsProperty
            = DependencyProperty.Register("Params",
            typeof(FollowParams), typeof(FollowParamsView),
            new PropertyMetadata(null, OnPropertyChanged_Params));
        /// <summary>
        /// Forwards changes of Params to the instance's virtual OnParamsChanged, which is empty
        /// here and is the place for derived views to react.
        /// </summary>
        static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FollowParamsView))
                return;
            ((FollowParamsView)d).OnParamsChanged(e);
        }
        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e) { }
    }
    #endregion
}
