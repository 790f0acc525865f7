/*
 * Abstract base for a curve's settings: per-axis pulse scaling, power factors, PLC addresses, unit
 * mode and a middle index. Derived types supply key points, bounds and Create. Setters raise
 * PropertyChanged, and those that change the curve's type, resolution or scaling also raise
 * CurveUpdated. GetMidPoints fills in points between two key points according to the second
 * point's line type. Settings round-trip through BinaryWriter/BinaryReader, and through a
 * byte-swapped parameter block that WritePara_KeyPoint and ReadPara_KeyPoint exchange with the
 * PLC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;

using Draverio.DALVATO.Curves;
using SolmeLin.Core.Models;

namespace Draverio.DALVATO
{
    public abstract class DALVATOParams : ITECAMParams, INotifyPropertyChanged, ILadExSubCreator
    {
        protected Enum_LineType curvetype = Enum_LineType.Polygen2;
        protected int order;

        /// <summary>
        /// Each axis is scaled as movement over pulse count. With the defaults of 100 over 100000,
        /// one pulse is 0.001 units on both X and Y.
        /// </summary>
        protected int curveresolution = 500;
        protected double xrmov = 100;
        protected int xrpls = 100000;
        protected double yrmov = 100;
        protected int yrpls = 100000;

        protected double xpower = 1;
        protected double ypower = 1;

        protected int paraaddr = 100;
        protected int dataaddr = 0;
        protected int statusaddr;

        protected int ylimitedvelocity;

        protected bool ismm = false;
        protected bool ispls = true;

        protected int middleindex = 0;

        public abstract IList<KeyPoint> GetKeyPoints();
        public abstract void GetDimension(out double x0, out double x1, out double y0, out double y1);
        public abstract ITECAMParams Create();

        protected DALVATOParams() { }

        public Enum_LineType CurveType { get { return curvetype; } set { _SetCurveType(value); } }
        public int Order { get { return order; } set { _SetOrder(value); } }

        public int CurveResolution { get { return curveresolution; } set { _SetCurveResolution(value); } }
        public double XRMov { get { return xrmov; } set { _SetXRMov(value); } }
        public int XRPls { get { return xrpls; } set { _SetXRPls(value); } }
        public double YRMov { get { return yrmov; } set { _SetYRMov(value); } }
        public int YRPls { get { return yrpls; } set { _SetYRPls(value); } }

        public double XPower { get { return xpower; } set { _SetXPower(value); } }
        public double YPower { get { return ypower; } set { _SetYPower(value); } }
        public double Xmmpls { get { return xrmov / xrpls; } }
        public double Ymmpls { get { return yrmov / yrpls; } }
        /// <summary>
        /// Ratio of X to Y units per pulse; the defaults give 0.001 / 0.001 = 1. A zero XRPls or
        /// YRPls yields infinity or NaN rather than an exception, since these are double divisions.
        /// </summary>
        public double XYRate { get { return Xmmpls / Ymmpls; } }

        public int ParaAddr { get { return paraaddr; } set { _SetParaAddr(value); } }
        public int DataAddr { get { return dataaddr; } set { _SetDataAddr(value); } }
        public int StatusAddr { get { return statusaddr; } set { _SetStatusAddr(value); } }

        public int YLimitedVelocity { get { return ylimitedvelocity; } set { _SetYLimitedVelocity(value); } }

        public bool IsMM { get { return ismm; } set { _SetIsMM(value); } }
        public bool IsPls { get { return ispls; } set { _SetIsPls(value); } }

        public int MiddleIndex { get { return middleindex; } set { _SetMiddleIndex(value); } }

        /// <summary>
        /// Order, the powers, the addresses, YLimitedVelocity and MiddleIndex raise only
        /// PropertyChanged. CurveType, CurveResolution and the four scaling values also raise
        /// CurveUpdated.
        /// </summary>
        protected virtual void _SetOrder(int value)
        {
            order = value;
            IvProp("Order");
        }
        protected virtual void _SetCurveType(Enum_LineType value)
        {
            curvetype = value;
            IvProp("CurveType");
            IvCurveUpdated();
        }
        protected virtual void _SetCurveResolution(int value)
        {
            curveresolution = value;
            IvProp("CurveResolution");
            IvCurveUpdated();
        }
        protected virtual void _SetXRMov(double value)
        {
            xrmov = value;
            IvProp("XRMov");
            IvCurveUpdated();
        }
        protected virtual void _SetXRPls(int value)
        {
            xrpls = value;
            IvProp("XRPls");
            IvCurveUpdated();
        }
        protected virtual void _SetYRMov(double value)
        {
            yrmov = value;
            IvProp("YRMov");
            IvCurveUpdated();
        }
        protected virtual void _SetYRPls(int value)
        {
            yrpls = value;
            IvProp("YRPls");
            IvCurveUpdated();
        }
        protected virtual void _SetXPower(double value)
        {
            xpower = value;
            IvProp("XPower");
        }
        protected virtual void _SetYPower(double value)
        {
            ypower = value;
            IvProp("YPower");
        }
        protected virtual void _SetParaAddr(int value)
        {
            paraaddr = value;
            IvProp("ParaAddr");
        }
        protected virtual void _SetDataAddr(int value)
        {
            dataaddr = value;
            IvProp("DataAddr");
        }
        protected virtual void _SetStatusAddr(int value)
        {
            statusaddr = value;
            IvProp("StatusAddr");
        }
        protected virtual void _SetYLimitedVelocity(int value)
        {
            ylimitedvelocity = value;
            IvProp("YLimitedVelocity");
        }
        protected virtual void _SetIsMM(bool value)
        {
            ismm = value;
            IvProp("IsMM");
            // IsMM and IsPls exclude each other: turning one on sets the other false through its
            // property. That fires its own notification and stops there, because setting false
            // does not recurse. Turning one off leaves the other as is, so both can be false.
            if (IsMM)
            {
                IsPls = false;
            }
        }
        protected virtual void _SetIsPls(bool value)
        {
            ispls = value;
            IvProp("IsPls");
            if (IsPls)
            {
                IsMM = false;
            }
        }
        protected virtual void _SetMiddleIndex(int value)
        {
            // Clamped to 0..9999 with no error; for example, 12000 becomes 9999 and -5 becomes 0.
            value = Math.Max(value, 0);
            value = Math.Min(value, 9999);
            middleindex = value;
            IvProp("MiddleIndex");
        }

        /// <summary>
        /// Static, so one work buffer is shared by every instance. It holds interleaved x,y pairs
        /// from MidPointP2, which caps what a Polygen2 segment can read back at 5000 points.
        /// </summary>
        private static int[] buff = new int[10000];
        private static byte[] bytebuff = new byte[8000];

        public int Xmm2pls(double mm)
        {
            // Truncates toward zero: with 0.001 per pulse, 1.5 gives 1500 and -0.0009 gives 0.
            return (int)(mm / Xmmpls);
        }
        public int Ymm2pls(double mm)
        {
            return (int)(mm / Ymmpls);
        }
        /// <summary>
        /// Returns kp1.Resolution points strictly between kp0 and kp1, with the segment type taken
        /// from kp1. If no branch matches the line type, the list comes back empty.
        /// </summary>
        public virtual IList<MidPoint> GetMidPoints(KeyPoint kp0, KeyPoint kp1)
        {
            //计算插补点

            List<MidPoint> list = new List<MidPoint>();

            if ((int)kp1.LineType == (int)Enum_LineType.Line)
            {
                double x0 = kp0.X, x1 = kp1.X;
                double y0 = kp0.Y, y1 = kp1.Y;
                for (int i = 0; i < kp1.Resolution; ++i)
                {
                    // Points sit at fractions (i+1)/(Resolution+2) of the span; with Resolution 3
                    // from x 0 to 50, they fall at 10, 20 and 30. Coordinates are truncated to
                    // int.
                    double _x = x0 + (x1 - x0) * (i + 1) / (kp1.Resolution + 2);
                    double _y = y0 + (y1 - y0) * (i + 1) / (kp1.Resolution + 2);
                    list.Add(new MidPoint((int)_x, (int)_y));
                }
            }

            if (kp1.LineType == Enum_LineType.Polygen2)
            {
                MidPointP2 mp2 = new MidPointP2();
                // Key point coordinates are cast to int and the slope K to float before the call.
                // Results are read back from buff as pairs, with x at 2i and y at 2i+1.
                mp2.Execute((int)kp0.X, (int)kp0.Y, (float)kp0.K, (int)kp1.X, (int)kp1.Y, kp1.Resolution, buff);
                for (int i = 0; i < kp1.Resolution; ++i)
                {
                    list.Add(new MidPoint(buff[i * 2], buff[i * 2 + 1]));
                }
            }

            if (kp1.LineType == Enum_LineType.Polygen3 || kp1.LineType == Enum_LineType.Exp)
            {
                Polygon3Params poly3 = kp1.Poly3;

                double x0 = kp0.X, x1 = kp1.X;
                double y0 = kp0.Y, y1 = kp1.Y;

                double a3 = poly3.A3, a2 = poly3.A2, a1 = poly3.A1, a0 = poly3.A0;

                for (int i = 0; i < kp1.Resolution; ++i)
                {
                    // X is spaced as in the Line branch, but Y comes from the cubic with
                    // kp1.Poly3's coefficients evaluated at the absolute x, not from y0 and y1.
                    double _x = x0 + (x1 - x0) * (i + 1) / (kp1.Resolution + 2), _y;
                    _y = _x * _x * _x * a3 + _x * _x * a2 + _x * a1 + a0;
                    list.Add(new MidPoint((int)_x, (int)_y));
                }
            }

            if (kp1.LineType == Enum_LineType.Sin)
            {
                SinParams sin = kp1.Sin;

                double x0 = kp0.X, x1 = kp1.X;
                double y0 = kp0.Y, y1 = kp1.Y;

                for (int i = 0; i < kp1.Resolution; ++i)
                {
                    double _x = x0 + (x1 - x0) * (i + 1) / (kp1.Resolution + 2), _y;
                    // Y is whatever kp1.Sin reports for that x, truncated to int.
                    _y = sin.GetMove(_x);
                    list.Add(new MidPoint((int)_x, (int)_y));
                }
            }

            return list;
        }
        public virtual ITECAMParams Clone()
        {
            // Create supplies the derived type, and Load then copies the shared settings into it.
            var ret = Create();
            ret.Load(this);
            return ret;
        }
        public virtual void Load(ITECAMParams _that)
        {
            // Any other ITECAMParams is ignored. Each assignment goes through its setter, so
            // copying raises the usual PropertyChanged and CurveUpdated events. The three address
            // fields keep the target's values.
            DALVATOParams that = _that as DALVATOParams;
            if (that == null) return;
            Order = that.Order;
            CurveType = that.CurveType;
            CurveResolution = that.CurveResolution;
            XRMov = that.XRMov;
            XRPls = that.XRPls;
            YRMov = that.YRMov;
            YRPls = that.YRPls;
            XPower = that.XPower;
            YPower = that.YPower;
            // IsMM is copied before IsPls, and whichever is true in the source ends up true here,
            // because the later false assignment cannot clear it.
            IsMM = that.IsMM;
            IsPls = that.IsPls;
            MiddleIndex = that.MiddleIndex;
            YLimitedVelocity = that.YLimitedVelocity;
        }
        public virtual void Save(BinaryWriter bw)
        {
            // The field order and types here must match Load(BinaryReader) exactly. That is 62
            // bytes: seven 4-byte ints, four 8-byte doubles and two 1-byte bools.
            bw.Write(Order);
            bw.Write((int)CurveType);
            bw.Write(CurveResolution);
            bw.Write(XRMov);
            bw.Write(XRPls);
            bw.Write(YRMov);
            bw.Write(YRPls);
            bw.Write(XPower);
            bw.Write(YPower);
            bw.Write(IsMM);
            bw.Write(IsPls);
            bw.Write(MiddleIndex);
            bw.Write(YLimitedVelocity);
        }
        public virtual void Load(BinaryReader br)
        {
            // Reading through the setters means MiddleIndex is clamped again and events fire for
            // every field. IsMM and IsPls resolve as in Load(ITECAMParams).
            Order = br.ReadInt32();
            CurveType = (Enum_LineType)br.ReadInt32();
            CurveResolution = br.ReadInt32();
            XRMov = br.ReadDouble();
            XRPls = br.ReadInt32();
            YRMov = br.ReadDouble();
            YRPls = br.ReadInt32();
            XPower = br.ReadDouble();
            YPower = br.ReadDouble();
            IsMM = br.ReadBoolean();
            IsPls = br.ReadBoolean();
            MiddleIndex = br.ReadInt32();
            YLimitedVelocity = br.ReadInt32();
        }

        /// <summary>
        /// Packs the header into data as 32-bit fields: 0 type code, 4 point count, 8 XPower and 12
        /// YPower as floats, 16 unit flag, 20 XRMov as float, 24 XRPls, 32 YRPls and 36
        /// YLimitedVelocity. Bytes 28..31 and everything past 39 are not touched and keep whatever
        /// the buffer held.
        /// </summary>
        public virtual unsafe int WritePara_KeyPoint(byte[] data, IList<KeyPoint> kps)
        {
            fixed (byte* p = &data[0])
            {
                *((int*)p) = 10000; //type
                // The type checks run in order without else, so a later match overwrites an
                // earlier code. MidParams puts its MiddleIndex there instead of a code.
                if (this is Flys.FlyParams)
                {
                    *((int*)p) = 10050;
                }
                if (this is Follows.FollowParams)
                {
                    *((int*)p) = 10051;
                }
                if (this is Frees.MidParams)
                {
                    *((int*)p) = MiddleIndex;
                }
                *((int*)(p + 4)) = kps.Count();
                // For MidParams the count comes from its MidPoints list, not from kps.
                if (this is Frees.MidParams)
                {
                    *((int*)(p + 4)) = ((Frees.MidParams)this).MidPoints.Count();
                }
                *((float*)(p + 8)) = (float)xpower;
                *((float*)(p + 12)) = (float)ypower;
                *((int*)(p + 16)) = ispls ? 0 : 1; //是否mm
                *((float*)(p + 20)) = (float)xrmov;
                *((int*)(p + 24)) = xrpls;
                *((int*)(p + 32)) = yrpls;
                *((int*)(p + 36)) = ylimitedvelocity;
            }

            // Applies the same word swap over the whole buffer as the attribute data area. The
            // buffer must be at least 40 bytes and of even length.
            for (int i = 0; i < data.Length; i += 2)
            {
                byte k = data[i];
                data[i] = data[i + 1];
                data[i + 1] = k;
            }
            // The reported size is a fixed 80 bytes, regardless of what was written.
            return 80;
        }

        /// <summary>
        /// The base writes nothing and reports 0 bytes, leaving derived types to fill their data
        /// area.
        /// </summary>
        public virtual int WriteData_KeyPoint(byte[] data, IList<KeyPoint> kps)
        {
            //用于写入派生类的数据参数
            return 0;
        }

        public virtual unsafe void ReadPara_KeyPoint(byte[] data, int bytecount)
        {
            // Swaps in place first, so the caller's buffer is altered. The reads below then use
            // the same offsets that WritePara_KeyPoint writes.
            for (int i = 0; i < data.Length; i += 2)
            {
                byte k = data[i];
                data[i] = data[i + 1];
                data[i + 1] = k;
            }

            fixed (byte* p = &data[0])
            {
                if (this is Frees.MidParams)
                {
                    // Only MidParams reads field 0, taking it as MiddleIndex, which the setter
                    // clamps to 0..9999.
                    MiddleIndex = *((int*)(p));
                }
                XPower = *((float*)(p + 8));
                YPower = *((float*)(p + 12));
                // A 0 flag selects pulses and any other value selects units, with each setter
                // clearing the other flag. Float fields widen to double on assignment.
                if (*((int*)(p + 16)) == 0)
                {
                    IsPls = true;
                }
                else
                {
                    IsMM = true;
                }
                XRMov = *((float*)(p + 20));
                XRPls = *((int*)(p + 24));
                YRPls = *((int*)(p + 32));
                YLimitedVelocity = *((int*)(p + 36));
            }
        }

        public virtual void ReadData_KeyPoint(byte[] data, int bytecount)
        {
            // The base only undoes the word swap in place, leaving decoding to derived types.
            for (int i = 0; i < data.Length; i += 2)
            {
                byte k = data[i];
                data[i] = data[i + 1];
                data[i + 1] = k;
            }
        }

        public IEnumerable<ILadExSubCreate> GetCreates()
        {
            // Yields exactly one sub-creator, bound to this instance.
            yield return new DALVATODataSetSubCreate(this);
        }

        //notify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event EventHandler CurveUpdated;
        protected void IvCurveUpdated()
        {
            if (CurveUpdated != null)
                CurveUpdated(this, new EventArgs());
        }
    }
}
