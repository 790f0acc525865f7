using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using SolmeLin.Core.Files;
using SolmeLin.Device;
using SolmeLin.Shell.Models;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 工程：设备、参数、程序、函数块、Modbus表、软元件注释、监视表和数值趋势，保存为工程文件（.ssp）
    /// </summary>
    public class ProjectModel : IProjectModel
    {
        #region 文件格式
        /// <summary>工程文件的开头</summary>
        private static readonly byte[] FileMagic = Encoding.ASCII.GetBytes("SSP\x1A");
        /// <summary>本程序写入的文件格式版本，读到更高的版本时拒绝打开；2起软元件注释后有软元件初始化表</summary>
        public const int FileFormatVersion = 2;
        /// <summary>能打开本格式的最低软件版本，写入文件的MinorAppVersion</summary>
        private static readonly Utility.Version FormatAppVersion = new Utility.Version() { Ver_Main = 1, Ver_Sub = 0, Ver_Modify = 0 };
        /// <summary>StartPoint为新工程写入的文本文件内容</summary>
        public const string NewProjectText = "New";
        #endregion

        #region 成员变量
        private bool isdisposed;
        private InteractionFacade parent;
        private string projname;
        private string filename;
        private PLCDevice device;
        private ProjectPropertyParams paraproj;
        private LadderModes laddermode;
        private LadderDiagramModel maindiagram;
        private ObservableCollection<LadderDiagramModel> diagrams;
        private ObservableCollection<FuncBlockModel> funcblocks;
        private FuncBlockModel libfuncblock;
        private bool nolibrary;
        private ModbusTableModel modbus;
        private ValueManager valuemanager;
        private MonitorModel monitor;
        private ValueLineModel valueline;
        private string password;
        private bool passwordisenable;
        private Utility.Version version;
        private Utility.Version minorappversion;
        private bool ismodified;
        private IViewModel view;
        #endregion

        #region 构造/析构
        /// <summary>
        /// 新建一个工程，设备为设备管理器中所选的设备
        /// </summary>
        public ProjectModel(InteractionFacade _parent, string _projname)
            : this(_parent, _projname, DeviceManager.GetPLCDeviceManager().SelectDevice)
        {
        }

        /// <summary>
        /// 新建一个工程：只有一个空网络的主程序，没有子程序、函数块和Modbus表
        /// </summary>
        /// <param name="_parent">交互中心，测试时可为空</param>
        /// <param name="_projname">工程名</param>
        /// <param name="_device">设备</param>
        public ProjectModel(InteractionFacade _parent, string _projname, PLCDevice _device)
        {
            parent = _parent;
            projname = _projname ?? string.Empty;
            // The manager and collections must exist before _Reset, which clears them and
            // initializes the manager.
            valuemanager = new ValueManager(parent);
            diagrams = new ObservableCollection<LadderDiagramModel>();
            funcblocks = new ObservableCollection<FuncBlockModel>();
            modbus = new ModbusTableModel(this);
            paraproj = new ProjectPropertyParams(this);
            laddermode = LadderModes.Normal;
            // Monitor and value line are still null here, which is why _Reset disposes them with
            // ?.
            _Reset(_device);
        }

        private void _Reset(PLCDevice _device)
        {
            // _Reset is also used by Load and by a "New" text file, so it must return every part
            // to the new-project state.
            foreach (var diagram in diagrams) diagram.Dispose();
            diagrams.Clear();
            foreach (var funcblock in funcblocks) funcblock.Dispose();
            funcblocks.Clear();
            modbus.Children.Clear();
            sfcladder = new SFCLadderModel(this);
            monitor?.Dispose();
            valueline?.Dispose();
            device = _device;
            // The manager is initialized for the device before monitor and value line are created.
            valuemanager.Initialize(device);
            monitor = new MonitorModel(this);
            valueline = new ValueLineModel(this);
            maindiagram = new LadderDiagramModel(this, "Main", true);
            diagrams.Add(maindiagram);
            nolibrary = false;
            // The library block is always recreated here. Load then applies the saved Nolibrary
            // value, which may remove it again.
            libfuncblock = new FuncBlockModel(this, "Library", string.Empty, true);
            funcblocks.Add(libfuncblock);
            password = string.Empty;
            passwordisenable = false;
            version = Utility.Version.Program;
            minorappversion = FormatAppVersion;
            ismodified = false;
        }

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            // Dispose runs only once.
            if (isdisposed) return;
            isdisposed = true;
            View = null;
            foreach (var diagram in diagrams) diagram.Dispose();
            diagrams.Clear();
            foreach (var funcblock in funcblocks) funcblock.Dispose();
            funcblocks.Clear();
            modbus.Dispose();
            monitor.Dispose();
            valueline.Dispose();
            // The manager is disposed after monitor and value line, whose elements return their
            // stores to it.
            valuemanager.Dispose();
            maindiagram = null;
            libfuncblock = null;
            parent = null;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        public InteractionFacade Parent { get { return parent; } }
        /// <summary>
        /// The project is the root of the model tree, so it has no parent model.
        /// </summary>
        IModel IModel.Parent { get { return null; } }
        public string ProjName
        {
            get { return projname; }
            set { if (projname == value) return; projname = value ?? string.Empty; InvokePropertyChanged("ProjName"); }
        }
        /// <summary>工程文件的路径，未保存过时为空</summary>
        public string FileName { get { return filename; } }
        /// <summary>设备，改变时按新设备的地址范围重建软元件表，监视表的行、字符串监视的行和数值趋势的线换到新表的监视值，新设备没有的软元件的去掉（同打开文件）</summary>
        public PLCDevice Device
        {
            get { return device; }
            set
            {
                // The comparison is by reference, so setting the same device again rebuilds
                // nothing.
                if (device == value) return;
                device = value;
                valuemanager.Initialize(device);
                foreach (var table in monitor.Children)
                    foreach (var element in table.Children.ToArray())
                    {
                        // A row whose name exists in the new table is reloaded. Any other row is
                        // removed and disposed.
                        if (valuemanager[element.Store.Parent.Name] != valuemanager.EmptyInfo) element.Reload();
                        else { table.Remove(element); element.Dispose(); }
                    }
                foreach (var story in valueline.Children.ToArray())
                {
                    var info = valuemanager[story.Store.Parent.Name];
                    // Each kept line is given a store allocated from the new table.
                    if (info != valuemanager.EmptyInfo) story.Store = valueline.AllocValueStore(info, story.DataType, story.Intra, story.IntraOffset, story.Flag);
                    else valueline.Remove(story);
                }
                // String monitoring may be absent.
                valuemanager.StrMoni?.Reload();
                InvokeModify(this);
                InvokePropertyChanged("Device");
            }
        }
        /// <summary>工程参数</summary>
        public ProjectPropertyParams PARAProj { get { return paraproj; } }
        /// <summary>工作模式（编辑、仿真、监视……），不保存</summary>
        public LadderModes LadderMode
        {
            get { return laddermode; }
            set { if (laddermode == value) return; laddermode = value; InvokePropertyChanged("LadderMode"); }
        }
        public LadderDiagramModel MainDiagram { get { return maindiagram; } }
        /// <summary>全部程序，含主程序</summary>
        public IList<LadderDiagramModel> Diagrams { get { return diagrams; } }
        /// <summary>全部函数块，含库函数块（Nolibrary时没有）</summary>
        public IList<FuncBlockModel> FuncBlocks { get { return funcblocks; } }
        public FuncBlockModel LibFuncBlock { get { return libfuncblock; } }
        /// <summary>工程不使用库函数块</summary>
        public bool Nolibrary
        {
            get { return nolibrary; }
            set
            {
                if (nolibrary == value) return;
                nolibrary = value;
                if (nolibrary) funcblocks.Remove(libfuncblock);
                else if (!funcblocks.Contains(libfuncblock)) funcblocks.Insert(0, libfuncblock);
                InvokeModify(this);
                InvokePropertyChanged("Nolibrary");
            }
        }
        public ModbusTableModel Modbus { get { return modbus; } }
        /// <summary>监视表</summary>
        public MonitorModel Monitor { get { return monitor; } }
        /// <summary>数值趋势</summary>
        public ValueLineModel ValueLine { get { return valueline; } }
        /// <summary>保存时在文件末尾的头结点区写入工程根结点，工程树在其中保存文件夹布局和密码，交互中心保存字符串监视</summary>
        public event Action<ProjectHeader> HeaderSaving;
        /// <summary>读入的工程根结点（工程树据此恢复文件夹布局，交互中心据此读出字符串监视），新工程为空</summary>
        public ProjectHeader LoadedHeader { get; private set; }
        private SFCLadderModel sfcladder;
        /// <summary>顺控图（SFC模式下编辑）</summary>
        public SFCLadderModel SFCLadder { get { return sfcladder; } }
        public ValueManager ValueManager { get { return valuemanager; } }
        /// <summary>工程密码</summary>
        public string Password
        {
            get { return password; }
            set { password = value ?? string.Empty; InvokePropertyChanged("Password"); }
        }
        /// <summary>打开工程时是否要求密码</summary>
        public bool PasswordIsEnable
        {
            get { return passwordisenable; }
            set { passwordisenable = value; InvokePropertyChanged("PasswordIsEnable"); }
        }
        /// <summary>保存该工程的软件版本</summary>
        public Utility.Version Version { get { return version; } }
        /// <summary>能打开该工程的最低软件版本</summary>
        public Utility.Version MinorAppVersion { get { return minorappversion; } }
        /// <summary>不能打开更高版本工程的原因</summary>
        public static string VersionBarrierReason
        {
            get
            {
                // Only the exact culture name "zh-CN" gets the Chinese text. Every other culture
                // gets English.
                return CultureInfo.CurrentUICulture.Name.Equals("zh-CN")
                    ? "该工程由更新的软件保存，其文件格式本软件无法读取。"
                    : "The project was saved by a newer program in a file format this program cannot read.";
            }
        }
        /// <summary>上次保存或打开后是否被修改</summary>
        public bool IsModified { get { return ismodified; } }
        /// <summary>工程的视图模型（主窗口中的工程）</summary>
        public ProjectViewModel View
        {
            get { return view as ProjectViewModel; }
            set { ((IModel)this).View = value; }
        }
        IViewModel IModel.View
        {
            get { return view; }
            set { ModelViews.Link(this, ref view, value); }
        }
        #endregion

        /// <summary>
        /// 工程的某一部分被修改
        /// </summary>
        /// <param name="source">被修改的模型</param>
        public void InvokeModify(object source)
        {
            // Only the first change raises IsModified. Save and Load clear the flag.
            if (ismodified) return;
            ismodified = true;
            InvokePropertyChanged("IsModified");
        }

        /// <summary>
        /// 有文件路径时保存到该文件
        /// </summary>
        public bool CastSave()
        {
            // Returns false when the project has never had a path, so the caller must ask for one.
            if (string.IsNullOrEmpty(filename)) return false;
            Save(filename);
            return true;
        }

        #region 保存/读取
        /// <summary>
        /// 保存到工程文件，先在内存中写完再写入文件
        /// </summary>
        public void Save(string _filename)
        {
            // If serialization throws, the existing file is never written.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            Save(writer);
            writer.Flush();
            File.WriteAllBytes(_filename, stream.ToArray());
            // The path and the flag change only after the write succeeds.
            filename = _filename;
            ismodified = false;
            InvokePropertyChanged("IsModified");
        }

        /// <summary>
        /// 读取工程文件。内容为“New”的文本文件得到一个新的空工程。
        /// </summary>
        public void Load(string _filename)
        {
            byte[] data = File.ReadAllBytes(_filename);
            // The whole file is decoded as ASCII and trimmed. Exactly "New" with optional
            // surrounding whitespace yields a fresh project on the current device.
            if (Encoding.ASCII.GetString(data).Trim().Equals(NewProjectText))
                _Reset(device);
            else
                using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                    Load(reader);
            filename = _filename;
            ismodified = false;
            InvokePropertyChanged("IsModified");
        }

        private static void _WriteVersion(BinaryWriter writer, Utility.Version v)
        {
            // Each version takes four Int32 values, 16 bytes, and _ReadVersion reads them in the
            // same order.
            writer.Write(v.Ver_Main);
            writer.Write(v.Ver_Sub);
            writer.Write(v.Ver_Modify);
            writer.Write(v.Ver_Temporary);
        }

        private static Utility.Version _ReadVersion(BinaryReader reader)
        {
            return new Utility.Version() { Ver_Main = reader.ReadInt32(), Ver_Sub = reader.ReadInt32(), Ver_Modify = reader.ReadInt32(), Ver_Temporary = reader.ReadInt32() };
        }

        /// <summary>
        /// 格式：标记、格式版本、软件版本、最低软件版本、工程名、设备、密码、库设置、
        /// 参数（XML文本）、软元件注释、程序、函数块（不含库函数块）、Modbus表、顺控图，
        /// 最后是头结点区：工程根结点、监视表、数值趋势和工程树（HeaderSaving）写入的头结点
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // Every save stamps this program's version and the format's minimum version.
            version = Utility.Version.Program;
            minorappversion = FormatAppVersion;
            writer.Write(FileMagic);
            writer.Write(FileFormatVersion);
            _WriteVersion(writer, version);
            _WriteVersion(writer, minorappversion);
            writer.Write(projname);
            // -1 when there is no device. On load, a value matching no type keeps the current
            // device.
            writer.Write(device != null ? (int)device.Type.Type : -1);
            writer.Write(password);
            writer.Write(passwordisenable);
            writer.Write(nolibrary);
            var xparams = new XElement("ProjectParams");
            paraproj.Save(xparams);
            writer.Write(xparams.ToString(SaveOptions.DisableFormatting));
            valuemanager.Save(writer);
            writer.Write(diagrams.Count);
            foreach (var diagram in diagrams) diagram.Save(writer);
            // The library block is not written. Loading gets it from _Reset.
            var blocks = funcblocks.Where(f => !f.IsLibrary).ToArray();
            writer.Write(blocks.Length);
            foreach (var block in blocks) block.Save(writer);
            modbus.Save(writer);
            sfcladder.Save(writer);
            FileFormat.BeginSave();
            // The project root is allocated first, and Load looks it up at position 0.
            var root = (ProjectHeader_Version_2_3_23)FileFormat.AllocHeader(FileHeaderTypes.Project).Header;
            // Table headers are allocated back to back. Load walks from lpMonitor by each
            // HeaderSize, so nothing may be allocated between them.
            var tables = monitor.Children.Select(t => FileFormat.AllocHeader(FileHeaderTypes.MonitorTable)).ToArray();
            root.dwMonitorCount = tables.Length;
            root.lpMonitor = tables.FirstOrDefault()?.LPHeader ?? -1;
            for (int i = 0; i < tables.Length; i++)
                monitor.Children[i].Save((MonitorTableHeader)tables[i].Header);
            var line = FileFormat.AllocHeader(FileHeaderTypes.ValueLine);
            root.lpValueLine = line.LPHeader;
            valueline.Save((ValueLineHeader)line.Header);
            // Handlers add their headers after the ones above, before EndSave writes the area.
            HeaderSaving?.Invoke(root);
            FileFormat.EndSave(writer);
        }

        /// <summary>
        /// 读取工程。格式版本高于本程序时，读出版本信息后抛出NotSupportedException。
        /// </summary>
        public void Load(BinaryReader reader)
        {
            byte[] magic = reader.ReadBytes(FileMagic.Length);
            if (!magic.SequenceEqual(FileMagic))
                throw new InvalidDataException("Not a project file.");
            int format = reader.ReadInt32();
            // Both versions are read before the format check, so they stay available when
            // NotSupportedException is thrown.
            version = _ReadVersion(reader);
            minorappversion = _ReadVersion(reader);
            if (format > FileFormatVersion)
                throw new NotSupportedException(VersionBarrierReason);
            projname = reader.ReadString();
            int devicetype = reader.ReadInt32();
            // _Reset overwrites the version fields, so the values just read are kept aside and
            // restored.
            var _version = version;
            var _minorappversion = minorappversion;
            _Reset(_FindDevice(devicetype) ?? device);
            version = _version;
            minorappversion = _minorappversion;
            password = reader.ReadString();
            passwordisenable = reader.ReadBoolean();
            // This goes through the property, so true removes the library block that _Reset added.
            Nolibrary = reader.ReadBoolean();
            paraproj.Load(XElement.Parse(reader.ReadString()));
            valuemanager.Load(reader, format);
            // The empty main program added by _Reset is discarded before the file's programs are
            // read.
            foreach (var diagram in diagrams) diagram.Dispose();
            diagrams.Clear();
            maindiagram = null;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var diagram = new LadderDiagramModel(this, string.Empty, false);
                diagram.Load(reader);
                // Only the first program flagged as main is kept as main, and the rest are
                // demoted. With none, an empty main is inserted at the front.
                if (diagram.IsMainLadder && maindiagram == null) maindiagram = diagram;
                else diagram.IsMainLadder = false;
                diagrams.Add(diagram);
            }
            if (maindiagram == null)
            {
                maindiagram = new LadderDiagramModel(this, "Main", true);
                diagrams.Insert(0, maindiagram);
            }
            count = reader.ReadInt32();
            // Blocks from the file are appended after the library block, if it is still present.
            for (int i = 0; i < count; i++)
                funcblocks.Add(new FuncBlockModel(this, reader));
            modbus.Load(reader);
            sfcladder.Load(reader);
            FileFormat.Load(reader);
            LoadedHeader = (ProjectHeader)FileFormat.GetHeader(0, FileHeaderTypes.Project);
            var root = LoadedHeader as ProjectHeader_Version_2_3_23;
            // The default table from _Reset stays when the file has no tables or the root is not
            // the newer header type.
            if (root != null && root.dwMonitorCount > 0)
            {
                foreach (var table in monitor.Children) table.Dispose();
                monitor.Children.Clear();
                for (int i = 0, lp = root.lpMonitor; i < root.dwMonitorCount; i++)
                {
                    var header = (MonitorTableHeader)FileFormat.GetHeader(lp, FileHeaderTypes.MonitorTable);
                    var table = new MonitorTable(monitor, string.Empty);
                    table.Load(header);
                    monitor.Children.Add(table);
                    // This relies on the table headers being adjacent, as Save allocates them.
                    lp += header.HeaderSize;
                }
            }
            if (root != null && root.lpValueLine >= 0)
                valueline.Load((ValueLineHeader)FileFormat.GetHeader(root.lpValueLine, FileHeaderTypes.ValueLine));
            // Loading also marked the project modified, so the flag is cleared here. Load(string)
            // raises the notification afterwards.
            ismodified = false;
            InvokePropertyChanged("ProjName");
            InvokePropertyChanged("Device");
        }

        /// <summary>
        /// 按保存的设备类型建立设备，未知类型为空
        /// </summary>
        private static PLCDevice _FindDevice(int devicetype)
        {
            PLCType type = PLCType.List.FirstOrDefault(t => (int)t.Type == devicetype);
            // Null lets Load keep the current device.
            return type == null ? null : DeviceManager.GetDeviceByType(type);
        }
        #endregion
    }
}
