/*
 * Describes one block of KVS addresses, a base code and name with an inclusive offset range, and
 * the Sam base and offset range it maps onto. It also holds the KVSValueRemap entries for that
 * block. Include tests whether a KVS value falls in the block. The offset methods print each side
 * in its own notation and parse Sam text back. Update recomputes trailing AlignFront entries from
 * an earlier entry's target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeLin.Utility;
using SolmeLin.Utility.Files.KVS;
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSValueRemapRange
    {
        #region DataSource
        private KVSConvertProject parent;
        public KVSConvertProject Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        private List<KVSValueRemap> items;
        public IList<KVSValueRemap> Items
        {
            get { return items; }
        }
        /// <summary>
        /// Clone does not copy this dictionary, so a cloned range starts with it empty.
        /// </summary>
        private Dictionary<int, KVSValueRemap> dict;
        public IDictionary<int, KVSValueRemap> Dict
        {
            get { return dict; }
        }
        private ushort kvsbasecode;
        public ushort KVSBaseCode
        {
            get { return kvsbasecode; }
            set { kvsbasecode = value; }
        }
        private string kvsbase;
        public string KVSBase
        {
            get { return kvsbase; }
            set { kvsbase = value; }
        }
        private string sambase;
        public string SamBase
        {
            get { return sambase; }
            set { sambase = value; }
        }
        private int kvsminoffset;
        public int KVSMinOffset
        {
            get { return kvsminoffset; }
            set { kvsminoffset = value; }
        }
        private int kvsmaxoffset;
        public int KVSMaxOffset
        {
            get { return kvsmaxoffset; }
            set { kvsmaxoffset = value; }
        }
        private int samminoffset;
        public int SamMinOffset
        {
            get { return samminoffset; }
            set { samminoffset = value; }
        }
        private int sammaxoffset;
        public int SamMaxOffset
        {
            get { return sammaxoffset; }
            set { sammaxoffset = value; }
        }
        #endregion

        #region ConstructorAndDeconstructor
        public KVSValueRemapRange(KVSConvertProject _parent)
        {
            parent = _parent;
            items = new List<KVSValueRemap>();
            dict = new Dictionary<int, KVSValueRemap>();

        }
        #endregion
        public override string ToString()
        {
            return string.Format("{0}({1}~{2}) => {3}({4}~{5})",
                    kvsbase, KVSOffsetToString(kvsminoffset), KVSOffsetToString(kvsmaxoffset),
                    sambase, SamOffsetToString(samminoffset), SamOffsetToString(sammaxoffset));
        }
        public KVSValueRemapRange Clone()
        {
            KVSValueRemapRange _ret = new KVSValueRemapRange(parent);
            _ret.KVSBaseCode = KVSBaseCode;
            _ret.KVSBase = KVSBase;
            _ret.KVSMinOffset = KVSMinOffset;
            _ret.KVSMaxOffset = KVSMaxOffset;
            _ret.SamBase = SamBase;
            _ret.SamMinOffset = SamMinOffset;
            _ret.SamMaxOffset = SamMaxOffset;
            // Each entry is cloned with the new range as parent, so the copies get IDs 0, 1, 2
            // from the growing Items count.
            foreach (KVSValueRemap _remap in items)
            {
                KVSValueRemap _r = _remap.Clone(_ret);
                _ret.Items.Add(_r);
            }
            return _ret;
        }
        /// <summary>
        /// For R, CR and MR the offset splits into the part above the low four bits and those bits
        /// as two decimal digits, e.g. 37 gives 205; other bases print the plain number.
        /// </summary>
        public string KVSOffsetToString(int ofs)
        {
            string _b = kvsbase;
            switch (_b)
            {
                case "R":
                case "CR":
                case "MR":
                    return string.Format("{0}{1:d2}", ofs >> 4, ofs & 0x0f);
                default:
                    return string.Format("{0}", ofs);
            }
        }
        /// <summary>
        /// X and Y print in octal, three digits below 512 and four from 512 on, e.g. 10 gives 012
        /// and 512 gives 1000.
        /// </summary>
        public string SamOffsetToString(int ofs)
        {
            string _b = sambase;
            switch (_b)
            {
                case "X":
                case "Y":
                    {
                        if (ofs >= 512)
                            return string.Format("{0}{1}{2}{3}", ofs >> 9, (ofs >> 6) & 0x07, (ofs >> 3) & 0x07, ofs & 0x07);
                        else
                            return string.Format("{0}{1}{2}", ofs >> 6, (ofs >> 3) & 0x07, ofs & 0x07);
                    }
                default:
                    return string.Format("{0}", ofs);
            }
        }
        public bool SamTryParseOffset(string str, out int ofs)
        {
            ofs = 0;
            string _b = sambase;
            switch (_b)
            {
                case "X":
                case "Y":
                    {
                        // All characters are checked to be octal digits before any are accumulated,
                        // so a rejected string leaves ofs at 0. An empty string passes and yields 0.
                        foreach (char c in str)
                        {
                            if (c < '0' || c > '7')
                                return false;
                        }
                        foreach (char c in str)
                            ofs = (ofs << 3) + (int)(c - '0');
                        return true;
                    }
                default:
                    // Other bases parse as decimal; a failed parse returns false with ofs 0.
                    return int.TryParse(str, out ofs);
            }
        }
        /// <summary>
        /// Walks the entries after the given index while they are in AlignFront mode, giving each
        /// the previous target plus the gap between their origin offsets, and stops at the first
        /// other mode. E.g. previous target 100 with origins 20 and 23 gives 103.
        /// </summary>
        protected void Update(int id)
        {
            while (++id < items.Count() && items[id].Mode.Kind == Enum_KVSValueRemapMode.AlignFront)
            {
                items[id].TargetOffset = items[id - 1].TargetOffset
                    + items[id].OriginOffset
                    - items[id - 1].OriginOffset;
            }
        }
        /// <summary>
        /// Both offset bounds are inclusive, and the code must match KVSBaseCode.
        /// </summary>
        public bool Include(KVSValue v)
        {
            return v.Code == KVSBaseCode && v.Offset >= KVSMinOffset && v.Offset <= KVSMaxOffset;
        }
        /// <summary>
        /// The given End is exclusive, so Start 0 and End 16 store a maximum of 15; only the Sam
        /// side changes, and entries are not recomputed.
        /// </summary>
        public void SetSamRange(string bas, IntRange range)
        {
            this.sambase = bas;
            this.samminoffset = (int)range.Start;
            this.sammaxoffset = (int)range.End - 1;
        }
    }
}
