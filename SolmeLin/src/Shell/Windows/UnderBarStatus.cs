/*
 * The states the status bar at the bottom can show.
 */
namespace SolmeLin.Shell.Windows
{
    public enum UnderBarStatus
    {
        Normal,
        Loading,
        Simulate,
        Monitor,
        Error
    }
}
