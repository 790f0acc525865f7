using System.Linq;
using Norrotor.Protocol;
using SolmeLin.Threads;

namespace SolmeLin.Core.Communication
{
    public partial class SerialPortManager
    {
        /// <summary>
        /// One-line description of a port of another instance, e.g. "COM3 9600,8,NONE,1".
        /// An index outside its table shows as "?".
        /// </summary>
        public static string GetFormat(AppInteractionInfo.COMInfo info)
        {
            return string.Format("{0} {1},{2},{3},{4}", info.SerialPortName,
                Pick(BAUDRATES.Cast<object>().ToArray(), info.BaudIndex),
                Pick(DATABITS.Cast<object>().ToArray(), info.DataBitIndex),
                Pick(PARITYS, info.CheckCodeIndex),
                Pick(STOPBITS.Cast<object>().ToArray(), info.StopBitIndex));
        }

        private static object Pick(object[] table, int index)
        {
            return index >= 0 && index < table.Length ? table[index] : "?";
        }
    }
}
