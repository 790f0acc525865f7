using System.Threading;
using System.Windows;

namespace SolmeLin.Threads
{
    /// <summary>
    /// 后台线程的基类：Start后先调用Before，然后调用Handle（循环模式下反复调用，直到Abort），最后调用After
    /// </summary>
    public abstract class BaseThreadManager
    {
        private string name;
        private bool isbackground;
        private bool isloop;
        private ThreadPriority priority;
        private Thread thread;
        /// <summary>
        /// Volatile so a flag written by Abort on another thread is seen by the running loop.
        /// </summary>
        private volatile bool thalive;
        private volatile bool thactive;

        public BaseThreadManager(string _name, bool _isbackground, bool _isloop, ThreadPriority _priority = ThreadPriority.Normal)
        {
            name = _name;
            isbackground = _isbackground;
            isloop = _isloop;
            priority = _priority;
        }

        public string Name { get { return name; } }
        /// <summary>
        /// 线程正在运行
        /// </summary>
        public bool ThAlive { get { return thalive; } }
        /// <summary>
        /// 线程没有被要求停止
        /// </summary>
        public bool ThActive { get { return thactive; } }

        public event RoutedEventHandler Aborted;

        public void Start()
        {
            // Start while running is ignored; once Run has ended, Start creates a fresh thread.
            if (thalive) return;
            thalive = true;
            thactive = true;
            thread = new Thread(Run) { Name = name, IsBackground = isbackground, Priority = priority };
            thread.Start();
        }

        private void Run()
        {
            try
            {
                Before();
                do
                {
                    Handle();
                    // After an Abort the wait is skipped, so the thread ends without one more
                    // interval.
                    if (isloop && thactive) Wait();
                }
                while (isloop && thactive);
                // After runs only when Before and every Handle return normally; the finally block
                // runs even if they throw.
                After();
            }
            finally
            {
                thalive = false;
                thactive = false;
                // Raised on the worker thread, not the UI thread; handlers that touch UI must
                // dispatch.
                Aborted?.Invoke(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// 循环模式下两次Handle之间的等待
        /// </summary>
        protected virtual void Wait()
        {
        }

        /// <summary>
        /// Only requests a stop: the current Handle finishes and the thread is not joined.
        /// </summary>
        public virtual void Abort()
        {
            thactive = false;
        }

        protected virtual void Before()
        {
        }

        protected virtual void After()
        {
        }

        protected abstract void Handle();
    }
}
