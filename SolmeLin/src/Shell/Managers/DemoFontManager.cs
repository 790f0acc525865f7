namespace SolmeLin.Shell.Managers
{
    /// <summary>
    /// 字体设置界面预览用的一组字体：打开时从FontManager复制，确定时再写回
    /// </summary>
    public static class DemoFontManager
    {
        private static FontData ladder;
        private static FontData textladder;
        private static FontData texttitle;
        private static FontData textcomment;
        private static FontData func;
        private static FontData fbdnetwork;
        private static FontData fbdvalue;
        private static FontData fbdcomment;
        private static FontData fbdtable;
        private static FontData fbdmonitor;

        static DemoFontManager()
        {
            // The preview set starts from defaults made by FontManager.CreateDefault, and the
            // getters hand out these same objects, so edits through them change the preview.
            FontManager.CreateDefault(out ladder, out textladder, out texttitle, out textcomment, out func,
                out fbdnetwork, out fbdvalue, out fbdcomment, out fbdtable, out fbdmonitor);
        }

        public static FontData GetLadder() { return ladder; }
        public static FontData GetTextLadder() { return textladder; }
        public static FontData GetTextTitle() { return texttitle; }
        public static FontData GetTextComment() { return textcomment; }
        public static FontData GetFunc() { return func; }
        public static FontData GetFBDNetwork() { return fbdnetwork; }
        public static FontData GetFBDValue() { return fbdvalue; }
        public static FontData GetFBDComment() { return fbdcomment; }
        public static FontData GetFBDTable() { return fbdtable; }
        public static FontData GetFBDMonitor() { return fbdmonitor; }

        /// <summary>
        /// 把预览的字体写回FontManager（梯形图的图元字体不在设置界面中，不写回）
        /// </summary>
        public static void Apply()
        {
            FontManager.GetTextLadder().Setup(textladder);
            FontManager.GetTextTitle().Setup(texttitle);
            FontManager.GetTextComment().Setup(textcomment);
            FontManager.GetFunc().Setup(func);
            FontManager.GetFBDNetwork().Setup(fbdnetwork);
            FontManager.GetFBDValue().Setup(fbdvalue);
            FontManager.GetFBDComment().Setup(fbdcomment);
            FontManager.GetFBDTable().Setup(fbdtable);
            FontManager.GetFBDMonitor().Setup(fbdmonitor);
        }
    }
}
