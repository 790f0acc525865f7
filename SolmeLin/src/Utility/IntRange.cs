namespace SolmeLin.Utility
{
    /// <summary>
    /// A half-open range of addresses [Start, End): IntRange(0, 128) holds 0 to 127.
    /// </summary>
    public class IntRange
    {
        public int Start { get; set; }
        public int End { get; set; }
        public int Count { get { return End - Start; } }

        public IntRange()
        {
        }

        public IntRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// True when the value lies inside the range.
        /// </summary>
        public bool AssertValue(uint value)
        {
            return value >= Start && value < End;
        }
    }
}
