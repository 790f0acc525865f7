/*
 * Holds the data for an UnderBar event: the constructor stores the bar, a status and a message
 * once, and each is exposed both through public properties and through the IWindowEventArgs
 * members.
 */
using System;

namespace SolmeLin.Shell.Windows
{
    public class UnderBarEventArgs : IWindowEventArgs
    {
        UnderBar barStatus;
        UnderBarStatus status;
        String message;

        public UnderBar BARStatus { get { return barStatus; } }
        object IWindowEventArgs.TargetedObject { get { return barStatus; } }
        public UnderBarStatus Status { get { return status; } }
        /// <summary>
        /// Flags carries the status as its underlying integer, so handlers that only see
        /// IWindowEventArgs can still read it.
        /// </summary>
        int IWindowEventArgs.Flags { get { return (int)status; } }
        public String Message { get { return message; } }
        object IWindowEventArgs.RelativeObject { get { return message; } }

        public UnderBarEventArgs(UnderBar _barStatus, UnderBarStatus _status, String _message)
        {
            barStatus = _barStatus;
            status = _status;
            message = _message;
        }
    }
}
