using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD网络在第X列插入了W列、在第Y行插入了H行，原来在其后的格向右、向下平移
    /// </summary>
    public class FBDNetworkResizeEventArgs : EventArgs
    {
        private int x, y, w, h;

        /// <summary>
        /// No range check is made; cells after column X shift right by W and cells after row Y
        /// shift down by H.
        /// </summary>
        public FBDNetworkResizeEventArgs(int _x, int _y, int _w, int _h)
        {
            x = _x;
            y = _y;
            w = _w;
            h = _h;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int W { get { return w; } }
        public int H { get { return h; } }
    }
}
