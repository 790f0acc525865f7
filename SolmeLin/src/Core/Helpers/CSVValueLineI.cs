using System.Collections.Generic;

namespace SolmeLin.Core.Helpers
{
    /// <summary>
    /// The lists are held as given, so later additions to them show through this line.
    /// </summary>
    public class CSVValueLineI : ICSVValueLineI
    {
        public CSVValueLineI(CSVValueInfo _valueinfo, IList<uint> _times, IList<int> _values)
        {
            ValueInfo = _valueinfo;
            Times = _times;
            Values = _values;
        }

        public CSVValueInfo ValueInfo { get; private set; }
        public IList<uint> Times { get; private set; }
        public IList<int> Values { get; private set; }
    }
}
