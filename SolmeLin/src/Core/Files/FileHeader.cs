using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 项目文件中的定长头结点。
    /// 头结点的公开字段按声明顺序（先基类后派生类）紧凑地写入文件，小端序；
    /// 字段类型限于 Byte、Int16、UInt16、Int32、UInt32 以及这些类型的定长数组（长度取自字段初值）。
    /// 以 sp 开头的 Int32 字段是字符串池中的位置，按出现顺序编号，供 FileFormat.AllocHeaderString 使用。
    /// </summary>
    public abstract class FileHeader
    {
        /// <summary>
        /// The cache is shared across threads, so it is only touched under the lock.
        /// </summary>
        private static readonly Dictionary<Type, FieldInfo[]> fieldcache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// 本类型按文件顺序排列的字段。
        /// </summary>
        private FieldInfo[] Fields
        {
            get
            {
                Type type = GetType();
                lock (fieldcache)
                {
                    if (!fieldcache.TryGetValue(type, out FieldInfo[] fields))
                    {
                        var chain = new List<Type>();
                        // Walking up from the derived type and inserting at the front puts
                        // base-class fields first.
                        for (Type t = type; t != typeof(FileHeader); t = t.BaseType)
                            chain.Insert(0, t);
                        // DeclaredOnly keeps each field once, at the level that declares it.
                        fields = chain.SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                            .OrderBy(f => f.MetadataToken)).ToArray();
                        fieldcache[type] = fields;
                    }
                    return fields;
                }
            }
        }

        /// <summary>
        /// 头结点在文件中所占的字节数。紧挨着存放的同类头结点依次相隔这个长度。
        /// </summary>
        public int HeaderSize
        {
            // Arrays count by their current length. For example, FileVersionHeader is 3 × 4 = 12
            // bytes.
            get { return Fields.Sum(f => SizeOf(f.FieldType, f.GetValue(this))); }
        }

        private static int SizeOf(Type type, object value)
        {
            if (type.IsArray)
                return ((Array)value).Length * SizeOf(type.GetElementType(), null);
            if (type == typeof(Byte)) return 1;
            if (type == typeof(Int16) || type == typeof(UInt16)) return 2;
            if (type == typeof(Int32) || type == typeof(UInt32)) return 4;
            throw new NotSupportedException(type.Name);
        }

        internal void Write(BinaryWriter writer)
        {
            foreach (var f in Fields)
            {
                object value = f.GetValue(this);
                // Arrays are written element by element without a length, so Read depends on the
                // array already having the same length.
                if (value is Array array)
                    foreach (var v in array) WriteValue(writer, v);
                else
                    WriteValue(writer, value);
            }
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case Byte b: writer.Write(b); break;
                case Int16 s: writer.Write(s); break;
                case UInt16 us: writer.Write(us); break;
                case Int32 i: writer.Write(i); break;
                case UInt32 ui: writer.Write(ui); break;
                default: throw new NotSupportedException(value?.GetType().Name);
            }
        }

        internal void Read(BinaryReader reader)
        {
            foreach (var f in Fields)
            {
                if (f.FieldType.IsArray)
                {
                    // The existing array is filled in place, so its length comes from the field
                    // initialiser.
                    Array array = (Array)f.GetValue(this);
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(ReadValue(reader, f.FieldType.GetElementType()), i);
                }
                else
                    f.SetValue(this, ReadValue(reader, f.FieldType));
            }
        }

        private static object ReadValue(BinaryReader reader, Type type)
        {
            if (type == typeof(Byte)) return reader.ReadByte();
            if (type == typeof(Int16)) return reader.ReadInt16();
            if (type == typeof(UInt16)) return reader.ReadUInt16();
            if (type == typeof(Int32)) return reader.ReadInt32();
            if (type == typeof(UInt32)) return reader.ReadUInt32();
            throw new NotSupportedException(type.Name);
        }

        /// <summary>
        /// 设置第 index 个字符串位置字段（名字以 sp 开头的字段）。
        /// </summary>
        internal void SetString(int index, int sp)
        {
            // Numbering follows file field order, base classes included. In
            // FolderHeader_Version_2_2_46, 0 is spPath and 1 is spPassword.
            var fields = Fields.Where(f => f.Name.StartsWith("sp") && f.FieldType == typeof(Int32)).ToArray();
            if (index < 0 || index >= fields.Length)
                throw new ArgumentOutOfRangeException(nameof(index), string.Format("{0} has no string {1}", GetType().Name, index));
            fields[index].SetValue(this, sp);
        }
    }
}
