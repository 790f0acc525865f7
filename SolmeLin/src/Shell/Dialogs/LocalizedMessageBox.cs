using System;
using System.Windows;
using SolmeLin.Global;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// 程序内统一的消息框：标题为程序名，可从任意线程调用（转到界面线程显示）
    /// </summary>
    public static class LocalizedMessageBox
    {
        public static LocalizedMessageResult Show(string message)
        {
            return Show(message, null, LocalizedMessageButton.OK, LocalizedMessageIcon.None, null, true);
        }

        public static LocalizedMessageResult Show(string message, LocalizedMessageButton button)
        {
            return Show(message, null, button, LocalizedMessageIcon.None, null, true);
        }

        public static LocalizedMessageResult Show(string message, LocalizedMessageIcon icon, Window owner, bool ismodal = true)
        {
            return Show(message, null, LocalizedMessageButton.OK, icon, owner, ismodal);
        }

        public static LocalizedMessageResult Show(string message, LocalizedMessageButton button, LocalizedMessageIcon icon, Window owner, bool ismodal = true)
        {
            return Show(message, null, button, icon, owner, ismodal);
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="title">标题，为空时用程序名</param>
        /// <param name="owner">所属窗口，为空时用主窗口</param>
        /// <param name="ismodal">false时不等待用户（仅OK按钮），立即返回None</param>
        public static LocalizedMessageResult Show(string message, string title, LocalizedMessageButton button, LocalizedMessageIcon icon, Window owner, bool ismodal = true)
        {
            var dispatcher = owner?.Dispatcher ?? Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                if (!ismodal && button == LocalizedMessageButton.OK)
                {
                    dispatcher.BeginInvoke(new Action(() => Show(message, title, button, icon, owner, true)));
                    return LocalizedMessageResult.None;
                }
                return (LocalizedMessageResult)dispatcher.Invoke(new Func<LocalizedMessageResult>(() => Show(message, title, button, icon, owner, ismodal)));
            }
            if (!ismodal && button == LocalizedMessageButton.OK && dispatcher != null)
            {
                dispatcher.BeginInvoke(new Action(() => Show(message, title, button, icon, owner, true)));
                return LocalizedMessageResult.None;
            }
            if (owner == null) owner = Application.Current?.MainWindow;
            if (string.IsNullOrEmpty(title)) title = GlobalSetting.MainTitle;
            var result = owner != null && owner.IsLoaded
                ? MessageBox.Show(owner, message, title, ToButton(button), ToImage(icon))
                : MessageBox.Show(message, title, ToButton(button), ToImage(icon));
            return ToResult(result);
        }

        private static MessageBoxButton ToButton(LocalizedMessageButton button)
        {
            switch (button)
            {
                case LocalizedMessageButton.OKCancel: return MessageBoxButton.OKCancel;
                case LocalizedMessageButton.YesNo: return MessageBoxButton.YesNo;
                case LocalizedMessageButton.YesNoCancel: return MessageBoxButton.YesNoCancel;
                default: return MessageBoxButton.OK;
            }
        }

        private static MessageBoxImage ToImage(LocalizedMessageIcon icon)
        {
            switch (icon)
            {
                case LocalizedMessageIcon.Information: return MessageBoxImage.Information;
                case LocalizedMessageIcon.Question: return MessageBoxImage.Question;
                case LocalizedMessageIcon.Warning: return MessageBoxImage.Warning;
                case LocalizedMessageIcon.Error: return MessageBoxImage.Error;
                case LocalizedMessageIcon.Stop: return MessageBoxImage.Stop;
                default: return MessageBoxImage.None;
            }
        }

        private static LocalizedMessageResult ToResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK: return LocalizedMessageResult.OK;
                case MessageBoxResult.Cancel: return LocalizedMessageResult.Cancel;
                case MessageBoxResult.Yes: return LocalizedMessageResult.Yes;
                case MessageBoxResult.No: return LocalizedMessageResult.No;
                default: return LocalizedMessageResult.None;
            }
        }
    }
}
