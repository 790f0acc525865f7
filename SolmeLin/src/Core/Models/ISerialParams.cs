namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 串口参数：各项为SerialTransportManager中对应表的下标。
    /// </summary>
    public interface ISerialParams
    {
        /// <summary>
        /// Each index must stay within its table in SerialTransportManager.
        /// </summary>
        int SerialPortIndex { get; set; }
        int BaudRateIndex { get; set; }
        int DataBitIndex { get; set; }
        int StopBitIndex { get; set; }
        int CheckCodeIndex { get; set; }
        int Timeout { get; set; }
    }
}
