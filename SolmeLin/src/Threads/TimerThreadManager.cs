using System.Threading;

namespace SolmeLin.Threads
{
    /// <summary>
    /// 定时线程：每隔TimeSpan毫秒调用一次Handle
    /// </summary>
    public abstract class TimerThreadManager : BaseThreadManager
    {
        private int timespan = 100;

        public TimerThreadManager(string _name, bool _isbackground, bool _isloop)
            : base(_name, _isbackground, _isloop)
        {
        }

        /// <summary>
        /// 两次Handle之间的间隔（毫秒）
        /// </summary>
        public int TimeSpan
        {
            get { return timespan; }
            set { timespan = value; }
        }

        /// <summary>
        /// Sleeps in short steps so that Abort ends the thread without waiting out a long span.
        /// </summary>
        protected override void Wait()
        {
            for (int t = 0; t < timespan && ThActive; t += 50)
            {
                Thread.Sleep(System.Math.Min(50, timespan - t));
            }
        }
    }
}
