namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 脉冲坐标记录
    /// </summary>
    public struct PulsePoint
    {
        #region 变量储存
        /// <summary>
        /// 记录所在脉冲的频率（注意，频率不可为浮点型）
        /// </summary>
        private int freq;
        /// <summary>
        /// 记录所在的时间
        /// </summary>
        private int time; 
        #endregion

        #region 属性
        /// <summary>
        /// 频率
        /// </summary>
        public int Freq
        {
            get { return this.freq; }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public int Time
        {
            get { return this.time; }
        }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_freq"></param>
        /// <param name="_time"></param>
        public PulsePoint(int _freq, int _time)
        {
            this.freq = _freq;
            this.time = _time;
        }

        /// <summary>
        /// 比较两 PulsePoint 是否完全相等
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Both fields must match; every PulsePoint.Null test depends on this. Null uses
            // int.MinValue for both, so a real point with those values would read as missing.
            if (obj is PulsePoint)
                if (((PulsePoint)obj).Freq == this.Freq)
                    return ((PulsePoint)obj).Time == this.Time;
            return false;
        }
        /// <summary>
        /// 获取当前对象的 Hash 码
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this.Freq.GetHashCode() ^ this.Time.GetHashCode();
        }

        /// <summary>
        /// 用于初始化或容错处理的记录
        /// </summary>
        public static PulsePoint Null = new PulsePoint(int.MinValue, int.MinValue);
    }

    /// <summary>
    /// 单个脉冲的坐标变化记录的详细信息
    /// </summary>
    public struct PulsePointInfo
    {
        private int pulseid;
        private PulsePoint point;

        public int PulseID
        {
            get { return this.pulseid; }
        }

        public PulsePoint Point
        {
            get { return this.point; }
        }

        public PulsePointInfo(int _pulseid, PulsePoint _point)
        {
            // PulseID indexes the model's fixed ten-slot list array, so it must be from 0 to 9.
            this.pulseid = _pulseid;
            this.point = _point;
        }
    }
}
