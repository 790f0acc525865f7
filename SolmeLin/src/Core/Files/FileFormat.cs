using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 项目文件（.ssp）的头结点格式。
    /// 文件由四部分组成：标记 "SSP\0"、版本头、头结点区（Int32 长度 + 字节）和字符串池（Int32 长度 + 字节）。
    /// 头结点用它在头结点区中的位置（lp）互相引用，字符串用它在池中的位置（sp）引用，-1 表示空。
    /// 保存：BeginSave，先分配的根结点位于 0，依次 AllocHeader 并填写字段，最后 EndSave 一次写出。
    /// 读取：Load 读入整个格式区，再用 GetHeader(0, ...) 取根结点。格式区之后的数据由调用者自行读写。
    /// </summary>
    public static class FileFormat
    {
        /// <summary>
        /// The four-byte marker starts every file and is checked first by Load.
        /// </summary>
        private static readonly byte[] MAGIC = { (byte)'S', (byte)'S', (byte)'P', 0 };

        /// <summary>
        /// 当前写出的文件版本，等于最新头结点版本。
        /// </summary>
        public const int VERSION_MAIN = 2, VERSION_SUB = 3, VERSION_MODIFY = 23;

        /// <summary>
        /// 每族头结点按版本从旧到新排列：(起始版本, 类)。版本写作 main*10000 + sub*100 + modify。
        /// </summary>
        private static readonly Dictionary<FileHeaderTypes, Tuple<int, Type>[]> versions = new Dictionary<FileHeaderTypes, Tuple<int, Type>[]>
        {
            { FileHeaderTypes.Project, V(0, typeof(ProjectHeader), 20246, typeof(ProjectHeader_Version_2_2_46), 20323, typeof(ProjectHeader_Version_2_3_23)) },
            { FileHeaderTypes.FolderHeader, V(0, typeof(FolderHeader), 20246, typeof(FolderHeader_Version_2_2_46), 20322, typeof(FolderHeader_Version_2_3_22)) },
            { FileHeaderTypes.FolderItemHeader, V(0, typeof(FolderItemHeader)) },
            { FileHeaderTypes.P_Com, V(0, typeof(CommunicationInterfaceHeader)) },
            { FileHeaderTypes.P_Holding, V(0, typeof(HoldingSectionHeader)) },
            { FileHeaderTypes.P_Net, V(0, typeof(NetParamsHeader)) },
            { FileHeaderTypes.P_Other, V(0, typeof(OtherParamsHeader)) },
            { FileHeaderTypes.P_USB, V(0, typeof(USBParamsHeader)) },
            { FileHeaderTypes.P_Filter, V(0, typeof(FilterHeader)) },
            { FileHeaderTypes.P_AIO, V(0, typeof(AIOAnalogParamsHeader)) },
            { FileHeaderTypes.P_AIO_AI, V(0, typeof(AIOAnalogInputParamsHeader), 20317, typeof(AIOAnalogInputParamsHeader_2_3_17)) },
            { FileHeaderTypes.P_AIO_AO, V(0, typeof(AIOAnalogOutputParamsHeader), 20317, typeof(AIOAnalogOutputParamsHeader_2_3_17)) },
            { FileHeaderTypes.ExpMod, V(0, typeof(ExpansionUnitHeader)) },
            { FileHeaderTypes.ExpMod_AI_Data, V(0, typeof(ExpansionUnitAIHeader), 20266, typeof(ExpansionUnitAIHeader_2_2_66), 20314, typeof(ExpansionUnitAIHeader_2_3_14), 20316, typeof(ExpansionUnitAIHeader_2_3_16)) },
            { FileHeaderTypes.ExpMod_AO_Data, V(0, typeof(ExpansionUnitAOHeader), 20316, typeof(ExpansionUnitAOHeader_2_3_16)) },
            { FileHeaderTypes.MonitorTable, V(0, typeof(MonitorTableHeader)) },
            { FileHeaderTypes.MonitorTableItem, V(0, typeof(MonitorItemHeader)) },
            { FileHeaderTypes.SMonCore, V(0, typeof(StringMonitorCoreHeader)) },
            { FileHeaderTypes.SMon, V(0, typeof(StringMonitorElementHeader)) },
            { FileHeaderTypes.ValueLine, V(0, typeof(ValueLineHeader)) },
            { FileHeaderTypes.ValueStory, V(0, typeof(ValueStoryHeader)) },
        };

        /// <summary>
        /// Arguments come in pairs of start version and class. Start versions must ascend, and the
        /// first must be 0, so every file version finds a class.
        /// </summary>
        private static Tuple<int, Type>[] V(params object[] pairs)
        {
            var list = new List<Tuple<int, Type>>();
            for (int i = 0; i < pairs.Length; i += 2)
                list.Add(Tuple.Create((int)pairs[i], (Type)pairs[i + 1]));
            return list.ToArray();
        }

        /// <summary>
        /// 保存时已分配的头结点，按位置顺序。
        /// </summary>
        private static List<FileHeader> allocated = new List<FileHeader>();
        /// <summary>
        /// This is the next free position in the header area, always the sum of the allocated
        /// headers' HeaderSize.
        /// </summary>
        private static int allocend;
        /// <summary>
        /// 读入的头结点区。
        /// </summary>
        private static byte[] headerarea = new byte[0];
        /// <summary>
        /// 字符串池：保存时写入，读取时读出。
        /// </summary>
        private static MemoryStream stringpool = new MemoryStream();

        /// <summary>
        /// Initialised to the newest version, so FileVersion is valid before any save or load.
        /// </summary>
        private static FileVersionHeader fileversion = NewestVersion();

        /// <summary>
        /// 正在保存或最近读入的文件的版本。
        /// </summary>
        public static FileVersionHeader FileVersion
        {
            get { return fileversion; }
        }

        private static FileVersionHeader NewestVersion()
        {
            return new FileVersionHeader { dwVersionMain = VERSION_MAIN, dwVersionSub = VERSION_SUB, dwVersionModify = VERSION_MODIFY };
        }

        private static int VersionNumber(FileVersionHeader v)
        {
            // For example, 2.3.23 gives 20323. Sub and modify must stay below 100, or different
            // versions collide.
            return v.dwVersionMain * 10000 + v.dwVersionSub * 100 + v.dwVersionModify;
        }

        #region Save

        /// <summary>
        /// 开始写一个新文件：清空已分配的头结点和字符串池，版本为最新。
        /// </summary>
        public static void BeginSave()
        {
            // All state is static, so only one save or load can be in progress at a time.
            allocated = new List<FileHeader>();
            allocend = 0;
            stringpool = new MemoryStream();
            fileversion = NewestVersion();
        }

        /// <summary>
        /// 在头结点区末尾分配一个头结点。连续分配的头结点紧挨着存放，可用 HeaderSize 逐个跨过。
        /// </summary>
        /// <param name="type">头结点种类</param>
        /// <param name="version">该族第几个版本（0 为最旧），-1 为最新</param>
        public static LocatedFileHeader AllocHeader(FileHeaderTypes type, int version = -1)
        {
            var family = versions[type];
            // An index past the end of the family falls back to the newest class. For example,
            // version 5 for a family of three gives class 2.
            Type t = version < 0 ? family.Last().Item2 : family[Math.Min(version, family.Length - 1)].Item2;
            FileHeader header = (FileHeader)Activator.CreateInstance(t);
            // The position is the running total, so the first header allocated, the root, lies at
            // 0.
            int lp = allocend;
            allocated.Add(header);
            // The size is taken now. Array fields must not change length afterwards, or later
            // positions no longer match what is written.
            allocend += header.HeaderSize;
            return new LocatedFileHeader(lp, header);
        }

        /// <summary>
        /// 把字符串放进字符串池，并把其位置写入头结点的第 index 个字符串字段。null 记为 -1。
        /// </summary>
        public static void AllocHeaderString(FileHeader header, int index, string text)
        {
            int sp = -1;
            if (text != null)
            {
                // Each entry is a 4-byte length followed by UTF-8 bytes. For example, "AB" in an
                // empty pool gets sp 0, and the next string gets sp 6.
                sp = (int)stringpool.Length;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                // Seeking to the end makes the write append even if the stream position was moved.
                stringpool.Seek(0, SeekOrigin.End);
                stringpool.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                stringpool.Write(bytes, 0, bytes.Length);
            }
            header.SetString(index, sp);
        }

        /// <summary>
        /// 写出格式区：标记、版本、全部已分配的头结点和字符串池。
        /// </summary>
        public static void EndSave(BinaryWriter writer)
        {
            // This order must match Load: marker, version, area length, headers, then pool length
            // and pool.
            writer.Write(MAGIC);
            fileversion.Write(writer);
            writer.Write(allocend);
            // Headers go out in allocation order, so each one lands at the lp it was given.
            foreach (var header in allocated)
                header.Write(writer);
            writer.Write((int)stringpool.Length);
            writer.Write(stringpool.ToArray());
        }

        #endregion

        #region Load

        /// <summary>
        /// 读入格式区，读完后 reader 停在格式区之后。
        /// </summary>
        public static void Load(BinaryReader reader)
        {
            // A short file yields fewer bytes, so the comparison fails and it is reported as not a
            // project file.
            byte[] magic = reader.ReadBytes(MAGIC.Length);
            if (!magic.SequenceEqual(MAGIC))
                throw new InvalidDataException("Not a project file.");
            var version = new FileVersionHeader();
            version.Read(reader);
            // Older versions are accepted and read with their older classes. Only newer ones are
            // rejected.
            if (VersionNumber(version) > VersionNumber(NewestVersion()))
                throw new InvalidDataException(string.Format("Project file version {0}.{1}.{2} is newer than this program.",
                    version.dwVersionMain, version.dwVersionSub, version.dwVersionModify));
            // A truncated area is not caught here and shows up later as the range error in
            // GetHeader.
            headerarea = reader.ReadBytes(reader.ReadInt32());
            stringpool = new MemoryStream(reader.ReadBytes(reader.ReadInt32()));
            allocated = new List<FileHeader>();
            allocend = 0;
            // fileversion changes only when everything above succeeded.
            fileversion = version;
        }

        /// <summary>
        /// 取位于 lp 的头结点，类按读入文件的版本选择。
        /// </summary>
        public static FileHeader GetHeader(int lp, FileHeaderTypes type)
        {
            int number = VersionNumber(fileversion);
            // This picks the newest class whose start version is not above the file's. For
            // example, 2.3.15 gives ExpansionUnitAIHeader_2_3_14 for ExpMod_AI_Data.
            Type t = versions[type].Last(v => v.Item1 <= number).Item2;
            FileHeader header = (FileHeader)Activator.CreateInstance(t);
            // The check uses the size of the class chosen for this file version.
            if (lp < 0 || lp + header.HeaderSize > headerarea.Length)
                throw new InvalidDataException(string.Format("Header {0} at {1} lies outside the file.", type, lp));
            // The reader sees only this header's bytes.
            using (var reader = new BinaryReader(new MemoryStream(headerarea, lp, header.HeaderSize)))
                header.Read(reader);
            return header;
        }

        /// <summary>
        /// 取字符串池中位于 sp 的字符串，-1 为 null。
        /// </summary>
        public static string GetString(int sp)
        {
            if (sp < 0)
                return null;
            // This copies the whole pool on every call.
            byte[] pool = stringpool.ToArray();
            // sp must point at a length prefix written by AllocHeaderString.
            int length = BitConverter.ToInt32(pool, sp);
            return Encoding.UTF8.GetString(pool, sp + 4, length);
        }

        #endregion
    }
}
