using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 从 PLC 读到的一个扩展模块的身份：编号、条形码、类型和版本。
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(int _id, char[] _barcode, ExpansionModuleType _type, Utility.Version _version)
        {
            ID = _id;
            // The array reference is kept as given, so later changes by the caller show through
            // BarCode and BarCode_String.
            BarCode = _barcode;
            Type = _type;
            Version = _version;
        }

        public int ID { get; private set; }

        public char[] BarCode { get; private set; }

        public ExpansionModuleType Type { get; private set; }

        public Utility.Version Version { get; private set; }

        /// <summary>
        /// 条形码文本，去掉末尾补齐的 0 字符。
        /// </summary>
        public string BarCode_String
        {
            // Only trailing zero chars are removed. For example, {'A','1','\0','\0'} gives "A1",
            // and zeros between other characters stay.
            get { return BarCode == null ? string.Empty : new string(BarCode).TrimEnd('\0'); }
        }

        public override string ToString()
        {
            // The result is the number and the type name, e.g. "#3 " followed by the enum name.
            return string.Format("#{0} {1}", ID, Type);
        }
    }
}
