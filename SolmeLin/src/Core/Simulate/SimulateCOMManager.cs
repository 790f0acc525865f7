/*
 * Runs the simulator's serial-port exchange on a thread per port. The abstract SimulateCOMManager
 * holds the parent SimulateManager, a native event handle for the port and the port's occupy type,
 * and the 232 and 485 subclasses each bind it to one port. Before fetches the port's event handle
 * from SimulateDllModel when none is held. Each Handle pass calls Exchange and then sleeps one
 * second, and After drops the handle. Abort runs the base abort, signals and clears the event, and
 * in the subclasses then closes the port through MNGAppInact.
 */
using static SolmeLin.Utility.App;
using SolmeLin.Core.Models;
using SolmeLin.Threads;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace SolmeLin.Core.Simulate
{
    public abstract class SimulateCOMManager : BaseThreadManager, ISimuCommManager, IDisposable
    {

        /// <summary>
        /// These are Win32 event functions imported from Kernel32; Abort uses SetEvent to release a
        /// thread blocked on the port's event.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);

        [DllImport("Kernel32.dll")]
        public static extern int SetEvent(IntPtr hEvent);
        [DllImport("Kernel32.dll")]
        public static extern int ResetEvent(IntPtr hEvent);

        private SimulateManager parent;
        /// <summary>
        /// Native event handle obtained from the simulation DLL; IntPtr.Zero marks that none is
        /// held, and Before, After, Abort and Dispose all rely on that marker.
        /// </summary>
        protected IntPtr comevent;

        private AppInteractionInfo.COMInfo.Types occupytype;

        /* 父仿真管理器 */
        public SimulateManager Parent
        {
            get { return parent; }
        }

        /* COM 口事件句柄 */
        public IntPtr COMEvent
        {
            get { return comevent; }
        }

        /* COM 口被占用类型 */
        public AppInteractionInfo.COMInfo.Types OccupyType
        {
            set { occupytype = value; }
            get { return occupytype; }
        }

        protected SimulateCOMManager(SimulateManager _parent, string _threadname)
            : base(_threadname, false, true, System.Threading.ThreadPriority.Normal)
        {
            parent = _parent;
            comevent = IntPtr.Zero;
        }

        public void Dispose()
        {
            parent = null;
            comevent = IntPtr.Zero;
        }

        protected override void After()
        {
            base.After();

            comevent = IntPtr.Zero;
        }

        /// <summary>
        /// 连接期间每次Handle：仿真PLC从本口发出的数据送到连接的另一端；本口为Modbus主站时，把工程的各Modbus表发给从站
        /// </summary>
        protected void Exchange(int comid)
        {
            // A missing link anywhere in the parent chain makes project null. The port is still
            // read, but the parameter lookup below then yields null, so no Modbus table is sent.
            var project = parent?.IFParent?.MDProj;
            try
            {
                MNGAppInact.Simu_ReadCOM(comid);
                // An id of 0 selects PARACom232; any other id selects PARACom485.
                var para = comid == 0 ? project?.PARAProj.PARACom232 : project?.PARAProj.PARACom485;
                // Tables are pushed only when this port's parameters make it the Modbus master,
                // with one Simu_SendModbus call per child index. With three tables, for example,
                // indexes 0, 1 and 2 are sent in that order.
                if (para != null && para.ComType == CommunicationInterfaceParams.ComTypes.Master)
                    for (int i = 0; i < project.Modbus.Children.Count; i++)
                        MNGAppInact.Simu_SendModbus(comid, i);
            }
            catch (Exception)
            {
                // 表中不是数字的文字或缺少仿真引擎时跳过这一次
            }
        }

        public override void Abort()
        {
            base.Abort();

            // The event is signalled before the handle is cleared, so anything waiting on it wakes
            // instead of blocking; with no handle held, nothing is signalled.
            if (comevent != IntPtr.Zero)
            {
                SetEvent(comevent);
                comevent = IntPtr.Zero;
            }
        }

    }


    /* 仿真 COM 口线程 */
    public class SimulateCOM232Manager : SimulateCOMManager
    {
        public SimulateCOM232Manager(SimulateManager _parent)
            : base(_parent, "仿真COM232") { }

        protected override void Before()
        {
            base.Before();

            // The handle is fetched once and reused by later Before calls on the same object,
            // until After or Abort clears it.
            if (comevent == IntPtr.Zero)
                comevent = SimulateDllModel.COM_GetCOMEvent((int)AppInteractionInfo.COMType.SERIAL_232);
        }

        protected override void Handle()
        {
            // Once a second the port's data and Modbus tables go over the link, until Abort.
            Exchange((int)AppInteractionInfo.COMType.SERIAL_232);
            System.Threading.Thread.Sleep(1000);
        }

        public override void Abort()
        {
            // The base abort, including signalling the event, runs before the port is closed.
            base.Abort();

            // 关闭 COM 口
            MNGAppInact.Simu_CloseCOM(MNGAppInact.AppID, (int)AppInteractionInfo.COMType.SERIAL_232);
        }
    }

    public class SimulateCOM485Manager : SimulateCOMManager
    {
        public SimulateCOM485Manager(SimulateManager _parent)
            : base(_parent, "仿真COM485") { }

        protected override void Before()
        {
            base.Before();

            if (comevent == IntPtr.Zero)
                comevent = SimulateDllModel.COM_GetCOMEvent((int)AppInteractionInfo.COMType.SERIAL_485);
        }

        protected override void Handle()
        {
            Exchange((int)AppInteractionInfo.COMType.SERIAL_485);
            // Uses the same one-second pacing as the 232 port.
            System.Threading.Thread.Sleep(1000);
        }

        public override void Abort()
        {
            base.Abort();

            // 关闭 COM 口
            MNGAppInact.Simu_CloseCOM(MNGAppInact.AppID, (int)AppInteractionInfo.COMType.SERIAL_485);
        }
    }
}
