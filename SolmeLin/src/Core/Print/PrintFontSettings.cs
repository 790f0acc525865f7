/*
 * Keeps a Font, a Brush and a FontEx for each Enum_PrintFont value, held for one SamPrinter in
 * three parallel lists indexed by the enum's integer value. The constructor fills every slot with
 * the system default font, a black brush and a fresh FontEx, then LoadGlobal overwrites slots from
 * FontManager.Prints. SaveGlobal writes the current lists back there, so that stored list carries
 * settings between objects. Get and set calls return quietly for indexes outside the lists. After
 * Dispose the lists are null and further calls throw.
 */
using SolmeLin.ExtendFunction.Print;
using SolmeLin.Shell.Managers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SolmeLin.Core.Print
{
    /* 喷墨打印机文本字体设置 */
    public class PrintFontSettings : IDisposable
    {
        private SamPrinter parent;
        private List<Font> fonts;
        private List<Brush> bshs;
        private List<FontEx> fontexs;

        /* 构造函数 */
        public PrintFontSettings(SamPrinter _parent)
        {
            parent = _parent;

            // Each list gets one entry per enum value, so all three have the same length. Every
            // font slot starts as the same SystemFonts.DefaultFont object, and every brush slot as
            // the shared black brush.
            fonts = Enum.GetValues(typeof(Enum_PrintFont)).Cast<Enum_PrintFont>().Select(e => SystemFonts.DefaultFont).ToList();
            bshs = Enum.GetValues(typeof(Enum_PrintFont)).Cast<Enum_PrintFont>().Select(e => System.Drawing.Brushes.Black).ToList();
            fontexs = Enum.GetValues(typeof(Enum_PrintFont)).Cast<Enum_PrintFont>().Select(e => new FontEx(e)).ToList();

            // Runs after the lists exist because LoadGlobal writes into them by index.
            LoadGlobal();
        }

        /* 资源释放 */
        public void Dispose()
        {
            // Clear empties the lists without disposing the fonts or brushes they hold; the ?.
            // guards let Dispose run a second time without error.
            fonts?.Clear();
            bshs?.Clear();
            fontexs?.Clear();

            parent = null;
            fonts = null;
            bshs = null;
            fontexs = null;
        }

        /* 父打印机 */
        public SamPrinter Parent
        {
            get { return parent; }
        }

        /* 所属打印机的 Fonts */
        public IList<Font> Fonts
        {
            get { return fonts; }
        }

        /* 所属打印机的 Brushes */
        public IList<Brush> Brushes
        {
            get { return bshs; }
        }

        /* 所属打印机的 FontExs */
        public IList<FontEx> FontExs
        {
            get { return fontexs; }
        }

        /* 根据位置设置字体 */
        public void SetValue(Enum_PrintFont e, Font v)
        {
            int _e = (int)e;
            // Only the fonts list's length is checked, which covers the brush and FontEx lists too
            // because all three are built to the same length. For example, with five enum values,
            // indexes 0 to 4 are stored and anything else returns unchanged.
            if (_e < 0 || _e >= fonts.Count())
                return;
            fonts[_e] = v;
        }

        /* 根据位置设置字体画笔 */
        public void SetValue(Enum_PrintFont e, Brush b)
        {
            int _e = (int)e;
            if (_e < 0 || _e >= fonts.Count())
                return;
            bshs[_e] = b;
        }

        /* 根据位置获取字体设置 */
        public void GetValue(Enum_PrintFont e, out Font f, out Brush b)
        {
            int _e = (int)e;

            // Both outputs are set to null first, so an out-of-range value hands back nulls; C#
            // requires out parameters to be assigned on every path.
            f = null;
            b = null;

            if (_e < 0 || _e >= fonts.Count())
                return;

            f = fonts[_e];
            b = bshs[_e];
        }

        /* 根据位置获取追加字体设置 */
        public FontEx GetEx(Enum_PrintFont e)
        {
            int _e = (int)e;

            if (_e < 0 || _e >= fontexs.Count())
                return null;

            return fontexs[_e];
        }

        /* 保存全局设置 */
        public void SaveGlobal()
        {
            // The global list is cleared and rebuilt in enum order, one PrintFontData per slot, so
            // that position i matches enum value i when LoadGlobal reads it back.
            FontManager.Prints.Clear();
            for (int i = 0; i < fonts.Count(); i++)
            {
                Font f = fonts[i];
                Brush b = bshs[i];
                FontEx fex = fontexs[i];
                PrintFontData p = new PrintFontData(f, b, fex);
                FontManager.Prints.Add(p);
            }
        }

        /* 加载全局设置 */
        public void LoadGlobal()
        {
            // Loops over the stored entries rather than the local lists, casting each index back
            // to the enum. PrintFontData.ToValue produces the font, brush and FontEx that replace
            // slot i. If fewer entries are stored than there are enum values, the remaining slots
            // keep their defaults.
            for (int i = 0; i < FontManager.Prints.Count(); i++)
            {
                Enum_PrintFont e = (Enum_PrintFont)i;
                PrintFontData p = FontManager.Prints[i];
                Font f = null;
                Brush b = null;
                FontEx fex = null;
                p.ToValue(e, out f, out b, out fex);
                fonts[i] = f;
                bshs[i] = b;
                fontexs[i] = fex;
            }
        }
    }
}
