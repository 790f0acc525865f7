/*
 * Holds the settings of a flying-shear motion profile and turns them into a list of key points
 * measured in pulses. Each setter stores its value and raises PropertyChanged; for the settings
 * that shape the curve it also calls IvCurveUpdated, and changing CurveType refreshes the four
 * derived type flags. GetKeyPoints builds a four- to six-point piecewise-quadratic profile with
 * the GetPolygon22 helpers, or a four-point cubic or sine profile. The same settings are saved to
 * a BinaryWriter in a fixed order and exchanged with a byte buffer at fixed offsets.
 */
namespace Draverio.DALVATO.Flys
{
    using Draverio.DALVATO.Curves;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

#pragma warning disable 1591

    /// <summary>
    /// 表示飞剪的曲线参数的类。
    /// </summary>
    public class FlyParams : DALVATOParams
    {

        private double xtotallen;
        private double syncdegree;
        private int knifenumber;
        private double syncstartdegree;
        private double syncstartx;
        private double startvelocity;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Flys.FlyParams 类的新实例。
        /// </summary>
        public FlyParams()
            : base()
        {
            // YDiameter goes through the overridden _SetYRMov, which stores 50·π in yrmov. The
            // other fields are assigned directly, so no curve update is signalled for them during
            // construction.
            YDiameter = 50;
            CurveType = Enum_LineType.Polygen2;
            xtotallen = 1000;
            syncdegree = 30;
            knifenumber = 1;
        }

        /// <summary>
        /// 获取或设置钢板运动的单支点半径。
        /// </summary>
        public double YDiameter
        {
            get
            {
                // The value is stored as yrmov = diameter·π and converted back on read, so a
                // diameter of 50 is held as about 157.08.
                return yrmov / Math.PI;
            }
            set
            {
                _SetYRMov(value * Math.PI);
            }
        }
        /// <summary>
        /// 获取或设置飞剪运动总距离。
        /// </summary>
        public double XTotalLen
        {
            get
            {
                return xtotallen;
            }
            set
            {
                _SetXTotalLen(value);
            }
        }
        /// <summary>
        /// 获取或设置钢板运动的单侧同步角度。
        /// </summary>
        public double SyncDegree
        {
            get
            {
                return syncdegree;
            }
            set
            {
                _SetSyncDegree(value);
            }
        }
        /// <summary>
        /// 获取或设置飞剪的钢板台数。
        /// </summary>
        public int KnifeNumber
        {
            get
            {
                return knifenumber;
            }
            set
            {
                _SetKnifeNumber(value);
            }
        }
        /// <summary>
        /// 获取或设置钢板运动的单侧同步起始角度。
        /// </summary>
        public double SyncStartDegree
        {
            get
            {
                return syncstartdegree;
            }
            set
            {
                _SetSyncStartDegree(value);
            }
        }
        /// <summary>
        /// 获取或设置钢板的同步起始位置。
        /// </summary>
        public double SyncStartX
        {
            get
            {
                return syncstartx;
            }
            set
            {
                _SetSyncStartX(value);
            }
        }
        /// <summary>
        /// 获取或设置钢板的起始速度。
        /// </summary>
        public double StartVelocity
        {
            get
            {
                return startvelocity;
            }
            set
            {
                _SetStartVelocity(value);
            }
        }

        /// <summary>
        /// 获取曲线类型是否是二次曲线。
        /// </summary>
        public bool IsPolygen2
        {
            get
            {
                return CurveType == Enum_LineType.Polygen2;
            }
            set
            {
                // Assigning false does nothing; only true switches CurveType.
                if (value) CurveType = Enum_LineType.Polygen2;
            }
        }
        /// <summary>
        /// 获取曲线类型是否是三次曲线。
        /// </summary>
        public bool IsPolygen3
        {
            get
            {
                return CurveType == Enum_LineType.Polygen3;
            }
            set
            {
                if (value) CurveType = Enum_LineType.Polygen3;
            }
        }
        /// <summary>
        /// 获取曲线类型是否是正弦曲线。
        /// </summary>
        public bool IsSin
        {
            get
            {
                return CurveType == Enum_LineType.Sin;
            }
            set
            {
                if (value) CurveType = Enum_LineType.Sin;
            }
        }
        /// <summary>
        /// 获取曲线类型是否是三次曲线或正弦曲线。
        /// </summary>
        public bool IsPolygen3OrSin
        {
            get
            {
                return IsPolygen3 || IsSin;
            }
        }

