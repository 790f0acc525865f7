using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 工程比较窗口：四类比较结果
    /// </summary>
    public interface IProjectCompareViewModel
    {
        IEnumerable<ICompareLadderPair> LadderPairs { get; }
        IEnumerable<ICompareTextPair> TextPairs { get; }
        IEnumerable<ICompareModbusPair> ModbusPairs { get; }
        IEnumerable<ICompareParamsPair> ParamsPairs { get; }
        void Reset();
    }
}
