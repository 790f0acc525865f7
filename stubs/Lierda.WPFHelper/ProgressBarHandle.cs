// Stands in for Lierda.WPFHelper.ProgressDialog.ProgressBarHandle (the progress-bar helper of the
// Lierda.WPFHelper library): a small progress window running on its own UI thread, so a worker
// thread can report into it while the caller's window stays busy.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Lierda.WPFHelper.ProgressDialog
{
    /// <summary>
    /// Handle of a progress window: the work reports progress and messages through it,
    /// the window's Cancel button raises Aborted.
    /// </summary>
    public class ProgressBarHandle
    {
        private readonly string message;
        private readonly int minimum;
        private readonly int maximum;
        private readonly Action<ProgressBarHandle> work;
        private readonly Window owner;
        private Window bar;
        private TextBlock text;
        private ProgressBar progress;
        private int aborted;

        /// <summary>The progress window; null before ShowProgressBar.</summary>
        public Window Bar { get { return bar; } }

        /// <summary>False once the work should stop (the Aborted handlers clear it).</summary>
        public bool IsAlive { get; set; } = true;

        /// <summary>Raised once, by Abort or by the window's Cancel button.</summary>
        public event EventHandler Aborted;

        public ProgressBarHandle(string _message, int _minimum, int _maximum, Action<ProgressBarHandle> _work, Window _owner)
        {
            message = _message;
            minimum = _minimum;
            maximum = _maximum;
            work = _work;
            owner = _owner;
        }

        /// <summary>
        /// Opens the window on a new UI thread and returns once it is shown.
        /// </summary>
        public void ShowProgressBar()
        {
            if (bar != null) return;
            double left = double.NaN, top = double.NaN;
            owner?.Dispatcher.Invoke(() => { left = owner.Left + owner.ActualWidth / 2 - 170; top = owner.Top + owner.ActualHeight / 2 - 60; });
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                text = new TextBlock { Text = message, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
                progress = new ProgressBar { Minimum = minimum, Maximum = maximum, Height = 18, Margin = new Thickness(10, 0, 10, 0) };
                var cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Right };
                cancel.Click += (s, e) => Abort();
                var panel = new StackPanel();
                panel.Children.Add(text);
                panel.Children.Add(progress);
                panel.Children.Add(cancel);
                bar = new Window { Title = message, Content = panel, Width = 340, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize, Topmost = true, ShowInTaskbar = false };
                if (!double.IsNaN(left)) { bar.WindowStartupLocation = WindowStartupLocation.Manual; bar.Left = left; bar.Top = top; }
                else bar.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bar.Closed += (s, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                bar.Show();
                shown.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
        }

        /// <summary>
        /// Shows the window, runs the work on a worker thread and closes the window when it ends.
        /// </summary>
        public void Show()
        {
            ShowProgressBar();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { work?.Invoke(this); }
                finally { CloseProgressBar(); }
            });
        }

        /// <summary>
        /// Closes the window and ends its UI thread.
        /// </summary>
        public void CloseProgressBar()
        {
            var window = bar;
            if (window == null) return;
            bar = null;
            window.Dispatcher.BeginInvoke(new Action(window.Close));
        }

        /// <summary>
        /// Moves the bar to value, animated over the given number of seconds.
        /// </summary>
        public void ReportProgress(double value, double seconds)
        {
            var window = bar;
            if (window == null) return;
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                double to = Math.Max(minimum, Math.Min(maximum, value));
                progress.BeginAnimation(RangeBase.ValueProperty, new DoubleAnimation(to, TimeSpan.FromSeconds(Math.Max(0, seconds))));
            }));
        }

        /// <summary>
        /// Replaces the message shown above the bar.
        /// </summary>
        public void UpdateMessage(string _message)
        {
            var window = bar;
            if (window == null) return;
            window.Dispatcher.BeginInvoke(new Action(() => text.Text = _message));
        }

        /// <summary>
        /// Raises Aborted, once.
        /// </summary>
        public void Abort()
        {
            if (Interlocked.Exchange(ref aborted, 1) == 1) return;
            Aborted?.Invoke(this, EventArgs.Empty);
        }
    }
}
