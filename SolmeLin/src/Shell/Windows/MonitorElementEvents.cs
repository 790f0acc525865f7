/*
 * A handler type and the kinds of edit made to the monitor's element list.
 */
namespace SolmeLin.Shell.Windows
{
    public delegate void MonitorElementEventHandler(object sender, MonitorElementEventArgs e);

    public enum MonitorElementEvents
    {
        Add,
        QuickAdd,
        Insert,
        Delete,
        DeleteAll,
        SetValue,
        SetAll
    }
}
