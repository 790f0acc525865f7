using System.Collections.Generic;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一个软元件（如X10、D100）：注释、别名，以及各种读取方式下的监视值
    /// </summary>
    public class ValueInfo : INotifyPropertyChanged
    {
        #region 成员变量
        private ValueManager parent;
        private ValueModel.Bases bas;
        private int offset;
        private string name;
        private bool issystem;
        private string comment;
        private string alias;
        private ValueModel prototype;
        private List<ValueStore> stores;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent">软元件管理器</param>
        /// <param name="_base">软元件类型</param>
        /// <param name="_offset">地址</param>
        /// <param name="_name">名称，输入输出点为八进制，如X10</param>
        /// <param name="_issystem">是否系统寄存器（SM/SD）</param>
        public ValueInfo(ValueManager _parent, ValueModel.Bases _base, int _offset, string _name, bool _issystem)
        {
            parent = _parent;
            bas = _base;
            offset = _offset;
            name = _name;
            issystem = _issystem;
            comment = string.Empty;
            alias = string.Empty;
            stores = new List<ValueStore>();
        }

        /// <summary>
        /// The event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        public ValueManager Parent { get { return parent; } }
        public ValueModel.Bases Base { get { return bas; } }
        public int Offset { get { return offset; } }
        public string Name { get { return name; } }
        /// <summary>在软元件列表中显示的名称</summary>
        public string ListName { get { return name; } }
        /// <summary>是否系统寄存器</summary>
        public bool IsSystem { get { return issystem; } }
        /// <summary>注释</summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                // An unchanged value raises no event. Null is stored as empty.
                if (comment == value) return;
                comment = value ?? string.Empty;
                InvokePropertyChanged("Comment");
            }
        }
        /// <summary>别名</summary>
        public string Alias
        {
            get { return alias; }
            set
            {
                if (alias == value) return;
                alias = value ?? string.Empty;
                InvokePropertyChanged("Alias");
            }
        }
        /// <summary>
        /// 代表该软元件的数值模型，首次访问时由名称解析得到
        /// </summary>
        public ValueModel Prototype
        {
            get
            {
                // The prototype is parsed on first use with PrototypeFormat, which has no patterns
                // and no type. Any name the parser knows therefore yields its base and offset,
                // e.g. X10 gives base X and offset 8. A name that fails leaves the prototype
                // INVALID, and parsing is not retried.
                if (prototype == null)
                {
                    prototype = new ValueModel(null, ValueManager.PrototypeFormat);
                    prototype.Assert(name);
                }
                return prototype;
            }
        }
        /// <summary>各读取方式下的监视值</summary>
        public IList<ValueStore> Stores { get { return stores; } }
        #endregion

        /// <summary>
        /// 移除一个不再使用的监视值
        /// </summary>
        public void RemoveStore(ValueStore store)
        {
            // Removing a store that is not in the list does nothing.
            stores.Remove(store);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
