using SolmeLin.Core.Files;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 扩展模块组：八个模块位，已启用的模块从第一位起连续排列，ExistCount 为其个数。
    /// 小型机最多接 4 个模块，其他机型 8 个。
    /// </summary>
    public class ExpansionModuleParams : IParams, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// 模块位的个数。
        /// </summary>
        public const int UNIT_COUNT = 8;

        private ProjectPropertyParams parent;
        private List<ExpansionUnitModuleParams> children;
        private bool useexpansionmodule;
        private int existcount;

        public ExpansionModuleParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            useexpansionmodule = false;
            existcount = 0;
            // 模块编号从 1 开始。
            children = new List<ExpansionUnitModuleParams>();
            // All eight slots always exist, enabled or not. children[i] carries number i + 1.
            for (int i = 0; i < UNIT_COUNT; i++)
                children.Add(new ExpansionUnitModuleParams(this, i + 1));
        }

        public void Dispose()
        {
            foreach (var child in children)
                child.Dispose();
            children.Clear();
            parent = null;
            // Clearing the event drops every subscriber, so a disposed object notifies no one.
            PropertyChanged = null;
        }

        #region Properties

        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }

        public List<ExpansionUnitModuleParams> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }

        /// <summary>
        /// 是否使用扩展模块。
        /// </summary>
        public bool UseExpansionModule
        {
            get { return useexpansionmodule; }
            set
            {
                // Setting the same value raises no event.
                if (useexpansionmodule == value) return;
                useexpansionmodule = value;
                RaisePropertyChanged("UseExpansionModule");
            }
        }

        /// <summary>
        /// 已接上的模块个数。
        /// </summary>
        public int ExistCount
        {
            get { return existcount; }
            set
            {
                // The value is clamped to 0..children.Count, so 10 becomes 8. The mini limit of 4
                // is applied only in AddLast. Events are raised even when the value is unchanged.
                existcount = Math.Max(0, Math.Min(value, children.Count));
                RaisePropertyChanged("ExistCount");
                RaisePropertyChanged("AddLast");
                RaisePropertyChanged("EnabledUnits");
            }
        }

        /// <summary>
        /// 1 号模块是小型机的本体 IO（已启用的扩展链接模块）。
        /// </summary>
        public bool HasMiniIO
        {
            get
            {
                // A missing parent or device counts as not mini, so this is false.
                return parent?.NewDevice?.IsMini == true && children.Count > 0
                    && children[0].IsEnabled && children[0].ModuleType?.DeviceType == ExpansionModuleDeviceType.EXT_MINI;
            }
        }

        /// <summary>
        /// 下一个可接模块的空位；已达上限时为 null。
        /// </summary>
        public ExpansionUnitModuleParams AddLast
        {
            get
            {
                // The limit is 4 on a mini device and 8 otherwise, never above the slot count.
                // Example: a mini device with existcount 4 gets null.
                int max = Math.Min(parent?.NewDevice?.IsMini == true ? 4 : UNIT_COUNT, children.Count);
                // This relies on enabled modules being packed from slot 0, so children[existcount]
                // is the first free slot.
                return existcount < max ? children[existcount] : null;
            }
        }

        public IEnumerable<ExpansionUnitModuleParams> EnabledUnits
        {
            get { return children.Where(c => c.IsEnabled); }
        }

        #endregion

        #region Save / Load

        public void Save(XElement xele)
        {
            xele.Add(new XElement("UseExpansionModule", useexpansionmodule));
            foreach (var child in children)
            {
                XElement xchild = new XElement("Module");
                child.Save(xchild);
                xele.Add(xchild);
            }
        }

        public void Load(XElement xele)
        {
            if (xele == null) return;
            // A missing or unparsable element leaves the current value in place.
            try { useexpansionmodule = bool.Parse(xele.Element("UseExpansionModule").Value); } catch (Exception) { }
            int i = 0;
            foreach (XElement xchild in xele.Elements("Module"))
            {
                // Module elements beyond the eighth are ignored. If there are fewer, the remaining
                // slots keep their previous settings.
                if (i >= children.Count) break;
                children[i++].Load(xchild);
            }
            // The count is recomputed from IsEnabled rather than read from the file. Writing the
            // field directly raises no change event.
            existcount = children.Count(c => c.IsEnabled);
        }

        /// <summary>
        /// 各模块的头结点连续存放于 lpExpansion。
        /// </summary>
        public void Save(ProjectHeader header)
        {
            header.bUseExpansion = (byte)(useexpansionmodule ? 1 : 0);
            // One header is allocated for every slot, including disabled ones. Load walks them by
            // each header's size, so they must be allocated back to back.
            var headers = children.Select(c => FileFormat.AllocHeader(FileHeaderTypes.ExpMod)).ToArray();
            header.dwExpansionCount = headers.Length;
            // -1 means there are no headers.
            header.lpExpansion = headers.Length > 0 ? headers[0].LPHeader : -1;
            for (int i = 0; i < headers.Length; i++)
                children[i].Save((ExpansionUnitHeader)headers[i].Header);
        }

        public void Load(ProjectHeader header)
        {
            useexpansionmodule = header.bUseExpansion > 0;
            int lp = header.lpExpansion;
            // Headers past the last slot are still stepped over but not loaded.
            for (int i = 0; i < header.dwExpansionCount; i++)
            {
                var uheader = (ExpansionUnitHeader)FileFormat.GetHeader(lp, FileHeaderTypes.ExpMod);
                if (i < children.Count)
                    children[i].Load(uheader);
                lp += uheader.HeaderSize;
            }
            existcount = children.Count(c => c.IsEnabled);
        }

        #endregion

        #region IParams

        public IParams Clone()
        {
            return Clone(null);
        }

        public ExpansionModuleParams Clone(ProjectPropertyParams _parent)
        {
            var that = new ExpansionModuleParams(_parent);
            // The clone copies through Load, so it raises its own events. With a null parent it is
            // treated as non-mini.
            that.Load(this);
            return that;
        }

        public void Load(IParams iparams)
        {
            if (iparams is ExpansionModuleParams that)
            {
                for (int i = 0; i < children.Count && i < that.children.Count; i++)
                    children[i].Load(that.children[i]);
                // The setters are used so listeners are notified, and ExistCount is copied after
                // the modules.
                UseExpansionModule = that.UseExpansionModule;
                ExistCount = that.ExistCount;
            }
        }

        public bool CheckParams()
        {
            // Every slot must pass, disabled ones included.
            return children.All(c => c.CheckParams());
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void InvokePropertyChanged(string name)
        {
            RaisePropertyChanged(name);
        }
    }
}
