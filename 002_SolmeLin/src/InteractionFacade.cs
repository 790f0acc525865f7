using SolmeLin.Shell.Windows;
using SolmeLin.Utility;

namespace SolmeLin
{
    /// <summary>
    /// 程序的交互中心，由App启动时创建
    /// </summary>
    public class InteractionFacade : IInteractionFacade
    {
        private App app;
        public App App { get { return app; } }

        private MainWindow wndMain;
        public MainWindow WNDMain { get { return wndMain; } }

        public InteractionFacade(App _app)
        {
            app = _app;
            wndMain = new MainWindow(this);
            app.MainWindow = wndMain;
            wndMain.Show();
        }
    }
}
