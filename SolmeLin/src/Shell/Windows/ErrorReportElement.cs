using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolmeLin.Core.Generate;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 错误列表中的一项：编译器报告的指令、所在程序和程序段
    /// </summary>
    public class ErrorReportElement
    {
        /// <summary>
        /// Index 0 is the error icon and index 1 the warning icon.
        /// </summary>
        protected static readonly ImageSource[] icons = new ImageSource[]
        {
            new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Error.png")),
            new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Warning.png")),
        };

        protected PLCOriginInst inst;
        protected LadderNetworkModel network;
        protected int status;
        protected string message;

        /// <summary>
        /// A report built from an instruction is always an error. A null instruction gives an empty
        /// message and no location.
        /// </summary>
        public ErrorReportElement(PLCOriginInst _inst)
        {
            inst = _inst;
            network = _inst?.Network;
            status = 0;
            message = _inst?.ToString() ?? string.Empty;
        }

        /// <summary>无法生成的指令及原因</summary>
        public ErrorReportElement(PLCOriginInst _inst, string _reason) : this(_inst)
        {
            // The message becomes "<instruction>: <reason>"; an empty reason leaves the
            // instruction text alone.
            if (!string.IsNullOrEmpty(_reason)) message = string.Format("{0}: {1}", message, _reason);
        }

        /// <summary>
        /// For subclasses that report without an instruction; inst and network stay null.
        /// </summary>
        protected ErrorReportElement(int _status, string _message)
        {
            status = _status;
            message = _message ?? string.Empty;
        }

        /// <summary>0为错误，1为警告</summary>
        public int Status { get { return status; } }
        public bool IsError { get { return status == 0; } }
        public bool IsWarning { get { return status == 1; } }
        public string Message { get { return message; } }
        /// <summary>
        /// Any status other than 0 maps to the warning icon, so an unexpected status cannot index
        /// past the array.
        /// </summary>
        public ImageSource Icon { get { return icons[status == 0 ? 0 : 1]; } }
        public PLCOriginInst OriginInst { get { return inst; } }
        public LadderNetworkModel Network { get { return network; } }
        public LadderDiagramModel Diagram { get { return network?.Parent; } }
        /// <summary>所在程序及程序段</summary>
        public virtual string Location
        {
            // Empty when there is no network. Otherwise the text is "<program> - <Network> <ID>".
            get { return network == null ? string.Empty : string.Format("{0} - {1} {2}", network.Parent?.Name, Properties.Resources.Network, network.ID); }
        }
    }
}
