/*
 * Stores one pulse's curve as a ring buffer of (frequency, time) points in a fixed array of 20000
 * slots, with start at the oldest point and end one past the newest. One slot always stays free so
 * start equal to end means empty, which caps the list at 19999 points; when full, AddLast drops
 * the oldest point and AddFirst the newest. A point that continues the current straight line
 * overwrites the end point rather than taking a new slot. MoveTime trims the front to a given time
 * and inserts an interpolated boundary point. The binary search assumes times ascend from first to
 * last, as they do when points are appended in time order.
 */
using System;
using System.Linq;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 用于存储单个脉冲数据的数组
    /// </summary>
    public class PulsePointList : IDisposable
    {
        /// <summary>
        /// 锁定脉冲坐标链的最大时间限制（单位 ms）
        /// </summary>
        private static int maxtimelimit = 120000;       // 默认120s
        /// <summary>
        /// 锁定坐标点的最大数量限制
        /// </summary>
        private const int MaxPointCount = 20000;
        /// <summary>
        /// 锁定脉冲坐标链的最大时间限制（单位 ms）
        /// </summary>
        public static int MaxTimeLimit
        {
            // Static, so one value governs every list; the list itself never reads it, only
            // callers that trim with MoveTime do.
            get { return PulsePointList.maxtimelimit; }
            set { PulsePointList.maxtimelimit = value; }
        }

        /// <summary>
        /// 存储脉冲坐标链的核心数组
        /// 采用循环数组结构，元素超出上限时将在开头继续添加
        /// </summary>
        private PulsePoint[] points;
        /// <summary>
        /// 循环数组的起始坐标
        /// </summary>
        private int start;
        /// <summary>
        /// 循环数组的末尾坐标
        /// </summary>
        private int end;

        /// <summary>
        /// 构造
        /// </summary>
        public PulsePointList()
        {
            // All 20000 slots are allocated up front; Clear and MoveTime only move indices, so
            // memory per list is fixed.
            this.points = new PulsePoint[PulsePointList.MaxPointCount];
            this.start = 0;
            this.end = 0;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            // After this the array is null, and any call that reaches it throws
            // NullReferenceException.
            this.points = null;
        }

        /// <summary>
        /// 检索当前循环数组指定序列位置的元素
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PulsePoint this[int id]
        {
            get
            {
                // id counts from the oldest point; out-of-range ids return PulsePoint.Null rather
                // than throwing.
                if (id < 0 || id >= this.Count())
                    return PulsePoint.Null;
                id += this.start;
                // Wraps past the array end: start 19998 and id 3 give slot 1.
                if (id >= PulsePointList.MaxPointCount)
                    id %= PulsePointList.MaxPointCount;
                return this.points[id];
            }
        }

        /// <summary>
        /// 返回当前待绘坐标的个数
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            int count = this.end - this.start;      // 直接计算
            // Adds the capacity while the difference is negative, turning a wrapped difference
            // into the count: start 19990 and end 5 give -19985, then 15.
            for (; count < 0; count += PulsePointList.MaxPointCount) ;
            return count;
        }

        /// <summary>
        /// 返回当前数组的第一个元素，数组为空时返回 <see cref="PulsePoint.Null"/>
        /// </summary>
        /// <returns></returns>
        public PulsePoint First()
        {
            if (this.Count() <= 0)
                return PulsePoint.Null;
            return this.points[this.start];
        }

        /// <summary>
        /// 返回当前数组的最后一个元素，数组为空时返回 <see cref="PulsePoint.Null"/>
        /// </summary>
        /// <returns></returns>
        public PulsePoint Last()
        {
            if (this.Count() <= 0)
                return PulsePoint.Null;
            // end points one past the newest point, so the newest sits in the slot before it,
            // wrapping from 0 to 19999.
            return this.points[this._Prev(this.end)];
        }

        /// <summary>
        /// 获取上一个序列
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int _Prev(int id)
        {
            return id == 0 ? PulsePointList.MaxPointCount - 1 : id - 1;
        }

        /// <summary>
        /// 获取下一个序列
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int _Next(int id)
        {
            return id + 1 < PulsePointList.MaxPointCount ? id + 1 : 0;
        }

        /// <summary>
        /// 计算 p1p2 与 p2p3 的夹角正弦值
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        private double _Sin(PulsePoint p1, PulsePoint p2, PulsePoint p3)
        {
            double x12 = p2.Time - p1.Time;
            double x23 = p3.Time - p2.Time;
            double y12 = p2.Freq - p1.Freq;
            double y23 = p3.Freq - p2.Freq;
            // The cross product divided by the product of both segment lengths gives the sine of
            // the turn at p2, with time and frequency mixed as plain numbers. A near-zero length
            // returns 1, so a repeated point is never treated as straight.
            double product = Math.Sqrt(x12 * x12 + y12 * y12) * Math.Sqrt(x23 * x23 + y23 * y23);
            if (Math.Abs(product) > 0.0001)
                return (x12 * y23 - x23 * y12) / product;
            return 1d;
        }

        /// <summary>
        /// 清空此列表，不会释放内核与原有变量
        /// </summary>
        public void Clear()
        {
            this.start = 0; this.end = 0;
        }

        /// <summary>
        /// 将一个元素放置到当前数据的末尾
        /// 同时进行相关检测
        /// </summary>
        /// <param name="point"></param>
        public void AddLast(PulsePoint point)
        {
            // 平整检测，检测末尾是否平整（不新增）
            PulsePoint last = this.Last();          // 最末坐标
            PulsePoint last2 = this.Count() > 1 ? this[this.Count() - 2] : PulsePoint.Null;       // 倒数第二坐标
            // With at least two points, a new point within about 0.57 degrees (sine 0.01) of the
            // last segment's direction replaces the last point, stretching that segment. Example:
            // freq 100 at times 0 and 10, then freq 100 at time 20, gives sine 0, so a steady
            // frequency keeps just two points however many samples arrive.
            if (!last2.Equals(PulsePoint.Null) && !last.Equals(PulsePoint.Null) && Math.Abs(_Sin(last2, last, point)) < 0.01)
            {
                int prev = _Prev(this.end);
                this.points[prev] = point;        // 直接覆盖旧坐标
                return;
            }
            // 直接新增；环满时丢弃最早的点
            if (_Next(this.end) == this.start)
                this.start = _Next(this.start);
            // The check above drops the oldest point when the slot after end is start, keeping one
            // slot free so a full ring never looks empty.
            this.points[this.end] = point;      // 赋值
            this.end = _Next(this.end);         // 修改末尾坐标
        }

        /// <summary>
        /// 将一个元素放置到当前数据的开头
        /// 同时进行相关检测
        /// </summary>
        /// <param name="point"></param>
        public void AddFirst(PulsePoint point)
        {
            // 平整检测
            PulsePoint first = this.First();        // 最开头坐标
            PulsePoint first2 = this.Count() > 1 ? this[1] : PulsePoint.Null;       // 第二坐标
            // Same flatness test as AddLast, mirrored toward the front: the new point replaces the
            // first point when it continues the line through the second and first points.
            if (!first.Equals(PulsePoint.Null) && !first2.Equals(PulsePoint.Null) && Math.Abs(_Sin(first2, first, point)) < 0.01)
            {
                this.points[this.start] = point;
                return;
            }

            this.start = this._Prev(this.start);
            // Stepping start back onto end would make the ring look empty, so the newest point is
            // dropped to keep one slot free.
            if (this.start == this.end)           // 已满时丢弃最末坐标
                this.end = this._Prev(this.end);
            this.points[this.start] = point;      // 赋值
        }

        /// <summary>
        /// 强制移动时间至某个点
        /// </summary>
        /// <param name="newtime"></param>
        public void MoveTime(int newtime)
        {
            // On an empty list First returns Null, whose time int.MinValue is below newtime, and
            // the loop below ends at once because the point is Null.
            PulsePoint point = this.First();
            PulsePoint next = PulsePoint.Null;
            // 首点已不早于新时间时无需丢弃
            if (point.Time >= newtime)
                return;
            while (!point.Equals(PulsePoint.Null))
            {
                // Drops the current first point, then looks at the new first; if the list runs
                // out, every point before newtime is gone and nothing is inserted.
                this.start = this._Next(this.start);
                next = this.First();
                if (!next.Equals(PulsePoint.Null) && next.Time >= newtime)
                {
                    // 线性插值
                    PulsePoint before = new PulsePoint(point.Freq + (int)((double)(next.Freq - point.Freq) * (double)(newtime - point.Time) / (next.Time - point.Time)), newtime);
                    // The boundary point is interpolated on the dropped segment and put back at
                    // the front so the curve still starts exactly at newtime. Example: dropped
                    // (freq 100, time 0), next (freq 300, time 1000), newtime 250 gives freq 100 +
                    // 200 × 250 / 1000 = 150.
                    this.AddFirst(before);
                    break;
                }
                point = next;
            }
        }

        /// <summary>
        /// 从当前对象中查找一个大于或等于指定时间坐标的元素并返回该点及其相对位置
        /// </summary>
        /// <param name="time"></param>
        /// <param name="pos">返回坐标点之间的相对位置，-1 为未找到</param>
        /// <returns></returns>
        public PulsePoint FindMore(int time, ref int pos)
        {
            return this._Find(time, -1, ref pos);
        }

        /// <summary>
        /// 从当前对象中查找一个小于或等于指定时间坐标的元素并返回该点及其相对位置
        /// </summary>
        /// <param name="time"></param>
        /// <param name="pos">返回坐标点之间的相对位置，-1 为未找到</param>
        /// <returns></returns>
        public PulsePoint FindLess(int time, ref int pos)
        {
            return this._Find(time, 1, ref pos);
        }

        /// <summary>
        /// 基于二分法的坐标查找
        /// </summary>
        /// <param name="time"></param>
        /// <param name="compareto"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        private PulsePoint _Find(int time, int compareto, ref int pos)
        {
            int left = 0;
            int right = this.Count() - 1;
            int mid;

            PulsePoint point = PulsePoint.Null;
            while (left <= right)
            {
                // Binary search on time over logical indexes; an exact match returns at once with
                // pos set.
                mid = (left + right) / 2;
                point = this[mid];
                if (point.Time == time)
                {
                    pos = mid;
                    return point;
                }
                else if (point.Time > time)
                    right = mid - 1;
                if (point.Time < time)
                    left = mid + 1;
            }
            // Without an exact match the loop ends with right just below left, right at the last
            // point earlier than time and left at the first later one. Example with times 0, 10,
            // 20 and target 15: left 2, right 1, so FindMore returns index 2 (time 20) and
            // FindLess returns index 1 (time 10).
            if (right >= 0)
            {
                point = this[right];
                pos = right;
                if (point.Time > time && compareto == -1)
                    return point;
            }
            if (left < this.Count())
            {
                point = this[left];
                pos = left;
                if (point.Time < time && compareto == 1)
                    return point;
                if (point.Time > time && compareto == -1)
                    return point;
            }
            if (right >= 0)
            {
                point = this[right];
                pos = right;
                if (point.Time < time && compareto == 1)
                    return point;
            }

            // Reached when no point lies on the requested side, e.g. FindMore with target 25 on
            // the same times; pos is reset to -1 even if a branch above had set it.
            pos = -1;
            return PulsePoint.Null;
        }
    }
}
