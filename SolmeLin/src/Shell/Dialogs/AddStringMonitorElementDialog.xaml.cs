/*
 * Builds a start address for a string measurement element from a D area, an offset and an optional
 * V or Z intra part, and reads a maximum length. Yes and No forward the button clicks to the
 * caller.
 */
using System;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 添加字符串图表测量元件对话框
    /// </summary>
    public partial class AddStringMonitorElementDialog : CustomDialog, IDisposable
    {
        /// <summary>
        /// 初始化对话框
        /// </summary>
        public AddStringMonitorElementDialog()
        {
            InitializeComponent();
            // The start area always offers only D, and the intra area only V and Z.
            CB_Start.Items.Add("D");
            CB_Intra.Items.Add("V");
            CB_Intra.Items.Add("Z");
            // Preselecting the first items and zeroing both offsets means StartAddress always
            // yields a complete address.
            CB_Start.SelectedIndex = 0;
            CB_Intra.SelectedIndex = 0;
            TB_Start.NowValue = 0;
            TB_Intra.NowValue = 0;
        }

        /// <summary>
        /// 清除内存
        /// </summary>
        public void Dispose()
        {
            // Drops subscribers; Dispose may be called repeatedly.
            Yes = null;
            No = null;
        }

        /// <summary>
        /// 起始地址
        /// </summary>
        public string StartAddress
        {
            get
            {
                // Joins the parts with no separator, e.g. D, 100, V, 2 gives "D100V2" when intra
                // is checked, and "D100" otherwise.
                return CK_Intra.IsChecked == true ? string.Format("{0}{1}{2}{3}", CB_Start.SelectedItem, TB_Start.NowValue, CB_Intra.SelectedItem, TB_Intra.NowValue) : string.Format("{0}{1}", CB_Start.SelectedItem, TB_Start.NowValue);
            }
        }

        /// <summary>
        /// 允许的最大长度
        /// </summary>
        public int MaxLength { get { return TB_MaxLen.NowValue; } }

        private void BN_Yes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Yes?.Invoke(this, e);
        }

        private void BN_No_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            No?.Invoke(this, e);
        }

        public event System.Windows.RoutedEventHandler Yes;
        public event System.Windows.RoutedEventHandler No;
    }
}