        protected override void _SetYRMov(double value)
        {
            base._SetYRMov(value);
            // The base stores the value; the extra notification is for YDiameter because it is
            // derived from yrmov.
            IvProp("YDiameter");
        }
        private void _SetXTotalLen(double value)
        {
            xtotallen = value;
            IvProp("XTotalLen");
            // Every setting read by GetKeyPoints or GetDimension calls IvCurveUpdated after its
            // property notification.
            IvCurveUpdated();
        }
        private void _SetSyncDegree(double value)
        {
            syncdegree = value;
            IvProp("SyncDegree");
            IvCurveUpdated();
        }
        private void _SetKnifeNumber(int value)
        {
            knifenumber = value;
            IvProp("KnifeNumber");
            IvCurveUpdated();
        }
        private void _SetSyncStartDegree(double value)
        {
            syncstartdegree = value;
            IvProp("SyncStartDegree");
            IvCurveUpdated();
        }
        private void _SetSyncStartX(double value)
        {
            syncstartx = value;
            IvProp("SyncStartX");
            IvCurveUpdated();
        }
        private void _SetStartVelocity(double value)
        {
            startvelocity = value;
            IvProp("StartVelocity");
            IvCurveUpdated();
        }
        /// <summary>
        /// 当子类重写该方法时，在基类设置曲线类型后，将通过该方法通知子类更新相关参数。
        /// </summary>
        protected override void _SetCurveType(Enum_LineType value)
        {
            base._SetCurveType(value);
            // The four flags are computed from CurveType, so each one gets its own notification
            // after the base stores the new type.
            IvProp("IsPolygen2");
            IvProp("IsPolygen3");
            IvProp("IsSin");
            IvProp("IsPolygen3OrSin");
        }

