/*
 * Holds a set of value stories and exposes a shown subset of them as a grid-plot source whose X
 * axis is in milliseconds. Stories are added from dialog results through ValueStores shared on the
 * ValueManager's ValueInfo entries, and they are kept unique by name. AddShow and RemoveShow pick
 * which stories are plotted, re-notify the stories and raise a Reset event. Recording is
 * WriteInit, then repeated WriteNext calls that each append one sample per story and post
 * throttled redraw and resize events to the view's dispatcher, then WriteTerminate. The plot
 * extents are recomputed from the shown stories on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using SolmeLin.Shell;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Models;
using SolmeLin.Shell.Windows;
using SolmeLin.Core.Files;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 值线
    /// </summary>
    public class ValueLineModel : IValueLineModel, IGridPenningSourceEX
    {
        #region 成员变量
        /// <summary>
        /// Set at the start of Dispose so a second call returns at once. After disposal the
        /// collections are null, so most members throw NullReferenceException.
        /// </summary>
        private bool isdisposed;
        /// <summary>
        /// 父对象，通常为项目
        /// </summary>
        private ProjectModel parent;
        /// <summary>
        /// 子值线故事
        /// </summary>
        private ObservableCollection<ValueStory> children;
        /// <summary>
        /// Name-keyed index of children, used to reject duplicate stories. Add, Remove, Load and
        /// Dispose keep it in step with children.
        /// </summary>
        private Dictionary<string, ValueStory> childdict;
        /// <summary>
        /// Stories currently plotted. Every grid extent, the Y label format and GetEntities are
        /// computed from this list only.
        /// </summary>
        private List<ValueStory> showedchildren;
        private IViewModel view; // 视图类型不出现在字段上，无WPF时也能加载本类
        /// <summary>
        /// Tick count taken by WriteInit; all sample X values are milliseconds measured from it.
        /// </summary>
        private int starttime;
        /// <summary>
        /// Tick count of the latest WriteNext. WriteTerminate resets it to starttime, so ScanX
        /// drops back to 0.
        /// </summary>
        private int currenttime;
        /// <summary>
        /// Milliseconds accumulated since the last redraw was posted; WriteNext resets it after
        /// passing 100.
        /// </summary>
        private int waittime;
        #endregion

        public ValueLineModel(ProjectModel _parent)
        {
            parent = _parent;
            children = new ObservableCollection<ValueStory>();
            showedchildren = new List<ValueStory>();
            childdict = new Dictionary<string, ValueStory>();
            currenttime = 0;
            waittime = 0;
        }

        #region 释放资源，继承IDisposable
        /// <summary>
        /// 对象是否已经销毁，只读
        /// </summary>
        public bool IsDisposed
        {
            get { return isdisposed; }
        }

        /// <summary>
        /// 释放资源，实现Dispose方法
        /// </summary>
        public void Dispose()
        {
            // 若已经释放，就直接退出
            if (isdisposed)
                return;
            isdisposed = true;

            // 释放代码
            foreach (var c in children)
                c?.Dispose();
            children.Clear();
            childdict.Clear();
            // 置空
            parent = null;
            children = null;
            childdict = null;
            showedchildren = null;
        }
        #endregion

        #region 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
        #endregion

        #region 公共属性
        public ProjectModel Parent { get { return parent; } }
        IModel IModel.Parent { get { return Parent; } }
        /// <summary>
        /// Returns null once Dispose has cleared parent.
        /// </summary>
        public ValueManager ValueManager { get { return parent?.ValueManager; } }
        public IList<ValueStory> Children { get { return children; } }
        public IList<ValueStory> ShowedChildren { get { return showedchildren; } }
        /// <summary>
        /// A List allows duplicates, so adding a story twice lists it twice, and RemoveShow then
        /// removes only one occurrence.
        /// </summary>
        public void AddShow(ValueStory child)
        {
            showedchildren.Add(child);
            foreach (var sc in showedchildren)
            {
                // Every shown story is re-notified, not only the new one, because the set of shown
                // stories has changed.
                sc.InvokePropertyChanged("ColorBrush");
            }
            foreach (var c in children)
                c.InvokePropertyChanged("CanShow");
            IGridPenningSource _this = this;
            // A Reset covering the full recomputed extent with no entities tells the listener to
            // redraw everything from GetEntities.
            EntityChanged?.Invoke(this, new GridPenningEntityChangedEventArgs(new Rect(_this.XStart, _this.YStart, _this.XLength, _this.YLength), new IGridPenningEntity[0], GridPenningEntityChangedAction.Reset));
        }
        public void RemoveShow(ValueStory child)
        {
            // Mirrors AddShow: the same notifications and full Reset follow the removal.
            showedchildren.Remove(child);
            foreach (var sc in showedchildren)
            {
                sc.InvokePropertyChanged("ColorBrush");
            }
            foreach (var c in children)
                c.InvokePropertyChanged("CanShow");
            IGridPenningSource _this = this;
            EntityChanged?.Invoke(this, new GridPenningEntityChangedEventArgs(new Rect(_this.XStart, _this.YStart, _this.XLength, _this.YLength), new IGridPenningEntity[0], GridPenningEntityChangedAction.Reset));
        }
        /// <summary>
        /// 获取或设置视图
        /// </summary>
        public ValueLineWindow View
        {
            get { return (ValueLineWindow)view; }
            set
            {
                // The early return, and clearing the field before touching Core, stop the two
                // objects from looping if the view's Core setter assigns View back.
                if (view == value)
                    return;
                var _view = view;
                view = null;
                if (_view != null)
                {
                    if (_view.Core != null)
                        _view.Core = null;
                }
                view = value;
                if (view != null)
                {
                    if (view.Core != this)
                        view.Core = this;
                }
            }
        }
        /// <summary>
        /// Casting through ValueLineWindow means assigning any other IViewModel throws
        /// InvalidCastException.
        /// </summary>
        IViewModel IModel.View { get { return View; } set { View = (ValueLineWindow)value; } }
        public int StartTime { get { return starttime; } }
        public int CurrentTime { get { return currenttime; } }
        #endregion

        #region 抛出事件
        double IGridPenningSource.XStart
        {
            get
            {
                // An empty shown list gives X origin 0.
                if (showedchildren.Count() == 0)
                    return 0;
                double result = 0;
                try
                {
                    result = ShowedChildren.Cast<IGridPenningSource>().Min(sc => sc.XStart);
                }
                catch (Exception)
                {
                    // Falls back to 0 if a shown story cannot be cast to IGridPenningSource.
                    return 0;
                }
                // Snaps down to a multiple of 30000 ms. For example, a minimum start of 45000
                // gives (uint)1.5 = 1, so the result is 30000.
                return (uint)(result / 30000) * 30000;
            }
        }
        double IGridPenningSource.XLength
        {
            get
            {
                // Defaults to a 1000 ms span when nothing is shown, or 5000 if a shown story
                // cannot be cast.
                if (showedchildren.Count() == 0)
                    return 1000;
                double result = 0;
                try
                {
                    result = showedchildren.Cast<IGridPenningSource>().Max(sc => (sc.XStart + sc.XLength));
                }
                catch (Exception)
                {
                    return 5000;
                }
                // Rounds the span from XStart up to whole 30000 ms blocks plus one spare. For
                // example, with a latest end of 95000 and XStart 30000: 65000/30000 truncates to
                // 2, plus 1 gives 90000.
                return ((uint)(Math.Max(0, result - ((IGridPenningSource)this).XStart) / 30000) + 1) * 30000;
            }
        }
        bool IGridPenningSourceEX.IsScanXEnabled
        {
            get { return true; }
        }
        bool IGridPenningSourceEX.IsScanYEnabled
        {
            get { return false; }
        }
        double IGridPenningSourceEX.ScanX
        {
            // Milliseconds since WriteInit at the latest WriteNext, and 0 after WriteTerminate.
            get { return currenttime - starttime; }
        }
        double IGridPenningSourceEX.ScanY
        {
            get { return 0; }
        }
        double IGridPenningSource.YStart
        {
            get
            {
                if (showedchildren.Count() == 0)
                    return 0;
                // Smallest Y start over the shown stories. The float branch runs when any shown
                // story is float, not only the first.
                double result = showedchildren.Min(sc => ((IGridPenningSource)sc).YStart);
                // ------------------------------------------
                // 根据第一个值域的类型确定值是否为浮点数
                if (showedchildren.FirstOrDefault(sc => sc.IsFloat) != null)
                {
                    result = Math.Min(result, 0);
                    // Clamps to at most 0, then sets the low 52 bits of the Int64 form before
                    // converting back.
                    result = ValueConverter.Int64ToDouble(ValueConverter.DoubleToInt64(result) | 0X000FFFFFFFFFFFFF);
                }
                else if (result < 0)
                {
                    // Widens a negative minimum to the all-ones mask at its highest set bit. For
                    // example, -5 (binary 101, top bit 2) becomes -(2^3-1) = -7, while -1 stays -1
                    // because the loop stops at offset 0.
                    int _value = (int)(-result);
                    int _offset = 31;
                    while (_offset > 0 && ((_value >> _offset) & 0X1) == 0)
                        --_offset;
                    // 只要数据区不全为0才需要处理
                    if (_offset > 0)
                    {
                        // Offset 31 would overflow the shift, so int.MaxValue is used instead.
                        _value = (_offset == 31) ? int.MaxValue : ((1 << (_offset + 1)) - 1);
                    }
                    result = -_value;
                }
                else result = 0;
                // ------------------------------------------
                return result;
            }
        }
        double IGridPenningSource.YLength
        {
            get
            {
                if (showedchildren.Count() == 0)
                    return 100;
                // Largest Y end over the shown stories, rounded up the same way YStart rounds
                // down.
                double ymax = showedchildren.Cast<IGridPenningSource>().Max(sc => sc.YStart + sc.YLength);
                // ------------------------------------------
                // 根据第一个值域的类型确定值是否为浮点数
                if (showedchildren.FirstOrDefault(sc => sc.IsFloat) != null)
                {
                    ymax = Math.Max(ymax, 0);
                    ymax = ValueConverter.Int64ToDouble(ValueConverter.DoubleToInt64(ymax) | 0X000FFFFFFFFFFFFF);
                }
                else if (ymax > 0)
                {
                    // For example, 200 (top bit 7) becomes 255, and 1 stays 1 because its only set
                    // bit is at offset 0. Offset 31 gives uint.MaxValue.
                    uint _uiCurrentValue = (uint)ymax;
                    int _iCurrentOffset = 31;
                    while (_iCurrentOffset > 0 && ((_uiCurrentValue >> _iCurrentOffset) & 0X1) == 0)
                        --_iCurrentOffset;
                    // 只要数据区不全为0才需要处理
                    if (_iCurrentOffset > 0)
                    {
                        _uiCurrentValue = (uint)((_iCurrentOffset == 31) ? -1 : (1 << (_iCurrentOffset + 1)) - 1);
                    }
                    ymax = _uiCurrentValue;
                }
                else ymax = 0;
                // YStart is at most 0 and ymax is at least 0, so they can only be equal when both
                // are 0. That case is given a span of 100.
                double ymin = ((IGridPenningSource)this).YStart;
                if (ymin == ymax)
                    ymax = 100;
                // ------------------------------------------
                return ymax - ymin;
            }
        }
        string IGridPenningSource.XUnit { get { return "ms"; } }
        string IGridPenningSource.YUnit { get { return string.Empty; } }
        /// <summary>
        /// Paired with XValueBase element by element: 1000 ms make a second, 60 s a minute and 60
        /// min an hour.
        /// </summary>
        IList<string> IGridPenningSource.XUnitEx { get { return new string[] { "s", "min", "h" }; } }
        IList<int> IGridPenningSource.XValueBase { get { return new int[] { 1000, 60, 60 }; } }
        IList<string> IGridPenningSource.YUnitEx { get { return new string[0]; } }
        IList<int> IGridPenningSource.YValueBase { get { return new int[0]; } }
        public event GridPenningEntityChangedEventHandler EntityChanged;
        public event GridPenningSizeChangedEventHandler SizeChanged;
        string IGridPenningSourceEX.GetXUnit(double xvalue)
        {
            // Formats under 1000 as ms, under a minute as seconds, and otherwise as
            // minutes:seconds:milliseconds. For example, 83456 becomes "1:23:456".
            int _value = (int)xvalue;
            if (_value < 1000)
                return string.Format("{0:d}ms", _value);
            else if (_value < 60 * 1000)
                return string.Format("{0:f3}s", xvalue / 1000);
            else return string.Format("{0}:{1:d2}:{2:d3}", _value / 60000, (_value % 60000) / 1000, (_value % 1000));
        }
        string IGridPenningSourceEX.GetYUnit(double yvalue)
        {
            // One decimal with nothing shown, four when any shown story is float, and otherwise
            // the value truncated to int.
            if (showedchildren.Count() == 0)
                return string.Format("{0:f1}", yvalue);
            else if (ShowedChildren.FirstOrDefault(sc => sc.IsFloat) != null)
                return string.Format("{0:f4}", yvalue);
            else return string.Format("{0}", (int)yvalue);
        }
        /// <summary>
        /// The rect argument is ignored and every shown story is returned. Bool stories are wrapped
        /// in a ValueStoryBoolRuler and listed ahead of the rest.
        /// </summary>
        IEnumerable<IGridPenningEntity> IGridPenningSource.GetEntities(Rect rect)
        {
            return
                showedchildren.Where(vs => vs.IsBool).Select(vs => new ValueStoryBoolRuler(vs)).Cast<IGridPenningEntity>().Concat(
                showedchildren.Where(vs => !vs.IsBool).Cast<IGridPenningEntity>()
                );
        }
        Point IGridPenningSource.GetRightsidePoint()
        {
            // Takes the first shown story, then the first child, and the origin only when there
            // are no stories at all.
            if (showedchildren.Count() > 0)
                return ((IGridPenningSource)showedchildren[0]).GetRightsidePoint();
            else if (children.Count() > 0)
                return ((IGridPenningSource)children[0]).GetRightsidePoint();
            else return new Point(0.0f, 0.0f);
        }
        #endregion

        /// <summary>
        /// 向值线中添加值线故事
        /// </summary>
        /// <param name="result"></param>
        public void Add(AddMonitorValueDialog_Result result)
        {
            // A multi-result is split into single results, and each one goes through this method
            // again.
            if (result.MultiNumber > 1)
            {
                foreach (var x in result.GetMultiResults())
                    Add(x);
                return;
            }
            // The lookup key is the base followed by the offset; for IO bases the offset is first
            // passed through ValueConverter.IntToDex.
            string key = string.Format("{0}{1}", result.Base, ValueModel.IOBases.Contains(result.Base) ? ValueConverter.IntToDex(result.Offset) : result.Offset);
            ValueInfo vinfo = ValueManager[key];
            // Unknown names are dropped without notice.
            if (vinfo == null || vinfo == ValueManager.EmptyInfo)
                return;
            var store = AllocValueStore(vinfo, result.Type, result.Intra, result.IntraOffset, result.Flag);
            // The story is built before the duplicate check, so a rejected duplicate still has to
            // be disposed. Its store stays registered on the ValueInfo by AllocValueStore.
            ValueStory vs = new ValueStory(this, store);
            if (!childdict.ContainsKey(vs.Name))
            {
                children.Add(vs);
                childdict.Add(vs.Name, vs);
            }
            else vs.Dispose();
        }

        public void Remove(ValueStory child)
        {
            // The story is disposed after it leaves both collections.
            children.Remove(child);
            childdict.Remove(child.Name);
            child.Dispose();
        }
        public ValueStore AllocValueStore(ValueInfo vinfo, ValueModel.Types datatype, ValueModel.Bases intra, int intraoffset, int flag)
        {
            // Reuses a store on this ValueInfo when type, intra base, intra offset and flag all
            // match, so equal requests share one store.
            ValueStore result = vinfo.Stores.Where(vs => vs.Type == datatype && vs.Intra == intra && vs.IntraOffset == intraoffset && vs.Flag == flag).FirstOrDefault();
            if (result == null)
            {
                result = new ValueStore(vinfo, datatype, intra, intraoffset, flag);
                vinfo.Stores.Add(result);
            }
            return result;
        }
        public int GetTime()
        {
            // Milliseconds from the system tick counter; callers
            // only use differences between two calls.
            return Environment.TickCount;
        }
        public void WriteInit()
        {
            // Must run before WriteNext. Otherwise the first WriteNext measures from currenttime 0
            // and waittime jumps by the whole tick count.
            starttime = GetTime();
            currenttime = starttime;
            // Each story's earlier samples are cleared so the new recording starts at X = 0.
            foreach (var c in children)
                c.Clear();
        }
        public void WriteNext()
        {  // 记录本次刷新的时间
            int oldtime = currenttime;
            int newtime = GetTime();
            // Elapsed time is added up across calls until a redraw is posted.
            waittime += newtime - oldtime;
            currenttime = newtime;
            // 获取原始大小
            IGridPenningSourceEX pens = this;
            // Extents are captured before the samples are appended so the values after can be
            // compared for a SizeChanged.
            double oldxstart = pens.XStart;
            double oldxlength = pens.XLength;
            double oldystart = pens.YStart;
            double oldylength = pens.YLength;
            List<ValueStoryLine> lines = new List<ValueStoryLine>();
            foreach (var vstory in children)
            {
                ValueStore store = vstory.Store;
                // Stories whose store has no value get no sample this round.
                if (store.Value == null) continue;
                // Float stories accept float, double narrowed to float, or text that passes
                // AssertFloat. Other values are skipped.
                if (vstory.IsFloat)
                {
                    if ((store.Value) is float)
                    {
                        vstory.AddF(currenttime - starttime, (float)(store.Value));
                    }
                    else if ((store.Value) is double)
                    {
                        vstory.AddF(currenttime - starttime, (float)(double)(store.Value));
                    }
                    else if (ValueConverter.AssertFloat(store.Value.ToString()))
                    {
                        vstory.AddF(currenttime - starttime, float.Parse(store.Value.ToString()));
                    }
                }
                else
                {
                    if (store.Value is int)
                    {
                        vstory.AddI(currenttime - starttime, (int)(store.Value));
                    }
                    else if (store.Value is uint)
                    {
                        // Unboxes as uint, then casts to int, so in an unchecked context values
                        // above int.MaxValue wrap to negatives.
                        vstory.AddI(currenttime - starttime, (int)(uint)(store.Value));
                    }
                    else if (ValueConverter.AssertInt(store.Value.ToString()))
                    {
                        // Text is tried as int before uint, so the uint parse only handles values
                        // outside the int range.
                        vstory.AddI(currenttime - starttime, int.Parse(store.Value.ToString()));
                    }
                    else if (ValueConverter.AssertUInt(store.Value.ToString()))
                    {
                        vstory.AddI(currenttime - starttime, (int)uint.Parse(store.Value.ToString()));
                    }
                }
            }
            // 当容量增加时，容量是30000的倍数
            double newxstart = pens.XStart;
            double newxlength = pens.XLength;
            // ------------------------------------------
            // 获取新的大小
            double newystart = pens.YStart;
            double newylength = pens.YLength;
            // ------------------------------------------
            // 刷新界面：交给视图的线程，没有视图时无需刷新
            if (waittime > 100)
            {
                // Copied because waittime is reset before the posted delegate runs. The rect then
                // spans from the previous redraw point: with starttime 1000, newtime 1620 and 120
                // ms waited, X = 500 and width = 120.
                int _waittime = waittime;
                (view as DispatcherObject)?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate { InvokePropertyChanged("ScanX"); }));
                (view as DispatcherObject)?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    EntityChanged?.Invoke(
                        this,
                        new GridPenningEntityChangedEventArgs(
                            new Rect(newtime - _waittime - starttime, newystart, Math.Max(0, _waittime), Math.Max(0, newylength)),
                            lines.Cast<IGridPenningEntity>().ToArray(),
                            GridPenningEntityChangedAction.DrawLines
                            )
                        );
                }));
                waittime = 0;
            }
            // SizeChanged is posted only when an extent actually moved, carrying both the old and
            // the new rectangle.
            if (newxstart != oldxstart || newxlength != oldxlength || newystart != oldystart || newylength != oldylength)
            {
                (view as DispatcherObject)?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    SizeChanged?.Invoke(
                        this,
                        new GridPenningSizeChangedEventArgs(
                            new Rect(oldxstart, oldystart, oldxlength, oldylength),
                            new Rect(newxstart, newystart, newxlength, newylength)
                            )
                        );
                }));
            }
        }
        public void WriteTerminate()
        {
            currenttime = starttime;
            // Raised synchronously on the calling thread, unlike the posted notifications in
            // WriteNext.
            InvokePropertyChanged("ScanX");
        }
        /// <summary>
        /// Raises a Reset over the current extents that carries all children, not only the shown
        /// ones.
        /// </summary>
        public void InvokeEntityReset()
        {
            IGridPenningSourceEX _this = this;
            double oldxstart = _this.XStart;
            double oldxlength = _this.XLength;
            double oldystart = _this.YStart;
            double oldylength = _this.YLength;

            EntityChanged?.Invoke(
                this,
                new GridPenningEntityChangedEventArgs(
                    new Rect(oldxstart, oldystart, oldxlength, oldylength),
                    children.ToArray(),
                    GridPenningEntityChangedAction.Reset
                    )
                );
        }
    
        public void Save(XElement xele)
        {}
        public void Load(XElement xele)
        {}
        public void Save(BinaryWriter writer)
        {}
        public void Load(BinaryReader reader)
        {}
        #region 重写保存和读取方法
        public void Save(ValueLineHeader header)
        {
            // One ValueStory header is allocated per child, and lpChildren points at the first, or
            // is -1 when there are none.
            header.dwCount = children.Count();
            var results = children.Select(
                c => FileFormat.AllocHeader(FileHeaderTypes.ValueStory, -1)
                ).ToArray();
            header.lpChildren = results.Length > 0 ? results[0].LPHeader : -1;
            for (int i = 0; i < children.Count(); i++)
            {
                // Each child fills in its own header, in the same order as children.
                children[i].Save((ValueStoryHeader)results[i].Header);
            }
        }
        public void Load(ValueLineHeader header)
        {
            // Walks the child headers from lpChildren by HeaderSize, so it relies on them lying
            // back to back as Save allocated them.
            int offset = header.lpChildren;
            for (int i = 0; i < header.dwCount; ++i)
            {
                ValueStoryHeader hChild = (ValueStoryHeader)FileFormat.GetHeader(offset, FileHeaderTypes.ValueStory);
                // 当前设备没有的软元件（如改了机型）跳过
                if (ValueManager[FileFormat.GetString(hChild.spName)] != ValueManager.EmptyInfo)
                {
                    var child = new ValueStory(this, null);
                    child.Load(hChild);
                    children.Add(child);
                    // Dictionary.Add throws if two saved stories share a name.
                    childdict.Add(child.Name, child);
                }
                // The offset advances even for skipped stories, so the next header is still found.
                offset += hChild.HeaderSize;
            }            
        }
        #endregion
    }
}
