/*
 * Holds the inkjet cover page text (title, author and date strings) and the PointF position of
 * each, raising PropertyChanged so listeners see edits. Each position is offered two ways: as a
 * whole point (PTitle, PAuthor, PDate) and as single-coordinate float properties. The title has
 * only a Y property, while author and date have both X and Y. Setting a whole point goes through a
 * _Set helper that announces the point and all its coordinate properties. Setting one coordinate
 * edits the stored point in place and announces only that coordinate's name.
 */
using SolmeLin.ExtendFunction.Print;
using System.ComponentModel;
using System.Drawing;

namespace SolmeLin.Core.Print
{
    /* 喷墨打印机封面设置 */
    public class PrintCoverSettings : INotifyPropertyChanged
    {
        private string title; // 标题
        private string author; // 作者
        private string date; // 日期
        private PointF ptitle; // 标题坐标
        private PointF pauthor; // 作者坐标
        private PointF pdate; // 日期坐标

        /* 构造函数 */
        public PrintCoverSettings()
        {
            title = "标题";
            author = "作者";
            date = "2000/01/01";

            // Default positions put the title at x 0, y 100, while author and date share x 420 and
            // sit 40 apart vertically, at 600 and 640.
            ptitle = new PointF(0, 100);
            pauthor = new PointF(420, 600);
            pdate = new PointF(420, 640);
        }

        /* 标题 */
        public string Title
        {
            set { title = value; IvProp("Title"); }
            get { return title; }
        }

        /* 指定人 */
        public string Author
        {
            set { author = value; IvProp("Author"); }
            get { return author; }
        }

        /* 日期 */
        public string Date
        {
            set { date = value; IvProp("Date"); }
            get { return date; }
        }

        /* 标题坐标 */
        public PointF PTitle
        {
            // The field is assigned here and again inside _SetPTitle; the helper is what raises
            // the change notifications.
            set { ptitle = value; _SetPTitle(value); }
            get { return ptitle; }
        }

        /* 指定人坐标 */
        public PointF PAuthor
        {
            set { pauthor = value; _SetPAuthor(value); }
            get { return pauthor; }
        }

        /* 日期坐标 */
        public PointF PDate
        {
            set { pdate = value; _SetPDate(value); }
            get { return pdate; }
        }

        /* 标题 Y 轴坐标 */
        public float YTitle
        {
            set
            {
                // PointF is a struct, so this works only because ptitle is a field: the stored
                // point changes directly, whereas the same assignment through the PTitle property
                // would alter a temporary copy.
                ptitle.Y = value;
                // Only YTitle is announced, so listeners of PTitle are not told that the point's Y
                // changed.
                IvProp("YTitle");
            }
            get
            {
                return ptitle.Y;
            }
        }

        /* 作者 X 轴坐标 */
        public float XAuthor
        {
            set
            {
                // As with the title, only this coordinate's name is raised; PAuthor listeners get
                // no notice.
                pauthor.X = value;
                IvProp("XAuthor");
            }
            get
            {
                return pauthor.X;
            }
        }

        /* 作者 Y 轴坐标 */
        public float YAuthor
        {
            set
            {
                pauthor.Y = value;
                IvProp("YAuthor");
            }
            get
            {
                return pauthor.Y;
            }
        }

        /* 日期 X 轴坐标 */
        public float XDate
        {
            set
            {
                pdate.X = value;
                IvProp("XDate");
            }
            get
            {
                return pdate.X;
            }
        }

        /* 日期 Y 轴坐标 */
        public float YDate
        {
            set
            {
                pdate.Y = value;
                IvProp("YDate");
            }
            get
            {
                return pdate.Y;
            }
        }


        /// <summary>
        /// Announces PTitle and YTitle after storing; there is no X-only title property, so the
        /// title's X can change only through PTitle.
        /// </summary>
        protected void _SetPTitle(PointF value)
        {
            ptitle = value;
            IvProp("PTitle");
            IvProp("YTitle");
        }

        protected void _SetPAuthor(PointF value)
        {
            // Raises the whole-point name first, then each coordinate, so a listener bound to
            // either form refreshes.
            pauthor = value;
            IvProp("PAuthor");
            IvProp("XAuthor");
            IvProp("YAuthor");
        }

        protected void _SetPDate(PointF value)
        {
            pdate = value;
            IvProp("PDate");
            IvProp("XDate");
            IvProp("YDate");
        }




        /* 属性值发生变化后的消息 */
        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
