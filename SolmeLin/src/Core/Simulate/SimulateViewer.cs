using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Simulate
{
    /// <summary>
    /// 仿真的显示：仿真时把仿真寄存器的值复制到监视值，监视值的写入进入仿真寄存器；字符串监视在工程打开时登记到这里
    /// </summary>
    public class SimulateViewer : INotifyPropertyChanged
    {
        private SimulateManager parent;
        private IStringMonitorCore strmoni;

        public SimulateViewer(SimulateManager _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// The empty delegate lets the StrMoni setter raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public SimulateManager Parent { get { return parent; } }

        /// <summary>
        /// 工程的字符串监视，没有打开的工程时为空
        /// </summary>
        public IStringMonitorCore StrMoni
        {
            get { return strmoni; }
            set { strmoni = value; PropertyChanged(this, new PropertyChangedEventArgs("StrMoni")); }
        }

        /// <summary>
        /// 从仿真寄存器读出各监视值的当前值；仿真中没有的软元件保持原值
        /// </summary>
        public void Update(IEnumerable<ValueStore> stores)
        {
            foreach (var store in stores)
            {
                string name = GetName(store);
                // The buffer is sized to match the call: one byte per bit, two per word, so 4
                // words take 8 bytes.
                byte[] data = new byte[store.IsBit ? store.BitCount : store.WordCount * 2];
                int ret = name == null ? -1 : store.IsBit ? SimulateDllModel.GetBit(name, store.BitCount, data)
                    : SimulateDllModel.GetWord_Byte(name, store.WordCount, data);
                // Only a successful read (0) overwrites the value. Failures, including names that
                // cannot be resolved, leave it unchanged.
                if (ret == 0) store.SetBytes(data);
            }
        }

        /// <summary>
        /// 从监视值起写入仿真寄存器（数据低字节在前）：位按第一个字节是否为0，字连续写入，奇数个字节时补0
        /// </summary>
        public void Write(ValueStore store, byte[] data)
        {
            string name = GetName(store);
            if (name == null) return;
            if (store.IsBit)
            {
                // Only the first byte counts, and an empty array writes 0.
                SimulateDllModel.SetBit(name, 1, new byte[] { (byte)(data.Length > 0 && data[0] != 0 ? 1 : 0) });
                return;
            }
            // Rounds the length up to even: 3 bytes become 4 and are written as 2 words, with the
            // last byte 0.
            byte[] words = new byte[(data.Length + 1) & ~1];
            data.CopyTo(words, 0);
            SimulateDllModel.SetWord_Byte(name, words.Length / 2, words);
        }

        /// <summary>
        /// 监视值在仿真引擎中的名称：变址时地址加上仿真中V/Z的值，按字读写的T、C为当前值TV、CV；变址寄存器读不到时为空
        /// </summary>
        private static string GetName(ValueStore store)
        {
            int offset = store.Offset;
            if (store.IsIntra)
            {
                byte[] intra = new byte[2];
                if (SimulateDllModel.GetWord_Byte(ValueManager.GetName(store.Intra, store.IntraOffset), 1, intra) != 0) return null;
                // The index value is read as a signed 16-bit number, so the offset can go down:
                // offset 100 with index -2 gives 98.
                offset += BitConverter.ToInt16(intra, 0);
            }
            var bas = store.Base;
            // Word access to T or C goes to the current-value registers TV or CV; bit access keeps
            // T or C.
            if (!store.IsBit && bas == ValueModel.Bases.T) bas = ValueModel.Bases.TV;
            if (!store.IsBit && bas == ValueModel.Bases.C) bas = ValueModel.Bases.CV;
            return ValueManager.GetName(bas, offset);
        }
    }
}
