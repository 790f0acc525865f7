using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SolmeLin.Shell.Dialogs.Progress;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 进度列表对话框：逐条显示一项操作的各步（文字、进度、确认、密码）。
    /// 条目可从任意线程添加和修改；按钮与密码以事件交回给执行操作的一方
    /// </summary>
    public class ProgressScheduleDialog : CustomDialog
    {
        private ObservableCollection<ProgressItem> items = new ObservableCollection<ProgressItem>();
        public ReadOnlyObservableCollection<ProgressItem> Items { get; private set; }

        public ProgressScheduleDialog(string title)
        {
            Title = title;
            Width = 480;
            Height = 320;
            Items = new ReadOnlyObservableCollection<ProgressItem>(items);
            var factory = new FrameworkElementFactory(typeof(ProgressItemView));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            var list = new ItemsControl { ItemsSource = items, ItemTemplate = new DataTemplate { VisualTree = factory } };
            Content = new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(6) };
        }

        /// <summary>
        /// 添加一项并返回它
        /// </summary>
        public ProgressItem Add(string text, ProgressStatus status = ProgressStatus.Text)
        {
            var item = new ProgressItem(this, text, status);
            if (Dispatcher.CheckAccess()) items.Add(item);
            else Dispatcher.Invoke(new Action(() => items.Add(item)));
            return item;
        }

        /// <summary>
        /// 在界面线程上修改一项（状态、文字、进度）
        /// </summary>
        public void Update(ProgressItem item, Action<ProgressItem> change)
        {
            if (Dispatcher.CheckAccess()) change(item);
            else Dispatcher.BeginInvoke(new Action(() => change(item)));
        }

        #region Answers
        /// <summary>输入了密码</summary>
        public event Action<string> PasswordSubmitted;
        /// <summary>输入了身份码</summary>
        public event Action<string> IdentifySubmitted;
        public event EventHandler Yes;
        public event EventHandler No;

        /// <summary>
        /// 最后一个等待回答的条目
        /// </summary>
        private ProgressItem Pending
        {
            get
            {
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i].Status == ProgressStatus.Ok || items[i].Status == ProgressStatus.YesNo || items[i].Status == ProgressStatus.Finish
                        || items[i].Status == ProgressStatus.RequestPassword || items[i].Status == ProgressStatus.RequestIdentity || items[i].YesNo)
                        return items[i];
                return null;
            }
        }

        public void SubmitPassword(string password)
        {
            var item = Pending;
            if (item != null) { item.Text = new string('*', password?.Length ?? 0); item.Status = ProgressStatus.OkPhrase; }
            PasswordSubmitted?.Invoke(password ?? string.Empty);
        }

        public void SubmitIdentify(string identify)
        {
            var item = Pending;
            if (item != null) { item.Text = new string('*', identify?.Length ?? 0); item.Status = ProgressStatus.OkPhrase; }
            IdentifySubmitted?.Invoke(identify ?? string.Empty);
        }

        /// <summary>
        /// 确定/是；“完成”时关闭对话框
        /// </summary>
        public void InvokeYes()
        {
            var item = Pending;
            if (item?.Status == ProgressStatus.Finish) { Close(); return; }
            if (item != null) { item.YesNo = false; item.Status = item.Status == ProgressStatus.Ok ? ProgressStatus.OkPhrase : ProgressStatus.YesPhrase; }
            Yes?.Invoke(this, EventArgs.Empty);
        }

        public void InvokeNo()
        {
            var item = Pending;
            if (item != null) { item.YesNo = false; item.Status = ProgressStatus.NoPhrase; }
            No?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
