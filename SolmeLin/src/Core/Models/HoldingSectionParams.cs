using SolmeLin.Core.Files;
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 停电保持区：M、D、S、CV、CV32（低、高）各区的起始地址与长度，以及上电时是否不清除。
    /// </summary>
    public class HoldingSectionParams : IParams, IDisposable, INotifyPropertyChanged
    {
        private ProjectPropertyParams parent;
        private int mstartaddr, mlength;
        private int dstartaddr, dlength;
        private int sstartaddr, slength;
        private int cvstartaddr, cvlength;
        private int cv32lstartaddr, cv32llength;
        private int cv32hstartaddr, cv32hlength;
        private bool notclear;

        /// <summary>
        /// 默认各区都在非 RT1061 机型允许的范围内：S 600~999，CV 100~199，CV32 220~234 与 235~255。
        /// </summary>
        public HoldingSectionParams(ProjectPropertyParams _parent)
        {
            parent = _parent;
            // Each area ends at start + length - 1, so M covers 7000~7999 and D covers 4000~7999.
            mstartaddr = 7000; mlength = 1000;
            dstartaddr = 4000; dlength = 4000;
            sstartaddr = 600; slength = 400;
            cvstartaddr = 100; cvlength = 100;
            cv32lstartaddr = 220; cv32llength = 15;
            cv32hstartaddr = 235; cv32hlength = 21;
            notclear = false;
        }

        public void Dispose()
        {
            // Dropping the subscribers means a disposed object raises no further PropertyChanged.
            parent = null;
            PropertyChanged = null;
        }

        public ProjectPropertyParams Parent { get { return parent; } }

        #region Properties

        /// <summary>
        /// Setters notify only on an actual change, so assigning the same value raises nothing.
        /// </summary>
        public int MStartAddr { get { return mstartaddr; } set { if (mstartaddr != value) { mstartaddr = value; IvProp("MStartAddr"); } } }
        public int MLength { get { return mlength; } set { if (mlength != value) { mlength = value; IvProp("MLength"); } } }
        public int DStartAddr { get { return dstartaddr; } set { if (dstartaddr != value) { dstartaddr = value; IvProp("DStartAddr"); } } }
        public int DLength { get { return dlength; } set { if (dlength != value) { dlength = value; IvProp("DLength"); } } }
        public int SStartAddr { get { return sstartaddr; } set { if (sstartaddr != value) { sstartaddr = value; IvProp("SStartAddr"); } } }
        public int SLength { get { return slength; } set { if (slength != value) { slength = value; IvProp("SLength"); } } }
        public int CVStartAddr { get { return cvstartaddr; } set { if (cvstartaddr != value) { cvstartaddr = value; IvProp("CVStartAddr"); } } }
        public int CVLength { get { return cvlength; } set { if (cvlength != value) { cvlength = value; IvProp("CVLength"); } } }
        public int CV32LStartAddr { get { return cv32lstartaddr; } set { if (cv32lstartaddr != value) { cv32lstartaddr = value; IvProp("CV32LStartAddr"); } } }
        public int CV32LLength { get { return cv32llength; } set { if (cv32llength != value) { cv32llength = value; IvProp("CV32LLength"); } } }
        public int CV32HStartAddr { get { return cv32hstartaddr; } set { if (cv32hstartaddr != value) { cv32hstartaddr = value; IvProp("CV32HStartAddr"); } } }
        public int CV32HLength { get { return cv32hlength; } set { if (cv32hlength != value) { cv32hlength = value; IvProp("CV32HLength"); } } }
        public bool NotClear { get { return notclear; } set { if (notclear != value) { notclear = value; IvProp("NotClear"); } } }

        #endregion

        #region Save / Load

        /// <summary>
        /// The order must match Values. Area i uses values[2*i] as its start and values[2*i+1] as
        /// its length; for example, CV is i=3 and uses values[6] and values[7].
        /// </summary>
        private static readonly string[] NAMES = { "M", "D", "S", "CV", "CV32L", "CV32H" };

        private int[] Values
        {
            get { return new[] { mstartaddr, mlength, dstartaddr, dlength, sstartaddr, slength, cvstartaddr, cvlength, cv32lstartaddr, cv32llength, cv32hstartaddr, cv32hlength }; }
            // Writes the fields directly, so XML and header loads raise no PropertyChanged. The
            // array needs at least 12 elements.
            set
            {
                mstartaddr = value[0]; mlength = value[1];
                dstartaddr = value[2]; dlength = value[3];
                sstartaddr = value[4]; slength = value[5];
                cvstartaddr = value[6]; cvlength = value[7];
                cv32lstartaddr = value[8]; cv32llength = value[9];
                cv32hstartaddr = value[10]; cv32hlength = value[11];
            }
        }

        /// <summary>
        /// 每区一个元素，如 &lt;M Start="7000" Length="1000"/&gt;。
        /// </summary>
        public void Save(XElement xele)
        {
            int[] values = Values;
            for (int i = 0; i < NAMES.Length; i++)
                xele.Add(new XElement(NAMES[i], new XAttribute("Start", values[2 * i]), new XAttribute("Length", values[2 * i + 1])));
            xele.Add(new XElement("NotClear", notclear));
        }

        /// <summary>
        /// 缺少或读不出的区保留原值。
        /// </summary>
        public void Load(XElement xele)
        {
            if (xele == null) return;
            int[] values = Values;
            for (int i = 0; i < NAMES.Length; i++)
            {
                try
                {
                    // A missing element or attribute causes a NullReferenceException on the next
                    // lines, which is caught below like a parse error.
                    XElement area = xele.Element(NAMES[i]);
                    int start = int.Parse(area.Attribute("Start").Value);
                    int length = int.Parse(area.Attribute("Length").Value);
                    // Start and Length are stored only after both parse, so an area is never half
                    // updated.
                    values[2 * i] = start;
                    values[2 * i + 1] = length;
                }
                catch (Exception) { }
            }
            Values = values;
            // NotClear is written as true or false. If it is missing or unreadable, the old value
            // stays.
            try { notclear = bool.Parse(xele.Element("NotClear").Value); } catch (Exception) { }
        }

        public void Save(HoldingSectionHeader header)
        {
            header.dwMStart = mstartaddr; header.dwMLength = mlength;
            header.dwDStart = dstartaddr; header.dwDLength = dlength;
            header.dwSStart = sstartaddr; header.dwSLength = slength;
            header.dwCVStart = cvstartaddr; header.dwCVLength = cvlength;
            header.dwCV32LStart = cv32lstartaddr; header.dwCV32LLength = cv32llength;
            header.dwCV32HStart = cv32hstartaddr; header.dwCV32HLength = cv32hlength;
            header.bNotClear = (byte)(notclear ? 1 : 0);
        }

        public void Load(HoldingSectionHeader header)
        {
            Values = new[] { header.dwMStart, header.dwMLength, header.dwDStart, header.dwDLength, header.dwSStart, header.dwSLength,
                header.dwCVStart, header.dwCVLength, header.dwCV32LStart, header.dwCV32LLength, header.dwCV32HStart, header.dwCV32HLength };
            // Any nonzero byte reads as true, which matches the 1 or 0 written by Save.
            notclear = header.bNotClear > 0;
        }

        #endregion

        #region IParams

        public IParams Clone()
        {
            // The copy has no parent.
            return Clone(null);
        }

        public HoldingSectionParams Clone(ProjectPropertyParams _parent)
        {
            // Starts from the defaults, then copies every field through the setters before anyone
            // has subscribed.
            var that = new HoldingSectionParams(_parent);
            that.Load(this);
            return that;
        }

        public void Load(IParams iparams)
        {
            // Other IParams types are ignored without error. Unlike the XML and header loads, this
            // path raises PropertyChanged for each changed field.
            if (iparams is HoldingSectionParams that)
            {
                MStartAddr = that.MStartAddr; MLength = that.MLength;
                DStartAddr = that.DStartAddr; DLength = that.DLength;
                SStartAddr = that.SStartAddr; SLength = that.SLength;
                CVStartAddr = that.CVStartAddr; CVLength = that.CVLength;
                CV32LStartAddr = that.CV32LStartAddr; CV32LLength = that.CV32LLength;
                CV32HStartAddr = that.CV32HStartAddr; CV32HLength = that.CV32HLength;
                NotClear = that.NotClear;
            }
        }

        /// <summary>
        /// 起始地址不为负，长度不为负。
        /// </summary>
        public bool CheckParams()
        {
            int[] values = Values;
            // Only the sign is checked, so zero passes for any start or length.
            for (int i = 0; i < values.Length; i++)
                if (values[i] < 0) return false;
            return true;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
