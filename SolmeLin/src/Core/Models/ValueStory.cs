/*
 * Keeps a time series of samples for one monitored value in a fixed ring buffer and exposes it to
 * a grid plotting panel in three forms: line segments, an interpolated Y-of-X function and, for
 * boolean values, a ruler that summarizes edges in a time window. AddI or AddF append samples, and
 * the indexer maps logical positions (0 = oldest) onto ring slots. ValueStoryLine and
 * ValueStoryBoolRuler read points back through that indexer, so they always see the current window
 * rather than fixed slots. The Store property ties the series to a reference-counted ValueStore,
 * and DataType swaps that store for a sibling of another type and rewrites the buffered points.
 * Save and Load persist only the store's identity, not the samples.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using System.Linq;
using SolmeLin.Shell;
using SolmeLin.Utility;
using SolmeLin.Core.Files;

namespace SolmeLin.Core.Models
{
    #region ValueStory Class

    /// <summary>
    /// The plotted series for one store. end is one past the newest point and start == end means
    /// empty, so at most PointCapacity - 1 points fit. lines[i] is the segment from logical point i
    /// to i + 1; it is created lazily once and then reused.
    /// </summary>
    public class ValueStory : IValueStory, IGridPenningSource, IGridPenningFunctionXY
    {
        #region Context

        /// <summary>
        /// Set by the first Dispose; later calls return early.
        /// </summary>
        private bool isdisposed;

        /// <summary>
        /// Owning model, which supplies the shown-series list (used for color order and the
        /// eight-series limit) and the value lookup used by Load.
        /// </summary>
        private ValueLineModel parent;

        private ValueStore store; // 变量数据来源
        private bool isshowed; // 是否显示曲线

        /// <summary>
        /// A slot holds either an int or a float point, and one series holds only one kind. AddI
        /// and AddF ignore samples when the first stored point is of the other kind.
        /// </summary>
        private IValueStoryPoint[] points;
        private int start; // 起始点，最左点
        private int end; // 终止点，索引为unused

        private ValueStoryLine[] lines;

        /// <summary>
        /// Y extent for the grid. It is widened by every added sample and recomputed from the
        /// buffered points when DataType changes.
        /// </summary>
        private double minvalue;
        private double maxvalue;

        private Mutex ptsmutex;

        /// <summary>
        /// The add methods check against 65535, one less than this, because one slot must stay
        /// empty to tell a full ring from an empty one.
        /// </summary>
        public readonly int PointCapacity = 65536; // 缓存上限
        /// <summary>
        /// When the ring is full, start jumps forward by this many slots, dropping the oldest
        /// points in one step instead of one per new sample.
        /// </summary>
        public readonly int PointRemoveStroke = 1024; // 弃点
        public readonly int DefaultTimeMax = 1000; // 默认时间轴长度

        #endregion

        #region Constructors

        /// <summary>
        /// The arrays are allocated at full capacity up front. Assigning through the Store property
        /// at the end applies the reference counting to _store.
        /// </summary>
        public ValueStory(ValueLineModel _parent, ValueStore _store)
        {
            parent = _parent;

            store = null;

            points = new IValueStoryPoint[PointCapacity]; // 静态分配内存提升性能
            lines = new ValueStoryLine[PointCapacity];

            start = 0;
            end = 0;

            // The first added sample replaces both of these.
            minvalue = Double.MaxValue; // 不参与计算，只是为了一个初始值
            maxvalue = Double.MinValue;

            isshowed = false;

            ptsmutex = new Mutex();

            Store = _store;
        }

        #endregion

        #region IDisposable

        public bool IsDisposed { get { return isdisposed; } }

        /// <summary>
        /// IsShowed is cleared first so the parent drops this series from its shown list, and Store
        /// is cleared so its reference counts are released. The lines loop can stop at the first
        /// null because lines are only ever created in index order from 0.
        /// </summary>
        public void Dispose()
        {
            if (isdisposed) return;
            isdisposed = true;

            ptsmutex?.Dispose();

            IsShowed = false;
            Store = null;

            foreach (var li in lines)
            {
                if (li == null) break;
                li.Dispose();
            }

            points = null;
            lines = null;

            ptsmutex = null;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void InvokePropertyChanged(String propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        #endregion

        #region Properties

        public ValueLineModel Parent { get { return parent; } }

        /// <summary>
        /// The old store loses one reference and one visual reference, and the new store gains
        /// both. If the old store's RefNum reaches zero, it is removed from its parent. Reassigning
        /// the same store returns early, so counts are never incremented twice.
        /// </summary>
        public ValueStore Store
        {
            get
            {
                return store;
            }
            set
            {
                if (store == value) return;

                ValueStore old = store;
                store = null;
                if (old != null)
                {
                    old.RefNum--;
                    old.VisualRefNum--;
                }

                store = value;
                if (store != null)
                {
                    store.RefNum++;
                    store.VisualRefNum++;
                }

                // Checked only after the new store has been attached.
                if (old != null && old.RefNum == 0)
                {
                    old.Parent?.RemoveStore(old);
                }
            }
        }
        IValueStore IValueStory.Store { get { return Store; } }

        /// <summary>
        /// Registers or unregisters this series in the parent's shown list, whose order drives
        /// ColorID and RulerID, then raises change notification. Setting the current value does
        /// nothing, so the series is never added twice.
        /// </summary>
        public bool IsShowed
        {
            get
            {
                return isshowed;
            }
            set
            {
                if (isshowed == value) return;

                isshowed = value;

                if (value)
                {
                    parent.AddShow(this);
                }
                else
                {
                    parent.RemoveShow(this);
                }

                InvokePropertyChanged("IsShowed");
            }
        }
        /// <summary>
        /// A series may be shown if it already is, or if fewer than 8 are shown; this fits the
        /// eight pen slots ColorBrush picks from.
        /// </summary>
        public bool CanShow { get { return isshowed || (parent.ShowedChildren.Count < 8); } }

        public String Name { get { return store.Name; } }

        public ValueModel.Bases Base { get { return store.Base; } }
        public int Offset { get { return store.Offset; } }

        public ValueModel.Bases Intra { get { return store.Intra; } } // 地址类型，如DT区
        public int IntraOffset { get { return store.IntraOffset; } } // 地址偏移
        public int Flag { get { return store.Flag; } } // 附加信息，目前只用在定时器/计数器型，表示是OV还是SV

        /// <summary>
        /// The setter keeps the same address (Intra, IntraOffset, Flag) but moves to a store of the
        /// new type via _FindStore, and the Store setter releases the old store. Points are rebuilt
        /// through ValueConverter only when crossing between INT/UDWord and FLOAT; other changes
        /// keep the raw points and only reinterpret them through GetValueI. Min and max are then
        /// recomputed and the parent is told to reset its entities.
        /// </summary>
        public ValueModel.Types DataType
        {
            get
            {
                return store.Type;
            }
            set
            {
                ValueModel.Types oldtype = store.Type;

                Store = _FindStore(value);

                ValueModel.Types newtype = store.Type;

                minvalue = Double.MaxValue;
                maxvalue = Double.MinValue;

                // Walks the ring in logical order. For example, with start 65530 and end 4 it
                // visits slots 65530 to 65535, then 0 to 3.
                for (int i = start; i != end; i = (i + 1 >= PointCapacity) ? 0 : i + 1)
                {
                    if (_IsInt(oldtype) && _IsFloat(newtype) && points[i] is ValueStoryIntPoint)
                    {
                        var pt = (ValueStoryIntPoint)points[i];
                        var _pt = new ValueStoryFloatPoint(pt.TimeMS, ValueConverter.UIntToFloat((uint)pt.ValueI));
                        points[i] = _pt;
                    }
                    if (_IsFloat(oldtype) && _IsInt(newtype) && points[i] is ValueStoryFloatPoint)
                    {
                        var pt = (ValueStoryFloatPoint)points[i];
                        var _pt = new ValueStoryIntPoint(pt.TimeMS, (int)ValueConverter.FloatToUInt(pt.ValueF));
                        points[i] = _pt;
                    }

                    // Evaluated after conversion and after the store change, so GetValue applies
                    // the new type's rules.
                    minvalue = Math.Min(minvalue, GetValue(points[i]));
                    maxvalue = Math.Max(maxvalue, GetValue(points[i]));
                }

                parent?.InvokeEntityReset();
            }
        }
        /// <summary>
        /// Types offered for switching, all within the current type's group: BOOL alone,
        /// SHORT/WORD/INT16 for any short-group type (including VSHORT and UWord), or
        /// INT/UDWord/FLOAT, which DataType can convert between. Any other type gets an empty list.
        /// </summary>
        public IList<ValueModel.Types> DataTypes
        {
            get
            {
                if (DataType == ValueModel.Types.BOOL) return new ValueModel.Types[1] { ValueModel.Types.BOOL };
                else
                {
                    if (_IsShort(DataType)) return new ValueModel.Types[3] { ValueModel.Types.SHORT, ValueModel.Types.WORD, ValueModel.Types.INT16 };
                    if (_IsInt(DataType) || _IsFloat(DataType)) return new ValueModel.Types[3] { ValueModel.Types.INT, ValueModel.Types.UDWord, ValueModel.Types.FLOAT };

                    return new ValueModel.Types[0];
                }
            }
        }

        public ValueStoryLine[] Lines { get { return lines; } }
        /// <summary>
        /// Handles wrap-around. For example, start 65000 and end 100 give 65536 - 64900 = 636
        /// points.
        /// </summary>
        public int Count { get { return end < start ? points.Length - (start - end) : end - start; } }
        public IValueStoryPoint First { get { return start == end ? null : points[start]; } }
        public IValueStoryPoint Last { get { return Count > 0 ? this[Count - 1] : null; } }
        /// <summary>
        /// Adds start to the logical position and wraps it onto the ring; for example, start 65530
        /// and id 10 give slot 4. There is no check against Count, so callers must keep id below
        /// Count.
        /// </summary>
        public IValueStoryPoint this[int id]
        {
            get
            {
                int index = start + id;
                while (index >= points.Length) index -= points.Length;

                return points[index];
            }
        }

        public double MinValue { get { return minvalue; } }
        public double MaxValue { get { return maxvalue; } }

        /// <summary>
        /// Searches the current store's ValueInfo for a store with the same address and flag and
        /// the requested type, creating and registering one if none exists. A current store is
        /// required, because valueinfo is read from it.
        /// </summary>
        private ValueStore _FindStore(ValueModel.Types newtype)
        {
            var valueinfo = store?.Parent;
            ValueStore newstore = valueinfo.Stores.FirstOrDefault(s => 
                (s.Intra == Intra) && (s.IntraOffset == IntraOffset) && (s.Flag == Flag) && (s.Type == newtype)
            );

            if (newstore == null)
            {
                newstore = new ValueStore(valueinfo, newtype, Intra, IntraOffset, Flag);
                valueinfo.Stores.Add(newstore);
            }

            return newstore;
        }
        /// <summary>
        /// Type groups used by DataTypes, the DataType conversion and value display; FLOAT is the
        /// only float type.
        /// </summary>
        private bool _IsShort(ValueModel.Types type) { return (type == ValueModel.Types.SHORT || type == ValueModel.Types.WORD || type == ValueModel.Types.INT16 || type == ValueModel.Types.VSHORT || type == ValueModel.Types.UWord); }
        public bool IsShort { get { return _IsShort(DataType); } }
        private bool _IsInt(ValueModel.Types type) { return (type == ValueModel.Types.INT || type == ValueModel.Types.UDWord); }
        public bool IsInt  { get { return _IsInt(DataType); } }
        private bool _IsFloat(ValueModel.Types type) { return (type == ValueModel.Types.FLOAT); }
        public bool IsFloat { get { return _IsFloat(DataType); } }
        public bool IsBool { get { return DataType == ValueModel.Types.BOOL; } }

        #endregion

        #region IGridPenningSource

        /// <summary>
        /// The X range spans the first to the last sample but is never shorter than DefaultTimeMax.
        /// For example, samples from 500 to 800 ms give start 500 and length 1000. An empty series
        /// gives 0 and 1000 for X, and 0 and 100 for Y.
        /// </summary>
        double IGridPenningSource.XStart { get { return Count == 0 ? 0 : First.TimeMS; } }
        double IGridPenningSource.XLength { get { return Count == 0 ? DefaultTimeMax : Math.Max(DefaultTimeMax, Last.TimeMS - First.TimeMS); } }

        double IGridPenningSource.YStart { get { return Count == 0 ? 0 : minvalue; } }
        double IGridPenningSource.YLength { get { return Count == 0 ? 100 : maxvalue - minvalue; } }

        string IGridPenningSource.XUnit { get { return "ms"; } }
        string IGridPenningSource.YUnit { get { return String.Empty; } }
        /// <summary>
        /// Paired with XValueBase: 1000 ms per s, 60 s per min, 60 min per h.
        /// </summary>
        IList<string> IGridPenningSource.XUnitEx { get { return new string[3] { "s", "min", "h" }; } }
        IList<int> IGridPenningSource.XValueBase { get { return new int[3] { 1000, 60, 60 }; } }
        IList<string> IGridPenningSource.YUnitEx { get { return new string[0]; } }
        IList<int> IGridPenningSource.YValueBase { get { return new int[0]; } }

        /// <summary>
        /// Relies on sample times increasing along the buffer. The first binary search narrows [l,
        /// r] until its midpoint falls inside the rect's X span or l and r are adjacent. The next
        /// two searches within that range bracket rect.Left (ll) and rect.Right (rr). Segments ll
        /// through rr - 1 are then yielded only if their bounding box meets the rect. With fewer
        /// than two points, r is below 1 and nothing is yielded.
        /// </summary>
        IEnumerable<IGridPenningEntity> IGridPenningSource.GetEntities(Rect rect)
        {
            // 简化算法 O(n) -> O(log n) (n是显示的线条的条数)
            // 由于时间轴特性believe X序列严格递增

            int l = 0;
            int r = Count - 1;

            while (r - l > 1)
            {
                int m = (l + r) >> 1;
                IValueStoryPoint point = this[m];

                if (point.TimeMS < rect.Left) l = m;
                else if (point.TimeMS > rect.Right) r = m;
                else break;
            }

            // 左边找第一个X小于窗口左侧的点
            int ll = l;
            int lr = r;
            while (lr - ll > 1)
            {
                int m = (ll + lr) >> 1;

                if (this[m].TimeMS > rect.Left) lr = m;
                else ll = m;
            }

            // 右边找第一个X大于窗口右侧的点
            int rl = ll;
            int rr = r;
            while (rr - rl > 1)
            {
                int m = (rl + rr) >> 1;

                if (this[m].TimeMS < rect.Right) rl = m;
                else rr = m;
            }

            for (int i = ll; i < rr; ++i)
            {
                // 确认线条真的有可能在rect内

                double xmin = Math.Min(lines[i].Start.X, lines[i].End.X);
                double xmax = Math.Max(lines[i].Start.X, lines[i].End.X);

                double ymin = Math.Min(lines[i].Start.Y, lines[i].End.Y);
                double ymax = Math.Max(lines[i].Start.Y, lines[i].End.Y);

                // Skips a segment whose bounding box lies wholly beyond one side of the rect.
                if (xmin > rect.Right || xmax < rect.Left || ymin > rect.Bottom || ymax < rect.Top) continue;

                yield return lines[i];
            }
        }

        /// <summary>
        /// Returns the newest sample as (time, value), or the origin when empty. Non-float types
        /// use the raw ValueI without GetValueI's type interpretation.
        /// </summary>
        Point IGridPenningSource.GetRightsidePoint()
        {
            if (this.Last == null) return new Point(0, 0);

            if (this._IsFloat(this.DataType)) return new Point(this.Last.TimeMS, this.Last.ValueD);
            else return new Point(this.Last.TimeMS, this.Last.ValueI);
        }

        /// <summary>
        /// Position in the parent's shown list, or 0 when hidden. The color therefore follows show
        /// order and can shift when an earlier shown series is removed.
        /// </summary>
        public int ColorID { get { return isshowed == false ? 0 : parent.ShowedChildren.IndexOf(this); } }
        public Brush ColorBrush
        {
            get
            {
                // The pen entry is a packed 32-bit color with alpha in the top byte, then red,
                // green and blue; & 7 wraps the ID onto eight pens.
                var color = GridPenningPanel.RGBA_Pens[ColorID & 7];
                byte a = (byte)((color >> 24) & 0xFF);
                byte r = (byte)((color >> 16) & 0xFF);
                byte g = (byte)((color >> 8) & 0xFF);
                byte b = (byte)((color >> 0) & 0xFF);

                return new SolidColorBrush(new Color() { A = a, R = r, G = g, B = b });
            }
        }

        #endregion

        #region IGridPenningFunctionXY

        /// <summary>
        /// The same span as the source X range but without the minimum length; an empty series
        /// gives 0 to 1000.
        /// </summary>
        double IGridPenningFunctionXY.XMin { get { return Count == 0 ? 0 : First.TimeMS; } }
        double IGridPenningFunctionXY.XMax { get { return Count == 0 ? 1000 : Last.TimeMS; } }

        // 针对连续的查找
        private int ccid = -1;
        /// <summary>
        /// Cursor positions remembered between lookups, so calls with nearby X values (as when
        /// scanning across the plot) start next to the answer instead of searching from scratch.
        /// ccid serves the plain GetY; ccids holds one cursor per channel 0 to 3.
        /// </summary>
        private int[] ccids = new int[] { -1, -1, -1, -1 };

        /// <summary>
        /// Any invalid cursor becomes the newest point. The cursor is then walked left while the
        /// previous point lies after x and right while the next point lies before x, and the
        /// segment holding x on either side is evaluated. Returns false, leaving y untouched, for
        /// an empty series or when x is outside the first-to-last sample time.
        /// </summary>
        protected bool _GetY(double x, ref double y, ref int _ccid)
        {
            if (Count == 0) return false;

            // 先对点进行定位

            while (!(_ccid >= 0 && _ccid < Count)) _ccid = Count - 1;
            while (_ccid > 0 && this[_ccid - 1].TimeMS > x) _ccid--;
            while (_ccid + 1 < Count && this[_ccid + 1].TimeMS < x) _ccid++;

            IValueStoryPoint p1 = _ccid > 0 ? this[_ccid - 1] : null;
            IValueStoryPoint p2 = this[_ccid];
            IValueStoryPoint p3 = _ccid + 1 < Count ? this[_ccid + 1] : null;

            if (_ccid > 0 && p1.TimeMS <= x && p2.TimeMS >= x) y = _GetY(x, p1, p2);
            else if (_ccid + 1 < Count && p2.TimeMS <= x && p3.TimeMS >= x) y = _GetY(x, p2, p3);
            else return false;

            return true;
        }

        /// <summary>
        /// Any exception during lookup is reported as false.
        /// </summary>
        bool IGridPenningFunctionXY.GetY(double x, ref double y)
        {
            try
            {
                return _GetY(x, ref y, ref ccid);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A channel outside 0 to 3 makes the ccids access throw, which the catch turns into false.
        /// </summary>
        bool IGridPenningFunctionXY.GetY(double x, ref double y, int channel)
        {
            try
            {
                return _GetY(x, ref y, ref ccids[channel]);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Shares the plain GetY cursor; the channel overload below uses that channel's cursor.
        /// </summary>
        bool IGridPenningFunctionXY.GetYString(double x, ref string y)
        {
            double yy = 0;
            if (((IGridPenningFunctionXY)this).GetY(x, ref yy) == false) return false;

            y = _GetYString(yy);

            return true;
        }
        bool IGridPenningFunctionXY.GetYString(double x, ref string y, int channel)
        {
            double yy = 0;
            if (((IGridPenningFunctionXY)this).GetY(x, ref yy, channel) == false) return false;

            y = _GetYString(yy);

            return true;
        }

        /// <summary>
        /// Interpolates linearly only for FLOAT; other types hold the earlier sample's value, which
        /// draws steps. For example, (100 ms, 2.0) and (200 ms, 4.0) at x = 150 give 3.0. Equal
        /// times return y1, avoiding a division by zero.
        /// </summary>
        protected double _GetY(double x, IValueStoryPoint lastp, IValueStoryPoint nextp)
        {
            double y1 = GetValue(lastp);
            double y2 = GetValue(nextp);

            if (lastp.TimeMS == nextp.TimeMS) return y1;

            if (IsFloat) return y1 + (y2 - y1) * (x - lastp.TimeMS) / (nextp.TimeMS - lastp.TimeMS);
            else return y1;
        }

        /// <summary>
        /// BOOL shows ON for any positive value, and the listed integer types are cast to their own
        /// width. FLOAT, and every type without its own case, prints four decimal places.
        /// </summary>
        protected string _GetYString(double y)
        {
            switch(DataType)
            {
                case ValueModel.Types.BOOL: return !(y > 0) ? "OFF" : "ON";
                case ValueModel.Types.SHORT: return String.Format("{0}", (Int16)y);
                case ValueModel.Types.WORD: return String.Format("{0}", (UInt16)y);

                case ValueModel.Types.INT: return String.Format("{0}", (Int32)y);
                case ValueModel.Types.UDWord: return String.Format("{0}", (UInt32)y);

                // 浮点不要把不显示的位都输出...
                case ValueModel.Types.FLOAT: return String.Format("{0:f4}", y);

                // 不认识的类型
                default: return String.Format("{0:f4}", y);
            }
            
        }

        #endregion

        #region Operator

        /// <summary>
        /// Empties the series by resetting both indices. The arrays and the created line objects
        /// stay and are reused as new points arrive.
        /// </summary>
        public void Clear()
        {
            start = 0;
            end = 0;
        }

        /// <summary>
        /// Ignored when the series already holds float points. Otherwise the sample is appended (or
        /// merged into a flat run), min/max are widened through GetValueI, and the segment ending
        /// at the new point is created if missing.
        /// </summary>
        public void AddI(int _timems, int _value)
        {
            if (Count == 0 || First is ValueStoryIntPoint)
            {
                if (Count >= 65535)
                {
                    start += PointRemoveStroke;
                    while (start >= points.Length) start -= points.Length;
                }

                // Flat-run compaction, comparing raw ValueI. When the two newest values equal the
                // new one, the newest point is overwritten with the new time instead of appending,
                // so a flat run keeps only its first and last sample. For example, 5@0, 5@10, then
                // 5@20 leaves 5@0, 5@20.
                if (Count > 1 && this[Count - 2].ValueI == this[Count - 1].ValueI && this[Count - 1].ValueI == _value)
                {
                    // The slot just before end, wrapping to the last slot when end is 0.
                    points[((end > 0) ? (end - 1) : (points.Length - 1))] = new ValueStoryIntPoint(_timems, _value);
                }
                else
                {
                    points[end++] = new ValueStoryIntPoint(_timems, _value);
                }

                while (end >= points.Length) end -= points.Length;

                minvalue = Math.Min(minvalue, GetValueI(_value));
                maxvalue = Math.Max(maxvalue, GetValueI(_value));

                // lines is indexed logically, so Count - 2 is the segment ending at the newest
                // point. After a drop or an overwrite, an existing object at that index is kept,
                // because it reads its points through the indexer.
                if (Count > 1 && lines[Count - 2] == null)
                {
                    lines[Count - 2] = new ValueStoryLine(this, Count - 2);
                }
            }
        }

        /// <summary>
        /// Works like AddI for float samples but without flat-run compaction; ignored when the
        /// series holds integer points.
        /// </summary>
        public void AddF(int _timems, float _value)
        {
            if (Count == 0 || First is ValueStoryFloatPoint)
            {
                if (Count >= 65535)
                {
                    start += PointRemoveStroke;
                    while (start >= points.Length) start -= points.Length;
                }

                points[end++] = new ValueStoryFloatPoint(_timems, _value);
                while (end >= points.Length) end -= points.Length;

                minvalue = Math.Min(minvalue, _value);
                maxvalue = Math.Max(maxvalue, _value);

                if (Count > 1 && lines[Count - 2] == null)
                {
                    lines[Count - 2] = new ValueStoryLine(this, Count - 2);
                }
            }
        }

        /// <summary>
        /// Integer points are interpreted per the current DataType, while float points use their
        /// value directly.
        /// </summary>
        protected double GetValue(IValueStoryPoint point)
        {
            if (point is ValueStoryIntPoint) return GetValueI(point.ValueI);
            else return point.ValueD;
        }
        /// <summary>
        /// Reinterprets a raw stored integer per DataType. SHORT keeps the low 16 bits signed
        /// (65535 becomes -1), WORD and VSHORT keep them unsigned (-1 becomes 65535), and UDWord is
        /// unsigned 32-bit (-1 becomes 4294967295). INT16 and DUINT go through ValueConverter, and
        /// all other types, BOOL included, pass the value unchanged.
        /// </summary>
        protected double GetValueI(int value)
        {
            switch (DataType)
            {
                case ValueModel.Types.SHORT: return (Int16)value;
                case ValueModel.Types.WORD: return (UInt16)value;
                case ValueModel.Types.VSHORT: return (UInt16)value;

                case ValueModel.Types.INT: return (Int32)value;
                case ValueModel.Types.UDWord: return (UInt32)value;

                case ValueModel.Types.INT16: return ValueConverter.ToUINT16((UInt16)value);
                case ValueModel.Types.DUINT: return ValueConverter.ToUINT32((UInt32)value);

                default: return value;
            }
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Writes the store's type, address, flag and ValueInfo name into the header; the samples
        /// themselves are not written. IntraOffset and Flag are cast to Int16 here.
        /// </summary>
        public void Save(ValueStoryHeader header)
        {
            header.bDataType = (Byte)DataType;
            header.bIntraType = (Byte)Intra;

            header.wIntraOffset = (Int16)IntraOffset;
            header.wFlag = (Int16)Flag;

            // 保存软元件名（不带间接寻址），读取时按它找回软元件
            FileFormat.AllocHeaderString(header, 0, store.Parent.Name);
        }

        /// <summary>
        /// Inverse of Save. It rebuilds the address from the header, finds the ValueInfo by name
        /// through the parent's ValueManager and takes the store the parent supplies, which the
        /// Store setter then reference-counts.
        /// </summary>
        public void Load(ValueStoryHeader header)
        {
            ValueModel.Types type = (ValueModel.Types)header.bDataType;
            ValueModel.Bases intra = (ValueModel.Bases)header.bIntraType;
            int intraoffset = header.wIntraOffset;
            int flag = header.wFlag;

            string name = FileFormat.GetString(header.spName);
            ValueInfo info = parent?.ValueManager[name];

            Store = parent.AllocValueStore(info, type, intra, intraoffset, flag);
        }

        #endregion
    }

    #endregion

    #region ValueStoryPoint Struct

    /// <summary>
    /// Immutable integer sample holding a time in ms and a raw value. ValueD widens the value as
    /// is; type interpretation is added only by GetValueI.
    /// </summary>
    public struct ValueStoryIntPoint : IValueStoryPoint
    {
        private int timems;
        private int value;

        public bool IsInt { get { return true; } }
        public bool IsFloat { get { return false; } }

        public int TimeMS { get { return timems; } }
        public int ValueI { get { return value; } }
        public double ValueD { get { return value; } }

        public ValueStoryIntPoint(int _timems, int _value)
        {
            timems = _timems;
            value = _value;
        }
    }
    /// <summary>
    /// Immutable float sample. ValueI truncates toward zero, so 2.7f gives 2 and -2.7f gives -2.
    /// </summary>
    public struct ValueStoryFloatPoint : IValueStoryPoint
    {
        private int timems;
        private float value;

        public bool IsInt { get { return false; } }
        public bool IsFloat { get { return true; } }

        public int TimeMS { get { return timems; } }
        public float ValueF { get { return value; } }
        public double ValueD { get { return value; } }
        public int ValueI { get { return (int)value; } }

        public ValueStoryFloatPoint(int _timems, float _value)
        {
            timems = _timems;
            value = _value;
        }
    }

    #endregion

    #region ValueStoryLine Class

    /// <summary>
    /// Segment from logical point ID to ID + 1 of its series. Endpoints are read on each access, so
    /// after the ring drops old points the same object describes whatever segment now sits at that
    /// position.
    /// </summary>
    public class ValueStoryLine : IGridPenningLine
    {
        #region Context

        private bool isdisposed;

        private ValueStory parent;
        private int id;

        #endregion

        #region Constructors

        public ValueStoryLine(ValueStory _parent, int _id)
        {
            parent = _parent;
            id = _id;
        }

        #endregion

        #region IDisposable

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            if (isdisposed) return;
            isdisposed = true;

            parent = null;
        }

        #endregion

        #region Properties
        public ValueStory Parent { get { return parent; } }
        public int ID { get { return id; } }

        public bool IsReal { get { return true; } }
        public int ColorID { get { return parent.ColorID; } }
        /// <summary>
        /// Converts like GetValueI for the listed integer types, but always starts from pt.ValueI.
        /// For FLOAT it falls to the default and keeps the fraction via ValueD.
        /// </summary>
        private double _GetValue(IValueStoryPoint pt)
        {
            switch (parent.DataType)
            {
                case ValueModel.Types.SHORT: return (Int16)pt.ValueI;
                case ValueModel.Types.WORD: return (UInt16)pt.ValueI;

                case ValueModel.Types.INT: return (Int32)pt.ValueI;
                case ValueModel.Types.UDWord: return (UInt32)pt.ValueI;

                case ValueModel.Types.INT16: return ValueConverter.ToUINT16((UInt16)pt.ValueI);
                case ValueModel.Types.DUINT: return ValueConverter.ToUINT32((UInt32)pt.ValueI);

                default: return pt.ValueD;
            }
        }
        /// <summary>
        /// ID + 1 must be below the series Count whenever these are read.
        /// </summary>
        public Point Start { get { return new Point(parent[id].TimeMS, _GetValue(parent[id])); } }
        public Point End { get { return new Point(parent[id + 1].TimeMS, _GetValue(parent[id + 1])); } }

        #endregion
    }

    /// <summary>
    /// Boolean view of a series for the panel's ruler rows: Y is on when the value is positive, and
    /// GetMsg classifies a time window. It keeps its own cursor, separate from the series' lookup
    /// cursors.
    /// </summary>
    public class ValueStoryBoolRuler : IGridPenningBoolRuler
    {
        #region Context

        private ValueStory parent;
        private int ccid = -1;

        #endregion

        #region Constructors

        public ValueStoryBoolRuler(ValueStory _parent)
        {
            parent = _parent;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            parent = null;
        }

        #endregion

        #region Properties
        public ValueStory Parent { get { return parent; } }

        public string Name { get { return parent.Name; } }
        /// <summary>
        /// Rank of this series among the shown boolean series, in shown order, or -1 if the series
        /// is not shown or not boolean. For example, a shown list of bool A, int B, bool C gives C
        /// the ID 1.
        /// </summary>
        public int RulerID
        {
            get
            {
                int ruler = 0;

                foreach (ValueStory valustory in parent.Parent.ShowedChildren)
                {
                    if (valustory.IsBool)
                    {
                        if (valustory == parent) return ruler;
                        ruler++;
                    }
                }

                return -1;
            }
        } // 所有Valuestory里，bool类型的列表

        public double XMin { get { return ((IGridPenningFunctionXY)parent).XMin; } }
        public double XMax { get { return ((IGridPenningFunctionXY)parent).XMax; } }

        public int ColorID { get { return parent.ColorID; } }

        /// <summary>
        /// y is left unchanged when the lookup fails.
        /// </summary>
        public bool GetY(double x, ref bool y)
        {
            double yy = 0;
            var r = ((IGridPenningFunctionXY)parent).GetY(x, ref yy);
            if (r) y = (yy > 0);

            return r;
        }
        public bool GetY(double x, ref bool y, int channel)
        {
            double yy = 0;
            var r = ((IGridPenningFunctionXY)parent).GetY(x, ref yy, channel);
            if (r) y = (yy > 0);

            return r;
        }

        /// <summary>
        /// Returns false for an empty series or a window entirely outside the sample times.
        /// Otherwise it moves the cursor into or beside [x1, x2], widens lc left to a point not
        /// after x1 and rc right to a point not before x2 (or to the ends), and counts changes
        /// between consecutive points from lc up to rc - 1. sp becomes the time of the last change,
        /// clamped into the window; with no change, the incoming sp is only clamped.
        /// </summary>
        public bool GetMsg(double x1, double x2, ref GridPenningBoolRangeResults result, ref double sp)
        {
            if (parent.Count == 0 || x1 > XMax || x2 < XMin) return false;

            while (!(ccid >= 0 && ccid < parent.Count)) ccid = parent.Count - 1;
            while (ccid > 0 && parent[ccid - 1].TimeMS > x2) ccid--;
            while (ccid + 1 < parent.Count && parent[ccid + 1].TimeMS < x1) ccid++;
            // Prefers a neighbor that lies inside the window, so the zero-change case reads its
            // state from there.
            if (ccid > 0 && parent[ccid - 1].TimeMS >= x1 && parent[ccid - 1].TimeMS <= x2) ccid--;
            if (ccid + 1 < parent.Count && parent[ccid + 1].TimeMS >= x1 && parent[ccid + 1].TimeMS <= x2) ccid++;


            int lc = ccid;
            int rc = ccid;

            while (lc > 0 && parent[lc].TimeMS > x1) lc--;
            while (rc < parent.Count - 1 && parent[rc].TimeMS < x2) rc++;

            // 顺带统计

            bool pos = false, neg = false;
            int changec = 0;
            // Each pass compares point i - 1 with point i. A change from zero to nonzero sets neg;
            // a change from nonzero to zero sets pos.
            for (int i = lc + 1; i < rc; ++i)
            {
                int lastv = parent[i - 1].ValueI;
                int nextv = parent[i].ValueI;

                if (lastv != nextv)
                {
                    changec++;
                    sp = parent[i].TimeMS;
                }

                if (lastv != 0 && nextv == 0) pos = true;
                if (lastv == 0 && nextv != 0) neg = true;
            }

            // A single nonzero-to-zero edge gives NEG, a single zero-to-nonzero edge gives POS,
            // and two or more changes give MIXED. For example, samples 0@0, 1@10, 1@20, 1@30 with
            // window [5, 25] and a fresh cursor give lc 0 and rc 3, and one change at 10, so the
            // result is POS and sp is 10.
            switch(changec)
            {
                case 0: result = parent[ccid].ValueI == 0 ? GridPenningBoolRangeResults.OFF : GridPenningBoolRangeResults.ON; break;
                case 1: if (pos) result = GridPenningBoolRangeResults.NEG; if (neg) result = GridPenningBoolRangeResults.POS; break;
                default: result = GridPenningBoolRangeResults.MIXED; break;
            }

            sp = Math.Min(Math.Max(sp, x1), x2);

            return true;
        }

        #endregion
    }

    #endregion
}
