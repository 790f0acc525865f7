using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolmeLin.Shell
{
    /// <summary>
    /// 输入限定范围整数的文本框：按NumberBase进制（8/10/16）显示与解析，
    /// 超出[MinValue, MaxValue]或无法解析时标红，NowValue只取合法的值
    /// </summary>
    public class RangeTextBox : TextBox
    {
        #region Dependency properties
        /// <summary>
        /// Two-way by default, so a binding on NowValue gets valid entries back without setting a
        /// mode.
        /// </summary>
        public static readonly DependencyProperty NowValueProperty = DependencyProperty.Register(
            "NowValue", typeof(int), typeof(RangeTextBox),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNowValueChanged));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(int), typeof(RangeTextBox), new PropertyMetadata(0, OnRangeChanged));
        /// <summary>
        /// With the default MinValue of 0, negative numbers are invalid until MinValue is lowered.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(int), typeof(RangeTextBox), new PropertyMetadata(int.MaxValue, OnRangeChanged));
        /// <summary>
        /// Any value other than 8 or 16 is treated as decimal by both TryParse and Format.
        /// </summary>
        public static readonly DependencyProperty NumberBaseProperty = DependencyProperty.Register(
            "NumberBase", typeof(int), typeof(RangeTextBox), new PropertyMetadata(10, OnNumberBaseChanged));

        /// <summary>当前的值（最后一次合法的输入）</summary>
        public int NowValue
        {
            get { return (int)GetValue(NowValueProperty); }
            set { SetValue(NowValueProperty, value); }
        }
        /// <summary>最小值</summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        /// <summary>最大值</summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        /// <summary>数制：8、10或16</summary>
        public int NumberBase
        {
            get { return (int)GetValue(NumberBaseProperty); }
            set { SetValue(NumberBaseProperty, value); }
        }
        #endregion

        /// <summary>下限（同MinValue）</summary>
        public int LowRange
        {
            get { return MinValue; }
            set { MinValue = value; }
        }

        /// <summary>文本能解析且在范围内</summary>
        public bool IsInputValid
        {
            // Both ends are inclusive.
            get { int value; return TryParse(Text, out value) && value >= MinValue && value <= MaxValue; }
        }

        /// <summary>光标还能左移</summary>
        public bool CanLeft { get { return CaretIndex > 0 || SelectionLength > 0; } }
        /// <summary>光标还能右移</summary>
        public bool CanRight { get { return CaretIndex < Text.Length || SelectionLength > 0; } }

        /// <summary>NowValue改变</summary>
        public event DependencyPropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Breaks the loop between Text and NowValue. Text written from NowValue is not parsed
        /// back, and a typed value is not reformatted while typing, so "007" stays as typed.
        /// </summary>
        private bool isupdating;
        /// <summary>
        /// The original border is taken on the first validation so the red border can be undone.
        /// </summary>
        private Brush normalborder;

        public RangeTextBox()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
            // The default value 0 raises no change callback, so the text is set here.
            Text = Format(NowValue);
        }

        private bool TryParse(string text, out int value)
        {
            value = 0;
            text = text?.Trim();
            if (string.IsNullOrEmpty(text)) return false;
            try
            {
                // In base 8 or 16 a minus sign raises ArgumentException, which counts as invalid.
                // Because the value is read as 64-bit, "7FFFFFFF" gives 2147483647 and is
                // accepted, while "80000000" exceeds int and is rejected.
                long result = Convert.ToInt64(text, NumberBase == 8 || NumberBase == 16 ? NumberBase : 10);
                if (result < int.MinValue || result > int.MaxValue) return false;
                value = (int)result;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
            catch (ArgumentException) { return false; }
        }

        private string Format(int value)
        {
            switch (NumberBase)
            {
                case 8: return Convert.ToString(value, 8);
                case 16: return Convert.ToString(value, 16).ToUpper();
                default: return value.ToString();
            }
        }

        /// <summary>
        /// 按当前合法性给边框标色
        /// </summary>
        private void UpdateValidState()
        {
            if (normalborder == null) normalborder = BorderBrush;
            BorderBrush = IsInputValid ? normalborder : Brushes.Red;
            // The range is shown in the current base; for example, 0 and 255 in base 16 show as "0
            // ~ FF".
            ToolTip = IsInputValid ? null : string.Format("{0} ~ {1}", Format(MinValue), Format(MaxValue));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Text set by code during synchronisation is not parsed again.
            if (isupdating) return;
            int value;
            // Only valid, changed values reach NowValue. Invalid text leaves NowValue at the last
            // valid value.
            if (IsInputValid && TryParse(Text, out value) && value != NowValue)
            {
                isupdating = true;
                NowValue = value;
                isupdating = false;
            }
            UpdateValidState();
        }

        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Text is restored only when NowValue itself is inside the range. Otherwise the
            // invalid text and its red border stay.
            base.OnLostKeyboardFocus(e);
            // 离开时把非法输入恢复成当前值
            if (!IsInputValid && NowValue >= MinValue && NowValue <= MaxValue)
                Text = Format(NowValue);
        }

        private static void OnNowValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RangeTextBox)d;
            // When the change came from typing, the user's text is left as it is, and
            // OnTextChanged updates the border.
            if (!box.isupdating)
            {
                box.isupdating = true;
                box.Text = box.Format((int)e.NewValue);
                box.isupdating = false;
                box.UpdateValidState();
            }
            // Raised both for typed values and for values set by code or by a binding.
            box.ValueChanged?.Invoke(box, e);
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeTextBox)d).UpdateValidState();
        }

        private static void OnNumberBaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RangeTextBox)d;
            box.isupdating = true;
            // Reformats the same value in the new base, for example 255 as "377" or "FF". Any
            // invalid typed text is discarded.
            box.Text = box.Format(box.NowValue);
            box.isupdating = false;
            box.UpdateValidState();
        }
    }
}
