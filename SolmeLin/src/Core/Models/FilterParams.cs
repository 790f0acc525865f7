/*
 * Holds a project's input filter settings: a mode, a time index applied to all inputs, a hardware
 * flag, 32 per-slot time indexes and 16 per-slot divide-factor indexes. InputFilterIndex and
 * InputDivideIndex pick the slot that FilterTimeIndex and DivideFactorIndex read and write, so a
 * view can edit one slot at a time. The settings round-trip through XML, a length-prefixed binary
 * record and a FilterHeader. Clone and Load(IParams) copy them between instances, and Compare
 * lists differences for display.
 */
using SolmeLin.Core.Files;
using SolmeLin.Properties;
using System;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    public class FilterParams : IParams, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilt from resources on each read. It is indexed by filterModeIndex, which the setter
        /// keeps between 0 and 2.
        /// </summary>
        static string[] FILTERMODES
        {
            get
            {
                return new[]
                {
                    Resources.Unable,
                    Resources.Unified_Mode,
                    Resources.Other
                };
            }
        }
        /// <summary>
        /// Nine labels indexed by filterTimeIndex_Whole from 0 to 8. Each label is double the one
        /// before it.
        /// </summary>
        readonly static string[] FILTERTIMES = { "0.2", "0.4", "0.8", "1.6", "3.2", "6.4", "12.8", "25.6", "51.2" };
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        Byte filterModeIndex;
        UInt16 filterTimeIndex_Whole;
        Boolean hardWare_Enable;
        Int32 inputFilterIndex;
        Int32 inputDivideIndex;
        UInt16[] filterTimeIndics;
        UInt16[] divideFactorIndics;
        ProjectPropertyParams parent;
        /// <summary>
        /// Defaults are mode 1, whole-input time index 5 ("6.4"), every time slot 6, every divide
        /// slot 0, and both selectors on slot 0.
        /// </summary>
        public FilterParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            filterModeIndex = 1;
            filterTimeIndex_Whole = 5;
            inputFilterIndex = 0;
            inputDivideIndex = 0;
            hardWare_Enable = false;
            filterTimeIndics = new UInt16[32];
            divideFactorIndics = new UInt16[16];
            for (int i = 0; i < filterTimeIndics.Length; i++)
            {
                filterTimeIndics[i] = 6;
            }
            for (int i = 0; i < divideFactorIndics.Length; i++)
            {
                divideFactorIndics[i] = 0;
            }
        }
        /// <summary>
        /// After this, PropertyChanged is null and the setters invoke it with no check, so the
        /// object should not be changed again.
        /// </summary>
        public void Dispose()
        {
            parent = null;
            PropertyChanged = null;
        }
        public Byte FilterModeIndex
        {
            get { return filterModeIndex; }
            set
            {
                if (filterModeIndex == value)
                    return;
                // A Byte cannot be negative, so only values above 2 are replaced by 0. The
                // equality test runs first, so setting 5 while the index is 5 returns early, but
                // setting 5 while it is 0 stores 0 and still raises the event.
                if (value < 0 || value > 2)
                    value = 0;
                filterModeIndex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("FilterModeIndex"));
            }
        }
        public UInt16 FilterTimeIndex_Whole
        {
            get { return filterTimeIndex_Whole; }
            set
            {
                if (filterTimeIndex_Whole == value)
                    return;
                // The same rule holds 0 to 8, the range of FILTERTIMES.
                if (value < 0 || value > 8)
                    value = 0;
                filterTimeIndex_Whole = value;
                PropertyChanged(this, new PropertyChangedEventArgs("FilterTimeIndex_Whole"));
            }
        }
        public Boolean HardWare_Enable
        {
            get { return hardWare_Enable; }
            set
            {
                if (hardWare_Enable == value)
                    return;
                hardWare_Enable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("HardWare_Enable"));
            }
        }
        public Int32 InputFilterIndex
        {
            get { return inputFilterIndex; }
            set
            {
                if (inputFilterIndex == value)
                    return;
                inputFilterIndex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("InputFilterIndex"));
                // FilterTimeIndex now reads a different slot, so its event fires too.
                PropertyChanged(this, new PropertyChangedEventArgs("FilterTimeIndex"));
            }
        }
        public Int32 InputDivideIndex
        {
            get { return inputDivideIndex; }
            set
            {
                if (inputDivideIndex == value)
                    return;
                inputDivideIndex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("InputDivideIndex"));
                // DivideFactorIndex now reads a different slot, so its event fires too.
                PropertyChanged(this, new PropertyChangedEventArgs("DivideFactorIndex"));
            }
        }
        public UInt16[] FilterTimeIndics
        {
            get { return filterTimeIndics; }
        }
        public UInt16 FilterTimeIndex
        {
            get
            {
                // A selector outside 0 to 31 reads as 0, and writes are ignored. For example,
                // InputFilterIndex 40 returns 0.
                if (inputFilterIndex >= 0 && inputFilterIndex < filterTimeIndics.Length)
                {
                    return filterTimeIndics[inputFilterIndex];
                }
                else
                    return 0;
            }
            set
            {
                if (inputFilterIndex >= 0 && inputFilterIndex < filterTimeIndics.Length)
                {
                    if (filterTimeIndics[inputFilterIndex] == value)
                        return;
                    filterTimeIndics[inputFilterIndex] = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("FilterTimeIndex"));
                }
            }
        }
        public UInt16[] DivideFactorIndics
        {
            get { return divideFactorIndics; }
        }
        public UInt16 DivideFactorIndex
        {
            get
            {
                // A selector outside 0 to 15 reads as 0, and writes are ignored.
                if (inputDivideIndex >= 0 && inputDivideIndex < divideFactorIndics.Length)
                {
                    return divideFactorIndics[inputDivideIndex];
                }
                else
                    return 0;
            }
            set
            {
                if (inputDivideIndex >= 0 && inputDivideIndex < divideFactorIndics.Length)
                {
                    if (divideFactorIndics[inputDivideIndex] == value)
                        return;
                    divideFactorIndics[inputDivideIndex] = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("DivideFactorIndex"));
                }
            }
        }
        public ProjectPropertyParams Parent
        {
            get { return parent; }
        }

        #region 保存参数
        /// <summary>
        /// The slot arrays are written as space-separated indexes.
        /// </summary>
        public void Save(XElement xele)
        {
            xele.Add(new XElement("FilterModeIndex", filterModeIndex));
            xele.Add(new XElement("FilterTimeIndex_Whole", filterTimeIndex_Whole));
            xele.Add(new XElement("HardWare_Enable", hardWare_Enable));
            xele.Add(new XElement("FilterTimeIndics", string.Join(" ", filterTimeIndics)));
            xele.Add(new XElement("DivideFactorIndics", string.Join(" ", divideFactorIndics)));
        }
        public void Save(BinaryWriter writer)
        {
            Int32 length = 0;
            // The length counts 1 byte of mode, 2 of whole time, 1 of the flag, 4 + 4 for the two
            // counts and 2 per slot. With 32 and 16 slots that is 12 + 96 = 108. It does not
            // include the length field itself.
            length += 1 + 2 + 1 + 4 + 4 + 2 * (filterTimeIndics.Length + divideFactorIndics.Length);
            writer.Write(length);
            writer.Write(filterModeIndex);
            writer.Write(filterTimeIndex_Whole);
            writer.Write(hardWare_Enable);

            writer.Write(filterTimeIndics.Length);
            for (int i = 0; i < filterTimeIndics.Length; i++)
            {
                writer.Write(filterTimeIndics[i]);
            }

            writer.Write(divideFactorIndics.Length);
            for (int i = 0; i < divideFactorIndics.Length; i++)
            {
                writer.Write(divideFactorIndics[i]);
            }
        }
        public void Save(FilterHeader header)
        {
            header.bFilterModeIndex = filterModeIndex;
            header.bFilterTimeIndex_Whole = (Byte)filterTimeIndex_Whole;
            header.bHardwareEnabled = (Byte)(hardWare_Enable ? 1 : 0);
            // Exactly 32 and 16 entries are copied, so the header arrays must hold at least that
            // many. The whole-input time index is narrowed to one byte.
            Array.Copy(filterTimeIndics, header.wFilterTimeIndics, filterTimeIndics.Count());
            Array.Copy(divideFactorIndics, header.wDivideFactorIndics, divideFactorIndics.Count());
        }
        #endregion
        #region 加载参数
        /// <summary>
        /// Values go to the fields without events. A missing or unreadable element keeps its
        /// value, and slots beyond the saved list keep theirs.
        /// </summary>
        public void Load(XElement xele)
        {
            if (xele == null) return;
            try { filterModeIndex = Byte.Parse(xele.Element("FilterModeIndex").Value); } catch (Exception) { }
            try { filterTimeIndex_Whole = UInt16.Parse(xele.Element("FilterTimeIndex_Whole").Value); } catch (Exception) { }
            try { hardWare_Enable = Boolean.Parse(xele.Element("HardWare_Enable").Value); } catch (Exception) { }
            try
            {
                var values = xele.Element("FilterTimeIndics").Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(UInt16.Parse).ToArray();
                Array.Copy(values, filterTimeIndics, Math.Min(values.Length, filterTimeIndics.Length));
            }
            catch (Exception) { }
            try
            {
                var values = xele.Element("DivideFactorIndics").Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(UInt16.Parse).ToArray();
                Array.Copy(values, divideFactorIndics, Math.Min(values.Length, divideFactorIndics.Length));
            }
            catch (Exception) { }
        }
        public void Load(BinaryReader reader)
        {
            Int32 length = reader.ReadInt32();
            // The fixed part and each counted array are subtracted so that any bytes left over can
            // be skipped. Each count from the stream decides how many slots are filled; later
            // slots keep their values.
            length -= 1 + 2 + 1 + 4 + 4;
            filterModeIndex = reader.ReadByte();
            filterTimeIndex_Whole = reader.ReadUInt16();
            hardWare_Enable = reader.ReadBoolean();

            Int32 count = reader.ReadInt32();
            length -= count * 2;
            for (int i = 0; i < count; i++)
            {
                filterTimeIndics[i] = reader.ReadUInt16();
            }

            count = reader.ReadInt32();
            length -= count * 2;
            for (int i = 0; i < count; i++)
            {
                divideFactorIndics[i] = reader.ReadUInt16();
            }

            // Skips what the length covers beyond the fields read, so the reader ends at the end
            // of the record. For a record written by Save, length reaches 0 here.
            if (length > 0)
                reader.ReadBytes(length);
        }
        public void Load(FilterHeader header)
        {
            filterModeIndex = header.bFilterModeIndex;
            filterTimeIndex_Whole = header.bFilterTimeIndex_Whole;
            hardWare_Enable = (header.bHardwareEnabled > 0);
            // Copies exactly 32 and 16 entries from the header, so its arrays must be at least
            // that long.
            Array.Copy(header.wFilterTimeIndics, filterTimeIndics, filterTimeIndics.Count());
            Array.Copy(header.wDivideFactorIndics, divideFactorIndics, divideFactorIndics.Count());
        }
        #endregion
        public IParams Clone()
        {
            // The copy has no parent.
            return Clone(null);
        }
        public FilterParams Clone(ProjectPropertyParams parent)
        {
            FilterParams param = new FilterParams(parent);
            param.Load(this);
            return param;
        }
        /// <summary>
        /// The three scalar values go through the setters, so range rules apply and an event fires
        /// for each one that changes. The slot arrays are copied in place without events, and the
        /// two selectors are not copied. An argument that is not a FilterParams changes nothing.
        /// </summary>
        public void Load(IParams iparams)
        {
            if (iparams is FilterParams)
            {
                FilterParams that = (FilterParams)iparams;
                this.FilterModeIndex = that.FilterModeIndex;
                this.FilterTimeIndex_Whole = that.FilterTimeIndex_Whole;
                this.HardWare_Enable = that.HardWare_Enable;

                for (int i = 0; i < filterTimeIndics.Length; i++)
                {
                    filterTimeIndics[i] = that.filterTimeIndics[i];
                }
                for (int i = 0; i < divideFactorIndics.Length; i++)
                {
                    divideFactorIndics[i] = that.divideFactorIndics[i];
                }
            }
        }
        public Boolean CheckParams()
        {
            return true;
        }
        /// <summary>
        /// The whole-input time is compared only when both modes are 1. In mode 2 only the selected
        /// input slot is compared, shown as "X" plus octal, so index 10 shows as "X12". Slot values
        /// and divide factors are not compared.
        /// </summary>
        public void Compare(FilterParams that, List<CompareParamsPair> pairs)
        {
            if (filterModeIndex != that.filterModeIndex)
                pairs.Add(new CompareParamsPair(Resources.Filter_Mode, FILTERMODES[filterModeIndex], FILTERMODES[that.filterModeIndex]));
            if (hardWare_Enable != that.hardWare_Enable)
                pairs.Add(new CompareParamsPair(Resources.Enable_Hardware_Filter, hardWare_Enable.ToString(), that.hardWare_Enable.ToString()));
            if (filterModeIndex == 1 && that.filterModeIndex == 1 && filterTimeIndex_Whole != that.filterTimeIndex_Whole)
                pairs.Add(new CompareParamsPair(Resources.Filter_Time, FILTERTIMES[filterTimeIndex_Whole], FILTERTIMES[that.filterTimeIndex_Whole]));
            if (filterModeIndex == 2 && that.filterModeIndex == 2 && inputFilterIndex != that.inputFilterIndex)
                pairs.Add(new CompareParamsPair(Resources.Input_Select, "X" + Convert.ToString(inputFilterIndex, 8), "X" + Convert.ToString(that.inputFilterIndex, 8)));
        }
    }
}
