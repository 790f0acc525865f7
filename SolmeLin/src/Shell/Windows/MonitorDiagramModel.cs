/*
 * Holds the recorded frequency-over-time curves for up to ten pulse outputs, one PulsePointList
 * each, plus the display flags that go with them. Incoming samples arrive through Add, which trims
 * every list to a common sliding time window, appends the points by pulse id and then asks the
 * attached view, on its UI thread, to scan to the newest time. The model keeps two-way links with
 * a MonitorDiagram view and a MonitorDiagramWindow. It raises PropertyChanged when a display flag
 * changes so the window can react. The binary Save writes only the flags, not the curves, and Load
 * reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Xml;
using System.Xml.Linq;

using System.Threading;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 脉冲变化图模型。
    /// </summary>
    public class MonitorDiagramModel : IMonitorDiagramModel
    {
        #region 私有成员
        /// <summary>一个实例是否被销毁</summary>
        private bool isdisposed;
        /// <summary>窗体父项目</summary>
        private SolmeLin.Core.Models.ProjectModel parent;
        /// <summary>相关视图</summary>
        private MonitorDiagram view;
        /// <summary>窗体类</summary>
        private MonitorDiagramWindow window;
        /// <summary>记录个数</summary>
        private int pulsecount;
        /// <summary>脉冲记录列表</summary>
        private PulsePointList[] lists;
        /// <summary>是否只展示脉冲波形</summary>
        private bool ispulseonly;
        /// <summary>是否自动更新</summary>
        private bool ispulseauto;
        /// <summary>是否各个波形可见</summary>
        private bool[] ispulsevisibles;
        /// <summary>该窗体在浏览器中的对应项</summary>
        private QuickTreeViewInfo ptvitem;
        #endregion

        #region 事件
        /// <summary>属性变更事件处理</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = new System.ComponentModel.PropertyChangedEventHandler((a, b) => { });      // 事件初始化
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造初始
        /// </summary>
        /// <param name="_parent"></param>
        public MonitorDiagramModel(SolmeLin.Core.Models.ProjectModel _parent)
        {
            this.parent = _parent;
            // Ten fixed slots; entries stay null until PulseCount allocates them, and every loop
            // over the lists skips the null ones.
            this.lists = new PulsePointList[10];
            this.ispulseauto = false;
            this.ispulseonly = false;
            this.ispulsevisibles = new bool[10];
            // MaxTimeLimit is a static on PulsePointList shared by all lists and models, so
            // constructing any model resets the window for all of them to 120000 ms; the trim
            // inside is skipped here because every list is still null.
            this.SetMaxTimeLimit(120000);   // 最大时间限制120秒
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取当前实例是否存在或已被销毁
        /// </summary>
        public bool IsDisposed
        {
            get { return isdisposed; }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            if (isdisposed)
                return;
            // Guarded by isdisposed so a second call returns before walking lists, which is
            // already null by then.
            this.isdisposed = true;
            this.parent = null;
            foreach (var list in this.lists)
                if (list != null)
                    list.Dispose();
            this.lists = null;
        }

        /// <summary>
        /// 该模型的父模型
        /// </summary>
        public SolmeLin.Core.Models.ProjectModel Parent
        {
            get { return this.parent; }
        }

        SolmeLin.Core.Models.IModel SolmeLin.Core.Models.IModel.Parent
        {
            get { return this.Parent; }
        }

        /// <summary>
        /// 获取或设置当前图表对应的图表模型
        /// </summary>
        public MonitorDiagram View
        {
            get { return this.view; }
            set
            {
                if (this.view == value)
                    return;
                MonitorDiagram diagram = this.view;
                this.view = null;       // 赋值为位null，再判断两个视图是否同时处理当前的图形库，如果是，那么首先断开此图形库与原有视图模型的关系

                if (diagram != null && diagram.Core != null)
                    diagram.Core = null;       // 如果原有的视图模型判断成功则会断开两者关系
                this.view = value;          // 重新赋值

                // Hands itself to the new view only when the view does not already point here,
                // which ends the exchange when the view's Core setter calls back into this setter.
                if (this.view != null && this.view.Core != this)
                    this.view.Core = this;  // 将当前图形库的视图模型与此类关联

            }
        }

        SolmeLin.Shell.Models.IViewModel SolmeLin.Core.Models.IModel.View
        {
            get { return this.View; }
            // The cast means any other IViewModel type throws InvalidCastException; null passes
            // through and detaches the view.
            set { this.View = (MonitorDiagram)value; }
        }

        /// <summary>
        /// 图形库对应的窗体
        /// </summary>
        public MonitorDiagramWindow Window
        {
            get { return this.window; }
            set
            {
                if (this.window == value)
                    return;
                MonitorDiagramWindow monitor = this.window;
                // Traced with MonitorDiagramWindow.Core: clearing this field first makes the old
                // window's setter find Window already null and stop, and the new window's setter
                // finds Window already equal to itself, so each side is set once without
                // recursion.
                this.window = null;
                if (monitor != null && monitor.Core != null)
                    monitor.Core = null;
                this.window = value;
                if (this.window != null && this.window.Core != this)
                    this.window.Core = this;
            }
        }

        #endregion

        #region 其他公共接口

        /// <summary>
        /// 记录条数，不能实时更新
        /// </summary>
        public int PulseCount
        {
            get { return this.pulsecount; }
            set
            {
                // Allocates lists for ids 0 to value-1 that are still null; value must not exceed
                // ten, the array length. Lowering the count neither clears nor disposes the lists
                // beyond it, so their points remain.
                this.pulsecount = value;
                for (int i = 0; i < this.pulsecount; i++)
                    if (this.lists[i] == null)
                        this.lists[i] = new PulsePointList();
            }
        }

        /// <summary>
        /// 记录列表
        /// 注意：列表本身并不会随着实际脉冲个数变动而变动
        /// </summary>
        public IList<PulsePointList> Lists
        {
            get { return this.lists; }
        }

        /// <summary>
        /// 记录的第一个波形坐标的起始时间
        /// </summary>
        public int TimeStart
        {
            get
            {
                // Empty or unallocated lists map to int.MaxValue so they never win the minimum;
                // when no list has points the result is int.MaxValue itself, which Add and
                // SetMaxTimeLimit test for.
                return this.lists.Min(l =>
                {
                    if (l == null || l.First().Equals(PulsePoint.Null))
                        return int.MaxValue;
                    return l.First().Time;
                });
            }
        }

        /// <summary>
        /// 记录的最后一个波形坐标的结束时间
        /// </summary>
        public int TimeEnd
        {
            get
            {
                // Mirror of TimeStart: with no points anywhere the result is int.MinValue, the
                // value the window's update button checks before scanning.
                return this.lists.Max(l =>
                {
                    if (l == null || l.Last().Equals(PulsePoint.Null))
                        return int.MinValue;
                    return l.Last().Time;
                });
            }
        }

        /// <summary>
        /// 是否只显示脉冲曲线图
        /// </summary>
        public bool IsPulseOnly
        {
            get { return this.ispulseonly; }
            set
            {
                this.ispulseonly = value;
                // The name string must match what MonitorDiagramWindow.OnCorePropertyChanged
                // switches on, or the window will not react.
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsPulseOnly"));
            }
        }

        /// <summary>
        /// 是否自动更新（图像总是保持最新）
        /// </summary>
        public bool IsPulseAuto
        {
            get { return this.ispulseauto; }
            set
            {
                this.ispulseauto = value;
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsPulseAuto"));
            }
        }

        /// <summary>
        /// 是否各个波形可见。不能实时更新。
        /// </summary>
        public bool[] IsPulseVisibles
        {
            get { return this.ispulsevisibles; }
        }

        /// <summary>
        /// 其在浏览器中所对应的项
        /// </summary>
        public QuickTreeViewInfo PTVItem
        {
            get { return this.ptvitem; }
            set { this.ptvitem = value; }
        }

        /// <summary>
        /// 外部调用，重置记录
        /// </summary>
        public void Reset()
        {
            // Clear only resets ring indices, so the point arrays stay allocated and PulseCount is
            // unchanged.
            for (int i = 0; i < this.lists.Length; i++)
                if (this.lists[i] != null)
                    this.lists[i].Clear();
        }

        /// <summary>
        /// 追加记录
        /// </summary>
        /// <param name="infos">追加的记录信息</param>
        public void Add(IEnumerable<PulsePointInfo> infos)
        {
            // 检测
            if (infos.Count() <= 0)
                return;
            // 当坐标点时间差超出预定值时清除现有坐标数组的坐标
            if (this.TimeStart != int.MaxValue && infos.Max(i => i.Point.Time) - this.TimeStart > PulsePointList.MaxTimeLimit)
            {
                // Before appending, if the newest incoming time would stretch the span past the
                // limit, the front is cut to the current start plus a tenth of the limit. Example
                // with limit 120000 and start 0: an incoming time of 130000 gives newstart 12000.
                int newstart = this.TimeStart + PulsePointList.MaxTimeLimit / 10;
                for (int i = 0; i < this.lists.Count(); i++)
                    if (this.lists[i] != null)
                        this.lists[i].MoveTime(newstart);
            }
            // 追加记录
            foreach (var info in infos)
                if (this.lists[info.PulseID] != null)
                    this.lists[info.PulseID].AddLast(info.Point);
            // 如果更新导致最大时间大于限制，那么移动当前时间段
            if (this.TimeEnd - this.TimeStart > PulsePointList.MaxTimeLimit)
            {
                // A second trim after appending keeps the span within the limit: continuing the
                // example, end 130000 and start 12000 span 118000, so nothing moves, while an end
                // of 135000 would give newstart 15000.
                int newstart = this.TimeEnd - PulsePointList.MaxTimeLimit;      // 同上
                for (int i = 0; i < this.lists.Count(); i++)
                    if (this.lists[i] != null)
                        this.lists[i].MoveTime(newstart);
            }
            // 通知更新
            if (this.View != null && this.View.Dispatcher != null)
                this.View.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (this.View != null)
                        this.View.XScanTo(infos.Max(i => i.Point.Time));
                }));
        }

        /// <summary>
        /// 设置绘图时间参数
        /// </summary>
        /// <param name="_maxtimelimit"></param>
        public void SetMaxTimeLimit(int _maxtimelimit)
        {
            // The new limit applies to every PulsePointList, not just this model's; a shorter
            // limit immediately trims this model's lists to the last limit milliseconds, e.g. end
            // 100000 with limit 60000 moves the start to 40000. The int.MinValue and int.MaxValue
            // checks skip the trim when nothing is recorded.
            PulsePointList.MaxTimeLimit = _maxtimelimit;
            if (this.TimeEnd != int.MinValue && this.TimeStart != int.MaxValue && this.TimeEnd - this.TimeStart > PulsePointList.MaxTimeLimit)
            {
                int newstart = this.TimeEnd - PulsePointList.MaxTimeLimit;      // 同上
                for (int i = 0; i < this.lists.Count(); i++)
                    if (this.lists[i] != null)
                        this.lists[i].MoveTime(newstart);
            }
        }
        #endregion

        #region 文件操作
        /// <summary>
        /// 将当前模型中的部分内容存储到 <see cref="System.Xml.Linq.XElement"/> 中
        /// 注意：此时调用不会存储曲线数据
        /// </summary>
        /// <param name="xele">存储信息的 <see cref="System.Xml.Linq.XElement"/></param>
        public void Save(XElement xele)
        {
        }

        /// <summary>
        /// 将 <see cref="System.Xml.Linq.XElement"/> 中存储的信息读出并重设当前模型至相关设置
        /// </summary>
        /// <param name="xele">存储信息的 <see cref="System.Xml.Linq.XElement"/></param>
        public void Load(XElement xele)
        {
        }

        /// <summary>
        /// 将当前模型中的部分内容存储为二进制格式
        /// </summary>
        /// <param name="writer"></param>
        public void Save(BinaryWriter writer)
        {
            int siz = 0;
            // The size header 12 equals the bytes that follow: two flags plus ten visibility
            // flags, each bool written as one byte.
            siz += sizeof(int) * 3;
            writer.Write(siz);
            #region 写入信息
            writer.Write(this.ispulseonly);
            writer.Write(this.ispulseauto);
            // Always writes ten flags regardless of PulseCount, matching the array length and the
            // fixed count Load reads.
            for (int i = 0; i < 10; i++)
            {
                writer.Write(this.ispulsevisibles[i]);
            }
            #endregion
        }

        /// <summary>
        /// 将二进制格式读出并重设当前模型至相关设置
        /// </summary>
        /// <param name="reader"></param>
        public void Load(BinaryReader reader)
        {
            int readed = 0;
            int siz = reader.ReadInt32();
            #region 读出信息
            this.ispulseonly = reader.ReadBoolean();
            this.ispulseauto = reader.ReadBoolean();
            for (int i = 0; i < 10; i++)
            {
                this.ispulsevisibles[i] = reader.ReadBoolean();
            }
            // readed counts the 12 bytes just consumed; if the stored size is larger, the
            // remaining bytes are read and discarded, leaving the reader at the end of this block.
            readed += sizeof(int) * 3;
            #endregion
            if (readed < siz)
                reader.ReadBytes(siz - readed);
        }
        #endregion
    }
}
