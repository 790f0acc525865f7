using System.Windows.Media;
using SolmeLin.Shell.Managers;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// FBD视图的行与字体：网络、数值、注释、符号表所用的字体和符号表的行高。
    /// 平时取FontManager的设置，字体设置界面预览时取DemoFontManager的设置（Load）
    /// </summary>
    public static class FBDViewRow
    {
        private static FontData networkfont = FontManager.GetFBDNetwork();
        private static FontData valuefont = FontManager.GetFBDValue();
        private static FontData commentfont = FontManager.GetFBDComment();
        private static FontData tablefont = FontManager.GetFBDTable();

        public static FontData NetworkFont { get { return networkfont; } }
        public static FontData ValueFont { get { return valuefont; } }
        public static FontData CommentFont { get { return commentfont; } }
        public static FontData TableFont { get { return tablefont; } }

        /// <summary>符号表一行的高度：字号加上下留白</summary>
        public static double TableLineHeight { get { return tablefont.FontSize * 1.5 + 4; } }

        /// <summary>符号表表头的底色</summary>
        public static readonly Brush TableTitleBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE8, 0xF0));

        /// <summary>
        /// 换用另一组字体
        /// </summary>
        public static void Load(FontData network, FontData value, FontData comment, FontData table)
        {
            networkfont = network;
            valuefont = value;
            commentfont = comment;
            tablefont = table;
        }
    }
}
