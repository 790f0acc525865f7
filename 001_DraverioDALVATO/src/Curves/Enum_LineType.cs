using System.ComponentModel;

namespace Draverio.DALVATO.Curves
{
    /// <summary>
    /// The names Polygen2 and Polygen3 do not match their descriptions, which say 3rd and 5th order
    /// polynomial.
    /// </summary>
    public enum Enum_LineType
    {
        [Description("直线")]
        Line = 0,
        [Description("3次多项式")]
        Polygen2,
        [Description("5次多项式")]
        Polygen3,
        [Description("正弦")]
        Sin,
        [Description("指数")]
        Exp,
    }
}
