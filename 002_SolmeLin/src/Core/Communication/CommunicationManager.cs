using Norrotor.Protocol;
using SolmeLin.Core.Models;
using SolmeLin.Global;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility;
using System.IO.Ports;
using System.Threading;

namespace SolmeLin.Core.Communication
{
    /// <summary>
    /// None is the last member, so default(CommunicationType) is Download, not None.
    /// </summary>
    public enum CommunicationType
    {
        Download,
        Upload,
        Monitor,
        ExpansionCheck,
        None
    }

    public enum RunStatus
    {
        Run, Stop, Iap
    }

    /// <summary>
    /// Serial232 is value 0 and the default; Unknown is last.
    /// </summary>
    public enum PLCPortType
    {
        Serial232, Serial485, USB, Serial485_2, Unknown
    }

    public delegate ProgressScheduleDialog ReturnDialogMethod();
    
}
