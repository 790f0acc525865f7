/*
 * Keeps the project's list of string monitor entries and links it to the value manager and
 * simulation viewer, both reached through the project's parent. The constructor registers the
 * instance with both as StrMoni, and Dispose clears those links. Entries live in an
 * ObservableCollection, and removing an entry disposes it. Save and Load turn the list into a run
 * of SMon file headers and back, while UpdateLength, Reload and InvokeText apply one operation to
 * each entry.
 */
#define CACHE_STRING_MONITOR

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using SolmeLin.Shell.Models;
using SolmeLin.Core.Files;
using SolmeLin.Core.Simulate;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Models
{
    public class StringMonitorCore : IStringMonitorCore
    {
        #region 数据域

        ProjectModel parent;

        ObservableCollection<StringMonitorElement> items;

        #endregion

        #region 构造函数

        public StringMonitorCore(ProjectModel _parent)
        {
            parent = _parent;

            items = new ObservableCollection<StringMonitorElement>();
            // Only removals are acted on, by disposing each old item. Clear raises a Reset whose
            // OldItems is null, so entries removed by Clear are not disposed here.
            items.CollectionChanged += OnItemsChanged;

            // Either target is null when a link in the chain is missing; that registration is then
            // skipped.
            if (ValueManager != null)
                ValueManager.StrMoni = this;
            if (SimulateViewer != null)
                SimulateViewer.StrMoni = this;

        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            if (ValueManager != null)
                ValueManager.StrMoni = null;
            if (SimulateViewer != null)
                SimulateViewer.StrMoni = null;

            // The list is dropped without disposing its entries.
            parent = null;
            items = null;
        }

        #endregion

        #region IStringMonitorCore 成员

        IProjectModel IStringMonitorCore.Parent
        {
            get { return parent; }
        }

        IEnumerable<IStringMonitorElement> IStringMonitorCore.Items
        {
            get { return items; }
        }

        #endregion

        #region 数值系统接口

        public ProjectModel Parent { get { return parent; } }

        public IList<StringMonitorElement> Items { get { return items; } }

        /// <summary>
        /// Each lookup returns null if any link in its chain is null.
        /// </summary>
        public ValueManager ValueManager { get { return parent?.Parent?.MNGValue; } }
       
        public SimulateViewer SimulateViewer { get { return parent?.Parent?.MNGSimu?.Viewer; } }

        #endregion

        #region 对象I/O操作

        /// <summary>
        /// 保存到头结点。
        /// </summary>
        /// <param name="header">头结点。</param>
        public void Save(StringMonitorCoreHeader header)
        {
            // A header is allocated for every entry before any is filled; lpItems is the first
            // header's address, or -1 when the list is empty.
            LocatedFileHeader[] headers = items.Select(i => FileFormat.AllocHeader(FileHeaderTypes.SMon, -1)).ToArray();
            header.dwItemsCount = (uint)items.Count();
            header.lpItems = headers.FirstOrDefault()?.LPHeader ?? -1;
            for (int i = 0; i < items.Count(); i++)
            {
                StringMonitorElementHeader lhSItem = (StringMonitorElementHeader)headers[i].Header;
                items[i].Save(lhSItem);
            }
        }

        /// <summary>
        /// 从头结点读取。
        /// </summary>
        /// <param name="header">头结点。</param>
        public void Load(StringMonitorCoreHeader header)
        {
            Int32 addr;
            addr = header.lpItems;
            // Each SMon header is read where the previous one ended, by adding HeaderSize, and its
            // entry is loaded before being appended.
            for (int i = 0; i < header.dwItemsCount; i++)
            {
                StringMonitorElementHeader yhSItem = (StringMonitorElementHeader)FileFormat.GetHeader(addr, FileHeaderTypes.SMon);
                StringMonitorElement item = new StringMonitorElement(this);
                item.Load(yhSItem);
                items.Add(item);
                addr += yhSItem.HeaderSize;
            }
        }

        #endregion

        #region 活动事件处理

        /// <summary>刷新所有元素的长度</summary>
        public void UpdateLength()
        {
            foreach (var item in items)
                item.UpdateLength();
        }

        /// <summary>软元件表重建后各元素换到新表，新表没有起始字的去掉（同监视表的行）</summary>
        public void Reload()
        {
            // A copy is iterated because entries are removed during the loop, and removal disposes
            // them through OnItemsChanged. An entry is kept and rebound only while the value
            // owning its first store still resolves by name in the manager.
            foreach (var item in items.ToArray())
            {
                if (ValueManager[item.Stores.FirstOrDefault()?.Parent.Name] != ValueManager.EmptyInfo) item.Reload();
                else items.Remove(item);
            }
        }

        /// <summary>通知文本已改变的元素</summary>
        public void InvokeText()
        {
            // Only entries flagged as changed raise Text, and raising it clears their flag, so
            // unchanged entries cause no view update.
            foreach (var item in items)
                if (item.HasTextChanged)
                    item.InvokeProp("Text");
        }

        private void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Count > 0)
                foreach (object item in e.OldItems)
                    ((StringMonitorElement)item).Dispose();
        }

        #endregion

    }
}
