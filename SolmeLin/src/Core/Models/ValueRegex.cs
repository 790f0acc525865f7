using System.Text.RegularExpressions;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 校验操作数文本的正则式（不区分大小写），附带写给用户看的说明，
    /// 文本不符合时由ValueModel.Assert放入错误信息
    /// </summary>
    public class ValueRegex : Regex
    {
        private string description;

        /// <summary>
        /// Matching ignores case and culture, so a lower-case d100 matches a pattern written for
        /// D100.
        /// </summary>
        public ValueRegex(string _pattern, string _description)
            : base(_pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
        {
            description = _description;
        }

        /// <summary>可接受的写法说明</summary>
        public string Description { get { return description; } }
    }
}
