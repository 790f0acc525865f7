using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 主窗口底部的状态栏：当前状态和一条消息
    /// </summary>
    public class UnderBar : StatusBar, IWindow
    {
        private InteractionFacade ifparent;
        private TextBlock statustext = new TextBlock();
        private TextBlock messagetext = new TextBlock();
        private UnderBarStatus status;
        private StackPanel updatepanel = new StackPanel() { Orientation = Orientation.Horizontal };

        public UnderBar(InteractionFacade _ifparent)
        {
            ifparent = _ifparent;
            // Item order is status, separator, message, then the update notices panel.
            Items.Add(new StatusBarItem() { Content = statustext });
            Items.Add(new Separator());
            Items.Add(new StatusBarItem() { Content = messagetext });
            Items.Add(new StatusBarItem() { Content = updatepanel });
            // Runs before any handler can attach. Post starts with an empty delegate, so raising
            // it here needs no null check.
            SetStatus(UnderBarStatus.Normal, string.Empty);
            // Any property change on the update manager rebuilds the whole notice panel.
            ifparent.MNGUpdate.PropertyChanged += (sender, e) => UpdateNotices();
        }

        /// <summary>
        /// 显示未被忽略的更新通知
        /// </summary>
        private void UpdateNotices()
        {
            // Rebuilt from scratch, so notices marked Ignore since the last change drop out.
            updatepanel.Children.Clear();
            foreach (var info in ifparent.MNGUpdate.Children.Where(i => !i.Ignore))
            {
                // A view is created once per notice and reused on later rebuilds.
                if (info.View == null) info.CreateView();
                updatepanel.Children.Add(info.View);
            }
        }

        public InteractionFacade IFParent { get { return ifparent; } }
        IInteractionFacade IWindow.IFParent { get { return ifparent; } }
        public event IWindowEventHandler Post = delegate { };

        public UnderBarStatus Status { get { return status; } }
        public string Message { get { return messagetext.Text; } }

        /// <summary>
        /// 显示新的状态和消息，并通知其他窗口
        /// </summary>
        public void SetStatus(UnderBarStatus _status, string message)
        {
            status = _status;
            statustext.Text = _status.ToString();
            // A null message is shown and posted as an empty string.
            messagetext.Text = message ?? string.Empty;
            Post(this, new UnderBarEventArgs(this, _status, messagetext.Text));
        }
    }
}
