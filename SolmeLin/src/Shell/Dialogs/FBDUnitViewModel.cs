using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 画一个FBD单元：方框（名称在上，输入引脚在左，输出引脚在右），或横线。
    /// 单元占Width×Height格，每格宽UnitWidth，高UnitHeight加三行注释的高度
    /// </summary>
    public class FBDUnitViewModel : FrameworkElement
    {
        public const double UnitWidth = 120;
        public const double UnitHeight = 40;
        public const double CommentHeight = 16;

        private static readonly Pen LinePen = new Pen(Brushes.Black, 1);

        private IFBDUnitModel core;
        public IFBDUnitModel Core
        {
            get { return core; }
            set { core = value; InvalidateMeasure(); InvalidateVisual(); }
        }

        private static double RowHeight { get { return UnitHeight + CommentHeight * 3; } }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (core == null) return new Size(0, 0);
            return new Size(UnitWidth * core.Width, RowHeight * core.Height);
        }

        private static FormattedText Text(string text, Managers.FontData font, FontWeight weight)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(font.FontFamily, FontStyles.Normal, weight, FontStretches.Normal), font.FontSize, font.FontColor);
        }

        /// <summary>
        /// 引脚显示的文字：有操作数时显示操作数，空引脚在可布线时显示箭头，否则"???"
        /// </summary>
        private static string PinText(IFBDValueModel value)
        {
            if (!string.IsNullOrEmpty(value.Text)) return value.Text;
            switch (value.Format?.IO)
            {
                case Enum_FBDValueIO.INPUT:
                case Enum_FBDValueIO.INOUTPUT: return value.Format.CanRoute ? "<<" : "???";
                case Enum_FBDValueIO.OUTPUT:
                case Enum_FBDValueIO.EXEC: return value.Format.CanRoute ? ">>" : "???";
                default: return "???";
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (core == null) return;
            double width = UnitWidth * core.Width;
            if (core.Type.E == Enum_FBDUnitType.HLINE)
            {
                dc.DrawLine(LinePen, new Point(0, UnitHeight / 2), new Point(width, UnitHeight / 2));
                return;
            }
            // 方框左右各留出引脚线的长度
            double pin = UnitWidth / 4;
            var body = new Rect(pin, 0, width - pin * 2, RowHeight * (core.Height - 1) + UnitHeight);
            dc.DrawRectangle(Brushes.White, LinePen, body);
            var name = Text(core.Type.Name, FBDViewRow.NetworkFont, FontWeights.Bold);
            name.MaxTextWidth = System.Math.Max(1, body.Width - 4);
            name.Trimming = TextTrimming.CharacterEllipsis;
            dc.DrawText(name, new Point(body.Left + (body.Width - name.WidthIncludingTrailingWhitespace) / 2, 2));
            foreach (var value in core.Children)
            {
                bool output = value.Format?.IO == Enum_FBDValueIO.OUTPUT || value.Format?.IO == Enum_FBDValueIO.EXEC;
                double y = RowHeight * value.Y + UnitHeight / 2;
                var text = Text(PinText(value), FBDViewRow.ValueFont, FontWeights.Normal);
                text.MaxTextWidth = pin * 2;
                text.Trimming = TextTrimming.CharacterEllipsis;
                if (output)
                {
                    dc.DrawLine(LinePen, new Point(body.Right, y), new Point(width, y));
                    dc.DrawText(text, new Point(body.Right + 2, y - text.Height));
                }
                else
                {
                    dc.DrawLine(LinePen, new Point(0, y), new Point(pin, y));
                    dc.DrawText(text, new Point(System.Math.Max(0, pin - text.WidthIncludingTrailingWhitespace - 2), y - text.Height));
                }
                if (!string.IsNullOrEmpty(value.Format?.Name))
                {
                    var label = Text(value.Format.Name, FBDViewRow.CommentFont, FontWeights.Normal);
                    dc.DrawText(label, new Point(output ? body.Right - label.WidthIncludingTrailingWhitespace - 2 : body.Left + 2, y - label.Height / 2));
                }
            }
        }
    }
}
