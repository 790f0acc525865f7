namespace SolmeLin.Device
{
    /// <summary>
    /// Product series of a device. FGs is the default for PLC models, the GC models report FBs,
    /// and MotionDevice reports Motion.
    /// </summary>
    public enum EnumSeries
    {
        FGs,
        FBs,
        Motion
    }
}