        /// <summary>
        /// 查算已知两点、初速度、中点横坐标的二次曲线中点纵坐标和速度。
        /// </summary>
        protected void GetPolygon22_X1Pin(
            double x0, double y0, double v0, double x2, double y2, double v2,
            double x1, out double y1, out double v1)
        {
            // Models motion from x0 to x2 as two constant-acceleration pieces joined at x1: k on
            // [x0,x1] and a second value on [x1,x2]. Row one makes the position at x2 equal y2,
            // and row two makes the velocity at x2 equal v2. Each row is written as coefficients
            // followed by a constant, and their sum is zero.
            double a = (x1 - x0) * (x2 - x1) + Math.Pow(x1 - x0, 2) / 2;
            double b = Math.Pow(x2 - x1, 2) / 2;
            double c = y0 - y2 + v0 * (x2 - x0);
            double d = x1 - x0;
            double e = x2 - x1;
            double g = v0 - v2;
            GaussLinear gl = new GaussLinear(
                new double[][] {
                    new double[]{ a, b, c },
                    new double[]{ d, e, g }
                });
            double[] ans = gl.Caculate();
            double k = ans[0];
            // Example: x0=0, y0=0, v0=0, x2=2, y2=2, v2=0 and x1=1 give 1.5k+0.5j=2 and k+j=0, so
            // k=2, y1=1 and v1=2.
            y1 = y0 + v0 * (x1 - x0) + Math.Pow(x1 - x0, 2) * (k / 2);
            v1 = v0 + k * (x1 - x0);
        }
        /// <summary>
        /// 查算已知两点、初速度、满足中点位置在两点中间的二次曲线中点横纵坐标和速度。
        /// </summary>
        protected void GetPolygon22_X1Mid(
            double x0, double y0, double v0, double x2, double y2, double v2,
            out double x1, out double y1, out double v1)
        {
            x1 = (x0 + x2) / 2;
            GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, x1, out y1, out v1);
        }
        /// <summary>
        /// 查算已知两点、初速度、能够满足中点纵坐标与第一点相同的二次曲线中点横纵坐标和速度。
        /// </summary>
        protected void GetPolygon22_A0(
            double x0, double y0, double v0, double x2, double y2, double v2,
            out double x1, out double y1, out double v1)
        {
            double a = x0, b = x2, d, e, f, ea, eb, ya, yb;
            // Narrows [x0,x2] until it is shorter than 1e-4, seeking the x1 whose fitted y1 equals
            // y0. Each pass probes the quarter points e and f. A sign change of y1−y0 between
            // them, or a zero, keeps [e,f]; otherwise the half whose probe lies closer to y0 is
            // kept. The interval halves on every pass, so a span of 1000 needs 24 passes.
            while (b - a >= 1e-4)
            {
                d = (a + b) / 2;
                e = (a + d) / 2;
                f = (b + d) / 2;
                // ea receives the fitted y1 and ya the fitted v1; only ea is compared.
                GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, e, out ea, out ya);
                GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, f, out eb, out yb);
                if ((ea - y0) * (eb - y0) <= 0)
                {
                    a = e; b = f;
                }
                else if (Math.Abs(ea - y0) < Math.Abs(eb - y0))
                {
                    b = d;
                }
                else
                {
                    a = d;
                }
            }
            x1 = (a + b) / 2;
            GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, x1, out y1, out v1);
        }
        /// <summary>
        /// 查算已知两点、初速度、能够满足中点纵坐标与第二点相同的二次曲线中点横纵坐标和速度。
        /// </summary>
        protected void GetPolygon22_A1(
            double x0, double y0, double v0, double x2, double y2, double v2,
            out double x1, out double y1, out double v1)
        {
            double a = x0, b = x2, d, e, f, ea, eb, ya, yb;
            // Uses the same halving search as GetPolygon22_A0, but the target for y1 is y2.
            while (b - a >= 1e-4)
            {
                d = (a + b) / 2;
                e = (a + d) / 2;
                f = (b + d) / 2;
                GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, e, out ea, out ya);
                GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, f, out eb, out yb);
                if ((ea - y2) * (eb - y2) <= 0)
                {
                    a = e; b = f;
                }
                else if (Math.Abs(ea - y2) < Math.Abs(eb - y2))
                {
                    b = d;
                }
                else
                {
                    a = d;
                }
            }
            x1 = (a + b) / 2;
            GetPolygon22_X1Pin(x0, y0, v0, x2, y2, v2, x1, out y1, out v1);
        }

        /// <summary>
        /// 当子类重写此方法时，获取曲线的关键点描述。
        /// </summary>
        public override IList<KeyPoint> GetKeyPoints()
        {
            List<KeyPoint> keypoints = new List<KeyPoint>();

            int x1 = 0, y1 = 0;
            // x2 and y2 are the domain bounds that GetDimension also returns. KnifeNumber must be
            // non-zero, because the integer division throws on 0.
            int x2 = Xmm2pls(xtotallen),
                y2 = yrpls / knifenumber;
            // x3 is the Y span of the synchronous zone and y3 its X span at slope XYRate; with
            // y2=3600, SyncDegree 30 and one knife, x3=300. Below, y3 is added to x1 and x3 to y1.
            int x3 = (int)(y2 * (syncdegree * knifenumber) / 360), 
                y3 = (int)(x3 / XYRate);
            if (CurveType == Enum_LineType.Polygen2)
            {
                KeyPoint kp;
                // Centres the synchronous segment: the accelerate point sits halfway through the
                // space that the sync zone leaves on each axis.
                int cx = (x2 - y3) / 2,
                    cy = (y2 - x3) / 2;
                x1 = cx; y1 = cy;
                double AccX, AccY, AccV;
                // Looks for a rest phase: a two-piece fit from rest at the origin to the
                // accelerate point at velocity XYRate, whose midpoint returns to Y 0.
                GetPolygon22_A0(0, 0, 0, x1, y1, XYRate, out AccX, out AccY, out AccV);
                // A usable rest phase lies right of 0 and rounds to Y 0. In that case the profile
                // is Start, a straight wait to that point, and then the accelerating curve.
                if ((int)Math.Round(AccX) > 0 && (int)Math.Round(AccY) == 0)
                {
                    kp = new KeyPoint(Enum_KeyPoint.Start, 0, 0, 0, Enum_LineType.Line, 1);
                    keypoints.Add(kp);
                    kp = new KeyPoint(Enum_KeyPoint.Fly_AccelerateWaiting, (int)Math.Round(AccX), (int)Math.Round(AccY), AccV, Enum_LineType.Line, 1);
                    keypoints.Add(kp);
                    kp = new KeyPoint(Enum_KeyPoint.Fly_Accelerate, x1, y1, XYRate, curvetype, curveresolution);
                    keypoints.Add(kp);
                }
                else
                {
                    // Without a rest phase, the fit is made symmetric about X 0, running from
                    // (−x1,−y1) to (x1,y1) at XYRate on both ends. Its value at X 0 gives the
                    // start point's Y and velocity.
                    GetPolygon22_X1Pin(-x1, -y1, XYRate, x1, y1, XYRate, 0, out AccY, out AccV);
                    kp = new KeyPoint(Enum_KeyPoint.Start, 0, (int)Math.Round(AccY), AccV, Enum_LineType.Line, 1);
                    keypoints.Add(kp);
                    kp = new KeyPoint(Enum_KeyPoint.Fly_Accelerate, x1, y1, XYRate, curvetype, curveresolution);
                    keypoints.Add(kp);
                }
                x1 += y3;
                y1 += x3;
                // The sync end point lies y3 pulses right of and x3 pulses above the accelerate
                // point, and keeps velocity XYRate on a straight segment.
                kp = new KeyPoint(Enum_KeyPoint.Fly_Synchorous, x1, y1, XYRate, Enum_LineType.Line, 1);
                keypoints.Add(kp);
                // Mirrors the rest search at the end: a fit from the sync end to (x2,y2) at
                // velocity 0, whose midpoint reaches y2 before x2.
                GetPolygon22_A1(x1, y1, XYRate, x2, y2, 0, out AccX, out AccY, out AccV);
                if ((int)Math.Round(AccX) < x2 && (int)Math.Round(AccY) == y2)
                {
                    x1 = x2; y1 = y2;
                    kp = new KeyPoint(Enum_KeyPoint.Fly_Decelerate, (int)Math.Round(AccX), (int)Math.Round(AccY), AccV, curvetype, curveresolution);
                    keypoints.Add(kp);
                    kp = new KeyPoint(Enum_KeyPoint.Fly_DecelerateWaiting, x1, y1, 0, curvetype, curveresolution);
                    keypoints.Add(kp);
                }
                else
                {
                    // Without an end rest, the target is the sync end reflected through (x2,y2),
                    // again at velocity XYRate, and the fit is read at x2.
                    GetPolygon22_X1Pin(x1, y1, XYRate, x1 + (x2 - x1) * 2, y1 + (y2 - y1) * 2, XYRate, x2, out AccY, out AccV);
                    kp = new KeyPoint(Enum_KeyPoint.Fly_Decelerate, x2, (int)Math.Round(AccY), AccV, curvetype, curveresolution);
                    keypoints.Add(kp);
                }
                // When an end rest exists it is moved to the front. The final dwell point becomes
                // the new first point at (0,0) on a straight segment, and the old Start takes
                // velocity 0 and the dwell's curve type. Every other point shifts right by the
                // dwell length.
                if ((int)Math.Round(AccX) < x2 && (int)Math.Round(AccY) == y2)
                {
                    KeyPoint first = keypoints.FirstOrDefault();
                    KeyPoint last = keypoints.LastOrDefault();
                    KeyPoint prelast = keypoints[keypoints.Count() - 2];
                    double xStep = last.X - prelast.X;
                    keypoints.RemoveAt(keypoints.Count() - 1);
                    keypoints.Insert(0, last);
                    first.K = last.K;
                    first.LineType = last.LineType;
                    last.X = last.Y = 0;
                    last.LineType = Enum_LineType.Line;
                    for (int k = 1; k < keypoints.Count(); k++)
                    {
                        // Example: a decelerate point at 900 and a dwell at 1000 give xStep 100,
                        // so the old Start moves to 100 and the decelerate point lands on x2 =
                        // 1000.
                        keypoints[k].X += xStep;
                    }
                }
            }
            else if (CurveType == Enum_LineType.Polygen3)
            {
                int startx = Xmm2pls(syncstartx);
                // starty converts SyncStartDegree into a share of one knife's Y span: y2=3600, 10°
                // and one knife give 100.
                int starty = (int)(y2 * (syncstartdegree / (360.0 / knifenumber)));
                // Start and Decelerate both carry StartVelocity, so the profile ends at the speed
                // it began with.
                KeyPoint kp0 = new KeyPoint(Enum_KeyPoint.Start, 0, 0, startvelocity, Enum_LineType.Line, 1);
                x1 += startx;
                y1 += starty;
                KeyPoint kp1 = new KeyPoint(Enum_KeyPoint.Fly_Accelerate, x1, y1, XYRate, curvetype, curveresolution);
                x1 += y3;
                y1 += x3;
                KeyPoint kp2 = new KeyPoint(Enum_KeyPoint.Fly_Synchorous, x1, y1, XYRate, Enum_LineType.Line, 1);
                x1 = x2;
                y1 = y2;
                KeyPoint kp3 = new KeyPoint(Enum_KeyPoint.Fly_Decelerate, x1, y1, startvelocity, curvetype, curveresolution);
                // Each cubic is fitted on the segment that ends at the point storing it, which is
                // where Curve looks it up. The synchronous segment stays a straight line.
                kp1.Poly3 = new Polygon3Params(kp0, kp1);
                kp3.Poly3 = new Polygon3Params(kp2, kp3);
                keypoints.Add(kp0);
                keypoints.Add(kp1);
                keypoints.Add(kp2);
                keypoints.Add(kp3);
            }
            else if (CurveType == Enum_LineType.Sin)
            {
                int startx = Xmm2pls(syncstartx);
                int starty = (int)(y2 * (syncstartdegree / (360.0 / knifenumber)));
                KeyPoint kp0 = new KeyPoint(Enum_KeyPoint.Start, 0, 0, startvelocity, Enum_LineType.Line, 1);
                x1 += startx;
                y1 += starty;
                KeyPoint kp1 = new KeyPoint(Enum_KeyPoint.Fly_Accelerate, x1, y1, XYRate, curvetype, curveresolution);
                x1 += y3;
                y1 += x3;
                KeyPoint kp2 = new KeyPoint(Enum_KeyPoint.Fly_Synchorous, x1, y1, XYRate, Enum_LineType.Line, 1);
                x1 = x2;
                y1 = y2;
                KeyPoint kp3 = new KeyPoint(Enum_KeyPoint.Fly_Decelerate, x1, y1, startvelocity, curvetype, curveresolution);
                // Sine pieces are placed the same way as the cubic pieces above.
                kp1.Sin = new SinParams(kp0, kp1);
                kp3.Sin = new SinParams(kp2, kp3);
                keypoints.Add(kp0);
                keypoints.Add(kp1);
                keypoints.Add(kp2);
                keypoints.Add(kp3);
            }

            // Any other curve type leaves the list empty.
            return keypoints;
        }
        /// <summary>
        /// 当子类重写此方法时，返回该模式下曲线方程定义域的边界，以单位 pulse 测量。
        /// </summary>
        public override void GetDimension(out double x0, out double x1, out double y0, out double y1)
        {
            x0 = 0;
            // Matches x2 and y2 in GetKeyPoints, in pulses.
            x1 = Xmm2pls(xtotallen);
            y0 = 0;
            y1 = yrpls / knifenumber;
        }
        /// <summary>
        /// 当子类重写此方法时，以保留子类特别信息的方式克隆当前对象的复制品。
        /// </summary>
        public override ITECAMParams Create()
        {
            // Returns a fresh instance with default settings; Load copies the values over.
            return new FlyParams();
        }
        /// <summary>
        /// 当子类重写此方法时，从指定的子类参数中加载信息。
        /// </summary>
        public override void Load(ITECAMParams _that)
        {
            base.Load(_that);
            // Base values are copied even when the source is a different parameter type.
            if (!(_that is FlyParams))
            {
                return;
            }
            FlyParams that = (FlyParams)_that;
            // Each value goes through its setter, so a notification fires for each property, plus
            // an IvCurveUpdated call for the curve settings.
            YDiameter = that.YDiameter;
            XTotalLen = that.XTotalLen;
            SyncDegree = that.SyncDegree;
            KnifeNumber = that.KnifeNumber;
            CurveType = that.CurveType;
            SyncStartDegree = that.SyncStartDegree;
            SyncStartX = that.SyncStartX;
            StartVelocity = that.StartVelocity;
        }
        /// <summary>
        /// 当子类重写此方法时，以二进制文件的方式储存子类特别信息。
        /// </summary>
        public override void Save(System.IO.BinaryWriter bw)
        {
            base.Save(bw);
            // The write order and types must match Load(BinaryReader) exactly: after the base
            // block come three doubles, two Int32 values, then three doubles.
            bw.Write(YDiameter);
            bw.Write(XTotalLen);
            bw.Write(SyncDegree);
            bw.Write(KnifeNumber);
            bw.Write((int)CurveType);
            bw.Write(SyncStartDegree);
            bw.Write(SyncStartX);
            bw.Write(StartVelocity);
        }
        /// <summary>
        /// 当子类重写此方法时，以二进制文件的方式读取子类特别信息。
        /// </summary>
        public override void Load(System.IO.BinaryReader br)
        {
            base.Load(br);
            // Reads in the order written by Save; CurveType is cast back from its Int32 code.
            YDiameter = br.ReadDouble();
            XTotalLen = br.ReadDouble();
            SyncDegree = br.ReadDouble();
            KnifeNumber = br.ReadInt32();
            CurveType = (Enum_LineType)br.ReadInt32();
            SyncStartDegree = br.ReadDouble();
            SyncStartX = br.ReadDouble();
            StartVelocity = br.ReadDouble();
        }
        /// <summary>
        /// 当子类重写此方法时，以固定格式写出全部关键点并在末尾补 00 01，写出信息到字节数组，再次读入信息前也最好完整复制到子类参数中。
        /// </summary>
        public override int WritePara_KeyPoint(byte[] data, IList<KeyPoint> kps)
        {
            unsafe
            {
                // The array is pinned while YDiameter is written as a 32-bit float at byte offset
                // 28 in native byte order. data must hold at least 32 bytes, and the double is
                // narrowed to float.
                fixed(byte* ch = &data[0])
                {
                    *((float*)(ch + 28)) = (float)YDiameter;
                }
            }

            // The base call comes after the diameter is placed, and its result is returned
            // unchanged.
            return base.WritePara_KeyPoint(data, kps);
        }
        /// <summary>
        /// 当子类重写此方法时，以固定格式读取全部关键点，读入信息前最好完整复制到子类参数中。
        /// </summary>
        public override void ReadPara_KeyPoint(byte[] data, int bytecount)
        {
            base.ReadPara_KeyPoint(data, bytecount);
            unsafe
            {
                fixed (byte* ch = &data[0])
                {
                    // Read after the base parsing, from the same offset and width that
                    // WritePara_KeyPoint uses.
                    YDiameter = *((float*)(ch + 28));
                }
            }
        }
        /// <summary>
        /// 当子类重写此方法时，以固定格式读取特定信息。
        /// </summary>
        public override void ReadData_KeyPoint(byte[] data, int bytecount)
        {
            base.ReadData_KeyPoint(data, bytecount);
            unsafe
            {
                fixed (byte* ch = &data[0])
                {
                    // Fixed layout: floats at 0, 4, 16, 20 and 24, an Int32 knife count at 8, and
                    // a 16-bit curve code at 12, so data must hold at least 28 bytes.
                    XTotalLen = *((float*)(ch));
                    SyncDegree = *((float*)(ch + 4));
                    KnifeNumber = *((int*)(ch + 8));
                    // Code 2 selects Polygen3, 1 selects Sin, and any other value selects
                    // Polygen2.
                    CurveType = *((short*)(ch + 12)) == 2 ? Enum_LineType.Polygen3 : *((short*)(ch + 12)) == 1 ? Enum_LineType.Sin : Enum_LineType.Polygen2;
                    SyncStartDegree = *((float*)(ch + 16));
                    SyncStartX = *((float*)(ch + 20));
                    StartVelocity = *((float*)(ch + 24));
                }
            }
        }

    }

#pragma warning restore 1591

}
