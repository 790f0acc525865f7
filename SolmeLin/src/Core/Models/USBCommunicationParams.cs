/*
 * Holds a project's USB link settings, a timeout and an auto-relink flag, and moves them to and
 * from an XML element, a length-prefixed binary record and a USBParamsHeader. The property setters
 * validate and raise PropertyChanged. The XML, binary and header Load overloads write the fields
 * directly, skipping both range checks and events. Clone copies through Load(IParams), so a copy
 * passes through the setters. Compare reports each setting that differs.
 */
using SolmeLin.Core.Files;
using SolmeLin.Properties;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    public class USBCommunicationParams : IParams, IDisposable, INotifyPropertyChanged
    {
        #region Data

        private ProjectPropertyParams parent;
        private int timeout;
        private bool isAutoRelink;

        #endregion

        #region Constructor

        public USBCommunicationParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            timeout = 50;
            isAutoRelink = true;
        }

        #endregion

        #region Properties

        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }

        public int Timeout
        {
            get { return timeout; }
            set
            {
                if (timeout == value)
                    return;
                // Out-of-range values fall back to 30, not to the nearest bound: 300 becomes 30.
                // The event is then raised even if the stored value was already 30.
                if (value < 30 || value > 255)
                {
                    value = 30;
                }
                timeout = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Timeout"));
            }
        }

        public bool IsAutoRelink
        {
            get { return isAutoRelink; }
            set
            {
                if (isAutoRelink == value)
                    return;
                isAutoRelink = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsAutoRelink"));
            }
        }

        #endregion

        #region Functions

        public IParams Clone()
        {
            return Clone(null);
        }

        /// <summary>
        /// The empty delegate lets the setters raise the event with no subscribers. Dispose sets it
        /// to null, so the setters must not be called after Dispose.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        public void Dispose()
        {
            parent = null;
            PropertyChanged = null;
        }

        public void Load(IParams iparams)
        {
            if (iparams is USBCommunicationParams)
            {
                USBCommunicationParams _params = (USBCommunicationParams)iparams;
                Timeout = _params.Timeout;
                IsAutoRelink = _params.IsAutoRelink;
            }
        }

        public void Load(XElement xele)
        {
            try
            {
                // A missing element or unparsable text throws and lands in the catch.
                int _timeout = int.Parse(xele.Element("Timeout").Value);
                // Only a lower bound is applied here: 20 becomes 50, but 300 is kept.
                timeout = _timeout >= 30 ? _timeout : 50;
                isAutoRelink = Boolean.Parse(xele.Element("IsAutoRelink").Value);
            }
            catch (Exception)
            {
                // Only the timeout is reset. The flag keeps its earlier value, or the newly parsed
                // one if only the timeout step failed.
                timeout = 50;
            }
        }

        public void Load(BinaryReader reader)
        {
            // The prefix counts payload bytes after itself: a 4-byte int plus a 1-byte bool gives
            // 5. Any surplus is read and discarded, so the reader ends at the end of the record.
            int length = reader.ReadInt32();
            timeout = reader.ReadInt32();
            isAutoRelink = reader.ReadBoolean();
            length -= 5;
            if (length > 0)
            {
                reader.ReadBytes(length);
            }
        }

        public void Load(USBParamsHeader header)
        {
            // Header bytes are taken as-is, without the 30–255 check.
            timeout = (int)header.bTimeout;
            isAutoRelink = header.bIsAutoRelink > 0;
        }

        public void Save(XElement xele)
        {
            xele.Add(new XElement("Timeout", this.timeout));
            xele.Add(new XElement("IsAutoRelink", this.isAutoRelink));
        }

        public void Save(BinaryWriter writer)
        {
            int length = 0;
            length += 5;
            writer.Write((int)length);
            writer.Write((int)timeout);
            writer.Write((bool)isAutoRelink);
        }

        public void Save(USBParamsHeader header)
        {
            // The cast keeps only the low byte: a timeout of 300 loaded from XML or binary would
            // be stored as 44.
            header.bTimeout = (byte)timeout;
            header.bIsAutoRelink = (byte)(isAutoRelink ? 1 : 0);
        }

        public USBCommunicationParams Clone(ProjectPropertyParams parent)
        {
            USBCommunicationParams _params = new USBCommunicationParams(parent);
            // The new instance starts at 50 and true, so only settings that differ go through the
            // setters and raise events.
            _params.Load(this);
            return _params;
        }

        public bool CheckParams()
        {
            return true;
        }

        public void Compare(USBCommunicationParams that, List<CompareParamsPair> pairs)
        {
            if (this.isAutoRelink != that.isAutoRelink)
            {
                // Each pair holds a label, this instance's value and the other instance's value.
                pairs.Add(new CompareParamsPair($"USB {Resources.USB_Relink}", isAutoRelink.ToString(), that.isAutoRelink.ToString()));
            }
            if (this.timeout != that.timeout)
            {
                pairs.Add(new CompareParamsPair($"USB {Resources.Timeout}", timeout.ToString(), that.timeout.ToString()));
            }
        }

        #endregion
    }
}
