/*
 * Maps device addresses from an old prefix and range onto a new prefix and range. Each
 * ValueConvertPoint is an interval of old addresses with a chosen new start. Points are registered
 * in a SortedDictionary whose comparer treats overlapping intervals as equal, so registering a
 * point detects collisions and a one-address probe finds the interval that contains it.
 * ValueConvertRemap.Add creates points, Arrange may move their new starts to fit the new range,
 * and RemapIndex and Remap translate addresses through the points. The subclasses hand out fixed
 * new slots for each counter or timer kind, with a cap per kind, and override Arrange with an
 * empty body so those slots stay put.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolmeLin.Core.Models;

using SolmeLin.Utility;

namespace SolmeLin.Core.Models.Converts
{
    /// <summary>
    /// 这个类表示一个转换点，比如 X3000 变为 X00
    /// </summary>
    public class ValueConvertPoint : IComparable<ValueConvertPoint>, IDisposable
    {
        private ValueConvertRemap parent;/* 所属的实例转换控制器 */
        /// <summary>
        /// Set only when this point was actually registered, so Dispose removes only an entry this
        /// point owns.
        /// </summary>
        private IDictionary<ValueConvertPoint, ValueConvertPoint> colle;/* 所属的集合对象 */
        private int start;/* 起始址 */
        private int end;/* 终止址 */
        /// <summary>
        /// New-address start. The constructors copy it from start; Add or Arrange then place it,
        /// and RemapIndex offsets from it.
        /// </summary>
        private int samstart;

        /// <summary>
        /// 临时构造函数
        /// </summary>
        /// <param name="_oldindex"></param>
        public ValueConvertPoint(int _oldindex)
        {
            // Probe point with no owner or collection. It spans one address, so CompareTo matches
            // whichever registered interval contains it.
            parent = null;
            start = _oldindex;
            end = start;
            samstart = _oldindex;
            colle = null;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_parent">所属的实例转换控制器</param>
        /// <param name="_colle">所属的集合对象</param>
        /// <param name="_start">起始址</param>
        /// <param name="_end">终止址</param>
        /// <param name="_knock">碰撞失败时绑定的转换点</param>
        public ValueConvertPoint(ValueConvertRemap _parent, IDictionary<ValueConvertPoint, ValueConvertPoint> _colle, int _start, int _end, out ValueConvertPoint _knock)
        {
            parent = _parent;
            start = _start;
            end = _end;
            samstart = start;
            _knock = null;
            // TryGetValue goes through CompareTo, so any registered interval overlapping [start,
            // end] is a hit. That point comes back through _knock, and this one stays unregistered
            // with colle null.
            if (_colle != null && !_colle.TryGetValue(this, out _knock))
            {/* 将自己注册在对象集合中 */
                colle = _colle;
                colle.Add(this, this);
            }
        }

        /// <summary>
        /// Removal also matches through CompareTo, so it runs only when colle was set. A point that
        /// lost a collision would otherwise remove the overlapping point that won.
        /// </summary>
        public void Dispose()
        {
            if (colle != null)
            {
                colle.Remove(this);
            }
            DisposeIgnoreColle();
        }

        /// <summary>
        /// Clears parent and colle only; any entry for this point stays in the collection.
        /// </summary>
        public void DisposeIgnoreColle()
        {
            parent = null;
            colle = null;
        }

        /// <summary>
        /// 获取所属的实例转换控制器
        /// </summary>
        public ValueConvertRemap Parent { get { return parent; } }

        /// <summary>
        /// 获取所属的集合对象
        /// </summary>
        public IDictionary<ValueConvertPoint, ValueConvertPoint> Colle { get { return colle; } }

        /// <summary>
        /// 获取起始址
        /// </summary>
        public int Start { get { return start; } }

        /// <summary>
        /// 获取终止址
        /// </summary>
        public int End { get { return end; } }

        public int SamStart { get { return samstart; } set { samstart = value; } }

        /// <summary>
        /// 查询是否包含某个地址
        /// </summary>
        /// <returns>如果落在起始址和终止址之间，返回 true ，否则返回 false</returns>
        public bool Contain(int index)
        {
            // Both ends are inclusive: with start 10 and end 14, addresses 10 and 14 are contained
            // and 15 is not.
            return index >= start && !(index > end);
        }

        /// <summary>
        /// 判断两个对象的值是否相同的实现函数
        /// </summary>
        /// <param name="that">比较值的另一方</param>
        /// <returns></returns>
        public int CompareTo(ValueConvertPoint that)
        {
            // Overlapping intervals compare as 0. For [10,14] against a probe [12,12], 14 < 12 and
            // 10 > 12 are both false, so the result is 0 and both count as one key. The
            // constructor refuses overlaps, so registered keys stay strictly ordered.
            if (end < that.start)
            {
                return -1;
            }
            else if (start > that.end)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Owns one old-to-new mapping: the old prefix and range, the new prefix and range, and the
    /// registered points. Arrange, when called, overwrites the new starts that Add set.
    /// </summary>
    public class ValueConvertRemap
    {
        private string oldbase;/* 老值前缀 */
        private int oldstart;/* 老值起始址 */
        private int oldend;/* 老值终止址 */

        private string sambase;/* 新值前缀 */
        private int samstart;/* 新值起始址 */
        private int samend;/* 新值终止址 */

        /// <summary>
        /// 8 when the new prefix is X or Y, otherwise 10. It is used only to format the output of
        /// Remap.
        /// </summary>
        private int numberbase;/* 数字基数 */

        /// <summary>
        /// Each point is both key and value, ordered by old interval, so Values come out in
        /// ascending old address, which Arrange relies on.
        /// </summary>
        private SortedDictionary<ValueConvertPoint, ValueConvertPoint> pts;/* 转换点集合 */

        public ValueConvertRemap(string _oldbase, int _oldstart, int _oldend, string _sambase, int _samstart, int _samend)
        {
            oldbase = _oldbase;
            oldstart = _oldstart;
            oldend = _oldend;
            sambase = _sambase;
            samstart = _samstart;
            samend = _samend;
            pts = new SortedDictionary<ValueConvertPoint, ValueConvertPoint>();
            // _sambase must not be null here, since Equals is called on it.
            numberbase = (sambase.Equals("X") || sambase.Equals("Y")) ? 8 : 10;
        }

        /// <summary>
        /// 获取或设置 老值前缀
        /// </summary>
        public string OldBase { get { return oldbase; } set { oldbase = value; } }

        /// <summary>
        /// 获取或设置 老值起始址
        /// </summary>
        public int OldStart { get { return oldstart; } set { oldstart = value; } }

        /// <summary>
        /// 获取或设置 老值终止址
        /// </summary>
        public int OldEnd { get { return oldend; } set { oldend = value; } }

        /// <summary>
        /// 获取或设置 新值前缀
        /// </summary>
        public string SamBase { get { return sambase; } set { sambase = value; } }

        /// <summary>
        /// 获取或设置 新值起始址
        /// </summary>
        public int SamStart { get { return samstart; } set { samstart = value; } }

        /// <summary>
        /// 获取或设置 新值终止址
        /// </summary>
        public int SamEnd { get { return samend; } set { samend = value; } }

        /// <summary>
        /// 获取数制规则
        /// </summary>
        public int NumberBase { get { return numberbase; } }

        /// <summary>
        /// 获取转换点集合
        /// </summary>
        public IDictionary<ValueConvertPoint, ValueConvertPoint> Points { get { return pts; } }

        /// <summary>
        /// 添加一个转换点
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="samindex">新值起始址</param>
        /// <param name="count">添加的个数</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint Add(int oldindex, int samindex, int count, out bool issuccess)
        {
            // The point covers oldindex through oldindex + count - 1; for example, oldindex 20 and
            // count 3 give 20..22. The constructor registers it in pts unless it overlaps an
            // existing point.
            ValueConvertPoint knock = null, tmp = new ValueConvertPoint(this, pts, oldindex, oldindex + count - 1, out knock);
            // On success the new point takes samindex. On failure tmp was never registered, and
            // the existing colliding point is returned instead.
            if (issuccess = (knock == null))/* 检查是否添加成功 */
            {/* 新创建一个对象表示本次添加 */
                tmp.SamStart = samindex;
            }
            return knock ?? tmp;
        }

        /// <summary>
        /// 调整算法
        /// </summary>
        public virtual void Arrange()
        {
            // Snapshot in ascending old address. The first pass places each point so its
            // new-address gap from its predecessor equals its old-address gap, using a virtual
            // predecessor at oldstart - 1 and samstart - 1. The first point therefore lands at
            // samstart + (Start - oldstart).
            ValueConvertPoint[] cpts = pts.Values.ToArray();
            for (int i = 0; i < cpts.Length; i++)
            {
                ValueConvertPoint prev = i - 1 >= 0 ? cpts[i - 1] : null;
                ValueConvertPoint cur = cpts[i];
                // The previous point's Start, so gaps are measured start to start.
                int prevOldStart = prev == null ? oldstart - 1 : prev.Start;
                int prevSamStart = prev == null ? samstart - 1 : prev.SamStart;
                int curOldSt = cur.Start;
                // Example with oldstart 0, samstart 0 and points at old 5 and 9: the first gets -1
                // + (5 - -1) = 5, and the second gets 5 + (9 - 5) = 9.
                int offset = prevSamStart + (curOldSt - prevOldStart);
                bool moved = true;
                cur.SamStart = offset;
                // Repeats while some start still changes; once nothing moves the loop stops, and
                // a point that cannot fit may remain beyond SamEnd.
                while (cur.SamStart > samend && moved)
                {
                    moved = false;
                    // Compression over points 0..i. Each new start moves to the midpoint between
                    // its predecessor's already updated start and its own, but never below
                    // samstart and never into the predecessor's span. Since j ends at i, cur
                    // refers to point i again when the while condition is rechecked.
                    for (int j = 0; j <= i; j++)
                    {
                        prev = j - 1 >= 0 ? cpts[j - 1] : null;
                        cur = cpts[j];
                        prevOldStart = prev == null ? oldstart - 1 : prev.Start;
                        prevSamStart = prev == null ? samstart - 1 : prev.SamStart;
                        curOldSt = cur.Start;
                        int curSamSt = cur.SamStart;
                        // Example with samend 7 and the two points above: j = 0 gives max(-1 + 6 /
                        // 2, 0) = 2, and j = 1 gives max(2 + 7 / 2, 0) = 5, which is not below 2 +
                        // 1 for the one-address predecessor. Since 5 <= 7, the loop ends.
                        int medium = Math.Max(prevSamStart + (curSamSt - prevSamStart) / 2, samstart);
                        if (prev != null)
                        {
                            medium = Math.Max(medium, prevSamStart + prev.End - prev.Start + 1);
                        }
                        // Any change counts as movement, which ends the outer loop once the
                        // layout settles.
                        moved |= medium != curSamSt;
                        cur.SamStart = medium;
                    }
                }
            }
        }

        /// <summary>
        /// 尝试转换一个地址
        /// </summary>
        /// <param name="oldindex">老值地址</param>
        /// <returns>如果转换成功，返回新值，否则返回 -1</returns>
        public int RemapIndex(int oldindex)
        {
            // One-address probe. On a hit, TryGetValue replaces it with the registered point whose
            // interval contains oldindex.
            ValueConvertPoint point = new ValueConvertPoint(oldindex);
            if (!pts.TryGetValue(point, out point))
            {
                return -1;
            }
            // The offset inside the interval is kept: a point 10..14 with SamStart 100 maps 12 to
            // 102.
            return point.SamStart + (oldindex - point.Start);
        }

        /// <summary>
        /// 转换一个地址
        /// </summary>
        /// <param name="oldindex"></param>
        /// <returns></returns>
        public string Remap(int oldindex)
        {
            int newindex = RemapIndex(oldindex);
            // A negative result means no point contains the address, and the caller gets null.
            if (newindex < 0)
            {
                return null;
            }
            // The new prefix is followed by the index rendered in the base chosen in the
            // constructor.
            return string.Format("{0}{1}", sambase, ValueConverter.NBase_ToString(newindex, numberbase));
        }
    }

    /// <summary>
    /// 这个类表示一个计数器转换控制器
    /// </summary>
    public class ValueConvertRemapC : ValueConvertRemap
    {
        /// <summary>
        /// Each count grows only on a successful add, so a collision does not use up a slot.
        /// </summary>
        private int ncv16;/* 16位普通计数器个数 */
        private int ncv16h;/* 16位保持计数器个数 */
        private int ncv32;/* 32位普通计数器个数 */
        private int ncv32h;/* 32位保持计数器个数 */

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_oldbase">老值前缀</param>
        /// <param name="_oldstart">老值起始址</param>
        /// <param name="_oldend">老值终止址</param>
        public ValueConvertRemapC(string _oldbase, int _oldstart, int _oldend)
            : base(_oldbase, _oldstart, _oldend, "C", 0, 234)
        {
            // The new range is C0..C234; the Add methods carve it into fixed slots instead of
            // relying on Arrange.
            ncv16 = 0;
            ncv16h = 0;
            ncv32 = 0;
            ncv32h = 0;
        }

        /// <summary>
        /// 添加一个 16位普通计数器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint AddCV16(int oldindex, out bool issuccess)
        {
            // Normal 16-bit counters take slots from 0 upward and share 200 slots with the hold
            // counters, which take slots from 199 downward, so the two runs meet without
            // overlapping. When the cap is reached, the method returns null with issuccess false.
            if (ncv16 + ncv16h >= 200) issuccess = false;
            else if (issuccess = true)
            {
                // If oldindex collides with an existing point, issuccess stays false, that point
                // is returned and the count is not advanced.
                ValueConvertPoint res = Add(oldindex, ncv16, 1, out issuccess);
                if (issuccess)
                {
                    ++ncv16;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// 添加一个 16位保持计数器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint AddCV16H(int oldindex, out bool issuccess)
        {
            // At most 100 hold counters, in slots 199, 198 and down to 100, still within the
            // shared 200.
            if (ncv16h >= 100 || ncv16 + ncv16h >= 200) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 199 - ncv16h, 1, out issuccess);
                if (issuccess)
                {
                    ++ncv16h;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// 添加一个 32位普通计数器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint AddCV32(int oldindex, out bool issuccess)
        {
            // Normal 32-bit counters start at slot 200 and share 35 slots, 200..234, with the hold
            // ones.
            if (ncv32 + ncv32h >= 35) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 200 + ncv32, 1, out issuccess);
                if (issuccess)
                {
                    ++ncv32;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// 添加一个 32位保持计数器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint AddCV32H(int oldindex, out bool issuccess)
        {
            // At most 15 hold counters, in slots 234 down to 220.
            if (ncv32h >= 15 || ncv32 + ncv32h >= 35) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 234 - ncv32h, 1, out issuccess);
                if (issuccess)
                {
                    ++ncv32h;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// Empty so the fixed slots chosen by the Add methods are kept.
        /// </summary>
        public override void Arrange()
        {
        }
    }

    /// <summary>
    /// Counter converter whose new range is C235..C255; the U, UD and AB kinds each get fixed slots
    /// and their own count.
    /// </summary>
    public class ValueConvertRemapHC : ValueConvertRemap
    {
        private int nu;
        private int nud;
        private int nab;

        public ValueConvertRemapHC(string _oldbase, int _oldstart, int _oldend)
            : base(_oldbase, _oldstart, _oldend, "C", 235, 255)
        {
            nu = 0;
            nud = 0;
            nab = 0;
        }

        /// <summary>
        /// Single-address add at a slot the caller chooses; it does not change nu, nud or nab.
        /// </summary>
        public ValueConvertPoint Add(int oldindex, int samindex, out bool issuccess)
        {
            return Add(oldindex, samindex, 1, out issuccess);
        }

        public ValueConvertPoint AddU(int oldindex, out bool issuccess)
        {
            // Up to 4, in slots 235..238.
            if (nu >= 4) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 235 + nu, 1, out issuccess);
                if (issuccess)
                {
                    ++nu;
                }
                return res;
            }
            return null;
        }

        public ValueConvertPoint AddUD(int oldindex, out bool issuccess)
        {
            // Up to 2, in slots 246 and 247.
            if (nud >= 2) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 246 + nud, 1, out issuccess);
                if (issuccess)
                {
                    ++nud;
                }
                return res;
            }
            return null;
        }

        public ValueConvertPoint AddAB(int oldindex, out bool issuccess)
        {
            // Up to 2, in slots 251 and 252.
            if (nab >= 2) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 251 + nab, 1, out issuccess);
                if (issuccess)
                {
                    ++nab;
                }
                return res;
            }
            return null;
        }

        public override void Arrange()
        {
        }
    }

    public class ValueConvertRemapSys : ValueConvertRemap
    {
        public ValueConvertRemapSys(string _oldbase, int _oldstart, int _oldend, string _sambase, int _samstart, int _samend)
            : base(_oldbase, _oldstart, _oldend, _sambase, _samstart, _samend)
        {

        }

        /// <summary>
        /// Empty, so each point keeps the new start that was passed to Add.
        /// </summary>
        public override void Arrange()
        {
        }
    }

    /// <summary>
    /// 这个类表示一个定时器转换控制器
    /// </summary>
    public class ValueConvertRemapT : ValueConvertRemap
    {
        /// <summary>
        /// Slots: 100 ms timers use 0..199, 10 ms timers 200..239 and 1 ms timers 240..255, filling
        /// the new range T0..T255.
        /// </summary>
        private int n1ms;/* 1毫秒定时器个数 */
        private int n10ms;/* 10毫秒定时器个数 */
        private int n100ms;/* 100毫秒定时器个数 */

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_oldbase">老值前缀</param>
        /// <param name="_oldstart">老值起始址</param>
        /// <param name="_oldend">老值终止址</param>
        public ValueConvertRemapT(string _oldbase, int _oldstart, int _oldend)
            : base(_oldbase, _oldstart, _oldend, "T", 0, 255)
        {
            n1ms = 0;
            n10ms = 0;
            n100ms = 0;
        }

        /// <summary>
        /// 添加一个 1毫秒定时器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint Add1ms(int oldindex, out bool issuccess)
        {
            // The check lets n1ms reach 16, so 1 ms timers use slots 240 through 255.
            if (n1ms > 15) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 240 + n1ms, 1, out issuccess);
                if (issuccess)
                {
                    ++n1ms;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// 添加一个 10毫秒定时器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint Add10ms(int oldindex, out bool issuccess)
        {
            // Up to 40, in slots 200..239.
            if (n10ms >= 40) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, 200 + n10ms, 1, out issuccess);
                if (issuccess)
                {
                    ++n10ms;
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// 添加一个 100毫秒定时器
        /// </summary>
        /// <param name="oldindex">老值起始址</param>
        /// <param name="issuccess">操作是否成功</param>
        /// <returns>如果添加成功，则返回新创建的转换点，否则返回添加冲突的转换点。</returns>
        public ValueConvertPoint Add100ms(int oldindex, out bool issuccess)
        {
            // Up to 200, in slots 0..199.
            if (n100ms >= 200) issuccess = false;
            else if (issuccess = true)
            {
                ValueConvertPoint res = Add(oldindex, n100ms, 1, out issuccess);
                if (issuccess)
                {
                    ++n100ms;
                }
                return res;
            }
            return null;
        }

        public override void Arrange()
        {
        }
    }
}
