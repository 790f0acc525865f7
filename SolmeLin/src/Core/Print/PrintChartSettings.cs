/*
 * Holds the chart print options: grid cell counts and decimal digits for the time and waveform
 * axes, plus a page layout. Every set raises PropertyChanged with the property's name so listeners
 * can refresh. PrintChartLayout wraps one Enum_PrintChartLayout value and turns it into a display
 * name and a description. The three static instances are the layouts a settings object's Layout
 * normally points at.
 */
using SolmeLin.ExtendFunction.Print;
using System.ComponentModel;

namespace SolmeLin.Core.Print
{
    /* 打印图表设置 */
    public class PrintChartSettings : INotifyPropertyChanged
    {
        private int nxceil;
        private int nyceil;
        private int nxdotafter;
        private int nydotafter;
        private PrintChartLayout layout;

        // 预定义的布局
        public static readonly PrintChartLayout Layout_Strecth = new PrintChartLayout(Enum_PrintChartLayout.Strecth); // 平铺
        public static readonly PrintChartLayout Layout_Divide2 = new PrintChartLayout(Enum_PrintChartLayout.Divide2); // 二层分割
        public static readonly PrintChartLayout Layout_Divide3 = new PrintChartLayout(Enum_PrintChartLayout.Divide3); // 三层分割

        /* 构造函数 */
        public PrintChartSettings()
        {
            nxceil = 10;
            nyceil = 10;
            nxdotafter = 2;
            nydotafter = 2;

            // Layout refers to a shared static instance rather than a new one, so every default
            // settings object holds the same PrintChartLayout object.
            layout = Layout_Divide3;
        }

        /* 时间轴上的格子数目 */
        public int NXCeil
        {
            // The setter stores the value with no range check and raises the notification even
            // when the value is unchanged.
            set { nxceil = value; IvProp("NXCeil"); }
            get { return nxceil; }
        }

        /* 波形轴上的格子数目 */
        public int NYCeil
        {
            set { nyceil = value; IvProp("NYCeil"); }
            get { return nyceil; }
        }

        /* 时间轴坐标小数点后面的坐标数字数目 */
        public int NXDotAfter
        {
            set { nxdotafter = value; IvProp("NXDotAfter"); }
            get { return nxdotafter; }
        }

        /* 波形轴坐标小数点后面的坐标数字数目 */
        public int NYDotAfter
        {
            set { nydotafter = value; IvProp("NYDotAfter"); }
            get { return nydotafter; }
        }

        public PrintChartLayout Layout
        {
            // Any PrintChartLayout can be stored here, not only the three static ones, and null is
            // stored as given.
            set { layout = value; IvProp("Layout"); }
            get { return layout; }
        }

        /* 属性值发生变化后的消息 */
        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            // With no subscriber the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /* 打印图表的排版布局 */
    public class PrintChartLayout
    {
        /// <summary>
        /// The layout kind is fixed at construction and E only reads it, so a layout object never
        /// changes kind.
        /// </summary>
        private Enum_PrintChartLayout e;

        public PrintChartLayout(Enum_PrintChartLayout _e)
        {
            e = _e;
        }

        /* 枚举 */
        public Enum_PrintChartLayout E
        {
            get { return e; }
        }

        /* 名称 */
        public string Name
        {
            get
            {
                // Maps the kind to a Chinese display name; a value outside the three known kinds
                // falls through to string.Empty.
                switch (e)
                {
                    case Enum_PrintChartLayout.Strecth:
                        return "平铺";

                    case Enum_PrintChartLayout.Divide2:
                        return "二层分割";

                    case Enum_PrintChartLayout.Divide3:
                        return "三层分割";
                }

                return string.Empty;
            }
        }

        /* 详细信息 */
        public string Detail
        {
            get
            {
                // Uses the same mapping as Name, but returns a one-sentence description of how
                // charts are placed on the sheet; unknown kinds give string.Empty.
                switch (e)
                {
                    case Enum_PrintChartLayout.Strecth:
                        return "将图表平铺满整张纸，这时图表是沿纸的高度纵向排列的。";

                    case Enum_PrintChartLayout.Divide2:
                        return "将一张纸上下分成两个部分，每个部分放置一个图表。";

                    case Enum_PrintChartLayout.Divide3:
                        return "将一张纸上中下分成三个部分，每个部分放置一个图表。";
                }

                return string.Empty;
            }
        }
    }
}
