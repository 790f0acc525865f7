using System.ComponentModel;

namespace Draverio.DALVATO.Curves
{
    /// <summary>
    /// Polygen2 segments are quadratic (constant acceleration) and Polygen3 segments cubic.
    /// </summary>
    public enum Enum_LineType
    {
        [Description("直线")]
        Line = 0,
        [Description("2次多项式")]
        Polygen2,
        [Description("3次多项式")]
        Polygen3,
        [Description("正弦")]
        Sin,
        [Description("指数")]
        Exp,
    }
}
