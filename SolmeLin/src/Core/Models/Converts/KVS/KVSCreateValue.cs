/*
 * Describes one variable to be created during conversion: a name, a description, a value type and
 * an optional binding written as a base prefix plus a numeric offset. Each edit raises
 * PropertyChanged so that a bound view can refresh. It can be linked to one context object, and a
 * link with a KVSConvertModuleHold or KVSTemporaryValue is kept in both directions: setting
 * RelativeContext here updates that object's UsedValue, and the reverse. The context also decides
 * the default base, which is T for a used timer, C for a used counter, and otherwise M for Bool
 * values and D for the rest.
 */
using System;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSCreateValue : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_description"></param>
        /// <param name="_valuetype"></param>
        /// <param name="_targetoffset"></param>
        public KVSCreateValue(string _name, string _description, ValueModel.Types _valuetype, int _targetoffset)
        {
            name = _name;
            description = _description;
            valuetype = _valuetype;
            // valuetype must be assigned first because GetDefaultBase reads it; relativecontext is
            // still null at this point, so the base is M for Bool and D otherwise.
            targetbase = GetDefaultBase();
            targetoffset = _targetoffset;
            relativecontext = null;
            hastarget = true;
        }

        /// <summary>
        /// 变量名
        /// </summary>
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; IvProp("Name"); }
        }

        /// <summary>
        /// 变量描述
        /// </summary>
        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; IvProp("Description"); }
        }

        /// <summary>
        /// 变量类型
        /// </summary>
        private ValueModel.Types valuetype;

        public ValueModel.Types ValueType
        {
            get { return valuetype; }
            set { valuetype = value; IvProp("ValueType"); }
        }

        /// <summary>
        /// 是否绑定变量
        /// </summary>
        private bool hastarget;

        public bool HasTarget
        {
            get { return hastarget; }
            // Target is derived from this flag, the base and the offset, so its change is raised
            // too; the TargetBase and TargetOffset setters do the same.
            set { hastarget = value; IvProp("HasTarget"); IvProp("Target"); }
        }

        /// <summary>
        /// 绑定变量的基本类型
        /// </summary>
        private string targetbase;

        public string TargetBase
        {
            get { return targetbase; }
            set { targetbase = value; IvProp("TargetBase"); IvProp("Target"); }
        }

        /// <summary>
        /// 绑定变量的偏移量
        /// </summary>
        private int targetoffset;

        public int TargetOffset
        {
            get { return targetoffset; }
            set { targetoffset = value; IvProp("TargetOffset"); IvProp("Target"); }
        }

        /// <summary>
        /// 引用上下文对象
        /// </summary>
        private object relativecontext;

        public object RelativeContext
        {
            get { return relativecontext; }
            set
            {
                // Returning early on an unchanged value stops the mutual updates with the other
                // object's UsedValue from looping.
                if (relativecontext == value)
                    return;
                object _lastcontext = relativecontext;
                // The field is cleared before the old context is told to drop its UsedValue, so
                // that when the old context calls back to set RelativeContext to null, it finds
                // null already and returns.
                relativecontext = null;
                if (_lastcontext is KVSConvertModuleHold)
                {
                    KVSConvertModuleHold _hold = (KVSConvertModuleHold)_lastcontext;
                    if(_hold.UsedValue != null)
                        _hold.UsedValue = null;
                }
                if (_lastcontext is KVSTemporaryValue)
                {
                    KVSTemporaryValue _tvalue = (KVSTemporaryValue)_lastcontext;
                    if (_tvalue.UsedValue != null)
                        _tvalue.UsedValue = null;
                }
                // The new context is stored first, so when its UsedValue setter checks
                // RelativeContext it already sees itself and does not call back.
                relativecontext = value;
                if (relativecontext is KVSConvertModuleHold)
                {
                    KVSConvertModuleHold _hold = (KVSConvertModuleHold)relativecontext;
                    if (_hold.UsedValue != this)
                        _hold.UsedValue = this;
                }
                if (relativecontext is KVSTemporaryValue)
                {
                    KVSTemporaryValue _tvalue = (KVSTemporaryValue)relativecontext;
                    if (_tvalue.UsedValue != this)
                        _tvalue.UsedValue = this;
                }
                IvProp("RelativeContext");
            }
        }

        /// <summary>
        /// 变量绑定对象
        /// </summary>
        public string Target
        {
            get
            {
                // An unbound value shows the placeholder text instead of base and offset.
                if (!HasTarget)
                    return "无效";
                return string.Format("{0}{1}", targetbase, targetoffset);
            }
            set
            {
                // Input must start with the current default base, compared case-insensitively, and
                // be followed by an integer. With Bool type and no context, "m25" sets offset 25
                // and HasTarget, while "M", "D25" or "Mx" are ignored without error.
                string _base = GetDefaultBase();
                int _offset = targetoffset;
                if (value == null || value.Length <= _base.Length ||
                    !value.StartsWith(_base, StringComparison.OrdinalIgnoreCase))
                    return;
                if (!int.TryParse(value.Substring(_base.Length), out _offset))
                    return;
                HasTarget = true;
                // Only the offset is stored here; TargetBase keeps its value, and the getter
                // formats with TargetBase rather than with the base checked above.
                TargetOffset = _offset;
            }
        }

        /// <summary>
        /// 获取默认的绑定类型
        /// </summary>
        /// <returns></returns>
        public string GetDefaultBase()
        {
            // Timer and counter contexts take priority over the value type.
            if (relativecontext is KVSUnitRemapUsedTimer)
                return "T";
            if (relativecontext is KVSUnitRemapUsedCounter)
                return "C";
            return (valuetype == ValueModel.Types.Bool ? "M" : "D");
        }
        #region public event PropertyChangedEventHandler PropertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            // The event is raised only when there are subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
