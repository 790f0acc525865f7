namespace SolmeLin.Utility
{
    /// <summary>
    /// Version number of the program, a project or a module: main.sub.modify, plus a temporary
    /// build number. Versions order by main, then sub, modify and temporary.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// The program's own version, taken from the assembly version; App.Version_App is this
        /// object, and the project model reads it here so it needs no WPF application.
        /// </summary>
        public static readonly Version Program = FromAssembly();

        private static Version FromAssembly()
        {
            System.Version v = typeof(Version).Assembly.GetName().Version;
            return new Version { Ver_Main = v.Major, Ver_Sub = v.Minor, Ver_Modify = v.Build, Ver_Temporary = v.Revision };
        }

        public int Ver_Main { get; set; }
        public int Ver_Sub { get; set; }
        public int Ver_Modify { get; set; }
        public int Ver_Temporary { get; set; }

        /// <summary>
        /// Negative when a is older than b, 0 when equal, positive when newer. A null version is
        /// older than any other.
        /// </summary>
        private static int Compare(Version a, Version b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            if (a.Ver_Main != b.Ver_Main) return a.Ver_Main.CompareTo(b.Ver_Main);
            if (a.Ver_Sub != b.Ver_Sub) return a.Ver_Sub.CompareTo(b.Ver_Sub);
            if (a.Ver_Modify != b.Ver_Modify) return a.Ver_Modify.CompareTo(b.Ver_Modify);
            return a.Ver_Temporary.CompareTo(b.Ver_Temporary);
        }

        public static bool operator <(Version a, Version b) { return Compare(a, b) < 0; }
        public static bool operator >(Version a, Version b) { return Compare(a, b) > 0; }
        public static bool operator <=(Version a, Version b) { return Compare(a, b) <= 0; }
        public static bool operator >=(Version a, Version b) { return Compare(a, b) >= 0; }

        /// <summary>
        /// "main.sub.modify", with ".temporary" added when it is not 0: "1.2.3", "1.2.3.4".
        /// </summary>
        public override string ToString()
        {
            return Ver_Temporary == 0
                ? string.Format("{0}.{1}.{2}", Ver_Main, Ver_Sub, Ver_Modify)
                : string.Format("{0}.{1}.{2}.{3}", Ver_Main, Ver_Sub, Ver_Modify, Ver_Temporary);
        }
    }
}
