using System;
using System.Text;

namespace SolmeLin.Utility
{
    /// <summary>
    /// Conversions between values, byte arrays and texts used by the communication frames and the
    /// binary project files.
    /// </summary>
    public static class ValueConverter
    {
        #region Bytes

        /// <summary>
        /// Two bytes of the value. With isLittleEndian the low byte comes first, so 0x1234 gives
        /// { 0x34, 0x12 }; otherwise { 0x12, 0x34 }.
        /// </summary>
        public static byte[] GetBytes(ushort value, bool isLittleEndian)
        {
            byte[] result = new byte[] { (byte)(value & 0xFF), (byte)(value >> 8) };
            if (!isLittleEndian) Array.Reverse(result);
            return result;
        }

        /// <summary>
        /// Four bytes of the value, low byte first with isLittleEndian, high byte first otherwise.
        /// </summary>
        public static byte[] GetBytes(uint value, bool isLittleEndian)
        {
            byte[] result = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                result[i] = (byte)(value & 0xFF);
                value >>= 8;
            }
            if (!isLittleEndian) Array.Reverse(result);
            return result;
        }

        /// <summary>
        /// Bytes of a text. With isASCII every char becomes one byte (the device frames count a
        /// password by its char count; chars outside ASCII become '?'); otherwise the text is
        /// UTF-8, as the files store names. ParseToString with the same flag reads it back.
        /// </summary>
        public static byte[] GetBytes(string value, bool isASCII)
        {
            return GetEncoding(isASCII).GetBytes(value ?? String.Empty);
        }

        /// <summary>
        /// Byte count of the text as GetBytes(value, false) writes it.
        /// </summary>
        public static int GetLength(string value)
        {
            return GetEncoding(false).GetByteCount(value ?? String.Empty);
        }

        /// <summary>
        /// Text of bytes written by GetBytes(string, isASCII).
        /// </summary>
        public static string ParseToString(byte[] bytes, bool isASCII)
        {
            return bytes == null ? String.Empty : GetEncoding(isASCII).GetString(bytes);
        }

        /// <summary>
        /// Unsigned value of up to four bytes, low byte first: { 0x02, 0x01 } gives 0x0102.
        /// </summary>
        public static int GetValueByBytes(byte[] bytes)
        {
            int result = 0;
            for (int i = Math.Min(bytes.Length, 4) - 1; i >= 0; i--)
            {
                result = (result << 8) | bytes[i];
            }
            return result;
        }

        private static Encoding GetEncoding(bool isASCII)
        {
            return isASCII ? Encoding.ASCII : Encoding.UTF8;
        }

        #endregion

        #region Number bases

        /// <summary>
        /// Writes the value in octal and reads the digits as a decimal number, as X and Y addresses
        /// are numbered: 8 gives 10, 255 gives 377.
        /// </summary>
        public static int IntToDex(int value)
        {
            return int.Parse(NBase_ToString(value, 8));
        }

        /// <summary>
        /// The value in the given base (2 to 36), digits 0-9 then A-Z: 10 in base 8 gives "12".
        /// </summary>
        public static string NBase_ToString(int value, int numberbase)
        {
            if (numberbase < 2 || numberbase > 36)
                throw new ArgumentOutOfRangeException("numberbase");
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            long rest = Math.Abs((long)value);
            StringBuilder sb = new StringBuilder();
            do
            {
                sb.Insert(0, digits[(int)(rest % numberbase)]);
                rest /= numberbase;
            } while (rest > 0);
            if (value < 0) sb.Insert(0, '-');
            return sb.ToString();
        }

        #endregion

        #region Bit patterns

        /// <summary>
        /// The float whose IEEE-754 bits are the value: 0x3F800000 gives 1.0.
        /// </summary>
        public static float UIntToFloat(uint value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// The IEEE-754 bits of the float: 1.0 gives 0x3F800000.
        /// </summary>
        public static uint FloatToUInt(float value)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// The double whose IEEE-754 bits are the value.
        /// </summary>
        public static double Int64ToDouble(long value)
        {
            return BitConverter.Int64BitsToDouble(value);
        }

        /// <summary>
        /// The IEEE-754 bits of the double.
        /// </summary>
        public static long DoubleToInt64(double value)
        {
            return BitConverter.DoubleToInt64Bits(value);
        }

        /// <summary>
        /// Reads a 16-bit BCD word: each nibble is one decimal digit, so 0x1234 gives 1234.
        /// </summary>
        public static ushort ToUINT16(ushort value)
        {
            return (ushort)FromBCD(value, 4);
        }

        /// <summary>
        /// Reads a 32-bit BCD double word: 0x12345678 gives 12345678.
        /// </summary>
        public static uint ToUINT32(uint value)
        {
            return (uint)FromBCD(value, 8);
        }

        private static ulong FromBCD(uint value, int digits)
        {
            ulong result = 0;
            for (int i = digits - 1; i >= 0; i--)
            {
                result = result * 10 + ((value >> (i * 4)) & 0xF);
            }
            return result;
        }

        #endregion

        #region Asserts

        /// <summary>
        /// True when the text parses as a float (current culture, as float.Parse reads it).
        /// </summary>
        public static bool AssertFloat(string text)
        {
            float result;
            return float.TryParse(text, out result);
        }

        /// <summary>
        /// True when the text parses as an int.
        /// </summary>
        public static bool AssertInt(string text)
        {
            int result;
            return int.TryParse(text, out result);
        }

        /// <summary>
        /// True when the text parses as a uint.
        /// </summary>
        public static bool AssertUInt(string text)
        {
            uint result;
            return uint.TryParse(text, out result);
        }

        #endregion
    }
}
