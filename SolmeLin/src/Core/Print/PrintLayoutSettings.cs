using System.ComponentModel;
using System.Drawing;

namespace SolmeLin.Core.Print
{
    /* 页面布局设置：页眉页脚文字、分隔线和页码（第二页起） */
    public class PrintLayoutSettings : INotifyPropertyChanged
    {
        private bool islineup;
        private bool islinedown;
        private bool ispagelabel;
        /// <summary>
        /// Never null, because the TextUp setter stores null as an empty string.
        /// </summary>
        private string textup;
        private string textdown;
        private StringFormat fmtup;
        private StringFormat fmtdown;

        public PrintLayoutSettings()
        {
            // By default both separator lines and the page number are on.
            islineup = true;
            islinedown = true;
            ispagelabel = true;
            textup = string.Empty;
            textdown = string.Empty;
            // Both header and footer alignment start as centered.
            fmtup = SamPrinter.StringFormat_Center;
            fmtdown = SamPrinter.StringFormat_Center;
        }

        /* 页眉分隔线 */
        public bool IsLineUp { get { return islineup; } set { islineup = value; IvProp("IsLineUp"); } }
        /* 页脚分隔线 */
        public bool IsLineDown { get { return islinedown; } set { islinedown = value; IvProp("IsLineDown"); } }
        /* 是否打印页码 */
        public bool IsPageLabel { get { return ispagelabel; } set { ispagelabel = value; IvProp("IsPageLabel"); } }
        /* 页眉文字 */
        public string TextUp { get { return textup; } set { textup = value ?? string.Empty; IvProp("TextUp"); } }
        /* 页脚文字 */
        public string TextDown { get { return textdown; } set { textdown = value ?? string.Empty; IvProp("TextDown"); } }
        /* 页眉对齐 */
        public StringFormat FmtUp { get { return fmtup; } set { fmtup = value; IvProp("FmtUp"); } }
        /* 页脚对齐 */
        public StringFormat FmtDown { get { return fmtdown; } set { fmtdown = value; IvProp("FmtDown"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised on every set, even when the value is unchanged. The name passed must match the
        /// property name for bindings to update.
        /// </summary>
        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
