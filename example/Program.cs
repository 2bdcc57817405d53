using System;
using System.Windows;
using Talrotro.OfficeTools.HotKeyManager;

namespace Talrotro.OfficeTools.HotKeyManagerHost
{
    /// <summary>
    /// Does the smart-client host's part: shows the hot key manager in a window, which is the
    /// cookie that the manager closes on OK and Cancel.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            application.Startup += (sender, e) => ShowManager();
            application.Run();
        }

        /// <summary>
        /// Runs once the application's dispatcher runs, so that the manager's background load
        /// completes on this thread.
        /// </summary>
        private static void ShowManager()
        {
            var window = new Window { Title = "Hot Key Manager" };
            var control = (HotKeyManagerControl)HotKeyManagerControl.CreateRootElement(window);
            window.Content = control;

            Size size = control.WindowSize;
            if (size.Width > 0 && size.Height > 0)
            {
                window.Width = size.Width;
                window.Height = size.Height;
            }

            Point location = control.WindowLocation;
            if (location != new Point())
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = location.X;
                window.Top = location.Y;
            }

            window.Closing += (sender, e) =>
            {
                control.WindowSize = new Size(window.ActualWidth, window.ActualHeight);
                control.WindowLocation = new Point(window.Left, window.Top);
            };
            window.Show();
        }
    }
}
