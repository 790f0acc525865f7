using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell
{
    /// <summary>
    /// IPv4地址输入框：四段0~255，IPv4按高位在前组成一个整数；
    /// IPMask的第i位（从高段算起，0b1000为第一段）为1时该段可编辑
    /// </summary>
    public class IPv4Box : ContentControl
    {
        private TextBox[] parts = new TextBox[4];
        /// <summary>
        /// All four parts can be edited at the start; bit 0b1000 is the first part.
        /// </summary>
        private int ipmask = 0b_1111;

        public IPv4Box()
        {
            var grid = new Grid();
            for (int i = 0; i < 4; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                if (i < 3) grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var box = new TextBox { Text = "0", MaxLength = 3, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
                // The input method is off, so keystrokes arrive as plain text for the digit
                // filter.
                InputMethod.SetIsInputMethodEnabled(box, false);
                // The for variable is shared across iterations, so the handlers capture this copy.
                int index = i;
                box.PreviewTextInput += (sender, e) => OnPartTextInput(index, e);
                // Leaving a part rewrites its text as a clamped number, so empty text becomes "0"
                // and "007" becomes "7".
                box.LostKeyboardFocus += (sender, e) => NormalizePart(index);
                Grid.SetColumn(box, i * 2);
                grid.Children.Add(box);
                parts[i] = box;
                if (i < 3)
                {
                    var dot = new TextBlock { Text = ".", VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(2, 0, 2, 0) };
                    Grid.SetColumn(dot, i * 2 + 1);
                    grid.Children.Add(dot);
                }
            }
            Content = grid;
            // The control itself takes no focus, so focus goes straight to the parts.
            Focusable = false;
        }

        /// <summary>地址，第一段在最高字节</summary>
        public int IPv4
        {
            get
            {
                int value = 0;
                for (int i = 0; i < 4; i++) value = (value << 8) | PartValue(i);
                return value;
            }
            set
            {
                for (int i = 0; i < 4; i++)
                    parts[i].Text = ((value >> (24 - i * 8)) & 0xff).ToString();
            }
        }

        /// <summary>可编辑的段</summary>
        public int IPMask
        {
            get { return ipmask; }
            set
            {
                ipmask = value;
                for (int i = 0; i < 4; i++)
                    parts[i].IsReadOnly = (ipmask & (0b_1000 >> i)) == 0;
            }
        }

        private int PartValue(int index)
        {
            int value;
            // Text that is not a number counts as 0, and the value is clamped to 0-255.
            if (!int.TryParse(parts[index].Text, out value)) return 0;
            return value < 0 ? 0 : (value > 255 ? 255 : value);
        }

        private void NormalizePart(int index)
        {
            parts[index].Text = PartValue(index).ToString();
        }

        /// <summary>
        /// 只收数字；输入'.'跳到下一段；一段满3位后跳到下一段
        /// </summary>
        private void OnPartTextInput(int index, TextCompositionEventArgs e)
        {
            var box = parts[index];
            // The dot is consumed, not inserted; in the last part it does nothing.
            if (e.Text == ".")
            {
                e.Handled = true;
                if (index < 3) { parts[index + 1].Focus(); parts[index + 1].SelectAll(); }
                return;
            }
            foreach (char c in e.Text)
                if (c < '0' || c > '9') { e.Handled = true; return; }
            // This is the text the box would hold after the selection is replaced; for example
            // "25" plus "6" gives 256, which is rejected.
            string text = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text);
            int value;
            if (!int.TryParse(text, out value) || value > 255) { e.Handled = true; return; }
            // The focus move is queued so the digit just typed is first applied to this part.
            if (text.Length == 3 && index < 3)
                box.Dispatcher.BeginInvoke(new System.Action(() => { parts[index + 1].Focus(); parts[index + 1].SelectAll(); }));
        }
    }
}
