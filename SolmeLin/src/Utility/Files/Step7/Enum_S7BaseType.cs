namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7-200 的存储区：I、Q、M、V、SM、T、C、HC、AI、AQ、L</summary>
    public enum Enum_S7BaseType
    {
        /// <summary>
        /// Declaration order is the numeric value used as the high half of S7Project.VIs keys, so
        /// reordering changes the sort order.
        /// </summary>
        BIT_INPUT,
        BIT_OUTPUT,
        BIT_MEM,
        BIT_MEM_DB,
        BIT_MEM_SYSM,
        BIT_TIMER,
        BIT_COUNTER,
        BIT_COUNTER_HSCODE,
        BIT_ANALOG_INPUT,
        BIT_ANALOG_OUTPUT,
        BIT_LOCALSTACK,
    }
}
