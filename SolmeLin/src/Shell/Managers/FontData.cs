using System.Windows.Media;
using System.Xml.Linq;

namespace SolmeLin.Shell.Managers
{
    /// <summary>
    /// 一个显示区域的字体设置：字体、字号（在FontRange内）、颜色
    /// </summary>
    public class FontData
    {
        /// <summary>
        /// 字号范围，End不包含
        /// </summary>
        public struct SizeRange
        {
            public uint Start;
            public uint End;
            public SizeRange(uint _start, uint _end) { Start = _start; End = _end; }
        }

        /// <summary>
        /// The size range must be assigned before FontSize, because the FontSize setter clamps
        /// against FontRange; with the range still at (0, 0) the clamp would give End - 1, which
        /// wraps around as a uint.
        /// </summary>
        public FontData(string _name, string _family, uint _size, Color _color, uint _minsize = 6, uint _maxsize = 37)
        {
            Name = _name;
            FontFamily = new FontFamily(_family);
            FontRange = new SizeRange(_minsize, _maxsize);
            FontSize = _size;
            FontColor = new SolidColorBrush(_color);
        }

        /// <summary>区域名称（界面显示）</summary>
        public string Name { get; private set; }
        public FontFamily FontFamily { get; set; }
        private uint fontsize;
        /// <summary>字号，限制在FontRange内</summary>
        public uint FontSize
        {
            get { return fontsize; }
            // Clamps into [Start, End - 1]. For example, with range 8..13, 20 becomes 12 and 3
            // becomes 8.
            set { fontsize = value < FontRange.Start ? FontRange.Start : (value >= FontRange.End ? FontRange.End - 1 : value); }
        }
        public Brush FontColor { get; set; }
        public SizeRange FontRange { get; private set; }

        /// <summary>
        /// 复制另一个设置的字体、字号和颜色
        /// </summary>
        public void Setup(FontData that)
        {
            // Family and brush are shared with the other object, not copied. The size passes
            // through this object's own range, so it may be clamped.
            FontFamily = that.FontFamily;
            FontSize = that.FontSize;
            FontColor = that.FontColor;
        }

        public XElement Save(string elementname)
        {
            // A brush that is not a SolidColorBrush is saved as black.
            var color = (FontColor as SolidColorBrush)?.Color ?? Colors.Black;
            return new XElement(elementname,
                new XAttribute("Family", FontFamily.Source),
                new XAttribute("Size", FontSize),
                new XAttribute("Color", color.ToString()));
        }

        /// <summary>
        /// 读出保存的值，缺少或无法解析的项保持原值
        /// </summary>
        public void Load(XElement xele)
        {
            // A missing element leaves every value unchanged.
            if (xele == null) return;
            var family = (string)xele.Attribute("Family");
            if (!string.IsNullOrWhiteSpace(family)) FontFamily = new FontFamily(family);
            uint size;
            if (uint.TryParse((string)xele.Attribute("Size"), out size)) FontSize = size;
            // Family and size are already applied at this point. Only a FormatException from an
            // unreadable color string is swallowed.
            try
            {
                var color = (string)xele.Attribute("Color");
                if (color != null) FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            catch (System.FormatException) { }
        }
    }
}
