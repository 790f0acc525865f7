namespace SolmeLin.Device
{
    /// <summary>
    /// Any device the program can target: a PLC model or a motion device.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Product series the device belongs to.
        /// </summary>
        EnumSeries ProductSeries { get; }
    }
}
