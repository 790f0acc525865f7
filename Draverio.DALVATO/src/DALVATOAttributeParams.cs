/*
 * Keeps a fixed set of attribute items, one per Enum_DALVATOParamsAttributeItem value, and moves
 * their values to and from raw PLC buffers. Items flagged IsD are word-addressed 32-bit values in
 * a data area, written by WriteData and read by ReadData. The other items are single bits in a
 * signal area, handled by WriteSignal and ReadSignal. Items whose EditStyle is None are skipped in
 * every direction. Clone builds through the overridable Create before copying with Load, so a
 * derived type gets a copy of its own type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using SolmeLin.Core.Models;

namespace Draverio.DALVATO
{
    /// <summary>
    /// Holds one attribute item per Enum_DALVATOParamsAttributeItem value, plus pulse output ids and
    /// two addresses whose changes refresh each item's Address.
    /// </summary>
    public class DALVATOAttributeParams :
        INotifyPropertyChanged,
        ITECAMAttributeParams,
        ILadExSubCreator
    {
        protected int plsoutid = 0;
        protected int plsdirid = 0;
        protected int dataparamsaddr = 0;
        protected int statusbitaddr = 0;

        private List<DALVATOAttributeParamsItem> attributes;

        public DALVATOAttributeParams()
            : base()
        {
            // Items are created with this instance as parent and then ordered by their own
            // comparison, so list order need not follow enum declaration order. ResetSelections
            // runs last so the D50 and D72 items start from their reset state.
            attributes = Enum.GetValues(typeof(Enum_DALVATOParamsAttributeItem))
                .Cast<Enum_DALVATOParamsAttributeItem>()
                .Select(e => new DALVATOAttributeParamsItem(this, e))
                .ToList();
            attributes.Sort();
            ResetSelections();
        }

        /// <summary>
        /// The pulse ids only notify; the two address setters below also raise Address on every
        /// item.
        /// </summary>
        public int PlsOutId { get { return plsoutid; } set { _SetPlsOutId(value); } }
        public int PlsDirId { get { return plsdirid; } set { _SetPlsDirId(value); } }
        public int DataParamsAddr { get { return dataparamsaddr; } set { _SetDataParamsAddr(value); } }
        public int StatusBitAddr { get { return statusbitaddr; } set { _SetStatusBitAddr(value); } }

        public List<DALVATOAttributeParamsItem> Attributes { get { return attributes; } }

        /// <summary>
        /// Each of these three reads the Data of the D48_XType item, where 1, 2 and 3 select the
        /// three flags. A missing item or a null list gives null, which compares unequal, so all
        /// three are then false.
        /// </summary>
        public bool IsD48_Y { get { return attributes?.FirstOrDefault(_attr => _attr.E == Enum_DALVATOParamsAttributeItem.D48_XType)?.Data == 1; } }
        public bool IsD48_Cv { get { return attributes?.FirstOrDefault(_attr => _attr.E == Enum_DALVATOParamsAttributeItem.D48_XType)?.Data == 2; } }
        public bool IsD48_Vy { get { return attributes?.FirstOrDefault(_attr => _attr.E == Enum_DALVATOParamsAttributeItem.D48_XType)?.Data == 3; } }

        protected virtual void _SetPlsOutId(int value)
        {
            plsoutid = value;
            IvProp("PlsOutId");
        }
        protected virtual void _SetPlsDirId(int value)
        {
            plsdirid = value;
            IvProp("PlsDirId");
        }
        protected virtual void _SetDataParamsAddr(int value)
        {
            dataparamsaddr = value;
            IvProp("DataParamsAddr");
            foreach (var item in attributes) item.IvProp("Address");
        }
        protected virtual void _SetStatusBitAddr(int value)
        {
            statusbitaddr = value;
            IvProp("StatusBitAddr");
            foreach (var item in attributes) item.IvProp("Address");
        }
        public virtual ITECAMAttributeParams Create()
        {
            return new DALVATOAttributeParams();
        }
        public virtual ITECAMAttributeParams Clone()
        {
            ITECAMAttributeParams ret = Create();
            ret.Load(this);
            return ret;
        }
        public virtual void Load(ITECAMAttributeParams _that)
        {
            // Anything other than a DALVATOAttributeParams is ignored and leaves this object
            // unchanged.
            if (!(_that is DALVATOAttributeParams))
            {
                return;
            }
            var that = (DALVATOAttributeParams)_that;
            PlsOutId = that.PlsOutId;
            PlsDirId = that.PlsDirId;
            DataParamsAddr = that.DataParamsAddr;
            StatusBitAddr = that.StatusBitAddr;
            // Items are replaced rather than updated, and each clone is rebound to this parent
            // through Clone(this). The address setters above have already raised their per-item
            // Address notifications, but on the old items.
            attributes.Clear();
            foreach (var attr in that.attributes) attributes.Add(attr.Clone(this));
        }
        public unsafe int WriteData(byte[] data)
        {
            //填写输出到plc的数据区

            int ret = 0;

            // The buffer is zeroed first, so any word that no enabled item covers goes out as 0.
            // Taking &data[0] below needs a non-empty array.
            Array.Clear(data, 0, data.Length);

            fixed (byte* p = &data[0])
            {
                foreach (var attr in attributes)
                {
                    if (attr.IsD && attr.EditStyle != Enum_DALVATOEditStyle.None)
                    {
                        // Offset counts 16-bit words, so the byte position is Offset * 2 and each
                        // value fills two words. For example, an item at Offset 10 writes bytes
                        // 20..23 and raises ret to 12 words.
                        if (attr.EditStyle == Enum_DALVATOEditStyle.Float)
                        {
                            *((Single*)(p + attr.Offset * 2)) = attr.Float;
                        }
                        else
                        {
                            *((Int32*)(p + attr.Offset * 2)) = attr.Data;
                        }
                        ret = Math.Max(ret, attr.Offset + 2);
                    }
                }
            }

            // Swaps the two bytes of every word across the whole buffer, which needs an even
            // length. On a little-endian host an Int32 of 1 goes from 01 00 00 00 to 00 01 00 00,
            // so each word is high byte first while the low word still comes first.
            for (int i = 0; i < data.Length; i += 2)
            {
                var k = data[i];
                data[i] = data[i + 1];
                data[i + 1] = k;
            }

            // Converts the highest word reached into a byte count; for example, 12 words gives 24.
            return ret * 2;
        }
        public int WriteSignal(byte[] data)
        {
            //填写输出到plc的信号区

            int ret = 0;

            Array.Clear(data, 0, data.Length);

            foreach (var attr in attributes)
            {
                if (!attr.IsD && attr.EditStyle != Enum_DALVATOEditStyle.None)
                {
                    // Offset here is a bit index: Offset 13 sets bit 5 of byte 1 and makes the
                    // reported length 2 bytes. Any Data above zero writes 1, and zero or negative
                    // writes 0.
                    int byteoffset = attr.Offset / 8;
                    int bitoffset = attr.Offset % 8;
                    data[byteoffset] |= (byte)((byte)(attr.Data > 0 ? 1 : 0) << bitoffset);
                    ret = Math.Max(ret, byteoffset + 1);
                }
            }

            return ret;
        }
        public unsafe int ReadData(byte[] data)
        {
            int ret = 0;

            // The swap happens in place before decoding, so the caller's buffer is left in host
            // order after the call.
            for (int i = 0; i < data.Length; i += 2)
            {
                var k = data[i];
                data[i] = data[i + 1];
                data[i + 1] = k;
            }

            fixed (byte* p = &data[0])
            {
                foreach (var attr in attributes)
                {
                    if (attr.IsD && attr.EditStyle != Enum_DALVATOEditStyle.None)
                    {
                        if (attr.EditStyle == Enum_DALVATOEditStyle.Float)
                        {
                            attr.Float = *((Single*)(p + attr.Offset * 2));
                        }
                        else
                        {
                            attr.Data = *((Int32*)(p + attr.Offset * 2));
                        }
                        // Uses the same word-based length as WriteData, two words per value.
                        ret = Math.Max(ret, attr.Offset + 2);
                    }
                }
            }

            return ret * 2;
        }
        public int ReadSignal(byte[] data)
        {
            int ret = 0;

            foreach (var attr in attributes)
            {
                if (!attr.IsD && attr.EditStyle != Enum_DALVATOEditStyle.None)
                {
                    int byteoffset = attr.Offset / 8;
                    int bitoffset = attr.Offset % 8;
                    // Only the addressed bit is taken, so Data becomes 0 or 1.
                    attr.Data = ((data[byteoffset] >> bitoffset) & 0x01);
                    ret = Math.Max(ret, byteoffset + 1);
                }
            }

            return ret;
        }
        public void ResetSelections()
        {
            // Only the D50_XPosIndex and D72_FixSignal items have reset logic; other items keep
            // their values.
            foreach (var attr in attributes)
            {
                if (attr.E == Enum_DALVATOParamsAttributeItem.D50_XPosIndex)
                {
                    attr.ResetD50();
                }
                if (attr.E == Enum_DALVATOParamsAttributeItem.D72_FixSignal)
                {
                    attr.ResetD72();
                }
            }
        }

        public IEnumerable<ILadExSubCreate> GetCreates()
        {
            // Yields exactly one sub-creator, bound to this instance.
            yield return new DALVATOSubCreate(this);
        }

        //notify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
