using System.Drawing;
using SolmeLin.Core.Print;

namespace SolmeLin.ExtendFunction.Print
{
    /// <summary>
    /// 一类打印文本的字体设置，以普通数值保存（字体名、字号、样式、颜色和留白），不持有GDI对象
    /// </summary>
    public class PrintFontData
    {
        /// <summary>
        /// f, b and fex must not be null. They are only read, never stored.
        /// </summary>
        public PrintFontData(Font f, Brush b, FontEx fex)
        {
            Family = f.FontFamily.Name;
            Size = f.Size;
            Style = f.Style;
            // 只有纯色画刷能保存，其它画刷保存为黑色
            Color = ((b as SolidBrush)?.Color ?? System.Drawing.Color.Black).ToArgb();
            MarginUp = fex.MarginUp;
            MarginDown = fex.MarginDown;
            MarginLeft = fex.MarginLeft;
        }

        public string Family { get; set; }
        public float Size { get; set; }
        public FontStyle Style { get; set; }
        /// <summary>颜色（ARGB）</summary>
        public int Color { get; set; }
        public float MarginUp { get; set; }
        public float MarginDown { get; set; }
        public float MarginLeft { get; set; }

        /// <summary>
        /// 还原为字体、画刷和追加设置（e为它所属的字体类）
        /// </summary>
        public void ToValue(Enum_PrintFont e, out Font f, out Brush b, out FontEx fex)
        {
            // Creates new GDI objects on each call, and the caller owns and disposes the Font and
            // Brush.
            f = new Font(Family, Size, Style);
            b = new SolidBrush(System.Drawing.Color.FromArgb(Color));
            fex = new FontEx(e, MarginUp, MarginDown, MarginLeft);
        }
    }
}
