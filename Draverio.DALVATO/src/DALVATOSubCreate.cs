/*
 * Builds the initialization subroutine for a TECAM parameter set by walking the parent's attribute
 * items and emitting one STL row for each writable item. The constructor captures each item's
 * Address into two lookups: one maps it to the item's display name as a variable comment, and one
 * maps it to an empty label. GetStlList reads the item values at call time, while the lookups keep
 * the addresses from construction. Name is a free label that raises PropertyChanged when it is
 * set.
 */
using SolmeLin.Core.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Draverio.DALVATO
{
    /// <summary>
    /// TECAM指令 子程序插入器
    /// </summary>
    public class DALVATOSubCreate : ILadExSubCreate, INotifyPropertyChanged
    {
        private DALVATOAttributeParams parent;
        private string name;
        private ILookup<string, string> valuecomments;
        private ILookup<string, string> valuelabels;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_parent">父容器</param>
        public DALVATOSubCreate(DALVATOAttributeParams _parent)
        {
            parent = _parent;
            // ToLookup evaluates at once, and items that share an address are grouped under one
            // key.
            valuecomments = parent.Attributes.ToLookup(
                _item => _item.Address,
                _item => _item.Name);
            valuelabels = parent.Attributes.ToLookup(
                _item => _item.Address,
                _item => String.Empty);
        }

        /// <summary>
        /// 父容器指针
        /// </summary>
        public DALVATOAttributeParams Parent { get { return parent; } }

        /// <summary>
        /// 条目名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { _SetName(value); }
        }

        /// <summary>
        /// 默认条目名称
        /// </summary>
        public string DefaultName { get { return Properties.Resources.DALVATO_Initialize; } }

        /// <summary>
        /// 条目指定目录路径
        /// </summary>
        public string DirectoryPath { get { return Properties.Resources.DALVATO_DirectoryPath; } }

        /// <summary>
        /// 条目描述
        /// </summary>
        public string Description { get { return Properties.Resources.DALVATO_Initialize_Description; } }

        /// <summary>
        /// 变量注释
        /// </summary>
        public ILookup<string, string> ValueComments { get { return valuecomments; } }

        /// <summary>
        /// 变量更改名
        /// </summary>
        public ILookup<string, string> ValueLabels { get { return valuelabels; } }

        /// <summary>
        /// Name设置器
        /// </summary>
        /// <param name="value">字符串</param>
        protected void _SetName(string value)
        {
            name = value;
            IvProp("Name");
        }

        #region 逻辑
        /// <summary>
        /// 获取程序指令集
        /// </summary>
        /// <returns>程序指令集</returns>
        public IEnumerable<string[]> GetStlList()
        {
            List<string[]> ret = new List<string[]>();
            // Each row is a mnemonic followed by its operands.
            ret.Add(new string[] { "NETWORK", "0" });
            ret.Add(new string[] { "LD", "M8151" });
            foreach (var iter in parent.Attributes)
            {
                // Reserved entries keep the ReadOnly default, so they are skipped along with
                // read-only and NotInitialize items.
                if (iter.EditStyle == Enum_DALVATOEditStyle.ReadOnly
                    || iter.EditStyle == Enum_DALVATOEditStyle.NotInitialize)
                {
                    continue;
                }
                // Float items are also D registers, so this check must come before IsD. Otherwise
                // they would emit MOVD with the raw bit pattern instead of MOVF.
                if (iter.EditStyle == Enum_DALVATOEditStyle.Float)
                {
                    ret.Add(new string[] { "MOVF", "K" + iter.Float, iter.Address });
                    continue;
                }
                if (iter.IsD)
                {
                    // For example, D48 with data 3 and a data base of 100 emits MOVD K3 D148.
                    ret.Add(new string[] { "MOVD", "K" + iter.Data, iter.Address });
                    continue;
                }
                // The remaining items are M bits. A positive value sets the bit and zero or a
                // negative value resets it; for example, M5_StopMode with index 1 emits SET.
                if (iter.Data > 0)
                {
                    ret.Add(new string[] { "SET", iter.Address, "K1" });
                }
                else
                {
                    ret.Add(new string[] { "RST", iter.Address, "K1" });
                }
            }
            ret.Add(new string[] { "POP" });
            return ret;
        }
        #endregion

        #region 属性更改通知
        /// <summary>
        /// 属性更改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性更改调用方法
        /// </summary>
        /// <param name="name">属性名</param>
        protected void IvProp(string name)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion
    }
}
