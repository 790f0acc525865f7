using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Print
{
    /* 目录打印设置：各类标签的格式和每级的缩进 */
    public class PrintMenuSettings
    {
        private List<MenuLabelFormat> formats;
        private float span;

        public PrintMenuSettings()
        {
            // 顶层标签（程序、功能块……）顶格，程序块、功能块、Modbus表、软元件和附录条目缩进一级，网络和函数缩进两级
            formats = Enum.GetValues(typeof(Enum_MenuLabel)).Cast<Enum_MenuLabel>()
                .Select(e => new MenuLabelFormat(e, e == Enum_MenuLabel.Topmost ? 0 : (e == Enum_MenuLabel.Network || e == Enum_MenuLabel.Func) ? 2 : 1))
                .ToList();
            // Default width of one indent level, so a Network label at level 2 is indented 40.
            span = 20;
        }

        /* 每级缩进的宽度 */
        public float Span
        {
            get { return span; }
            set { span = value; }
        }

        /* 一类标签的格式 */
        public MenuLabelFormat GetFormat(Enum_MenuLabel e)
        {
            // Returns null only for a value outside the enum, since the constructor creates one
            // format for every defined value.
            return formats.FirstOrDefault(f => f.E == e);
        }
    }
}
