using System.Windows;
using System.Windows.Media;
using SolmeLin.Shell.Managers;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 字体预览中的梯形图：一段标题、一个常开触点和一个线圈、触点下的注释，用DemoFontManager的字体
    /// </summary>
    public class DemoTextView : FrameworkElement
    {
        private static readonly Pen LinePen = new Pen(Brushes.Black, 1);

        /// <summary>重画时发出，预览区据此更新其他示范的字体</summary>
        public event System.EventHandler Refreshed;

        /// <summary>
        /// 字体改变后重画
        /// </summary>
        public void RefreshText()
        {
            Refreshed?.Invoke(this, System.EventArgs.Empty);
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(400, 60 + (DemoFontManager.GetTextTitle().FontSize + DemoFontManager.GetTextLadder().FontSize + DemoFontManager.GetTextComment().FontSize) * 2);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var title = TextLineBaseDrawer.CreateText("Network 1: 示范程序段", DemoFontManager.GetTextTitle());
            dc.DrawText(title, new Point(4, 4));
            double y = 4 + title.Height + 8;
            var contact = TextLineBaseDrawer.CreateText("X0", DemoFontManager.GetTextLadder());
            var coil = TextLineBaseDrawer.CreateText("Y0", DemoFontManager.GetTextLadder());
            double rung = y + contact.Height + 12;
            // 左母线、触点 -| |-、线圈 -( )-
            dc.DrawLine(LinePen, new Point(4, y), new Point(4, rung + 20));
            dc.DrawLine(LinePen, new Point(4, rung), new Point(60, rung));
            dc.DrawLine(LinePen, new Point(60, rung - 10), new Point(60, rung + 10));
            dc.DrawLine(LinePen, new Point(76, rung - 10), new Point(76, rung + 10));
            dc.DrawLine(LinePen, new Point(76, rung), new Point(300, rung));
            dc.DrawEllipse(null, LinePen, new Point(312, rung), 12, 10);
            dc.DrawLine(LinePen, new Point(324, rung), new Point(380, rung));
            dc.DrawText(contact, new Point(68 - contact.Width / 2, rung - 12 - contact.Height));
            dc.DrawText(coil, new Point(312 - coil.Width / 2, rung - 12 - coil.Height));
            var comment = TextLineBaseDrawer.CreateText("启动按钮", DemoFontManager.GetTextComment());
            dc.DrawText(comment, new Point(68 - comment.Width / 2, rung + 12));
        }
    }
}
