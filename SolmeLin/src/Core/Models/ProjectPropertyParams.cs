using SolmeLin.Core.Files;
using SolmeLin.Device;
using SolmeLin.Utility;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 项目的 PLC 参数：通信口、停电保持区、网口、其他、USB、滤波、本体模拟量和扩展模块。
    /// 设置对话框编辑的是它的副本，NewDevice 是对话框中选中的机型，保存时才交给项目。
    /// </summary>
    public class ProjectPropertyParams : IParams, IDisposable, INotifyPropertyChanged
    {
        #region Data

        /// <summary>
        /// May be null, as in copies made by Clone(); NewDevice then has no project device to fall
        /// back on.
        /// </summary>
        private ProjectModel parent;
        private PLCDevice newdevice;

        private CommunicationInterfaceParams paracom232;
        private CommunicationInterfaceParams paracom485;
        private CommunicationInterfaceParams paracom2;
        private HoldingSectionParams paraholding;
        private NetParams paranet;
        private OtherParams paraother;
        private USBCommunicationParams parausb;
        private FilterParams parafilter;
        private AIOAnalogParams paraaio;
        private ExpansionModuleParams paraexpansion;

        #endregion

        /// <summary>
        /// Every group is built with this object as its owner, so each one can read NewDevice and
        /// the other groups.
        /// </summary>
        public ProjectPropertyParams(ProjectModel _parent)
        {
            parent = _parent;
            paracom232 = new CommunicationInterfaceParams(this);
            paracom485 = new CommunicationInterfaceParams(this);
            paracom2 = new CommunicationInterfaceParams(this);
            paraholding = new HoldingSectionParams(this);
            paranet = new NetParams(this);
            paraother = new OtherParams(this);
            parausb = new USBCommunicationParams(this);
            parafilter = new FilterParams(this);
            paraaio = new AIOAnalogParams(this);
            paraexpansion = new ExpansionModuleParams(this);
        }

        /// <summary>
        /// Groups are disposed in the reverse order of construction. Clearing PropertyChanged drops
        /// subscribers so this object no longer holds them.
        /// </summary>
        public void Dispose()
        {
            paraexpansion.Dispose();
            paraaio.Dispose();
            parafilter.Dispose();
            parausb.Dispose();
            paraother.Dispose();
            paranet.Dispose();
            paraholding.Dispose();
            paracom2.Dispose();
            paracom485.Dispose();
            paracom232.Dispose();
            parent = null;
            PropertyChanged = null;
        }

        #region Properties

        public ProjectModel Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 选中的机型，未选时为项目的机型。更改时通知 "NewDevice"，各组参数据此调整范围和可用项。
        /// </summary>
        public PLCDevice NewDevice
        {
            // A null newdevice means nothing has been selected yet, so the project's current
            // device is used.
            get { return newdevice ?? parent?.Device; }
            set
            {
                // Compares against the effective device. Setting the project's own device while
                // nothing is selected changes nothing: newdevice stays null and no notification is
                // raised.
                if (NewDevice == value) return;
                newdevice = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NewDevice"));
            }
        }

        /// <summary>
        /// 本程序是否为 RT1061 内核的版本。
        /// </summary>
        public bool IsRT1061
        {
            // False when no start info is available.
            get { return App.SolmeLinStartInfo?.IsRT1061 == true; }
        }

        /// <summary>COM0（RS232）</summary>
        public CommunicationInterfaceParams PARACom232 { get { return paracom232; } }

        /// <summary>COM1（RS485）</summary>
        public CommunicationInterfaceParams PARACom485 { get { return paracom485; } }

        /// <summary>COM2（RT1061 机型的网口串口）</summary>
        public CommunicationInterfaceParams PARACom2 { get { return paracom2; } }

        public HoldingSectionParams PARAHolding { get { return paraholding; } }

        public NetParams PARANet { get { return paranet; } }

        public OtherParams PARAOther { get { return paraother; } }

        public USBCommunicationParams PARAUsb { get { return parausb; } }

        public FilterParams PARAFilter { get { return parafilter; } }

        public AIOAnalogParams PARAAIO { get { return paraaio; } }

        public ExpansionModuleParams PARAExpansion { get { return paraexpansion; } }

        #endregion

        #region Save / Load

        /// <summary>
        /// 每组参数写在一个子元素中。
        /// </summary>
        public void Save(XElement xele)
        {
            // These element names are the keys Load looks up, so renaming one leaves that group
            // unread in existing files. The order of the children does not matter to Load.
            xele.Add(SaveChild("Com232", paracom232.Save));
            xele.Add(SaveChild("Com485", paracom485.Save));
            xele.Add(SaveChild("Com2", paracom2.Save));
            xele.Add(SaveChild("Holding", paraholding.Save));
            xele.Add(SaveChild("Net", paranet.Save));
            xele.Add(SaveChild("Other", paraother.Save));
            xele.Add(SaveChild("USB", parausb.Save));
            xele.Add(SaveChild("Filter", parafilter.Save));
            xele.Add(SaveChild("AIO", paraaio.Save));
            xele.Add(SaveChild("Expansion", paraexpansion.Save));
        }

        private static XElement SaveChild(string name, Action<XElement> save)
        {
            XElement xchild = new XElement(name);
            save(xchild);
            return xchild;
        }

        /// <summary>
        /// 缺少的子元素对应的参数保持原值。
        /// </summary>
        public void Load(XElement xele)
        {
            // A null element leaves every group as it is.
            if (xele == null) return;
            LoadChild(xele, "Com232", paracom232.Load);
            LoadChild(xele, "Com485", paracom485.Load);
            LoadChild(xele, "Com2", paracom2.Load);
            LoadChild(xele, "Holding", paraholding.Load);
            LoadChild(xele, "Net", paranet.Load);
            LoadChild(xele, "Other", paraother.Load);
            LoadChild(xele, "USB", parausb.Load);
            LoadChild(xele, "Filter", parafilter.Load);
            LoadChild(xele, "AIO", paraaio.Load);
            LoadChild(xele, "Expansion", paraexpansion.Load);
        }

        private static void LoadChild(XElement xele, string name, Action<XElement> load)
        {
            // Only the first child with the name is read; later duplicates are ignored.
            XElement xchild = xele.Element(name);
            if (xchild != null) load(xchild);
        }

        /// <summary>
        /// 为每组参数分配头结点，位置记在项目根结点中。
        /// </summary>
        public void Save(ProjectHeader header)
        {
            // The three COM groups share the header type P_Com and are told apart only by which lp
            // field holds their position.
            header.lpCom232 = SaveHeader<CommunicationInterfaceHeader>(FileHeaderTypes.P_Com, paracom232.Save);
            header.lpCom485 = SaveHeader<CommunicationInterfaceHeader>(FileHeaderTypes.P_Com, paracom485.Save);
            header.lpCom2 = SaveHeader<CommunicationInterfaceHeader>(FileHeaderTypes.P_Com, paracom2.Save);
            header.lpHolding = SaveHeader<HoldingSectionHeader>(FileHeaderTypes.P_Holding, paraholding.Save);
            header.lpNet = SaveHeader<NetParamsHeader>(FileHeaderTypes.P_Net, paranet.Save);
            header.lpOther = SaveHeader<OtherParamsHeader>(FileHeaderTypes.P_Other, paraother.Save);
            header.lpUSB = SaveHeader<USBParamsHeader>(FileHeaderTypes.P_USB, parausb.Save);
            header.lpFilter = SaveHeader<FilterHeader>(FileHeaderTypes.P_Filter, parafilter.Save);
            header.lpAIO = SaveHeader<AIOAnalogParamsHeader>(FileHeaderTypes.P_AIO, paraaio.Save);
            // The expansion group writes its own header fields.
            paraexpansion.Save(header);
        }

        private static int SaveHeader<T>(FileHeaderTypes type, Action<T> save) where T : FileHeader
        {
            // The cast to T must match the header type that was allocated, otherwise it throws
            // InvalidCastException.
            LocatedFileHeader located = FileFormat.AllocHeader(type);
            save((T)located.Header);
            return located.LPHeader;
        }

        /// <summary>
        /// 位置为 -1 的参数保持原值。
        /// </summary>
        public void Load(ProjectHeader header)
        {
            // A position below zero means the group was not written, so it keeps its current
            // value.
            LoadHeader<CommunicationInterfaceHeader>(header.lpCom232, FileHeaderTypes.P_Com, paracom232.Load);
            LoadHeader<CommunicationInterfaceHeader>(header.lpCom485, FileHeaderTypes.P_Com, paracom485.Load);
            LoadHeader<CommunicationInterfaceHeader>(header.lpCom2, FileHeaderTypes.P_Com, paracom2.Load);
            LoadHeader<HoldingSectionHeader>(header.lpHolding, FileHeaderTypes.P_Holding, paraholding.Load);
            LoadHeader<NetParamsHeader>(header.lpNet, FileHeaderTypes.P_Net, paranet.Load);
            LoadHeader<OtherParamsHeader>(header.lpOther, FileHeaderTypes.P_Other, paraother.Load);
            LoadHeader<USBParamsHeader>(header.lpUSB, FileHeaderTypes.P_USB, parausb.Load);
            LoadHeader<FilterHeader>(header.lpFilter, FileHeaderTypes.P_Filter, parafilter.Load);
            LoadHeader<AIOAnalogParamsHeader>(header.lpAIO, FileHeaderTypes.P_AIO, paraaio.Load);
            paraexpansion.Load(header);
        }

        private static void LoadHeader<T>(int lp, FileHeaderTypes type, Action<T> load) where T : FileHeader
        {
            if (lp >= 0) load((T)FileFormat.GetHeader(lp, type));
        }

        #endregion

        #region IParams

        public IParams Clone()
        {
            // The copy has no project. Its NewDevice still equals this object's effective device,
            // because Load copies it explicitly.
            return Clone(null);
        }

        /// <summary>
        /// 副本的 NewDevice 与本对象相同。
        /// </summary>
        public ProjectPropertyParams Clone(ProjectModel _parent)
        {
            var that = new ProjectPropertyParams(_parent);
            that.Load(this);
            return that;
        }

        public void Load(IParams iparams)
        {
            // Any other IParams type is ignored.
            if (iparams is ProjectPropertyParams that)
            {
                // Set first so the device change, and any range adjustment the groups make on it,
                // happens before the values are copied in, not after them.
                NewDevice = that.NewDevice;
                paracom232.Load(that.paracom232);
                paracom485.Load(that.paracom485);
                paracom2.Load(that.paracom2);
                paraholding.Load(that.paraholding);
                paranet.Load(that.paranet);
                paraother.Load(that.paraother);
                parausb.Load(that.parausb);
                parafilter.Load(that.parafilter);
                paraaio.Load(that.paraaio);
                paraexpansion.Load(that.paraexpansion);
            }
        }

        public bool CheckParams()
        {
            // Short-circuits, so groups after the first failing one are not checked.
            return paracom232.CheckParams() && paracom485.CheckParams() && paracom2.CheckParams()
                && paraholding.CheckParams() && paranet.CheckParams() && paraother.CheckParams()
                && parausb.CheckParams() && parafilter.CheckParams() && paraaio.CheckParams()
                && paraexpansion.CheckParams();
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
