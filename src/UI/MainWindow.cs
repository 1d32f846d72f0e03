/*
 * Hosts a frontend callback object in the main window, loads its navigator and details panels one
 * after the other, and routes menu and toolbar commands to it. Startup begins in the constructor:
 * the callback, the XAML, the toolbar and views hooks, the keyboard hook and the tray icon. It
 * continues on Loaded, which queues the navigator panel, may start an update check and starts a
 * two-minute settings save. Closing either minimizes to the tray or lets the window close; the
 * Closed handlers then save settings, dispose the callback and updater, and shut the application
 * down. Update checks run on a worker thread, and each result or updater event is sent back to the
 * dispatcher before the status bar changes. A keyboard hook turns Ctrl+C followed by Ctrl+S or
 * Ctrl+B into searches through the tray icon.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using DotUpdater;
using Evderen.PExplorer.Controls.Dialogs;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.UI.Commands;
using Evderen.PExplorer.UI.Dialogs;
using Evderen.PExplorer.UI.Util;
using CommandBinding=System.Windows.Input.CommandBinding;
using MessageBox=System.Windows.MessageBox;
using KeyEventArgs=System.Windows.Forms.KeyEventArgs;
using UpdaterTask=Microsoft.ApplicationBlocks.Updater.UpdaterTask;
using TaskEventArgs=Microsoft.ApplicationBlocks.Updater.TaskEventArgs;
using DownloadTaskErrorEventArgs=Microsoft.ApplicationBlocks.Updater.DownloadTaskErrorEventArgs;
using DownloadTaskProgressEventArgs=Microsoft.ApplicationBlocks.Updater.DownloadTaskProgressEventArgs;
using Microsoft.Win32;
using Application=System.Windows.Application;

#endregion

namespace Evderen.PExplorer.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IMainWindow
    {
        #region Constants

        /// <summary>
        /// Used as the suffix when ArtifactTitle rebuilds the window title.
        /// </summary>
        private const string windowTitle = "EVDEREN P-Navigator (Free Beta)";

        #endregion

        #region Fields

        /// <summary>
        /// Created lazily by the Updater property and released in DisposePExplorer, so access it
        /// through the property rather than this field.
        /// </summary>
        private Updater updater;
        private readonly TrayIcon trayIcon;
        private readonly string appDataPath;
        private readonly RestoreEventListener restoreListener;
        private readonly MainApplicationFrontendCallback mainApp;
        private string artifactTitle;
        private LowLevelHook llHook;
        /// <summary>
        /// True after a Ctrl+C chord seen by the hook; the next Ctrl chord reads it and clears it.
        /// </summary>
        private bool ctrlC;
        /// <summary>
        /// Set only after BeginDownload succeeds and cleared when the download completes or fails;
        /// while it is set, CheckForUpdate returns at once.
        /// </summary>
        private bool downloadingUpdate;
        private UpdaterTask updateDownloaded;
        /// <summary>
        /// True while a worker thread is inside CheckForUpdate, including the time the user spends
        /// answering AskToUpdate, because that call uses the synchronous Dispatcher.Invoke.
        /// </summary>
        private bool checkingForUpdate;
        /// <summary>
        /// Width of the navigator column before the splitter collapsed it to zero, so the next
        /// toggle can restore it.
        /// </summary>
        private double lastVal;
        /// <summary>
        /// Fires every two minutes once MainForm_Loaded starts it, and each tick saves the frontend
        /// settings.
        /// </summary>
        private readonly DispatcherTimer saveSettingsTimer = new DispatcherTimer { Interval = new TimeSpan(0, 2, 0) };
        /// <summary>
        /// Set when the hook consumes Ctrl+C then Ctrl+S, which makes Save As report that it cannot
        /// execute; the next key down clears it.
        /// </summary>
        private bool freezeSaveAs;

        #endregion

        #region Constructors

        public MainWindow()
        {
            App.SplashScreen.SetProgress(string.Empty, 0);

            // Runs before InitializeComponent, because the XAML command bindings refer to
            // PNavigatorCommands members.
            PNavigatorCommands.InitCommands(typeof(MainWindow));

            // Created before InitializeComponent, but its Initialize call has to wait for the
            // toolbar tray and views menu that the XAML creates.
            mainApp = new MainApplicationFrontendCallback(this);
            Logging.Info("[Startup] - MainApplicationFrontendCallback created");

            App.SplashScreen.SetProgress(string.Empty, 0.2);
            // Show screen
            InitializeComponent();
            Logging.Info("[Startup] - InitializeComponent executed");

            App.SplashScreen.SetProgress(string.Empty, 0.5);

            // Needs tbtToolbars and menuViews, which are null until InitializeComponent has run.
            InitPExplorer();
            InitHook();

            App.SplashScreen.SetProgress(string.Empty, 0.7);

            appDataPath = FileUtility.GetAppdataPath();

            // The XAML wires MainForm_Closed during InitializeComponent, before this line, so on
            // close the settings are saved before DisposePExplorer disposes mainApp.
            Closed += DisposePExplorer;
            trayIcon = new TrayIcon(new NotifyIcon(), this, mainApp);
            restoreListener = new RestoreEventListener(this);
            Logging.Info("[Startup] - local objects created");

            InitUIElements();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hands the toolbar tray and the Views menu to the frontend so it can add its own toolbars
        /// and view entries. If that fails, the error is logged, the callback is disposed and the
        /// exception is rethrown, so the constructor fails too.
        /// </summary>
        private void InitPExplorer()
        {
            try
            {
                DynamicUIElements dynUI = new DynamicUIElements {MainToolBarTray = tbtToolbars, ViewsMenuItem = menuViews};
                mainApp.Initialize(dynUI);
            }
            catch (Exception e)
            {
                Logging.Fatal(e, "Failed to start P-Explorer");
                if (mainApp != null)
                    mainApp.Dispose();

                throw;
            }
        }

        private void InitUIElements()
        {
            App.SplashScreen.SetProgress(string.Empty, 1);
            App.SplashScreen.Hide();
            Logging.Info("[Startup] - main window displayed");
        }

        /// <summary>
        /// Continues startup after the window is shown. The navigator panel load is queued on the
        /// dispatcher rather than called here, so Loaded returns first.
        /// </summary>
        private void MainForm_Loaded(object sender, RoutedEventArgs e)
        {
            Logging.Info("[Startup] - main window loaded. Time to load: " + App.TimeFromStart);
            InitDelegate loadNavigatorPanel = mainApp.LoadNavigatorPanel;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, loadNavigatorPanel);

            // A check runs when the setting asks for one, or when HaveDownloadedUpdate finds a
            // recent download even with the setting off.
            if (Properties.Settings.Default.CheckForUpdateOnStartup || HaveDownloadedUpdate())
            {
                // With the setting off this is true, so the check only reports an update that is
                // already downloaded and stays silent otherwise.
                bool onlyDownloaded = !Properties.Settings.Default.CheckForUpdateOnStartup;
                StartBgCheckForUpdate(onlyDownloaded);
            }

            StartSaveSettingsTimer();
        }


        /// <summary>
        /// Puts the navigator control into its panel, shows the splitter, which the XAML starts
        /// hidden, and then queues the details panel load, so the two panels appear in sequence.
        /// </summary>
        internal void NavigatorPanelLoaded()
        {
            Logging.Info("[Startup] - tree panel loaded");

            pnlNavigator.Children.Clear();
            pnlNavigator.Children.Add(mainApp.NavigatorControl);

            grdSplitter.Visibility = Visibility.Visible;

            InitDelegate loadDetailsPanel = mainApp.LoadDetailsPanel;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, loadDetailsPanel);
        }

        internal void DetailsPanelLoaded()
        {
            Logging.Info("[Startup] - details panel loaded. Time to load: " + App.TimeFromStart);

            pnlDetails.Children.Clear();
            pnlDetails.Children.Add(mainApp.DetailsControl);
        }

        public bool AllowClosing { get; set; }

        /// <summary>
        /// Cancels the close and minimizes to the tray only when MinimizeOnClose is set and
        /// AllowClosing has not been raised. The Exit command and installing an update set
        /// AllowClosing, which forces a real close. On a real close the tray icon is hidden and the
        /// Run entry is rewritten.
        /// </summary>
        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !AllowClosing && Properties.Settings.Default.MinimizeOnClose;

            if (e.Cancel)
            {
                trayIcon.ShowPopup("P-Navigator" ,"P-Navigator was minimized to tray", ToolTipIcon.Info, 2000);
                WindowState = WindowState.Minimized;
                ShowInTaskbar = false;
            }
            else
            {
                trayIcon.Hide();
                SaveStartup();
            }
        }

        /// <summary>
        /// Records the last non-minimized state so the restore listener can bring the window back
        /// to it.
        /// </summary>
        private void MainForm_StateChanged(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Minimized)
                restoreListener.LastState = WindowState;

            // Listens only when the window is minimized and the tray icon reports MinimizeToTray;
            // any other state change releases a listener that is still active.
            if (WindowState == WindowState.Minimized && trayIcon.MinimizeToTray)
                restoreListener.Listen();
            else
            {
                if (restoreListener.IsListening)
                {
                    // OpenExisting throws when no event of that name exists, which is why this
                    // runs only while IsListening is true.
                    EventWaitHandle eventHandle = EventWaitHandle.OpenExisting(RestoreEventListener.RestoreEventName);
                    eventHandle.Set();
                }
            }
        }

        /// <summary>
        /// Attached to Closed in the constructor, so it runs after MainForm_Closed. It disposes the
        /// frontend and any updater, then shuts the whole application down.
        /// </summary>
        private void DisposePExplorer(object sender, EventArgs e)
        {
            if (mainApp != null)
                mainApp.Dispose();
            if (updater != null)
            {
                updater.Dispose();
                updater = null;
            }
            Application.Current.Shutdown();
        }

        private void StartSaveSettingsTimer()
        {
            saveSettingsTimer.Tick += saveSettingsTimer_Tick;
            saveSettingsTimer.Start();
        }

        private void saveSettingsTimer_Tick(object sender, EventArgs e)
        {
            mainApp.SaveSettings();
        }

        /// <summary>
        /// Builds the updater on first use, with its download folder in the "update" subfolder of
        /// the application data path and its three download events wired. HaveDownloadedUpdate
        /// reads AppDataPath through this property, so the updater already exists at load.
        /// </summary>
        private Updater Updater
        {
            get
            {
                if (updater == null)
                {
                    updater = new Updater(new EvderenLogger(), Properties.Settings.Default.UpdateFeed);
                    updater.AppDataPath = Path.Combine(appDataPath, "update");
                    updater.OnDownloadCompleted += DownloadUpdateCompleted;
                    updater.OnDownloadError += DownloadUpdateError;
                    updater.OnDownloadProgress += DownloadProgress;
                }

                return updater;
            }
        }

        /// <summary>
        /// Each assignment rebuilds the window title: for an artifact titled "Notes" the title
        /// becomes "Notes - " followed by windowTitle.
        /// </summary>
        public string ArtifactTitle
        {
            get { return artifactTitle; }
            set
            {
                artifactTitle = value;
                Title = ConstructTitle(windowTitle, artifactTitle);
            }
        }

        private static string ConstructTitle(string newWindowTitle, string artifactTitle)
        {
            return string.Format("{0} - {1}", artifactTitle, newWindowTitle);
        }

        public string StatusText
        {
            get { return txbStatus.Text; }
            set { txbStatus.Text = value; }
        }

        /// <summary>
        /// Rewrites the per-user Run entry on every real close. An existing value with the
        /// configured name is deleted, and a new one pointing at this executable with " -startup"
        /// is added only when RunAtStartup is set. If the key cannot be opened, nothing changes.
        /// </summary>
        private static void SaveStartup()
        {
            RegistryKey startupKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (startupKey != null && startupKey.GetValue(Properties.Settings.Default.RegistryKey) != null) 
                startupKey.DeleteValue(Properties.Settings.Default.RegistryKey);

            if (Properties.Settings.Default.RunAtStartup && startupKey != null)
                startupKey.SetValue(Properties.Settings.Default.RegistryKey, System.Windows.Forms.Application.ExecutablePath + " -startup");
        }

        #endregion

        #region Other Event Handlers

        private void CanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Setting AllowClosing first keeps MainForm_Closing from turning Exit into a minimize to
        /// the tray.
        /// </summary>
        private void cbExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AllowClosing = true;
            Close();
        }

        private void cbCloseTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = mainApp.CanCloseTab();
        }

        private void cbCloseTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.CloseTab();
        }

        private void cbNewSearch_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.RunSearchCommand();
        }

        private void cbNewTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.NewTab(null);
        }

        private void cbPostBookmark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.ExecuteCommand("Bookmark This Page...", e);
        }

        #endregion

        #region Hook Event Handlers

        /// <summary>
        /// Recognises two-step hotkeys. With Ctrl held, C arms ctrlC; the next Ctrl chord then runs
        /// NewSearch on S or BackgroundSearch on B and disarms it. For example, Ctrl+C then Ctrl+S
        /// starts a new search, while Ctrl+C then Ctrl+X only disarms. Any key pressed without Ctrl
        /// also disarms.
        /// </summary>
        private void llHook_KeyDown(object sender, KeyEventArgs e)
        {
            freezeSaveAs = false;
            if (e.Control)
            {
                if (ctrlC)
                {
                    if (e.KeyCode == Keys.S)
                    {
                        // Queued to run after the hook returns: Windows drops a hook that does not
                        // return quickly, and the clipboard is not read inside a hook call.
                        Dispatcher.BeginInvoke(new Action(() => trayIcon.NewSearch(null, null)));
                        e.Handled = true;
                        // Blocks Save As for this key press, so the Ctrl+S that started the search
                        // does not also reach the Save As command.
                        freezeSaveAs = true;
                    }
                    else if (e.KeyCode == Keys.B)
                    {
                        Dispatcher.BeginInvoke(new Action(() => trayIcon.BackgroundSearch(null, null)));
                        e.Handled = true;
                    }

                    ctrlC = false;
                }
                else
                {
                    if (e.KeyCode == Keys.C)
                        ctrlC = true;

                }
            }
            else
            {
                ctrlC = false;
            }
        }

        private void llHook_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void InitHook()
        {
            // Created in the constructor, so the hotkeys work from startup, even while the window
            // is minimized to the tray.
            llHook = new LowLevelHook();
            llHook.KeyDown += llHook_KeyDown;
            llHook.KeyUp += llHook_KeyUp;
        }

        #endregion

        #region Extended Interface

        /// <summary>
        /// Replaces rather than adds: every existing binding whose command is the same instance is
        /// removed first, so repeated registration leaves exactly one binding. Removal happens
        /// after the loop, because changing CommandBindings while enumerating it would throw.
        /// </summary>
        public void RegisterRoutedCommand(CommandBinding command)
        {
            List<CommandBinding> toRemove = new List<CommandBinding>();

            foreach (CommandBinding cb in CommandBindings)
            {
                if (ReferenceEquals(cb.Command, command.Command))
                    toRemove.Add(cb);
            }

            foreach (CommandBinding cb in toRemove)
            {
                CommandBindings.Remove(cb);
            }

            CommandBindings.Add(command);
        }

        #endregion

        #region Update

        private void CheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            StartBgCheckForUpdate(false);
        }

        private void StatusBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StartBgCheckForUpdate(false);
        }

        /// <summary>
        /// These delegate types let the worker thread and the updater events pass typed arguments
        /// to Dispatcher.Invoke and BeginInvoke.
        /// </summary>
        private delegate void StringFunctionDelegate(string text);

        private delegate void UpdaterTaskDelegate(UpdaterTask task);

        private delegate void UpdaterErrorTaskDelegate(DownloadTaskErrorEventArgs e);

        private delegate void UpdaterDownloadProgressDelegate(DownloadTaskProgressEventArgs e);

        /// <summary>
        /// Reports a downloaded update when any file in the update folder was written in the last
        /// five minutes. For example, a file written three minutes ago counts, while one written
        /// ten minutes ago does not. UpdateDownloadedMainThread refreshes that time when the user
        /// postpones the install.
        /// </summary>
        private bool HaveDownloadedUpdate()
        {
            if (!Directory.Exists(Updater.AppDataPath)) return false;
            string[] downloaded = Directory.GetFiles(Updater.AppDataPath);
            if (downloaded.Length == 0) return false;

            TimeSpan FreshnessTime = TimeSpan.FromMinutes(5.0);
            
            string file = Array.Find(downloaded, delegate(string x)
                                                     {
                                                         return File.Exists(x) && DateTime.Now.Subtract(File.GetLastWriteTime(x)) < FreshnessTime;
                                                     });

            return file != null;
        }

        /// <summary>
        /// Shows "Checking for updates..." on the UI thread and then does the check on a new
        /// thread, passing the flag boxed as the thread's start parameter. A download-only check
        /// stays silent, and while a check or a download runs the status keeps its text.
        /// </summary>
        private void StartBgCheckForUpdate(bool onlyDownloaded)
        {
            if (downloadingUpdate || checkingForUpdate)
                return;
            if (!onlyDownloaded)
            {
                txbUpdateStatus.Visibility = Visibility.Visible;
                txbUpdateStatus.Text = "Checking for updates...";
                sepUpdate.Visibility = txbUpdateStatus.Visibility;
            }

            new Thread(CheckForUpdate).Start(onlyDownloaded);
        }

        /// <summary>
        /// Runs on the worker thread. It returns at once while a check or a download is running. If
        /// the argument is not a bool, the flag is false.
        /// </summary>
        private void CheckForUpdate(object onlyDownloadedObject)
        {
            if (downloadingUpdate || checkingForUpdate)
                return;

            bool onlyDownloaded = onlyDownloadedObject is bool ? (bool)onlyDownloadedObject : false;

            try
            {
                checkingForUpdate = true;
                try
                {
                    UpdaterTask task = Updater.CheckForUpdates();
                    // In download-only mode the check ends silently unless the updater reports a
                    // task that is already downloaded.
                    if (onlyDownloaded && (task == null || task.Downloaded == false)) return;

                    UpdaterTaskDelegate setUpdateTask = AskToUpdate;
                    // Invoke waits until AskToUpdate has finished on the UI thread, including its
                    // message box, so checkingForUpdate stays true all that time.
                    Dispatcher.Invoke(DispatcherPriority.Normal, setUpdateTask, task);
                }
                catch (UpdaterException exception)
                {
                    // Updater and argument errors are shown as text in the status bar instead of
                    // ending the worker thread.
                    StringFunctionDelegate setUpdateText = setUpdateError;
                    Dispatcher.Invoke(DispatcherPriority.Normal, setUpdateText, exception.Message);
                }
                catch (ArgumentException arg)
                {
                    StringFunctionDelegate setUpdateText = setUpdateError;
                    Dispatcher.Invoke(DispatcherPriority.Normal, setUpdateText, arg.Message);
                }
            }
            finally
            {
                checkingForUpdate = false;
            }
        }

        private void setUpdateError(string text)
        {
            txbUpdateStatus.Visibility = Visibility.Visible;
            txbUpdateStatus.Text = text;
        }

        /// <summary>
        /// Handles the check result on the UI thread. No task means the current version is the
        /// latest. A downloaded task goes straight to the install prompt. Otherwise the user is
        /// asked whether to download, and the answer decides whether the status bar shows the new
        /// version or download progress.
        /// </summary>
        private void AskToUpdate(UpdaterTask task)
        {
            if (task == null)
            {
                // sepUpdate always copies txbUpdateStatus's visibility, so the separator appears
                // only when the update text does.
                sepUpdate.Visibility = txbUpdateStatus.Visibility;
                txbUpdateStatus.Visibility = Visibility.Visible;
                txbUpdateStatus.Text = string.Format("Version: {0} - Latest ", SystemInfo.PNavigatorVersion);
                sepUpdate.Visibility = txbUpdateStatus.Visibility;
                return;
            }

            if (task.Downloaded)
            {
                // Uses the same path as a finished download, which queues the install prompt on
                // the dispatcher.
                DownloadUpdateCompleted(this, new TaskEventArgs(task));
                return;
            }

            MessageBoxResult result = MessageBox.Show(this, string.Format("New version {0} is available, download?", task.Version),
                "Update", MessageBoxButton.YesNo);

            if (result != MessageBoxResult.Yes)
            {
                txbUpdateStatus.Visibility = Visibility.Visible;
                txbUpdateStatus.Text = "New version available: " + task.Version;
                sepUpdate.Visibility = txbUpdateStatus.Visibility;
                return;
            }

            Logging.Info("started downloading " + task.Version);

            try
            {
                Updater.BeginDownload(task);
                // Set only after BeginDownload has returned, so a failed start does not block
                // later checks.
                downloadingUpdate = true;
            }
            catch (UpdaterException e)
            {
                Logging.Error(e, "Unable to check for updates");
                txbUpdateStatus.Visibility = Visibility.Visible;
                txbUpdateStatus.Text = "Error checking for update";
                sepUpdate.Visibility = txbUpdateStatus.Visibility;
                statusBarPBarUpdate.Visibility = Visibility.Hidden;
                return;
            }

            statusBarPBarUpdate.Visibility = Visibility.Visible;
            progressBarUpdate.Value = 0;

            txbUpdateStatus.Visibility = Visibility.Visible;
            txbUpdateStatus.Text = "Downloading " + task.Version;
            sepUpdate.Visibility = txbUpdateStatus.Visibility;
        }

        /// <summary>
        /// Runs on the UI thread when a download finishes. It clears the download flag and asks
        /// whether to install now; if so, it installs and closes with AllowClosing set, so the
        /// window does not just go to the tray.
        /// </summary>
        private void UpdateDownloadedMainThread(UpdaterTask task)
        {
            Logging.Info("Update downloaded");

            statusBarPBarUpdate.Visibility = Visibility.Hidden;
            txbUpdateStatus.Visibility = Visibility.Visible;
            txbUpdateStatus.Text = string.Format("Version {0} downloaded", task.Version);
            sepUpdate.Visibility = txbUpdateStatus.Visibility;
            downloadingUpdate = false;
            updateDownloaded = task;

            MessageBoxResult result = MessageBox.Show("New version of P-Navigator downloaded, close and upgrade now?", "EVDEREN P-Navigator", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                Logging.Info("Installing update");
                Updater.Install(task);
                updateDownloaded = null;
                AllowClosing = true;
                Close();
            }
            else
            {
                // Refreshing the first file's write time lets HaveDownloadedUpdate find the update
                // again at a startup within the next five minutes.
                string file = Path.Combine(task.DownloadFilesBase, task.Files[0]);
                File.SetLastWriteTime(file, DateTime.Now);
            }
        }

        /// <summary>
        /// These updater callbacks only queue work on the dispatcher, because the main-thread
        /// methods change status bar controls, which belong to the UI thread.
        /// </summary>
        private void DownloadUpdateCompleted(object sender, TaskEventArgs e)
        {
            UpdaterTaskDelegate d = UpdateDownloadedMainThread;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, d, e.Task);
        }

        private void UpdateDownloadErrorMainThread(DownloadTaskErrorEventArgs e)
        {
            Logging.Error(e.Exception, "Update download error");
            statusBarPBarUpdate.Visibility = Visibility.Hidden;
            txbUpdateStatus.Visibility = Visibility.Visible;
            txbUpdateStatus.Text = string.Format("Error downloading update");
            sepUpdate.Visibility = txbUpdateStatus.Visibility;
            downloadingUpdate = false;
        }

        private void DownloadUpdateError(object sender, DownloadTaskErrorEventArgs e)
        {
            UpdaterErrorTaskDelegate d = UpdateDownloadErrorMainThread;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, d, e);
        }

        private void DownloadProgressMainThread(DownloadTaskProgressEventArgs e)
        {
            // Scales the transferred bytes to the bar's range: with Maximum 100, 250 of 1000 bytes
            // gives 25. Maximum is a double, so the product is not truncated by integer division.
            progressBarUpdate.Value = progressBarUpdate.Maximum*e.BytesTransferred/e.BytesTotal;
        }

        private void DownloadProgress(object sender, DownloadTaskProgressEventArgs e)
        {
            UpdaterDownloadProgressDelegate d = DownloadProgressMainThread;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, d, e);
        }

        /// <summary>
        /// Sends the updater's warnings and errors to the application log and then lets the base
        /// Logger handle them as well.
        /// </summary>
        private class EvderenLogger : Logger
        {

            public override void LogWarning(string info)
            {
                Logging.Warning(info);
                base.LogWarning(info);
            }

            public override void LogException(Exception e)
            {
                Logging.Error(e);
                base.LogException(e);
            }

            public override void LogAndThrowException(Exception exception)
            {
                Logging.Error(exception);
                base.LogAndThrowException(exception);
            }

        }

        #endregion

        /// <summary>
        /// Runs before DisposePExplorer, because the XAML attaches it earlier. It stops the timer
        /// so no tick can fire during shutdown, saves settings one last time while mainApp is still
        /// alive, then releases the restore listener and Runner.
        /// </summary>
        private void MainForm_Closed(object sender, EventArgs e)
        {
            if (saveSettingsTimer != null)
                saveSettingsTimer.Stop();

            if (mainApp != null)
                mainApp.SaveSettings();

            restoreListener.Dispose();
            
            Runner.Close();
        }

        /// <summary>
        /// Toggles the navigator column. A visible width is saved in lastVal and set to zero; a
        /// zero width is restored from lastVal. For example, 250 goes to 0 and back to 250.
        /// menuTree's check mark follows the state.
        /// </summary>
        private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GridLength val = gc0.Width;
            if (val.Value == 0)
            {
                gc0.Width = new GridLength(lastVal, GridUnitType.Pixel);
                menuTree.IsChecked = true;
            }
            else
            {
                lastVal = gc0.Width.Value;
                gc0.Width = new GridLength(0, GridUnitType.Pixel);
                menuTree.IsChecked = false;
            }
        }

        /// <summary>
        /// Exposes the window's own dispatcher through IMainWindow, so the frontend can marshal
        /// calls to the UI thread.
        /// </summary>
        Dispatcher IMainWindow.Dispatcher
        {
            get { return Dispatcher;  }
        }

        private void SendFeedback_Click(object sender, RoutedEventArgs e)
        {
            // Opens a prepared mail message whose subject includes the current version; the user
            // edits and sends it.
            MAPI mapiPopup = new MAPI();
            mapiPopup.AddRecipientTo("feedback@product.example");
            mapiPopup.SendMailPopup(string.Format("Feedback about P-Navigator v {0}",
                SystemInfo.PNavigatorVersion), "");
        }

        private void ReportBug_Click(object sender, RoutedEventArgs e)
        {
            ReportBugCommand c = new ReportBugCommand();
            c.ExecuteOn(null);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal; after it closes, any hyperlink it recorded opens in a new page
            // tab.
            AboutDialog dlg = new AboutDialog { Owner = this };
            dlg.ShowDialog();

            if (!string.IsNullOrEmpty(dlg.Hyperlink))
                mainApp.NewPageTab(dlg.Hyperlink);
        }

        private void cbHome_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.GotoHome();
        }

        private void cbRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.ExecuteCommand("Refresh", e);
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            OptionsDialog dlg = new OptionsDialog(mainApp) { Owner = this };
            dlg.ShowDialog();
        }

        private void cbDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.ExecuteCommand("Delete", e);
        }

        private void cbDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = mainApp.CanExecuteCommand("Delete", e);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mainApp.NewPage("http://developer.yahoo.com/");
        }

        private void cbSaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.ExecuteCommand("Save As...", e);
        }

        private void cbSaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled while freezeSaveAs is set, even when the frontend would allow Save As.
            e.CanExecute = mainApp.CanExecuteCommand("Save As...", e) && !freezeSaveAs;
        }

        private void QuickGuide_Click(object sender, RoutedEventArgs e)
        {
            mainApp.NewPageTab("http://www.product.example/guide.html");
        }

        private void PNavigator_Click(object sender, RoutedEventArgs e)
        {
            mainApp.NewPageTab("http://www.product.example/");
        }

        private void Evderen_Click(object sender, RoutedEventArgs e)
        {
            mainApp.NewPageTab("http://www.vendor.example/");
        }

        private void ToggleTree_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reuses the splitter toggle; nulls are passed because that handler ignores its
            // arguments.
            GridSplitter_MouseDoubleClick(null, null);
        }

        private void EMail_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.ExecuteCommand("Email to...", e);
        }

        private void EMail_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = mainApp.CanExecuteCommand("Email to...", e);
        }

        private void GotoDelicious_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mainApp.NewPageTab("http://del.icio.us");
        }
    }
}
