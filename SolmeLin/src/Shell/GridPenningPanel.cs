namespace SolmeLin.Shell
{
    /// <summary>
    /// 曲线图的调色板
    /// </summary>
    public static class GridPenningPanel
    {
        /// <summary>
        /// 八种曲线颜色，按ARGB打包（0xAARRGGBB），以ColorID &amp; 7选取
        /// </summary>
        public static readonly uint[] RGBA_Pens = new uint[]
        {
            0xFFFF0000, 0xFF0000FF, 0xFF008000, 0xFFFF8C00,
            0xFF800080, 0xFF008B8B, 0xFF8B4513, 0xFF000000,
        };
    }
}
