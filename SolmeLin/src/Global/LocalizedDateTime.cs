using System;
using System.Globalization;

namespace SolmeLin.Global
{
    /// <summary>
    /// A local time stamp of the recent and backup file lists. It is written with ToString and
    /// read back with Parse in one fixed format, whatever the culture. It sorts newest first, so
    /// the lists keep their latest entries in front and drop the oldest from the end.
    /// </summary>
    public class LocalizedDateTime : IComparable<LocalizedDateTime>
    {
        private const string format = "yyyy-MM-dd HH:mm:ss.fffffff";
        private DateTime value;

        public LocalizedDateTime(DateTime _value)
        {
            value = _value;
        }

        /// <summary>
        /// Negative when this time is newer than other.
        /// </summary>
        public int CompareTo(LocalizedDateTime other)
        {
            if (other == null) return -1;
            return other.value.CompareTo(value);
        }

        /// <summary>
        /// "2024-01-31 13:05:09.1234567".
        /// </summary>
        public override string ToString()
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a text written by ToString; throws FormatException on any other text.
        /// </summary>
        public static LocalizedDateTime Parse(string text)
        {
            return new LocalizedDateTime(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture));
        }
    }
}
