namespace SolmeLin.Core.Helpers
{
    /// <summary>
    /// CSV中一条数值曲线的地址：区域、偏移、变址区域、变址偏移、标志和数据类型
    /// </summary>
    public class CSVValueInfo
    {
        /// <summary>
        /// The parameters follow the order of the CSV header columns after VALUE; the offset is the
        /// only 16-bit field.
        /// </summary>
        public CSVValueInfo(byte _baseaddress, ushort _offset, byte _intraaddress, byte _intraoffset, byte _flag, byte _datatype)
        {
            BaseAddress = _baseaddress;
            Offset = _offset;
            IntraAddress = _intraaddress;
            IntraOffset = _intraoffset;
            Flag = _flag;
            DataType = _datatype;
        }

        public byte BaseAddress { get; private set; }
        public ushort Offset { get; private set; }
        public byte IntraAddress { get; private set; }
        public byte IntraOffset { get; private set; }
        public byte Flag { get; private set; }
        public byte DataType { get; private set; }
    }
}
