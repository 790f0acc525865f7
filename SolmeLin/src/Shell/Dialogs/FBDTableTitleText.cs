using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// FBD符号表表头的文字（VAR名称、DEVICE、COMMENT），用符号表字体的粗体
    /// </summary>
    public class FBDTableTitleText : FormattedText
    {
        private static readonly string[] Titles = { "VAR名称", "DEVICE", "COMMENT" };

        public static Typeface Typeface { get { return new Typeface(FBDViewRow.TableFont.FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal); } }
        public static double FontSize { get { return FBDViewRow.TableFont.FontSize; } }
        public static Brush Foreground { get { return FBDViewRow.TableFont.FontColor; } }

        public FBDTableTitleText(int ix)
            : base(Titles[ix < 0 ? 0 : (ix > 2 ? 2 : ix)], CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, FontSize, Foreground)
        {
        }
    }
}
