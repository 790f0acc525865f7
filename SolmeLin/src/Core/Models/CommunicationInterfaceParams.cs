using SolmeLin.Core.Files;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// PLC 一个通信口（COM0/232、COM1/485、COM2）的参数：协议、站号、串口设置和超时。
    /// 串口设置保存为 SerialTransportManager 各表中的序号。
    /// </summary>
    public class CommunicationInterfaceParams : IParams, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// 通信协议。
        /// </summary>
        public enum ComTypes
        {
            FreePort,
            Master,
            Slave,
            TCPIPMaster,
            TCPIPSlave
        }

        #region Data

        private ProjectPropertyParams parent;
        private ComTypes comtype;
        private int stationnumber;
        private int baudrateindex;
        private int databitindex;
        private int stopbitindex;
        private int checkcodeindex;
        private int bufferbitindex;
        private int retrans_cnt;
        private int timeout;

        #endregion

        public CommunicationInterfaceParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            // Defaults are Slave mode and station 1.
            comtype = ComTypes.Slave;
            stationnumber = 1;
            // 与上位机通信参数的默认串口设置一致，新项目不改设置即可连上。
            baudrateindex = 3;
            databitindex = 0;
            stopbitindex = 0;
            checkcodeindex = 0;
            bufferbitindex = 0;
            retrans_cnt = 3;
            timeout = 200;
        }

        /// <summary>
        /// Drops the parent and every subscriber; the values stay readable afterwards.
        /// </summary>
        public void Dispose()
        {
            parent = null;
            PropertyChanged = null;
        }

        #region Properties

        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }

        public ComTypes ComType
        {
            get { return comtype; }
            // Each setter raises PropertyChanged only when the value really changes.
            set { if (comtype != value) { comtype = value; IvProp("ComType"); } }
        }

        /// <summary>
        /// Modbus 站号，1~255。
        /// </summary>
        public int StationNumber
        {
            get { return stationnumber; }
            set { if (stationnumber != value) { stationnumber = value; IvProp("StationNumber"); } }
        }

        public int BaudRateIndex
        {
            get { return baudrateindex; }
            set { if (baudrateindex != value) { baudrateindex = value; IvProp("BaudRateIndex"); } }
        }

        public int DataBitIndex
        {
            get { return databitindex; }
            set { if (databitindex != value) { databitindex = value; IvProp("DataBitIndex"); } }
        }

        public int StopBitIndex
        {
            get { return stopbitindex; }
            set { if (stopbitindex != value) { stopbitindex = value; IvProp("StopBitIndex"); } }
        }

        public int CheckCodeIndex
        {
            get { return checkcodeindex; }
            set { if (checkcodeindex != value) { checkcodeindex = value; IvProp("CheckCodeIndex"); } }
        }

        /// <summary>
        /// 自由口缓冲区位宽：0 为 8 位，其他为 16 位。
        /// </summary>
        public int BufferBitIndex
        {
            get { return bufferbitindex; }
            set { if (bufferbitindex != value) { bufferbitindex = value; IvProp("BufferBitIndex"); } }
        }

        /// <summary>
        /// 主站重发次数。
        /// </summary>
        public int Retrans_cnt
        {
            get { return retrans_cnt; }
            set { if (retrans_cnt != value) { retrans_cnt = value; IvProp("Retrans_cnt"); } }
        }

        /// <summary>
        /// 超时时间（ms）。
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
            set { if (timeout != value) { timeout = value; IvProp("Timeout"); } }
        }

        #endregion

        #region Save / Load

        /// <summary>
        /// Element names must match those read by Load. The enum is written by name, so renaming a
        /// ComTypes member makes older files fall back to the current value.
        /// </summary>
        public void Save(XElement xele)
        {
            xele.Add(new XElement("ComType", comtype));
            xele.Add(new XElement("StationNumber", stationnumber));
            xele.Add(new XElement("BaudRateIndex", baudrateindex));
            xele.Add(new XElement("DataBitIndex", databitindex));
            xele.Add(new XElement("StopBitIndex", stopbitindex));
            xele.Add(new XElement("CheckCodeIndex", checkcodeindex));
            xele.Add(new XElement("BufferBitIndex", bufferbitindex));
            xele.Add(new XElement("Retrans_cnt", retrans_cnt));
            xele.Add(new XElement("Timeout", timeout));
        }

        /// <summary>
        /// 缺少或读不出的元素保留原值。
        /// </summary>
        public void Load(XElement xele)
        {
            // A null element leaves every value as it is.
            if (xele == null) return;
            // A missing element throws NullReferenceException and a bad value throws a parse
            // error; both are caught so only that field keeps its value. These field writes raise
            // no PropertyChanged.
            try { comtype = (ComTypes)Enum.Parse(typeof(ComTypes), xele.Element("ComType").Value); } catch (Exception) { }
            try { stationnumber = int.Parse(xele.Element("StationNumber").Value); } catch (Exception) { }
            try { baudrateindex = int.Parse(xele.Element("BaudRateIndex").Value); } catch (Exception) { }
            try { databitindex = int.Parse(xele.Element("DataBitIndex").Value); } catch (Exception) { }
            try { stopbitindex = int.Parse(xele.Element("StopBitIndex").Value); } catch (Exception) { }
            try { checkcodeindex = int.Parse(xele.Element("CheckCodeIndex").Value); } catch (Exception) { }
            try { bufferbitindex = int.Parse(xele.Element("BufferBitIndex").Value); } catch (Exception) { }
            try { retrans_cnt = int.Parse(xele.Element("Retrans_cnt").Value); } catch (Exception) { }
            try { timeout = int.Parse(xele.Element("Timeout").Value); } catch (Exception) { }
        }

        /// <summary>
        /// Every field but Timeout is narrowed to a byte, so values above 255 wrap, e.g. station
        /// 300 becomes 44. CheckParams keeps a valid station within 1..255.
        /// </summary>
        public void Save(CommunicationInterfaceHeader header)
        {
            header.bComType = (byte)comtype;
            header.bStationNumber = (byte)stationnumber;
            header.bBaudRateIndex = (byte)baudrateindex;
            header.bDataBitIndex = (byte)databitindex;
            header.bStopBitIndex = (byte)stopbitindex;
            header.bCheckCodeIndex = (byte)checkcodeindex;
            header.bBufferBitIndex = (byte)bufferbitindex;
            header.bRetransCount = (byte)retrans_cnt;
            header.dwTimeout = timeout;
        }

        public void Load(CommunicationInterfaceHeader header)
        {
            // The byte casts are not range-checked: station 0 loads as is, and an unknown code
            // becomes an undefined ComTypes value. No PropertyChanged is raised.
            comtype = (ComTypes)header.bComType;
            stationnumber = header.bStationNumber;
            baudrateindex = header.bBaudRateIndex;
            databitindex = header.bDataBitIndex;
            stopbitindex = header.bStopBitIndex;
            checkcodeindex = header.bCheckCodeIndex;
            bufferbitindex = header.bBufferBitIndex;
            retrans_cnt = header.bRetransCount;
            timeout = header.dwTimeout;
        }

        #endregion

        #region IParams

        public IParams Clone()
        {
            // The copy has no parent.
            return Clone(null);
        }

        public CommunicationInterfaceParams Clone(ProjectPropertyParams _parent)
        {
            var that = new CommunicationInterfaceParams(_parent);
            // Copies through the property setters, so the new object raises change events, though
            // nothing is subscribed to it yet.
            that.Load(this);
            return that;
        }

        public void Load(IParams iparams)
        {
            // Any other IParams type is ignored without error.
            if (iparams is CommunicationInterfaceParams that)
            {
                ComType = that.ComType;
                StationNumber = that.StationNumber;
                BaudRateIndex = that.BaudRateIndex;
                DataBitIndex = that.DataBitIndex;
                StopBitIndex = that.StopBitIndex;
                CheckCodeIndex = that.CheckCodeIndex;
                BufferBitIndex = that.BufferBitIndex;
                Retrans_cnt = that.Retrans_cnt;
                Timeout = that.Timeout;
            }
        }

        /// <summary>
        /// Only the station range and a positive timeout are checked; the index fields are not.
        /// </summary>
        public bool CheckParams()
        {
            return stationnumber >= 1 && stationnumber <= 255 && timeout > 0;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
