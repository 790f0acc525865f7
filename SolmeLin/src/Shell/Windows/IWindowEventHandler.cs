namespace SolmeLin.Shell.Windows
{
    public delegate void IWindowEventHandler(IWindow sender, IWindowEventArgs e);
}
