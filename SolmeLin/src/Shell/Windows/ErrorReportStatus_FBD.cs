namespace SolmeLin.Shell.Windows
{
    public enum ErrorReportStatus_FBD
    {
        Error,
        Warning,
    }
}
