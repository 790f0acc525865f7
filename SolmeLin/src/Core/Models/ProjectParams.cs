/*
 * Holds two groups of project settings: network addressing, and controller options covering the
 * watchdog, the real-time clock and the power-down detect time. Each group is written to and read
 * from XML elements, a length-prefixed binary record and a header object, and can be cloned or
 * filled from another instance of the same class. Property setters raise PropertyChanged, while
 * the XML, binary and header loads write fields directly and raise nothing. OtherParams also
 * listens to its parent's PropertyChanged, so Dispose must run to remove that handler.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using SolmeLin.Core.Files;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// Network settings of one project. IP values are IPv4 addresses packed into an Int32 with the
    /// first octet in the most significant byte.
    /// </summary>
    public class NetParams : INetParams
    {
        /// <summary>
        /// Null when the instance comes from Clone(), which passes no parent; UsedDestIP
        /// dereferences it and needs it set.
        /// </summary>
        private ProjectPropertyParams parent;
        private NetWorkModes workmode;
        private Boolean isused;
        private Int32 ipsource;
        private Int32 iptarget;
        private Int32 subnetmask;
        private Int32 gateway;
        private Int32 portsource;
        private Int32 porttarget;

        public NetParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            isused = false;
            workmode = NetWorkModes.Client;
            // The casts must be unchecked because constants such as 0xc0a801c8 exceed
            // Int32.MaxValue and become negative Int32 values; a plain cast of such a constant
            // does not compile.
            ipsource = unchecked((Int32)0xc0a801c8);  // 192.168.1.200
            iptarget = unchecked((Int32)0xc0a80164);  // 192.168.1.100
            subnetmask = unchecked((Int32)0xffffff00);  // 255.255.255.0
            gateway = unchecked((Int32)0xc0a80101);     // 192.168.1.1
            portsource = 2000;
            porttarget = 1000;
        }

        public void Dispose()
        {
            parent = null;
        }

        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }

        public NetWorkModes WorkMode
        {
            get { return workmode; }
            set
            {
                workmode = value;
                InvokePropertyChanged("WorkMode");
            }
        }

        public Boolean IsUsed
        {
            get { return isused; }
            set
            {
                isused = value;
                InvokePropertyChanged("IsUsed");
            }
        }

        public Int32 IPSource
        {
            get { return ipsource; }
            set
            {
                ipsource = value;
                InvokePropertyChanged("IPSource");
            }
        }

        public Int32 IPTarget
        {
            get { return iptarget; }
            set
            {
                iptarget = value;
                InvokePropertyChanged("IPTarget");
            }
        }

        public Int32 SubNetMask
        {
            get { return subnetmask; }
            set
            {
                subnetmask = value;
                InvokePropertyChanged("SubNetMask");
            }
        }

        public Int32 Gateway
        {
            get { return gateway; }
            set
            {
                gateway = value;
                InvokePropertyChanged("Gateway");
            }
        }

        public Int32 PortSource
        {
            get { return portsource; }
            set
            {
                // Clamps to 0..9999, so 12000 becomes 9999 and -5 becomes 0. The XML, binary and
                // header loads skip this clamp.
                portsource = Math.Max(Math.Min(value, 9999), 0);
                InvokePropertyChanged("PortSource");
            }
        }

        public Int32 PortTarget
        {
            get { return porttarget; }
            set
            {
                porttarget = Math.Max(Math.Min(value, 9999), 0);
                InvokePropertyChanged("PortTarget");
            }
        }

        public Boolean UsedDestIP
        {
            get
            {
                // True unless the parent is an RT1061 whose PARACom2 works as TCP/IP master.
                return !parent.IsRT1061
                    || parent.PARACom2.ComType != CommunicationInterfaceParams.ComTypes.TCPIPMaster;
            }
        }


        #region IPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(String propname)
        {
            // The null-conditional call lets the event fire with no subscribers attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propname));
        }

        #endregion


        #region ISave Members

        public void Save(XElement xele)
        {
            // The mode is written by name through ToString, and Enum.Parse in Load(XElement) reads
            // it back.
            xele.Add(new XElement("WorkMode", workmode));
            xele.Add(new XElement("IsUsed", isused));
            xele.Add(new XElement("IPSource", ipsource));
            xele.Add(new XElement("IPTarget", iptarget));
            xele.Add(new XElement("SubNetMask", subnetmask));
            xele.Add(new XElement("Gateway", gateway));
            xele.Add(new XElement("PortSource", portsource));
            xele.Add(new XElement("PortTarget", porttarget));
        }

        /// <summary>
        /// Like Load(NetParamsHeader), this writes the fields directly. A missing or unreadable
        /// element keeps its value.
        /// </summary>
        public void Load(XElement xele)
        {
            if (xele == null) return;
            // Each field has its own try, so a bad element spoils only that field. Element returns
            // null for a missing name, so the .Value access throws and the exception is swallowed.
            try { workmode = (NetWorkModes)Enum.Parse(typeof(NetWorkModes), xele.Element("WorkMode").Value); } catch (Exception) { }
            try { isused = bool.Parse(xele.Element("IsUsed").Value); } catch (Exception) { }
            try { ipsource = Int32.Parse(xele.Element("IPSource").Value); } catch (Exception) { }
            try { iptarget = Int32.Parse(xele.Element("IPTarget").Value); } catch (Exception) { }
            try { subnetmask = Int32.Parse(xele.Element("SubNetMask").Value); } catch (Exception) { }
            try { gateway = Int32.Parse(xele.Element("Gateway").Value); } catch (Exception) { }
            try { portsource = Int32.Parse(xele.Element("PortSource").Value); } catch (Exception) { }
            try { porttarget = Int32.Parse(xele.Element("PortTarget").Value); } catch (Exception) { }
        }

        /// <summary>
        /// The leading Int32 counts the bytes that follow: 1 + 1 + 4 * 4 + 2 * 4 = 26.
        /// </summary>
        public void Save(BinaryWriter bw)
        {
            bw.Write((Int32)26);
            // The mode is narrowed to one byte, matching the 1 counted for it in the record
            // length.
            bw.Write((Byte)workmode);
            bw.Write(isused);
            bw.Write(ipsource);
            bw.Write(iptarget);
            bw.Write(subnetmask);
            bw.Write(gateway);
            bw.Write(portsource);
            bw.Write(porttarget);
        }

        /// <summary>
        /// Bytes past the 26 read here are skipped, so the reader stays at the end of the record.
        /// </summary>
        public void Load(BinaryReader br)
        {
            // The length is read before the fields, but all 26 bytes are read even when it is
            // smaller.
            Int32 length = br.ReadInt32();
            workmode = (NetWorkModes)br.ReadByte();
            isused = br.ReadBoolean();
            ipsource = br.ReadInt32();
            iptarget = br.ReadInt32();
            subnetmask = br.ReadInt32();
            gateway = br.ReadInt32();
            portsource = br.ReadInt32();
            porttarget = br.ReadInt32();
            if (length > 26)
                br.ReadBytes(length - 26);
        }

        public void Save(NetParamsHeader header)
        {
            // Fields go straight into the header. Ports narrow to UInt16, which fits the setter's
            // 0..9999 range. A larger value loaded from XML is truncated, so 70000 becomes 4464.
            header.bWorkMode = (Byte)workmode;
            header.bIsUsed = (Byte)(isused ? 1 : 0);
            header.dwIPSource = ipsource;
            header.dwIPTarget = iptarget;
            header.dwSubNetMask = subnetmask;
            header.dwGateway = gateway;
            header.wPortSource = unchecked((UInt16)portsource);
            header.wPortTarget = unchecked((UInt16)porttarget);
        }

        public void Load(NetParamsHeader header)
        {
            // No clamping and no PropertyChanged here, unlike Load(IParams).
            workmode = (NetWorkModes)header.bWorkMode;
            isused = header.bIsUsed > 0;
            ipsource = header.dwIPSource;
            iptarget = header.dwIPTarget;
            subnetmask = header.dwSubNetMask;
            gateway = header.dwGateway;
            portsource = unchecked((Int32)header.wPortSource);
            porttarget = unchecked((Int32)header.wPortTarget);
        }

        #endregion


        #region IParams Members

        public IParams Clone()
        {
            return Clone(null);
        }

        public NetParams Clone(ProjectPropertyParams _parent)
        {
            // The copy goes through Load(IParams), so it runs the setters on the new object before
            // anything can subscribe.
            NetParams newparams = new NetParams(_parent);
            newparams.Load(this);
            return newparams;
        }

        public void Load(IParams para)
        {
            if (para is NetParams)
            {
                NetParams parameters = para as NetParams;
                // IsUsed is copied into the field, so it raises no event. The other values go
                // through the setters, which raise events and clamp the ports again.
                isused = parameters.isused;
                WorkMode = parameters.WorkMode;
                IPSource = parameters.IPSource;
                IPTarget = parameters.IPTarget;
                SubNetMask = parameters.SubNetMask;
                Gateway = parameters.Gateway;
                PortSource = parameters.PortSource;
                PortTarget = parameters.PortTarget;
            }
        }

        /// <summary>
        /// Always accepts, for any values.
        /// </summary>
        public Boolean CheckParams()
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Controller options. The watchdog and power-down setters force out-of-range values to a fixed
    /// lower bound.
    /// </summary>
    public class OtherParams : IOtherParams
    {
        /// <summary>
        /// Compare indexes this array by realTime_Format, so it relies on that value being 0 (BCD)
        /// or 1 (decimal).
        /// </summary>
        private static readonly String[] RTCFORMATS = { Properties.Resources.BCD_Code, Properties.Resources.Decimal };

        #region IParams Members

        /// <summary>
        /// The constructor gives this an empty delegate, which lets most setters invoke it without
        /// a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private ProjectPropertyParams parent;
        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }
        private Boolean isUseWDG;
        public Boolean IsUseWDG
        {
            get { return isUseWDG; }
            set
            {
                // An unchanged value returns early and raises no event.
                if (isUseWDG == value)
                    return;
                isUseWDG = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsUseWDG"));
            }
        }
        private Boolean realTime_Error;
        public Boolean RealTime_Error
        {
            get { return realTime_Error; }
            set
            {
                if (realTime_Error == value)
                    return;
                realTime_Error = value;
                PropertyChanged(this, new PropertyChangedEventArgs("RealTime_Error"));
            }
        }
        private Byte realTime_Format;
        public Byte RealTime_Format
        {
            get { return realTime_Format; }
            set
            {
                if (realTime_Format == value)
                    return;
                // A Byte is never negative, so only values above 1 fall back here; setting 2
                // stores 0. The early return compares the value before this fallback.
                if (value < 0 || value > 1)
                    value = 0;
                realTime_Format = value;
                PropertyChanged(this, new PropertyChangedEventArgs("RealTime_Format"));
            }
        }

        public Boolean IsRTCBCD
        {
            get { return realTime_Format == 0; }
        }

        private UInt16 power_Down_Detect_Time;
        public UInt16 Power_Down_Detect_Time
        {
            get { return power_Down_Detect_Time; }
            set
            {
                // 处理小型PLC 和 其他型号PLC 返回值范围
                // 小型PLC[5 , 1000]  其他PLC[30 , 1000]
                if (parent?.NewDevice?.IsMini == true)
                {
                    // An out-of-range value falls back to the lower bound instead of clamping, so
                    // 2000 becomes 5 on a mini device, not 1000.
                    if (value < 5 || value > 1000)
                        value = 5;
                }
                else
                {
                    if (value < 30 || value > 1000)
                        value = 30;
                }
                // This setter has no early return for an unchanged value, so assigning the current
                // value re-checks the range and always raises the event; OnParentPropertyChanged
                // relies on this.
                power_Down_Detect_Time = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Power_Down_Detect_Time"));
            }
        }

        private UInt16 wdg_Time;
        public UInt16 WDG_Time
        {
            get { return wdg_Time; }
            set
            {
                if (wdg_Time == value)
                    return;
                // Valid range is 200..32767; both 100 and 40000 become 200.
                if (value < 200 || value > 32767)
                    value = 200;
                wdg_Time = value;
                PropertyChanged(this, new PropertyChangedEventArgs("WDG_Time"));
            }
        }

        private Boolean hardwarerestore = false;
        public Boolean HardwareRestore
        {
            get => hardwarerestore;
            set
            {
                hardwarerestore = value;
                // Unlike the other setters, this one uses ?. and has no early return for an
                // unchanged value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HardwareRestore)));
            }
        }

        public OtherParams(ProjectPropertyParams _parent)
        {
            // The empty handler keeps direct PropertyChanged(...) calls from throwing while no one
            // has subscribed.
            PropertyChanged = delegate { };
            parent = _parent;
            // Only a non-null parent is subscribed to, so a clone made with Clone() never follows
            // device changes.
            if (parent != null)
                parent.PropertyChanged += OnParentPropertyChanged;
            isUseWDG = true;
            wdg_Time = 200;
            realTime_Error = false;
            realTime_Format = 0;
            // The default of 10 for a mini device or 50 otherwise is written to the field,
            // bypassing the setter.
            power_Down_Detect_Time = (UInt16)((_parent?.NewDevice?.IsMini == true) ? 10 : 50);
        }

        public void Dispose()
        {
            // Removes the handler that the constructor attached; without this the parent keeps a
            // reference to the instance.
            if (parent != null)
                parent.PropertyChanged -= OnParentPropertyChanged;
            parent = null;
            PropertyChanged = null;
        }

        public void Save(XElement xele)
        {
            xele.Add(new XElement("IsUseWDG", isUseWDG));
            xele.Add(new XElement("WDG_Time", wdg_Time));
            xele.Add(new XElement("RealTime_Error", realTime_Error));
            xele.Add(new XElement("RealTime_Format", realTime_Format));
            xele.Add(new XElement("Power_Down_Detect_Time", power_Down_Detect_Time));
            // HardwareRestore appears in the XML and the header but not in the binary record.
            xele.Add(new XElement("HardwareRestore", hardwarerestore));
        }

        public void Save(BinaryWriter writer)
        {
            // The count is the byte size of what follows: bool 1 + UInt16 2 for the watchdog = 3,
            // plus bool 1 + byte 1 + UInt16 2 for the clock and power-down group = 4, total 7.
            Int32 iVersion = 0;
            iVersion += 7;
            writer.Write(iVersion);
            writer.Write(isUseWDG);
            writer.Write(wdg_Time);
            writer.Write(realTime_Error);
            writer.Write(realTime_Format);
            writer.Write(power_Down_Detect_Time);
        }

        public void Save(OtherParamsHeader header)
        {
            header.bIsUsedWDT = (Byte)(isUseWDG ? 1 : 0);
            header.wWDTTime = wdg_Time;
            header.bIsRTCErrorOpened = (Byte)(realTime_Error ? 1 : 0);
            header.bRTCFormat = realTime_Format;
            header.wPowerDownDetectTime = power_Down_Detect_Time;
            header.bHardwareRestore = (Byte)(hardwarerestore ? 1 : 0);
        }

        /// <summary>
        /// As with the header, values go straight to the fields. A missing or unreadable element
        /// keeps its value.
        /// </summary>
        public void Load(XElement xele)
        {
            if (xele == null) return;
            // Each field has its own try, so a missing element (null from Element, then .Value
            // throws) or a bad one keeps only that field unchanged.
            try { isUseWDG = bool.Parse(xele.Element("IsUseWDG").Value); } catch (Exception) { }
            try { wdg_Time = UInt16.Parse(xele.Element("WDG_Time").Value); } catch (Exception) { }
            try { realTime_Error = bool.Parse(xele.Element("RealTime_Error").Value); } catch (Exception) { }
            try { realTime_Format = Byte.Parse(xele.Element("RealTime_Format").Value); } catch (Exception) { }
            try { power_Down_Detect_Time = UInt16.Parse(xele.Element("Power_Down_Detect_Time").Value); } catch (Exception) { }
            try { hardwarerestore = bool.Parse(xele.Element("HardwareRestore").Value); } catch (Exception) { }
        }

        public void Load(BinaryReader reader)
        {
            // The count is consumed group by group: 3 reads only the watchdog pair and stops at 0;
            // 7 reads both groups; 9 reads both and skips the 2 extra bytes. A positive count
            // below 3 still reads the full watchdog group.
            Int32 iVersion = reader.ReadInt32();
            if (iVersion > 0)
            {
                isUseWDG = reader.ReadBoolean();
                wdg_Time = reader.ReadUInt16();
                iVersion -= 3;
            }
            if (iVersion > 0)
            {
                realTime_Error = reader.ReadBoolean();
                realTime_Format = reader.ReadByte();
                power_Down_Detect_Time = reader.ReadUInt16();
                iVersion -= 4;
            }
            if (iVersion > 0)
                reader.ReadBytes(iVersion);
        }

        public void Load(OtherParamsHeader header)
        {
            isUseWDG = header.bIsUsedWDT > 0;
            wdg_Time = header.wWDTTime;
            realTime_Error = header.bIsRTCErrorOpened > 0;
            realTime_Format = header.bRTCFormat;
            power_Down_Detect_Time = header.wPowerDownDetectTime;
            // The other flags count any non-zero byte as true, but this one needs exactly 1.
            hardwarerestore = header.bHardwareRestore == 1;
        }
        #endregion

        #region IParams Members

        public IParams Clone()
        {
            return Clone(null);
        }

        public OtherParams Clone(ProjectPropertyParams parent)
        {
            // The new parent is subscribed to, and Load runs the setters, so the ranges of the new
            // parent's device apply. With Clone(), which passes a null parent, the non-mini range
            // applies and a copied power-down time of 10 becomes 30.
            OtherParams newparams = new OtherParams(parent);
            newparams.Load(this);
            return newparams;
        }

        public void Load(IParams iparams)
        {
            if (iparams is OtherParams)
            {
                OtherParams other = iparams as OtherParams;
                // Setters with an early return raise events only for values that differ from this
                // object's own.
                IsUseWDG = other.IsUseWDG;
                WDG_Time = other.WDG_Time;
                RealTime_Error = other.RealTime_Error;
                RealTime_Format = other.RealTime_Format;
                Power_Down_Detect_Time = other.Power_Down_Detect_Time;
                HardwareRestore = other.HardwareRestore;
            }
        }

        public Boolean CheckParams()
        {
            return true;
        }

        /// <summary>
        /// Adds one pair for each differing setting, showing this value first and the other value
        /// second. The watchdog time is compared only when both sides enable the watchdog, and the
        /// clock format only when both enable the clock error check. HardwareRestore is not
        /// compared.
        /// </summary>
        public void Compare(OtherParams that, System.Collections.Generic.List<Core.Models.CompareParamsPair> pairs)
        {
            if (this.isUseWDG != that.isUseWDG)
                pairs.Add(new CompareParamsPair(Properties.Resources.IsEnable_Watchdog, this.isUseWDG.ToString(), that.isUseWDG.ToString()));

            if (this.realTime_Error != that.realTime_Error)
                pairs.Add(new CompareParamsPair(Properties.Resources.RealTime_Check_Error, this.realTime_Error.ToString(), that.realTime_Error.ToString()));

            if (this.power_Down_Detect_Time != that.power_Down_Detect_Time)
                pairs.Add(new CompareParamsPair(Properties.Resources.Power_Down_Detect_Time, this.power_Down_Detect_Time.ToString(), that.power_Down_Detect_Time.ToString()));

            if (this.isUseWDG && that.isUseWDG && (this.wdg_Time != that.wdg_Time))
                pairs.Add(new CompareParamsPair(Properties.Resources.Watchdog_Time, this.wdg_Time.ToString(), that.wdg_Time.ToString()));

            if (this.realTime_Error && that.realTime_Error && (this.realTime_Format != that.realTime_Format))
                pairs.Add(new CompareParamsPair(Properties.Resources.RealTime_Format, RTCFORMATS[this.realTime_Format], RTCFORMATS[that.realTime_Format]));
        }

        #endregion

        #region IOtherParams Members
        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Assigning the current value back through the setter applies the range of the new
            // device. For example, a time of 10 that was valid on a mini device becomes 30 after a
            // switch to a non-mini device, and the setter raises the event.
            if (e.PropertyName == nameof(ProjectPropertyParams.NewDevice))
            {
                //NOTE: 更新最小电池检测时间的范围
                Power_Down_Detect_Time = this.Power_Down_Detect_Time;
            }
        }
        #endregion
    }
}
