// LoadingWindow.exe: shows the program's LoadingWindow while SolmeLin works, and follows
// LoadingWindowHandle's pipe protocol: UTF-8 messages ended by a zero byte.
//   LoadingWindowInputPipe  (from SolmeLin): "Title:<text>", "Message:<text>", "FeedWatchDog" (every second)
//   LoadingWindowOutputPipe (to SolmeLin):   "Close" when the user closes the window
// Without a watchdog feed for 5 s (SolmeLin gone or hung) the window closes by itself.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SolmeLin.Shell.Dialogs;

namespace LoadingWindow
{
    public static class Program
    {
        private const string InputPipeName = "LoadingWindowInputPipe";
        private const string OutputPipeName = "LoadingWindowOutputPipe";
        private static DateTime lastfeed = DateTime.Now;
        private static NamedPipeClientStream output;

        [STAThread]
        public static void Main()
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var window = new SolmeLin.Shell.Dialogs.LoadingWindow
            {
                Width = 320, Height = 140, WindowStyle = WindowStyle.ToolWindow, Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen, ResizeMode = ResizeMode.NoResize
            };
            bool closing = false;
            window.Closing += (sender, e) =>
            {
                // The user asks; SolmeLin decides (it ends this process).
                if (closing) return;
                e.Cancel = Send("Close");
            };
            window.Loaded += (sender, e) => StartSpinner(window);
            var watchdog = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            watchdog.Tick += (sender, e) =>
            {
                if ((DateTime.Now - lastfeed).TotalSeconds > 5) { closing = true; window.Close(); }
            };
            watchdog.Start();
            new Thread(() => ReadCommands(window)) { IsBackground = true }.Start();
            new Thread(ConnectOutput) { IsBackground = true }.Start();
            app.Run(window);
        }

        private static void ConnectOutput()
        {
            try
            {
                var pipe = new NamedPipeClientStream(".", OutputPipeName, PipeDirection.InOut);
                pipe.Connect(4000);
                output = pipe;
            }
            catch (Exception) { }
        }

        private static bool Send(string message)
        {
            var pipe = output;
            if (pipe == null || !pipe.IsConnected) return false;
            try
            {
                var bytes = Encoding.UTF8.GetBytes(message);
                pipe.Write(bytes, 0, bytes.Length);
                pipe.WriteByte(0);
                pipe.Flush();
                return true;
            }
            catch (Exception) { return false; }
        }

        private static void ReadCommands(Window window)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", InputPipeName, PipeDirection.InOut))
                {
                    pipe.Connect(4000);
                    var buffer = new List<byte>();
                    int b;
                    while ((b = pipe.ReadByte()) >= 0)
                    {
                        if (b != 0) { buffer.Add((byte)b); continue; }
                        string command = Encoding.UTF8.GetString(buffer.ToArray());
                        buffer.Clear();
                        Handle(window, command);
                    }
                }
            }
            catch (Exception) { }
        }

        private static void Handle(Window window, string command)
        {
            if (command == "FeedWatchDog") { lastfeed = DateTime.Now; return; }
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                var wnd = (SolmeLin.Shell.Dialogs.LoadingWindow)window;
                if (command.StartsWith("Title:")) wnd.Title = command.Substring(6);
                else if (command.StartsWith("Message:")) wnd.TB_Message.Text = command.Substring(8);
            }));
        }

        /// <summary>
        /// Eight dots in a circle on the window's canvas, the lit one going round.
        /// </summary>
        private static void StartSpinner(SolmeLin.Shell.Dialogs.LoadingWindow window)
        {
            var dots = new Ellipse[8];
            for (int i = 0; i < dots.Length; i++)
            {
                double angle = i * Math.PI / 4;
                dots[i] = new Ellipse { Width = 8, Height = 8, Fill = Brushes.LightGray };
                System.Windows.Controls.Canvas.SetLeft(dots[i], 140 + 20 * Math.Cos(angle));
                System.Windows.Controls.Canvas.SetTop(dots[i], 20 + 20 * Math.Sin(angle));
                window.canvas.Children.Add(dots[i]);
            }
            int lit = 0;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(120) };
            timer.Tick += (sender, e) =>
            {
                dots[lit].Fill = Brushes.LightGray;
                lit = (lit + 1) % dots.Length;
                dots[lit].Fill = Brushes.SteelBlue;
            };
            timer.Start();
        }
    }
}
