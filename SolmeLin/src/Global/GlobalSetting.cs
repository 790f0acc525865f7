namespace SolmeLin.Global
{
    /// <summary>
    /// Settings shared by the whole program, with their defaults.
    /// </summary>
    public static class GlobalSetting
    {
        private static bool issavedbytime = false;
        private static int savetimespan = 10;
        private static bool isinstbytime = true;
        private static int insttimespan = 1;
        private static int ladderxcapacity = 10;
        private static string maintitle = "SolmeLin";

        /// <summary>
        /// Whether the project is saved automatically every SaveTimeSpan.
        /// </summary>
        public static bool IsSavedByTime { get { return issavedbytime; } set { issavedbytime = value; } }
        /// <summary>
        /// Auto save interval in minutes.
        /// </summary>
        public static int SaveTimeSpan { get { return savetimespan; } set { savetimespan = value; } }
        /// <summary>
        /// Whether the instruction lists of modified networks are rebuilt every InstTimeSpan.
        /// </summary>
        public static bool IsInstByTime { get { return isinstbytime; } set { isinstbytime = value; } }
        /// <summary>
        /// Instruction list rebuild interval in seconds.
        /// </summary>
        public static int InstTimeSpan { get { return insttimespan; } set { insttimespan = value; } }
        /// <summary>
        /// Number of unit columns in a ladder row; converters raise it when their rows are wider.
        /// </summary>
        public static int LadderXCapacity { get { return ladderxcapacity; } set { ladderxcapacity = value; } }
        /// <summary>
        /// Title of the main window; a branded build sets its own.
        /// </summary>
        public static string MainTitle { get { return maintitle; } set { maintitle = value; } }
    }
}
