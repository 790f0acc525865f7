namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>指令与累加器的关系</summary>
    public enum KVSUnitKind
    {
        /// <summary>
        /// None is 0, the default for formats added without a kind.
        /// </summary>
        None,
        /// <summary>读入并写回累加器</summary>
        In,
        /// <summary>写入累加器</summary>
        LD,
        /// <summary>读出累加器</summary>
        ST,
    }
}
