using System.Globalization;
using System.Windows;
using System.Windows.Media;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// FBD符号表的一个格子的文字：第0列标签，第1列地址，第2列注释
    /// </summary>
    public class FBDTableText : FormattedText
    {
        public static Typeface Typeface { get { return new Typeface(FBDViewRow.TableFont.FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal); } }
        public static double FontSize { get { return FBDViewRow.TableFont.FontSize; } }
        public static Brush Foreground { get { return FBDViewRow.TableFont.FontColor; } }

        public FBDTableText(IFBDLabelTableItem item, int ix)
            : base(GetText(item, ix) ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, FontSize, Foreground)
        {
        }

        private static string GetText(IFBDLabelTableItem item, int ix)
        {
            switch (ix)
            {
                case 0: return item.Label;
                case 1: return item.Address;
                default: return item.Comment;
            }
        }
    }
}
