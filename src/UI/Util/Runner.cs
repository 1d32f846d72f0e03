/*
 * Keeps the program to one running instance and brings an already running window back.
 * IsAlreadyRun claims a named system mutex, which is held until Close. When another instance is
 * found, Restore visits every process with this executable's name. It either shows that process's
 * main window through User32 calls, or sets the named auto-reset event that a RestoreEventListener
 * in that process is waiting on.
 */
using System;
using System.Windows;
using Evderen.PExplorer.Core.Util;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Evderen.PExplorer.UI.Util;
using System.Threading;

namespace Evderen.PExplorer.UI.Util
{
    internal class RestoreEventListener : IDisposable
    {
        public static string RestoreEventName = "PNAVIGATOR_WINDOW_RESTORE_EVENT";

        private Window _window;

        /// <summary>
        /// The event is named, so every process using RestoreEventName shares one kernel event;
        /// auto-reset means one Set releases a single waiting thread.
        /// </summary>
        private EventWaitHandle _restoreEvent = new EventWaitHandle(false, EventResetMode.AutoReset, RestoreEventName);

        private System.ComponentModel.BackgroundWorker _worker = new System.ComponentModel.BackgroundWorker();

        public RestoreEventListener(Window window)
        {
            _window = window;
            // This is the state the window goes back to when the event fires; callers may change
            // it before then.
            LastState = _window.WindowState;
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
        }

        public WindowState LastState { get; set; }

        public bool IsListening
        {
            get
            {
                return _worker.IsBusy;
            }
        }

        public void Listen()
        {
            if (IsListening)
            {
                return;
            }

            // Each Listen waits for one signal only: once the worker completes, IsListening is
            // false again and Listen must be called again to catch the next request.
            _worker.RunWorkerAsync();
        }

        void _worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // When Listen was called on the UI thread, BackgroundWorker raises this back on that
            // thread, so the window can be changed here.
            _window.WindowState = LastState;
        }

        void _worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            _restoreEvent.WaitOne();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Setting the event releases a worker still blocked in WaitOne, so it completes
            // instead of waiting forever.
            _restoreEvent.Set();
        }

        #endregion
    }

    static class Runner
    {
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        private const Int32 SW_RESTORE = 9;
        private const Int32 SW_SHOWMAXIMIZED = 3;
        private const Int32 SW_SHOW = 5;

        private static string pnavigatorProcessName = Process.GetCurrentProcess().ProcessName;

        public static void Restore()
        {
            try
            {
                // Any exception ends the loop and is only logged.
                foreach (Process process in Process.GetProcessesByName(pnavigatorProcessName))
                {
                    // The calling process has no window yet; setting the auto-reset event for it
                    // would leave the event set, so the running copy's next tray minimize would
                    // restore the window at once.
                    if (process.Id == Process.GetCurrentProcess().Id)
                        continue;
                    IntPtr handle = process.MainWindowHandle;
                    // A zero handle means the process shows no main window, so the request goes
                    // through the named event instead.
                    if (handle.ToInt32() == 0)
                    {
                        InvokeRestoreEvent();
                    }
                    else if (IsIconic(handle))
                    {
                        ShowWindow(handle, SW_RESTORE);
                    }
                    else
                    {
                        ShowWindow(handle, SW_SHOWMAXIMIZED);
                        SetForegroundWindow(handle);
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.Error(exception, "Runner error");
            }
        }

        private static void InvokeRestoreEvent()
        {
            // OpenExisting throws when no process has created the event; the catch in Restore logs
            // it.
            EventWaitHandle restoreEvent = EventWaitHandle.OpenExisting(RestoreEventListener.RestoreEventName);
            restoreEvent.Set();
        }

        private static Mutex mtx;
        public static bool IsAlreadyRun()
        {
            bool createdNew;
            // The mutex is created already owned; createdNew is false when another process made it
            // first, and the static field keeps it alive until Close.
            mtx = new Mutex(true, "PNAVIGATOR_MUTEX", out createdNew);
            return !createdNew;
        }

        public static void KillPNavigatorsInMemory()
        {
            Process[] pnavigators = System.Diagnostics.Process.GetProcessesByName(pnavigatorProcessName);
            foreach (Process p in pnavigators)
            {
                if (p.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                    p.Kill();
            }
        }

        public static void Close()
        {
            mtx.Close();
        }
    }
}
