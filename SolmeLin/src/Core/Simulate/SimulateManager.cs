using System;

namespace SolmeLin.Core.Simulate
{
    /// <summary>
    /// 仿真管理器：两个仿真串口（232口和485口）的线程和仿真显示，由交互中心创建
    /// </summary>
    public class SimulateManager : IDisposable
    {
        private InteractionFacade ifparent;
        private SimulateCOM232Manager mngcom232;
        private SimulateCOM485Manager mngcom485;
        private SimulateViewer viewer;

        public SimulateManager(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            // ifparent is assigned before the children are built, so their constructors can
            // already reach it through IFParent.
            mngcom232 = new SimulateCOM232Manager(this);
            mngcom485 = new SimulateCOM485Manager(this);
            viewer = new SimulateViewer(this);
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        public SimulateCOM232Manager MNGCOM232 { get { return mngcom232; } }
        public SimulateCOM485Manager MNGCOM485 { get { return mngcom485; } }
        public SimulateViewer Viewer { get { return viewer; } }

        /// <summary>
        /// 停止仍在运行的串口线程（同时关闭其仿真连接）
        /// </summary>
        public void Dispose()
        {
            // Only threads that are still alive are aborted. Both managers are disposed either
            // way, after their threads are stopped.
            if (mngcom232.ThAlive) mngcom232.Abort();
            if (mngcom485.ThAlive) mngcom485.Abort();
            mngcom232.Dispose();
            mngcom485.Dispose();
        }
    }
}
