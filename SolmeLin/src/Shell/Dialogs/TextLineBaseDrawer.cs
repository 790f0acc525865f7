using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using SolmeLin.Shell.Managers;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 画一行文字的公共部分：按字体设置缓存字形，字体设置改变后InvalidateText清除缓存
    /// </summary>
    public static class TextLineBaseDrawer
    {
        /// <summary>
        /// Entries are found through FontData's equality and hash, and they stay cached until
        /// InvalidateText clears them all.
        /// </summary>
        private static Dictionary<FontData, Typeface> typefaces = new Dictionary<FontData, Typeface>();

        /// <summary>
        /// 字体设置改变后调用，下次绘制时重新生成字形
        /// </summary>
        public static void InvalidateText()
        {
            typefaces.Clear();
        }

        public static Typeface GetTypeface(FontData font)
        {
            Typeface typeface;
            if (!typefaces.TryGetValue(font, out typeface))
            {
                // Only the family goes into the typeface, with normal style, weight and stretch;
                // size and colour are applied in CreateText.
                typeface = new Typeface(font.FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                typefaces[font] = typeface;
            }
            return typeface;
        }

        public static FormattedText CreateText(string text, FontData font)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, GetTypeface(font), font.FontSize, font.FontColor);
        }
    }
}
