using System;
using System.Collections.Generic;
using SolmeLin.ExtendFunction.Print;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;
using SolmeLin.Properties;

namespace SolmeLin.Shell.Managers
{
    /// <summary>
    /// 各显示区域的字体设置，保存在用户目录的配置文件中
    /// </summary>
    public static class FontManager
    {
        #region Fonts
        /// <summary>
        /// 打印用的各类字体（PrintFontSettings.SaveGlobal/LoadGlobal按下标存取）
        /// </summary>
        public static readonly List<PrintFontData> Prints = new List<PrintFontData>();

        /// <summary>
        /// The display fonts are built on first use, so the print fonts above need no WPF font objects.
        /// </summary>
        private static class Fonts
        {
            /// <summary>
            /// All fields are filled together on the first access to any of them, whether through a
            /// Get method or through All.
            /// </summary>
            internal static FontData ladder, textladder, texttitle, textcomment, func, fbdnetwork, fbdvalue, fbdcomment, fbdtable, fbdmonitor;

            /// <summary>
            /// Because of the explicit static constructor, the defaults are created exactly at
            /// first access and not earlier.
            /// </summary>
            static Fonts()
            {
                CreateDefault(out ladder, out textladder, out texttitle, out textcomment, out func,
                    out fbdnetwork, out fbdvalue, out fbdcomment, out fbdtable, out fbdmonitor);
            }
        }

        /// <summary>
        /// Each call builds new instances. The ladder fonts allow sizes 8 to 12 and the others 8 to
        /// 24, since End is exclusive.
        /// </summary>
        internal static void CreateDefault(out FontData _ladder, out FontData _textladder, out FontData _texttitle, out FontData _textcomment,
            out FontData _func, out FontData _fbdnetwork, out FontData _fbdvalue, out FontData _fbdcomment, out FontData _fbdtable, out FontData _fbdmonitor)
        {
            _ladder = new FontData("梯形图", "Arial", 12, Colors.Black, 8, 13);
            _textladder = new FontData("梯形图文字", "Arial", 12, Colors.Black, 8, 13);
            _texttitle = new FontData("标题", "Microsoft YaHei", 14, Colors.Black, 8, 25);
            _textcomment = new FontData("注释", "Microsoft YaHei", 12, Colors.DarkGreen, 8, 25);
            _func = new FontData(Resources.FuncBlock, "Consolas", 13, Colors.Black, 8, 25);
            _fbdnetwork = new FontData(Resources.Text_FBDNetwork, "Microsoft YaHei", 12, Colors.Black, 8, 25);
            _fbdvalue = new FontData(Resources.Text_FBDValue, "Arial", 12, Colors.Black, 8, 25);
            _fbdcomment = new FontData(Resources.Text_FBDComment, "Microsoft YaHei", 11, Colors.DarkGreen, 8, 25);
            _fbdtable = new FontData(Resources.Text_FBDTable, "Microsoft YaHei", 12, Colors.Black, 8, 25);
            _fbdmonitor = new FontData("FBD监视", "Arial", 12, Colors.Blue, 8, 25);
        }

        public static FontData GetLadder() { return Fonts.ladder; }
        public static FontData GetTextLadder() { return Fonts.textladder; }
        public static FontData GetTextTitle() { return Fonts.texttitle; }
        public static FontData GetTextComment() { return Fonts.textcomment; }
        public static FontData GetFunc() { return Fonts.func; }
        public static FontData GetFBDNetwork() { return Fonts.fbdnetwork; }
        public static FontData GetFBDValue() { return Fonts.fbdvalue; }
        public static FontData GetFBDComment() { return Fonts.fbdcomment; }
        public static FontData GetFBDTable() { return Fonts.fbdtable; }
        public static FontData GetFBDMonitor() { return Fonts.fbdmonitor; }
        #endregion

        #region Save & Load
        /// <summary>配置文件</summary>
        public static string FileName
        {
            // The path is recomputed on each access: the roaming application data folder, then
            // SolmeLin\Fonts.xml.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SolmeLin", "Fonts.xml"); }
        }

        /// <summary>
        /// The order must match ElementNames index for index, so a new font is added at the same
        /// position in both. Reading this property triggers the creation of the defaults.
        /// </summary>
        private static FontData[] All
        {
            get { return new FontData[] { Fonts.ladder, Fonts.textladder, Fonts.texttitle, Fonts.textcomment, Fonts.func, Fonts.fbdnetwork, Fonts.fbdvalue, Fonts.fbdcomment, Fonts.fbdtable, Fonts.fbdmonitor }; }
        }

        /// <summary>
        /// These names are the element names in the saved file. Renaming one makes Load skip that
        /// font and keep its default.
        /// </summary>
        private static readonly string[] ElementNames = { "Ladder", "TextLadder", "TextTitle", "TextComment", "Func", "FBDNetwork", "FBDValue", "FBDComment", "FBDTable", "FBDMonitor" };

        public static void Save()
        {
            var xroot = new XElement("Fonts");
            var all = All;
            for (int i = 0; i < all.Length; i++) xroot.Add(all[i].Save(ElementNames[i]));
            // XElement.Save needs the folder to exist. I/O errors from the save reach the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            xroot.Save(FileName);
        }

        /// <summary>
        /// 读出配置文件，没有或损坏时保持默认
        /// </summary>
        public static void Load()
        {
            // With no file, the defaults stay.
            if (!File.Exists(FileName)) return;
            try
            {
                // Malformed XML throws here, before any font is changed. Only XmlException is
                // caught, so I/O errors still propagate. A missing element arrives as null and
                // FontData.Load ignores it.
                var xroot = XElement.Load(FileName);
                var all = All;
                for (int i = 0; i < all.Length; i++) all[i].Load(xroot.Element(ElementNames[i]));
            }
            catch (System.Xml.XmlException) { }
        }
        #endregion
    }
}
