/*
 * Keeps a flattened copy of the key points and in-between mid points produced by an ITECAMParams
 * source, and answers index, velocity and acceleration queries over them. The constructor
 * subscribes to the source's CurveUpdated event and builds the lists at once. Every later
 * CurveUpdated reruns Invalidate, which rebuilds all three lists and then raises Updated. Dispose
 * detaches the handler and drops the lists, so the curve must not be queried afterwards.
 */
namespace Draverio.DALVATO.Curves
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

#pragma warning disable 1591

    /// <summary>
    /// 表示曲线的类。
    /// </summary>
    public class Curve : IDisposable
    {

        private ITECAMParams para;
        private List<KeyPoint> kps;
        /// <summary>
        /// kmi[i] is the count of mid points produced up to and including key point i. The mid
        /// points of the segment from key point i-1 to i therefore occupy indices kmi[i-1] to
        /// kmi[i]-1.
        /// </summary>
        private List<int> kmi;
        private List<MidPoint> mps;

        /// <summary>
        /// 初始化 Draverio.DALVATO.Curves.Curve 类的新实例。
        /// </summary>
        public Curve(ITECAMParams _para)
        {
            para = _para;
            kps = new List<KeyPoint>();
            kmi = new List<int>();
            mps = new List<MidPoint>();
            if (para != null)
            {
                para.CurveUpdated += OnCurveUpdated;
            }
            Invalidate();
        }

        /// <summary>
        /// 释放 Draverio.DALVATO.Curves.Curve 类的资源。
        /// </summary>
        public void Dispose()
        {
            if (para != null)
            {
                para.CurveUpdated -= OnCurveUpdated;
            }
            if (kps != null)
            {
                kps.Clear();
            }
            if (kmi != null)
            {
                kmi.Clear();
            }
            if (mps != null)
            {
                mps.Clear();
            }
            para = null;
            kps = null;
            kmi = null;
            mps = null;
        }

        /// <summary>
        /// 获取与该曲线绑定的参数。
        /// </summary>
        public ITECAMParams Para
        {
            get { return para; }
        }

        /// <summary>
        /// 重新读取参数以更新全部数据。
        /// </summary>
        public void Invalidate()
        {
            // All three lists are cleared first so that a rebuild never appends onto stale data.
            kps.Clear();
            kmi.Clear();
            mps.Clear();
            kps.AddRange(para.GetKeyPoints());
            for (int i = 0; i < kps.Count(); i++)
            {
                var kp1 = kps[i];
                var kp0 = i - 1 >= 0 ? kps[i - 1] : null;
                // The first key point has no predecessor and contributes no mid points, so kmi[0]
                // is always 0. Example: three key points whose two segments give 4 and 5 mid
                // points yield kmi = [0, 4, 9].
                if (kp0 != null)
                {
                    var list = para.GetMidPoints(kp0, kp1);
                    mps.AddRange(list);
                }
                // 插入关键点前中间点的总数，即是关键点后第一个中间点的索引。
                kmi.Add(mps.Count());
            }
            // 通知外部数据已经更新。
            if (Updated != null)
            {
                Updated(this, new EventArgs());
            }
        }

        /// <summary>
        /// 关键点的总数。
        /// </summary>
        public int GetKeyPointCount()
        {
            return kps.Count();
        }
        /// <summary>
        /// 按索引查询关键点。
        /// </summary>
        public KeyPoint GetKeyPoint(int id)
        {
            // Out-of-range indices give null instead of throwing; GetVelocity and GetAccelerate
            // rely on this for index -1.
            if (id < 0 || id >= kps.Count())
            {
                return null;
            }
            return kps[id];
        }
        /// <summary>
        /// 按索引查询中间点。
        /// </summary>
        public MidPoint GetMidPoint(int id)
        {
            if (id < 0 || id >= mps.Count())
            {
                // An out-of-range index yields a MidPoint with X and Y of 0, which cannot be told
                // apart from a real point at the origin.
                return default(MidPoint);
            }
            return mps[id];
        }
        /// <summary>
        /// 查询关键点的中间点的索引。
        /// </summary>
        public int GetKeyPointMidIndex(int id)
        {
            // A negative id maps to 0, and an id past the last key point maps to the total mid
            // point count, so the result is always a usable bound of a range over the mid point
            // list.
            if (id < 0)
            {
                return 0;
            }
            if (id >= kmi.Count())
            {
                return mps.Count();
            }
            return kmi[id];
        }

        /// <summary>
        /// 速度值的两点近似查算方法。
        /// </summary>
        public double GetVelocity(int id, double x)
        {
            // The segment ending at key point id is governed by that point's LineType and
            // parameters. id must be a valid index, because kp1 is dereferenced without a check.
            var kp0 = GetKeyPoint(id - 1);
            var kp1 = GetKeyPoint(id);
            if (kp1.LineType == Enum_LineType.Line)
            {
                // A straight segment moves at the end point's constant velocity K.
                return kp1.K;
            }
            if (kp0 == null)
            {
                return kp1.K;
            }
            if (kp1.LineType == Enum_LineType.Polygen2)
            {
                // Linear interpolation of K between the two key points: with kp0 at X=0, K=0 and
                // kp1 at X=100, K=2, x=25 gives 0.5.
                return kp0.K + (kp1.K - kp0.K) * (x - kp0.X) / (kp1.X - kp0.X);
            }
            else if (kp1.LineType == Enum_LineType.Polygen3 && kp1.Poly3 != null)
            {
                return kp1.Poly3.GetVelocity(x);
            }
            else if (kp1.LineType == Enum_LineType.Sin && kp1.Sin != null)
            {
                return kp1.Sin.GetVelocity(x);
            }
            // Exp, or a Polygen3 or Sin point whose parameter object is null, falls through to 0.
            return 0;
        }
        /// <summary>
        /// 加速度值的两点近似查算方法。
        /// </summary>
        public double GetAccelerate(int id, double x)
        {
            var kp0 = GetKeyPoint(id - 1);
            var kp1 = GetKeyPoint(id);
            // Line segments and the first key point have no acceleration.
            if (kp1.LineType == Enum_LineType.Line)
            {
                return 0;
            }
            if (kp0 == null)
            {
                return 0;
            }
            if (kp1.LineType == Enum_LineType.Polygen2)
            {
                // This is the constant slope of the linear velocity ramp; the example above gives
                // 2/100 = 0.02. Equal X values make this double division yield infinity or NaN.
                return (kp1.K - kp0.K) / (kp1.X - kp0.X);
            }
            else if (kp1.LineType == Enum_LineType.Polygen3 && kp1.Poly3 != null)
            {
                return kp1.Poly3.GetAccelerate(x);
            }
            else if (kp1.LineType == Enum_LineType.Sin && kp1.Sin != null)
            {
                return kp1.Sin.GetAccelerate(x);
            }
            return 0;
        }

        /// <summary>
        /// 当更新曲线时发生。
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Handler for the source's CurveUpdated; it rebuilds synchronously on the thread that
        /// raised the event.
        /// </summary>
        private void OnCurveUpdated(object sender, EventArgs e)
        {
            Invalidate();
        }

    }

#pragma warning restore 1591

}
