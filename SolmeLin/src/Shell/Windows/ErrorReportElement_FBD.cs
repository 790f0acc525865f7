/*
 * An FBD error, warning or info entry, tied either to a unit or to a cell (x, y) of a network. The
 * constructors subscribe to network and unit events; the handlers forward only the changes that
 * touch this entry, as its own UnitChanged and SizeChanged events. Resizes also shift the stored
 * cell, so the entry follows the layout. Dispose must be called to drop those subscriptions, and
 * each Clone subscribes anew.
 */
using SolmeLin.Core.Models;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace SolmeLin.Shell.Windows
{
    public class ErrorReportElement_FBD : IErrorReportElement_FBD, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Loaded once and shared by all entries; the indices match the Icon switch.
        /// </summary>
        private static ImageSource[] icons = new ImageSource[]
        {
            new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Error.png")),
            new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Warning.png")),
            new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Info.png"))
        };

        private ErrorReportStatus_FBD status;
        private string message;
        private FBDNetworkModel network;
        private int x;
        private int y;
        private FBDUnitModel unit;

        /// <summary>
        /// Cell form: unit stays null, so Unit looks up whatever currently occupies (x, y).
        /// </summary>
        public ErrorReportElement_FBD(ErrorReportStatus_FBD _status, string _message, FBDNetworkModel _network, int _x, int _y)
        {
            status = _status;
            message = _message;
            network = _network;
            unit = null;
            x = _x;
            y = _y;
            network.UnitChanged += OnNetworkUnitChanged;
            network.SizeChanged += OnNetworkSizeChanged;
        }

        /// <summary>
        /// Unit form: the network is taken from the unit's Parent. Only this form watches
        /// PropertyChanged, so it can tell when that network is detached.
        /// </summary>
        public ErrorReportElement_FBD(ErrorReportStatus_FBD _status, string _message, FBDUnitModel _unit, int _x, int _y)
        {
            status = _status;
            message = _message;
            network = _unit?.Parent;
            unit = _unit;
            x = _x;
            y = _y;
            unit.Post += OnUnitChanged;
            network.UnitChanged += OnNetworkUnitChanged;
            network.SizeChanged += OnNetworkSizeChanged;
            network.PropertyChanged += OnNetworkPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event FBDUnitEventHandler UnitChanged;

        public event FBDNetworkResizeEventHandler SizeChanged;

        public void Dispose()
        {
            if (unit != null)
                unit.Post -= OnUnitChanged;
            if(network != null)
            {
                network.UnitChanged -= OnNetworkUnitChanged;
                network.SizeChanged -= OnNetworkSizeChanged;
                network.PropertyChanged -= OnNetworkPropertyChanged;
            }
            // Also drops every handler that listeners attached to this entry.
            UnitChanged = null;
            SizeChanged = null;
            message = null;
            network = null;
            unit = null;
        }
        
        public ErrorReportStatus_FBD Status
        {
            get { return status; }
        }

        public string Message
        {
            get { return message; }
        }

        public FBDNetworkModel Network
        {
            get { return network; }
        }

        IFBDNetworkModel IErrorReportElement_FBD.Network
        {
            get { return network; }
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        public FBDUnitModel Unit
        {
            // A cell entry resolves its unit on each read, using the possibly shifted x and y.
            get { return unit == null ? network?.GetChild(x, y) : unit; }
        }

        IFBDUnitModel IErrorReportElement_FBD.Unit
        {
            get { return Unit; }
        }

        public ImageSource Icon
        {
            get
            {
                switch (status)
                {
                    case ErrorReportStatus_FBD.Error: return icons[0];
                    case ErrorReportStatus_FBD.Warning: return icons[1];
                    default: return null;
                }
            }
        }

        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void OnUnitChanged(object sender, FBDUnitEventArgs e)
        {
            UnitChanged?.Invoke(this, e);
        }

        private void OnNetworkUnitChanged(object sender, FBDUnitEventArgs e)
        {
            // Forwards the change only when (x, y) lies in the changed unit's rectangle widened by
            // one cell on each side. Example: X 4 and Width 2 accept x from 3 to 7 inclusive.
            if(e.Unit.X - 1 <= x && x <= e.Unit.X + e.Unit.Width + 1 && e.Unit.Y - 1 <= y && y <= e.Unit.Y + e.Unit.Height + 1)
                UnitChanged?.Invoke(this, e);
        }

        private void OnNetworkSizeChanged(object sender, FBDNetworkResizeEventArgs e)
        {
            // A resize at or before the entry's coordinate moves it along. Example: e.X 2, W 3 and
            // x 5 give x 8, while x 1 stays 1. X and Y are raised either way.
            if (e.X <= x)
                x += e.W;
            if (e.Y <= y)
                y += e.H;
            IvProp("X");
            IvProp("Y");
            SizeChanged?.Invoke(this, e);
        }

        private void OnNetworkPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("Parent"))
            {
                // When the network has lost its parent, listeners receive a Remove event for the
                // unit.
                if (network?.Parent == null)
                    UnitChanged?.Invoke(this, new FBDUnitEventArgs(Unit, FBDUnitEventArgs.Types.Remove));
            }
        }

        public ErrorReportElement_FBD Clone()
        {
            // The clone copies the current, possibly shifted, coordinates and makes its own
            // subscriptions, so the original and the clone each need Dispose.
            if (unit != null)
                return new ErrorReportElement_FBD(status, message, unit, x, y);
            else
                return new ErrorReportElement_FBD(status, message, network, x, y);
        }

        IErrorReportElement_FBD IErrorReportElement_FBD.Clone()
        {
            return this.Clone();
        }
    }
}
