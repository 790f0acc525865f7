/*
 * Fixed message strings for monitor start and stop and for connect success and error; all four are
 * 33 characters long.
 */
using System.Windows;
using SolmeLin.Utility;

namespace SolmeLin.Core.Communication.SamDrawUsb
{
    public class SamDrawSktoolComm
    {
        public const string MONITOR_START = "NORROTOR_MONITOR_START123456789ab";
        public const string MONITOR_STOP = "NORROTOR_MONITOR_STOP123456789abc";
        public const string CONNECT_SUCCESS = "NORROTOR_CONNECT_SUCCESS123456789";
        public const string CONNECT_ERROR = "NORROTOR_CONNECT_ERROR123456789ab";
    }
}
