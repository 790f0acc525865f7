using System;
using System.Globalization;
using System.Windows;

namespace SolmeLin.Utility
{
    /// <summary>
    /// 程序的WPF应用；入口在SolmeLin.AppMain.StartPoint，它填好启动信息后调用new App().Run()
    /// </summary>
    public partial class App : Application
    {
        public enum WindowsVersions
        {
            WindowsXP,
            WindowsVista,
            Windows7,
            Windows8,
            Windows10,
            Other
        }

        #region Start information
        public static SolmeLinStartInfo SolmeLinStartInfo;
        /// <summary>
        /// 由宿主程序启动时的信息，独立运行时为null
        /// </summary>
        public static SamDrawStartInfo SamDrawStartInfo;
        /// <summary>
        /// 启动后自动打开的工程文件，为空时不打开
        /// </summary>
        public static string AutoOpenFileFullPath;
        public static InteractionFacade IFParent;
        /// <summary>与同时运行的其他实例通信</summary>
        public static SolmeLin.Threads.AppInteractionManager MNGAppInact;
        #endregion

        #region Versions
        public static readonly Version Version_App = Version.Program;
        public static readonly Version Version_Iap = new Version { Ver_Main = 1, Ver_Sub = 0, Ver_Modify = 0 };
        /// <summary>
        /// Evaluated on every read.
        /// </summary>
        public static WindowsVersions Version_Win { get { return GetWindowsVersion(Environment.OSVersion); } }

        /// <summary>
        /// Tests run in order: 6.0 and 6.1 must come before the general Major == 6 case, which maps
        /// every other 6.x to Windows8.
        /// </summary>
        private static WindowsVersions GetWindowsVersion(OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT) return WindowsVersions.Other;
            System.Version v = os.Version;
            if (v.Major == 5) return WindowsVersions.WindowsXP;
            if (v.Major == 6 && v.Minor == 0) return WindowsVersions.WindowsVista;
            if (v.Major == 6 && v.Minor == 1) return WindowsVersions.Windows7;
            if (v.Major == 6) return WindowsVersions.Windows8;
            // Without a compatibility manifest, Windows 10 reports 6.2 and lands on Windows8
            // instead.
            if (v.Major >= 10) return WindowsVersions.Windows10;
            return WindowsVersions.Other;
        }
        #endregion

        public static bool CultureIsZH_CN()
        {
            // Only an exact zh-CN match counts; zh-TW or the neutral "zh" return false.
            return CultureInfo.CurrentUICulture.Name.Equals("zh-CN", StringComparison.OrdinalIgnoreCase);
        }

        public App()
        {
            InitializeComponent();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Created after base.OnStartup; AppInteractionManager takes the facade, so it must
            // exist first.
            IFParent = new InteractionFacade(this);
            IFParent.MNGPipe?.Started();
            MNGAppInact = new SolmeLin.Threads.AppInteractionManager(IFParent);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null check covers an exit before OnStartup created the manager.
            MNGAppInact?.Post(SolmeLin.Threads.AppInteractionMessage.Types.CloseApp);
            base.OnExit(e);
        }
    }
}
