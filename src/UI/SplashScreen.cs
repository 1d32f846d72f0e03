/*
 * The program's start after App: Show ends the start if another copy runs (that copy's window is
 * brought back), otherwise it shows the splash window and creates and shows the main window,
 * minimized when started with "-startup" (the argument the Run entry of MainWindow.SaveStartup
 * carries). The splash runs on its own thread, so it keeps repainting while the main window's
 * constructor, which reports progress through SetProgress and ends with Hide, keeps the UI thread
 * busy.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Evderen.PExplorer.UI.Util;

namespace Evderen.PExplorer.UI
{
    internal class SplashScreen
    {
        private Window window;
        private TextBlock txtProgress;
        private ProgressBar progress;

        /// <summary>
        /// False when another instance runs.
        /// </summary>
        public bool Show()
        {
            if (Runner.IsAlreadyRun())
            {
                Runner.Restore();
                return false;
            }

            ManualResetEvent shown = new ManualResetEvent(false);
            Thread splashThread = new Thread(() =>
                {
                    CreateWindow();
                    window.Show();
                    shown.Set();
                    Dispatcher.Run();
                });
            splashThread.Name = "SplashScreen";
            splashThread.IsBackground = true;
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();
            shown.WaitOne();

            MainWindow mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            if (Array.IndexOf(App.CommandLineArgs, "-startup") >= 0)
            {
                mainWindow.WindowState = WindowState.Minimized;
            }
            mainWindow.Show();
            return true;
        }

        private void CreateWindow()
        {
            txtProgress = new TextBlock { Margin = new Thickness(0, 10, 0, 4) };
            progress = new ProgressBar { Minimum = 0, Maximum = 1, Height = 12 };
            StackPanel panel = new StackPanel { Margin = new Thickness(20), VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new TextBlock { Text = "EVDEREN P-Navigator", FontSize = 24 });
            panel.Children.Add(txtProgress);
            panel.Children.Add(progress);
            window = new Window
                {
                    Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel },
                    Width = 400,
                    Height = 160,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                    Topmost = true
                };
        }

        public void SetProgress(string text, double fraction)
        {
            window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtProgress.Text = text;
                    progress.Value = fraction;
                }));
        }

        public void Hide()
        {
            window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    window.Close();
                    window.Dispatcher.InvokeShutdown();
                }));
        }
    }
}
