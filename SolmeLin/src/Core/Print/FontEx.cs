using System.ComponentModel;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 一类打印文本的追加设置：段前、段后和左侧的留白
    /// </summary>
    public class FontEx : INotifyPropertyChanged
    {
        private Enum_PrintFont e;
        private float marginup;
        private float margindown;
        private float marginleft;

        /// <summary>
        /// By default there is 4 above and 4 below, with no left indent.
        /// </summary>
        public FontEx(Enum_PrintFont _e, float _marginup = 4, float _margindown = 4, float _marginleft = 0)
        {
            e = _e;
            marginup = _marginup;
            margindown = _margindown;
            marginleft = _marginleft;
        }

        /// <summary>对应的字体</summary>
        public Enum_PrintFont E { get { return e; } }
        /// <summary>段前留白</summary>
        public float MarginUp { get { return marginup; } set { marginup = value; IvProp("MarginUp"); } }
        /// <summary>段后留白</summary>
        public float MarginDown { get { return margindown; } set { margindown = value; IvProp("MarginDown"); } }
        /// <summary>左侧缩进</summary>
        public float MarginLeft { get { return marginleft; } set { marginleft = value; IvProp("MarginLeft"); } }

        /// <summary>字体列表中显示的名称</summary>
        public string Name
        {
            get
            {
                switch (e)
                {
                    case Enum_PrintFont.Menu_1: return "一级标题";
                    case Enum_PrintFont.Menu_2: return "二级标题";
                    case Enum_PrintFont.Menu_3: return "注释";
                    case Enum_PrintFont.Menu_4: return "梯形图元件";
                    case Enum_PrintFont.Regular: return "正文";
                    case Enum_PrintFont.Function: return "函数代码";
                    case Enum_PrintFont.RegAlias: return "软元件表";
                    case Enum_PrintFont.Modbus: return "Modbus表";
                    case Enum_PrintFont.Charting: return "图表";
                    case Enum_PrintFont.Cover: return "封面标题";
                    case Enum_PrintFont.CoverText: return "封面作者和日期";
                    case Enum_PrintFont.Contents: return "目录";
                    case Enum_PrintFont.Header: return "页眉";
                    case Enum_PrintFont.Footer: return "页脚";
                }
                // This falls back to the enum name, so an Enum_PrintFont value added without a
                // case here still shows a name.
                return e.ToString();
            }
        }

        /// <summary>
        /// Lists bound to FontEx objects show the display name.
        /// </summary>
        public override string ToString() { return Name; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter raises this, even when the new value equals the old one.
        /// </summary>
        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
