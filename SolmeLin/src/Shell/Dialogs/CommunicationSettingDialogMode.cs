/*
 * The modes in which the communication settings dialog can open.
 */
namespace SolmeLin.Shell.Dialogs
{
    public enum CommunicationSettingDialogMode
    {
        SETTING,
        TEST,
        MONITOR,
        DOWNLOAD,
        UPLOAD,
        IAP_DOWNLOAD,
        COMPARE
    }
}
