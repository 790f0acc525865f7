/*
 * Holds a project's communication settings and raises PropertyChanged so bound views follow each
 * change. The settings are the port type, the serial and IAP list indices, the network address and
 * port, the packet size and several behaviour flags. Serial settings are stored as indices into
 * the SerialTransportManager tables, and BaudRate, DataBits, StopBits, Parity and PortName convert
 * between an index and its table value. Switching PortType to ENET takes a snapshot of the serial
 * settings, and switching back restores them, matching the port by name before falling back to its
 * old index. Save writes each setting as a child XML element, and Load(XElement) reads them back,
 * skipping any element that is missing or fails to parse. Load(IParams) and Clone copy settings
 * between instances through the property setters, so notices are raised.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Norrotor.Protocol;
using SolmeLin.Core.Communication;
using System.Runtime.CompilerServices;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// For stroring the communication params
    /// 存储通讯参数
    /// </summary>
    public class CommunicationParams : IParams, IDisposable, INotifyPropertyChanged, ISerialParams
    {
        #region Parent

        /// <summary>
        /// Set only by the constructor that takes a manager. It stays null for the parameterless
        /// constructor and for Clone(), and Dispose clears it.
        /// </summary>
        private CommunicationManager parent;

        /// <summary>
        /// Parent project
        /// 父项目指针
        /// </summary>
        public CommunicationManager Parent { get { return parent; } }

        #endregion

        /// <summary>
        /// Starts as an empty handler, so it is non-null until Dispose sets it to null. The setters
        /// still invoke it with ?. so that they keep working after disposal.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        #region Attributes And Features

        /// <summary>
        /// Both constructors start this at COM. Load(XElement) writes the field directly, so
        /// loading ENET takes no snapshot and restores nothing.
        /// </summary>
        private PortTypes portType;

        /// <summary>
        /// Port type 
        /// 串口类型：
        /// 网口，串口。
        /// </summary>
        public PortTypes PortType
        {
            get
            {
                return portType;
            }
            // A change of type first updates the field and raises a notice, and only then moves
            // serial values between the live properties and the last* fields.
            set
            {
                // The early return matters here: without it, setting COM again would restore old
                // values over the current ones, and setting ENET again would overwrite the
                // snapshot.
                if(portType == value)
                    return;

                portType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PortType"));

                // Leaving ENET writes the remembered serial, firmware-update and packet settings
                // back into the live properties. Entering ENET takes a snapshot of them into the
                // last* fields. The PortType change notice is raised before this, so listeners see
                // the new type while the serial values are still the old ones.
                if (PortType != PortTypes.ENET)
                {
                    // switch from netif to comm

                    SerialPortIndex = Array.IndexOf(SerialTransportManager.PORTNAMES, lastportname);
                    // The port is matched by name first, because the port list can change while
                    // ENET is active. If lastportname is null or is no longer listed, IndexOf
                    // gives -1 and the remembered index is used instead. For example, with "COM3"
                    // remembered and the list {"COM1","COM3"}, the index becomes 1; if "COM3" is
                    // gone, the index becomes lastportindex. This can raise two SerialPortIndex
                    // notices.
                    if (SerialPortIndex < 0) SerialPortIndex = lastportindex;
                    // Each restore goes through the public setter, so every value that differs
                    // from the current one raises its own notice.
                    BaudRateIndex = lastbaudrateindex;
                    DataBitIndex = lastdatabitsindex;
                    StopBitIndex = laststopbitsindex;
                    CheckCodeIndex = lastcheckcodeindex;

                    // The IAP indices are restored separately from the application ones, because
                    // the two sets are kept apart in the snapshot.
                    IAPBaudRateIndex = lastdownloadbaudrateindex;
                    IAPDataBitIndex = lastdownloaddatabitsindex;
                    IAPStopBitIndex = lastdownloadstopbitsindex;
                    IAPCheckCodeIndex = lastdownloadcheckcodeindex;

                    // The packet size is restored along with the serial settings, even though it
                    // belongs to the net region.
                    DownPackNum = lastpacknum;
                }
                else
                {
                    // Reads the field rather than the PortName getter, so taking the snapshot
                    // never clamps the index. An index outside the list stores an empty name,
                    // which IndexOf later fails to find unless the list holds an empty entry.
                    lastportname = (serialportindex >= 0 && serialportindex < SerialTransportManager.PORTNAMES.Length) ? SerialTransportManager.PORTNAMES[serialportindex] : string.Empty;
                    lastportindex = serialportindex;
                    lastbaudrateindex = BaudRateIndex;
                    lastdatabitsindex = DataBitIndex;
                    laststopbitsindex = StopBitIndex;
                    lastcheckcodeindex = CheckCodeIndex;

                    // These IAP values are snapshotted alongside the application values, mirroring
                    // the restore branch above.
                    lastdownloadbaudrateindex = IAPBaudRateIndex;
                    lastdownloaddatabitsindex = IAPDataBitIndex;
                    lastdownloadstopbitsindex = IAPStopBitIndex;
                    lastdownloadcheckcodeindex = IAPCheckCodeIndex;

                    lastpacknum = DownPackNum;
                }
            }
        }

        /* Communication options */

        private bool isAutoClosed;
        /// <summary>
        /// Determine whether automatically close Index communication.
        /// 是否在通讯完毕后自动退出内部通讯。
        /// </summary>
        public bool IsAutoClosed
        {
            // The flags below all follow one pattern: setting the current value returns early and
            // raises no notice.
            get
            {
                return isAutoClosed;
            }
            set
            {
                if (isAutoClosed == value)
                    return;

                isAutoClosed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAutoClosed"));
            }
        }

        /// <summary>
        /// Only stored, saved and loaded here; nothing in this class acts on it.
        /// </summary>
        private bool isRunToStop;
        /// <summary>
        /// Determine whether Index stop automatically after the Index open.
        /// 是否在下载成功后自动停机。
        /// </summary>
        public bool IsRunToStop
        {
            get
            {
                return isRunToStop;
            }
            set
            {
                if (isRunToStop == value)
                    return;

                isRunToStop = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRunToStop"));
            }
        }

        private bool isStopToRun;
        /// <summary>
        /// Determine whether Index start automatically after the Index close.
        /// 是否在下载成功后启动运行。
        /// </summary>
        public bool IsStopToRun
        {
            get
            {
                return isStopToRun;
            }
            set
            {
                if (isStopToRun == value)
                    return;

                isStopToRun = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsStopToRun"));
            }
        }

        /// <summary>
        /// Both constructors start this as true.
        /// </summary>
        private bool isautocheck;
        /// <summary>
        /// Determine whether automatically check Index communication parameters.
        /// 是否自动检测下位机通讯模式。
        /// </summary>
        public bool IsAutoCheck
        {
            get
            {
                return isautocheck;
            }
            set
            {
                if (isautocheck == value)
                    return;

                isautocheck = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAutoCheck"));
            }
        }

        private bool isautocheckbaudrateonly;
        /// <summary>
        /// Determine whether automatically check Index communication parameters if baudrate check is the only check.
        /// 是否自动检测8N1, 8E1, 7E1.
        /// </summary>
        public bool IsAutoCheckBaudrateOnly
        {
            // The setter follows the same pattern, with an early return on an unchanged value.
            get => isautocheckbaudrateonly;
            set
            {
                if (isautocheckbaudrateonly == value)
                    return;

                isautocheckbaudrateonly = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAutoCheckBaudrateOnly"));
            }
        }

        /// <summary>
        /// Stored, saved and loaded here like the other flags.
        /// </summary>
        private bool isWriteRealTime;
        /// <summary>
        /// Determine whether automatically write data to Index directly.
        /// 是否在修改PLC值的时候直接写进PLC。
        /// </summary>
        public bool IsWriteRealTime
        {
            get
            {
                return isWriteRealTime;
            }
            set
            {
                if (isWriteRealTime == value)
                    return;

                isWriteRealTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsWriteRealTime"));
            }
        }

        /* Serial port communition params */

        private int serialportindex;
        /// <summary>
        /// This index into SerialTransportManager.PORTNAMES also drives lastportname and HwDesc.
        /// When the value is unchanged, the setter returns before either one is refreshed.
        /// </summary>
        public int SerialPortIndex
        {
            get
            {
                return serialportindex;
            }
            set
            {
                if (serialportindex == value)
                    return;

                serialportindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SerialPortIndex"));

                // An index outside PORTNAMES gives an empty name, so lastportname becomes empty
                // and the lookup below finds no descriptor unless one has an empty name.
                string portname = (serialportindex >= 0 && serialportindex < SerialTransportManager.PORTNAMES.Length) ? SerialTransportManager.PORTNAMES[serialportindex] : string.Empty;
                lastportname = portname;
                // Port names are compared case-insensitively by upper-casing both sides.
                // FirstOrDefault gives null when nothing matches, which then clears HwDesc.
                var hwdesc = Norrotor.Protocol.SerialTransportManager.HwDescs.FirstOrDefault(des => des.Name.ToUpper().Equals(portname.ToUpper()));
                HwDesc = hwdesc;
            }
        }

        /// <summary>
        /// This is an index into SerialTransportManager.BAUDRATES, which BaudRate reads. The
        /// parameterless constructor starts it at 7 and the manager constructor at 3.
        /// </summary>
        private int baudrateindex;
        /// <summary>
        /// Index communication baudrate index
        /// 通讯波特率的索引。
        /// </summary>
        public int BaudRateIndex
        {
            get { return baudrateindex; }
            set
            {
                if (baudrateindex == value)
                    return;
                baudrateindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BaudRateIndex"));
            }
        }

        /// <summary>
        /// Kept apart from BaudRateIndex, so IAP can use other serial settings; IsIAPSameWithApp is
        /// stored next to these values.
        /// </summary>
        private int iapbaudrateindex;
        /// <summary>
        /// Index IAP communication baudrate index
        /// 程序更新波特率的索引。
        /// </summary>
        public int IAPBaudRateIndex
        {
            get { return iapbaudrateindex; }
            set
            {
                if (iapbaudrateindex == value)
                    return;
                iapbaudrateindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IAPBaudRateIndex"));
            }
        }

        private int iapdatabitindex;
        /// <summary>
        /// Index IAP communication databit index
        /// 程序更新数据位的索引。
        /// </summary>
        public int IAPDataBitIndex
        {
            get { return iapdatabitindex; }
            set
            {
                if (iapdatabitindex == value)
                    return;
                iapdatabitindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IAPDataBitIndex"));
            }
        }

        private int iapstopbitindex;
        /// <summary>
        /// Index IAP communication stopbit index
        /// 程序更新停止位的索引。
        /// </summary>
        public int IAPStopBitIndex
        {
            get { return iapstopbitindex; }
            set
            {
                if (iapstopbitindex == value)
                    return;
                iapstopbitindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IAPStopBitIndex"));
            }
        }

        private int iapcheckcodeindex;
        /// <summary>
        /// Index IAP communication checkcode index
        /// 程序更新校验位的索引。
        /// </summary>
        public int IAPCheckCodeIndex
        {
            get { return iapcheckcodeindex; }
            set
            {
                if (iapcheckcodeindex == value)
                    return;
                iapcheckcodeindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IAPCheckCodeIndex"));
            }
        }

        /// <summary>
        /// Saved, loaded and copied like the other settings; nothing in this class reads it to link
        /// the IAP and application values.
        /// </summary>
        private bool isiapsamewithapp = false;
        /// <summary>
        /// Index IAP communication same params with APP
        /// 程序更新是否与应用使用相同的通讯参数。
        /// </summary>
        public bool IsIAPSameWithApp
        {
            get { return isiapsamewithapp; }
            set
            {
                if (isiapsamewithapp == value)
                    return;
                isiapsamewithapp = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsIAPSameWithApp"));
            }
        }

        private int databitindex;
        /// <summary>
        /// Index communication databit index
        /// 通讯数据位的索引。
        /// </summary>
        public int DataBitIndex
        {
            get { return databitindex; }
            set
            {
                if (databitindex == value)
                    return;
                databitindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataBitIndex"));
            }
        }

        private int stopbitindex;
        /// <summary>
        /// Index communication stopbit index
        /// 通讯停止位的索引。
        /// </summary>
        public int StopBitIndex
        {
            get { return stopbitindex; }
            set
            {
                if (stopbitindex == value)
                    return;
                stopbitindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StopBitIndex"));
            }
        }

        private int checkcodeindex;
        /// <summary>
        /// Index communication checkcode index
        /// 通讯校验位的索引。
        /// </summary>
        public int CheckCodeIndex
        {
            get { return checkcodeindex; }
            set
            {
                if (checkcodeindex == value)
                    return;
                checkcodeindex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CheckCodeIndex"));
            }
        }
        

        /// <summary>
        /// The setter accepts any int, but Load(XElement) replaces a stored value of zero or less
        /// with 200, which is also the constructor default.
        /// </summary>
        private int timeout;
        /// <summary>
        /// Timeout of the communication.
        /// 通讯超时时间。
        /// </summary>
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                if (timeout == value)
                    return;

                timeout = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Timeout"));
            }
        }

        /// <summary>
        /// A port name replica of the listbox item.
        /// 冗余的串口名的属性。
        /// </summary>
        public string PortName
        {
            get
            {
                // When the list is not empty, an out-of-range index is clamped to the last port
                // and written back to the field, without a notice and without updating HwDesc. For
                // example, with 3 ports and index 5, the field becomes 2 and the third name is
                // returned.
                if (SerialTransportManager.PORTNAMES.Length > 0)
                {
                    if (serialportindex < 0 || serialportindex > SerialTransportManager.PORTNAMES.Length - 1)
                        serialportindex = SerialTransportManager.PORTNAMES.Length - 1;

                    return SerialTransportManager.PORTNAMES[serialportindex];
                }

                return string.Empty;
            }
            set
            {
                // Writes the field directly, so no notice is raised and lastportname and HwDesc
                // are not refreshed. A name that is not listed stores -1, which the getter later
                // clamps to the last port.
                serialportindex = SerialTransportManager.PORTNAMES.ToList().IndexOf(value);
            }
        }

        /// <summary>
        /// A serial baudrate replica of the listbox index.
        /// 冗余的波特率的属性。
        /// </summary>
        public int BaudRate
        {
            // The stored index must lie within BAUDRATES, because array indexing has no range
            // check here.
            get { return SerialTransportManager.BAUDRATES[baudrateindex]; }
            // Maps a value back to its position through the BaudRateIndex setter, so a notice is
            // raised. A value not in the table gives index -1.
            set { BaudRateIndex = SerialTransportManager.BAUDRATES.ToList().IndexOf(value); }
        }

        /// <summary>
        /// A serial port databit replica of the listbox index
        /// 冗余的数据位的属性。
        /// </summary>
        public int DataBits
        {
            // These three accessor pairs work like BaudRate against DATABITS, STOPBITS and
            // PARITYS: the index must be in range to read, and writing an unknown value stores -1.
            get { return SerialTransportManager.DATABITS[databitindex]; }
            set { DataBitIndex = SerialTransportManager.DATABITS.ToList().IndexOf(value); }
        }

        /// <summary>
        /// A serial port stopbit replica of the listbody index.
        /// 冗余的停止位的属性。
        /// </summary>
        public int StopBits
        {
            get { return SerialTransportManager.STOPBITS[stopbitindex]; }
            set { StopBitIndex = SerialTransportManager.STOPBITS.ToList().IndexOf(value); }
        }

        /// <summary>
        /// A serial port parity replica of the listbox index
        /// 冗余的校验的属性。
        /// </summary>
        public string Parity
        {
            get { return SerialTransportManager.PARITYS[checkcodeindex]; }
            set { CheckCodeIndex = SerialTransportManager.PARITYS.ToList().IndexOf(value); }
        }
        #endregion

        #region Net params

        /// <summary>
        /// Host PC IP address and port: IP:Port
        /// Host PC能绑定上的IP和端口 IP:Port
        /// </summary>
        private IPAddress ipAddress = IPAddress.None;

        /// <summary>
        /// Host PC能绑定上的IP地址
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                // No equality check, so every assignment raises a notice, even when the address is
                // unchanged. Load(IParams) therefore always raises this one.
                ipAddress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IPAddress"));
            }
        }

        private int portnumber;
        /// <summary>
        /// Host PC能绑定上的端口号
        /// </summary>
        public int PortNumber
        {
            get
            {
                return portnumber;
            }
            set
            {
                // Like IPAddress, this setter raises a notice on every assignment. The two
                // constructors start it at 2000 and 1000.
                portnumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PortNumber"));
            }
        }

        /// <summary>
        /// Both constructors start this at 1024. It is carried in lastpacknum across port-type
        /// switches.
        /// </summary>
        private int downpacknum;
        /// <summary>
        /// Download packet bytes
        /// </summary>
        public int DownPackNum
        {
            get { return downpacknum; }
            set
            {
                if (downpacknum == value) return;
                downpacknum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DownPackNum"));
            }
        }
        #endregion

        #region serial port params from hw

        /// <summary>
        /// Filled by the SerialPortIndex setter from SerialTransportManager.HwDescs. It is null
        /// when no descriptor matches the port name.
        /// </summary>
        private SerialHardwareDescriptor hwdesc = null;

        /// <summary>
        /// VID and PID of serial port
        /// </summary>
        public SerialHardwareDescriptor HwDesc
        {
            get { return hwdesc; }
            set
            {
                hwdesc = value;
                // Raises the notice under the name "VID_PID", so views bound to that derived text
                // refresh when the descriptor changes.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VID_PID"));
            }
        }

        public string VID_PID
        {
            // Both IDs are formatted as four upper-case hex digits and followed by a newline. For
            // example, VID 0x1A2B and PID 0x00FF give "VID=1A2B&PID=00FF\n". Without a descriptor,
            // the text is empty.
            get => (hwdesc == null) ? string.Empty : string.Format("VID={0:X4}&PID={1:X4}\n", hwdesc.VID, hwdesc.PID);
        }
        #endregion

        /// <summary>
        /// Serial settings kept across port-type switches. PortType fills them when set to ENET
        /// and copies them back when set to any other type. Load also seeds them from the
        /// file. lastportname stays null until a port index is set or a snapshot is taken.
        /// </summary>
        private string lastportname = null;
        /// <summary>
        /// Used as the fallback index when lastportname cannot be found in the current port list.
        /// </summary>
        private int lastportindex;
        private int lastbaudrateindex;
        private int lastdatabitsindex;
        private int laststopbitsindex;
        private int lastcheckcodeindex;

        /// <summary>
        /// This snapshot holds the IAP settings, separate from the application serial values above.
        /// </summary>
        private int lastdownloadbaudrateindex;
        private int lastdownloaddatabitsindex;
        private int lastdownloadstopbitsindex;
        private int lastdownloadcheckcodeindex;

        private int lastpacknum;

        #region Save / Load

        /// <summary>
        /// For saving files
        /// </summary>
        /// <param name="xele"></param>
        public void Save(XElement xele)
        {
            // The element names must match those read by Load(XElement), including the spelling
            // "IAPBaudrateIndex". Enum, bool and IPAddress values are written as text that
            // Enum.Parse, bool.Parse and IPAddress.Parse accept.
            xele.Add(new XElement("PortType", PortType));
            // Fields are written raw, so an out-of-range serial index is saved as it is rather
            // than clamped.
            xele.Add(new XElement("SerialPortIndex", serialportindex));
            xele.Add(new XElement("BaudRateIndex", baudrateindex));
            xele.Add(new XElement("DataBitIndex", databitindex));
            xele.Add(new XElement("StopBitIndex", stopbitindex));
            xele.Add(new XElement("CheckCodeIndex", checkcodeindex));
            xele.Add(new XElement("Timeout", timeout));

            xele.Add(new XElement("IsAutoCheck", isautocheck));
            xele.Add(new XElement("IsAutoCheckBaudrateOnly", isautocheckbaudrateonly));
            xele.Add(new XElement("IsAutoClosed", isAutoClosed));
            xele.Add(new XElement("IsStopToRun", isStopToRun));
            xele.Add(new XElement("IsRunToStop", isRunToStop));
            xele.Add(new XElement("IsWriteRealTime", IsWriteRealTime));

            xele.Add(new XElement("IPAddress", IPAddress.ToString()));
            xele.Add(new XElement("PortNumber", portnumber));
            xele.Add(new XElement("IAPBaudrateIndex", IAPBaudRateIndex));
            xele.Add(new XElement("IAPDataBitIndex", IAPDataBitIndex));
            xele.Add(new XElement("IAPStopBitIndex", IAPStopBitIndex));
            xele.Add(new XElement("IAPCheckCodeIndex", IAPCheckCodeIndex));
            xele.Add(new XElement("IsIAPSameWithApp", IsIAPSameWithApp));
            xele.Add(new XElement("DownPackNum", DownPackNum));
        }

        /// <summary>
        /// For loading files
        /// </summary>
        /// <param name="xele"></param>
        public void Load(XElement xele)
        {
            // A null element leaves every setting as it was, including the constructor defaults.
            if(xele == null)
                return;

            // Each setting has its own try block. A missing element makes Element return null, and
            // reading its Value then throws. That exception, like a parse failure, is caught, so
            // the field keeps its earlier value and the remaining settings still load.
            try { portType = (Norrotor.Protocol.PortTypes)Enum.Parse(typeof(Norrotor.Protocol.PortTypes), xele.Element("PortType").Value); } catch(Exception) { }
            // Only this setting goes through its property setter, which refreshes lastportname and
            // HwDesc and raises a notice. The other fields are written directly and raise none.
            // Each index is also copied into its last* field, so a later switch away from ENET
            // restores the loaded values.
            try { lastportindex = SerialPortIndex = int.Parse(xele.Element("SerialPortIndex").Value); }catch(Exception){}
            // The chained assignment stores the parsed index in both the live field and its
            // snapshot field. No notice is raised, and no range check is made against the
            // SerialTransportManager tables.
            try { lastbaudrateindex = baudrateindex = int.Parse(xele.Element("BaudRateIndex").Value); } catch (Exception) { }
            try { lastdatabitsindex = databitindex = int.Parse(xele.Element("DataBitIndex").Value); } catch (Exception) { }
            try { laststopbitsindex = stopbitindex = int.Parse(xele.Element("StopBitIndex").Value); } catch (Exception) { }
            try { lastcheckcodeindex = checkcodeindex = int.Parse(xele.Element("CheckCodeIndex").Value); } catch (Exception) { }

            try {
                // For example, "500" gives 500, while "0" or "-5" gives 200. A missing or
                // non-numeric value keeps the current timeout.
                int val = int.Parse(xele.Element("Timeout").Value);
                timeout = (val > 0) ? val : 200;
            }
            catch (Exception) { }

            try { isautocheck = bool.Parse(xele.Element("IsAutoCheck").Value); } catch (Exception) { }
            try { isautocheckbaudrateonly = bool.Parse(xele.Element("IsAutoCheckBaudrateOnly").Value); } catch (Exception) { }
            try { isAutoClosed = bool.Parse(xele.Element("IsAutoClosed").Value); } catch(Exception) { }
            try { isStopToRun = bool.Parse(xele.Element("IsStopToRun").Value); } catch (Exception) { }
            try { isRunToStop = bool.Parse(xele.Element("IsRunToStop").Value); } catch(Exception) { }
            try { isWriteRealTime = bool.Parse(xele.Element("IsWriteRealTime").Value); } catch(Exception) { }

            // The IP address, port and IAP flag have no snapshot fields, so only the field itself
            // is written.
            try { ipAddress = IPAddress.Parse(xele.Element("IPAddress").Value); } catch (Exception) { }
            try { portnumber = int.Parse(xele.Element("PortNumber").Value); } catch (Exception) { }
            // Each IAP index also seeds its lastdownload* field, matching how the application
            // serial indices are loaded above.
            try { lastdownloadbaudrateindex = iapbaudrateindex = int.Parse(xele.Element("IAPBaudrateIndex").Value); } catch (Exception) { }
            try { lastdownloaddatabitsindex = iapdatabitindex = int.Parse(xele.Element("IAPDataBitIndex").Value); } catch (Exception) { }
            try { lastdownloadstopbitsindex = iapstopbitindex = int.Parse(xele.Element("IAPStopBitIndex").Value); } catch (Exception) { }
            try { lastdownloadcheckcodeindex = iapcheckcodeindex = int.Parse(xele.Element("IAPCheckCodeIndex").Value); } catch (Exception) { }
            try { isiapsamewithapp = bool.Parse(xele.Element("IsIAPSameWithApp").Value); } catch (Exception) { }
            // The packet size seeds lastpacknum too, so a later switch away from ENET restores the
            // loaded size.
            try { lastpacknum = downpacknum = int.Parse(xele.Element("DownPackNum").Value); } catch (Exception) { }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor for CommunicationParams
        /// 通讯设置构造函数
        /// </summary>
        public CommunicationParams(CommunicationManager _parent)
        {
            // Sets the same fields as the parameterless constructor but with a parent, baud index
            // 3 instead of 7, a fixed IP address and port 2000. Every field is written directly,
            // so no notices are raised during construction.
            parent = _parent;
            serialportindex = 0;
            baudrateindex = 3;
            iapbaudrateindex = 7;
            isiapsamewithapp = false;
            databitindex = 0;
            iapdatabitindex = 0;
            stopbitindex = 0;
            iapstopbitindex = 0;
            checkcodeindex = 0;
            iapcheckcodeindex = 0;
            timeout = 200;
            isautocheck = true;
            isautocheckbaudrateonly = true;
            isAutoClosed = false;
            isRunToStop = false;
            isStopToRun = false;
            isWriteRealTime = false;

            portType = PortTypes.COM;
            ipAddress = IPAddress.Parse("192.168.1.200");
            portnumber = 2000;
            downpacknum = 1024;
        }

        /// <summary>
        /// Leaves parent null. The IAP data, stop and check indices are not assigned and keep their
        /// default of zero, and the IP address starts as IPAddress.Any.
        /// </summary>
        public CommunicationParams()
        {
            serialportindex = 0;
            baudrateindex = 7;
            iapbaudrateindex = 7;
            isiapsamewithapp = false;
            databitindex = 0;
            stopbitindex = 0;
            checkcodeindex = 0;
            timeout = 200;
            isautocheck = true;
            isautocheckbaudrateonly = true;
            isAutoClosed = false;
            isRunToStop = false;
            isStopToRun = false;
            isWriteRealTime = false;

            portType = PortTypes.COM;
            ipAddress = IPAddress.Any;
            portnumber = 1000;
            downpacknum = 1024;
        }

        /// <summary>
        /// For project loading to show the right setting.
        /// 给下载进程装载参数用的。
        /// </summary>
        /// <param name="commuParams"></param>
        public void LoadParams(CommunicationInterfaceParams commuParams)
        {
            // Copies only the four application serial indices, through their setters, so each
            // changed value raises a notice. The port, IAP, network and flag settings are left as
            // they are.
            BaudRateIndex = commuParams.BaudRateIndex;
            DataBitIndex = commuParams.DataBitIndex;
            StopBitIndex = commuParams.StopBitIndex;
            CheckCodeIndex = commuParams.CheckCodeIndex;
        }

        #endregion

        #region Utility

        /// <summary>
        /// To dispose this parameters
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            // After this, Parent returns null, and later setters raise nothing because the event
            // is null.
            parent = null;
            PropertyChanged = null;
        }
        #endregion

        /// <summary>
        /// Gives a copy with no parent, typed as IParams.
        /// </summary>
        public IParams Clone()
        {
            return Clone(null);
        }

        public CommunicationParams Clone(CommunicationManager _parent)
        {
            // The copy starts from the manager constructor's defaults and then takes the source
            // values through Load(IParams). If the source is ENET, the switch to ENET inside that
            // load snapshots the copy's defaults, not the source's remembered serial values.
            CommunicationParams commuParams = new CommunicationParams(_parent);
            commuParams.Load(this);

            return commuParams;
        }

        public void Load(IParams iparams)
        {
            // Any other IParams, and null, is ignored without a change or an error.
            if(iparams is CommunicationParams)
            {
                CommunicationParams commuParams = (CommunicationParams)iparams;
                // PortType is copied first, so any snapshot or restore it triggers happens before
                // the serial values below overwrite the live properties. Setting the serial values
                // afterwards does not touch the last* fields, except lastportname, which the
                // SerialPortIndex setter updates.
                PortType = commuParams.PortType;
                SerialPortIndex = commuParams.SerialPortIndex;
                BaudRateIndex = commuParams.BaudRateIndex;
                DataBitIndex = commuParams.DataBitIndex;
                StopBitIndex = commuParams.StopBitIndex;
                CheckCodeIndex = commuParams.CheckCodeIndex;
                Timeout = commuParams.Timeout;

                IsAutoCheck = commuParams.IsAutoCheck;
                IsAutoCheckBaudrateOnly = commuParams.IsAutoCheckBaudrateOnly;
                IsAutoClosed = commuParams.IsAutoClosed;
                IsStopToRun = commuParams.IsStopToRun;
                IsRunToStop = commuParams.IsRunToStop;
                IsWriteRealTime = commuParams.IsWriteRealTime;

                // IPAddress is assigned by reference, so both instances hold the same IPAddress
                // object.
                IPAddress = commuParams.IPAddress;
                PortNumber = commuParams.PortNumber;
                IAPBaudRateIndex = commuParams.IAPBaudRateIndex;
                IAPStopBitIndex = commuParams.IAPStopBitIndex;
                IAPCheckCodeIndex = commuParams.IAPCheckCodeIndex;
                IAPDataBitIndex = commuParams.IAPDataBitIndex;
                IsIAPSameWithApp = commuParams.IsIAPSameWithApp;
                DownPackNum = commuParams.DownPackNum;
            }
        }

        /// <summary>
        /// Always returns true; no setting is validated here.
        /// </summary>
        public bool CheckParams()
        {
            return true;
        }
    }
}
