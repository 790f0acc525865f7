using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 指令中一个操作数的格式：名称、数据类型、读写方向，以及文本须满足的正则式
    /// （ValueRegex或普通Regex，为空时不限制写法）
    /// </summary>
    public class ValueFormat : IValueFormat
    {
        #region 成员变量
        private string name;
        private ValueModel.Types type;
        private bool isread;
        private bool iswrite;
        private int position;
        private ReadOnlyCollection<Regex> regexs;
        private string fullname;
        private string description;
        private string defaulttext;
        private IntRange range;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_name">简称</param>
        /// <param name="_type">数据类型</param>
        /// <param name="_isread">指令是否读取该操作数</param>
        /// <param name="_iswrite">指令是否写入该操作数</param>
        /// <param name="_position">在指令操作数中的序号</param>
        /// <param name="_regexs">文本须符合其一的正则式</param>
        /// <param name="_fullname">全称</param>
        /// <param name="_description">格式说明，校验失败时显示</param>
        /// <param name="_defaulttext">新建操作数时的初始文本</param>
        /// <param name="_range">常数的取值范围[Start, End)</param>
        public ValueFormat(string _name, ValueModel.Types _type, bool _isread = true, bool _iswrite = true, int _position = 0,
            Regex[] _regexs = null, string _fullname = null, string _description = null, string _defaulttext = null, IntRange _range = null)
        {
            name = _name;
            type = _type;
            isread = _isread;
            iswrite = _iswrite;
            position = _position;
            // A null array becomes an empty read-only list. ValueModel.Assert skips pattern
            // matching when the list is empty, so any text the parser accepts is allowed.
            regexs = new ReadOnlyCollection<Regex>(_regexs ?? new Regex[0]);
            fullname = _fullname;
            description = _description;
            defaulttext = _defaulttext;
            // Range is checked only against decimal integer K constants, and End is exclusive. For
            // example, [0,100) accepts K0 to K99, and the error message shows K99.
            range = _range;
        }

        #region 属性
        public string Name { get { return name; } }
        /// <summary>
        /// This falls back to the short name when no full name was given. ToString and Assert
        /// messages use it.
        /// </summary>
        public string FullName { get { return fullname ?? name; } }
        public ValueModel.Types Type { get { return type; } }
        public bool IsRead { get { return isread; } }
        public bool IsWrite { get { return iswrite; } }
        public int Position { get { return position; } }
        public IList<Regex> Regexs { get { return regexs; } }
        public string Description { get { return description; } }
        public string DefaultText { get { return defaulttext; } }
        public IntRange Range { get { return range; } }
        #endregion

        public override string ToString()
        {
            return FullName;
        }
    }
}
