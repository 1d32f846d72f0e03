/*
 * Puts the application icon in the Windows notification area and ties it to the main window's
 * minimize and restore cycle. The constructor builds two context menus, one for a normal window
 * and one for a minimized one. MainWindow_StateChanged swaps between them; when the stored
 * MinimizeToTray setting is on, it also hides the taskbar button and gives the window a
 * tool-window style until it is restored. Menu items and a double-click on the icon restore the
 * window, start a clipboard search through the application callback, toggle the tray setting or
 * close the window. Balloon notices all go through ShowPopup, which obeys a user setting.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.UI.Dialogs
{
    class TrayIcon
    {
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Time at which cmNormal last became visible; cmNormal_Closing uses it to spot a close
        /// that comes right after opening, and sets it to DateTime.MinValue so that check succeeds
        /// only once per opening.
        /// </summary>
        private DateTime normalMenuLastShown;
        private MainWindow mainwnd = null;
        /// <summary>
        /// Last window state that was not Minimized, such as Maximized, so that opening from the
        /// tray brings back that state rather than always Normal.
        /// </summary>
        private WindowState lastState;
        /// <summary>
        /// Window style saved just before the minimized window is switched to ToolWindow, put back
        /// on restore.
        /// </summary>
        private WindowStyle lastStyle;

        private MainApplicationFrontendCallback mainApp = null;

        private ContextMenuStrip cmNormal;
        private ContextMenuStrip cmMinimized;

        /// <summary>
        /// Native call used by nstmOpen_Click to bring the main window to the front, with Activate
        /// as a second step.
        /// </summary>
        [DllImport("user32")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        public TrayIcon(NotifyIcon notIco, MainWindow main, MainApplicationFrontendCallback appcallback)
        {
            Logging.Info("Creating tray icon");

            this.notifyIcon = notIco;
            this.mainwnd = main;
            this.mainApp = appcallback;

            this.notifyIcon.Icon = Properties.Resources.tray_icon;
            this.notifyIcon.Text = "EVDEREN P-Navigator";           

            this.mainwnd.StateChanged += new EventHandler(MainWindow_StateChanged);
            notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseDClick);
            
            // Must run before the lines below, because cmNormal and cmMinimized stay null until
            // InitContextMenu builds them.
            this.InitContextMenu();

            notifyIcon.ContextMenuStrip = cmNormal;
            this.cmNormal.VisibleChanged += new EventHandler(cmNormal_VisibleChanged);
            this.cmNormal.Closing += new ToolStripDropDownClosingEventHandler(cmNormal_Closing);
            // A focus loss calls Close, which reaches cmNormal_Closing with reason CloseCalled and
            // is cancelled if it comes within 200 ms of the menu appearing.
            this.cmNormal.LostFocus += new EventHandler(cmNormal_LostFocus);            
            
            notifyIcon.Visible = true;

            // Seeds both saved values so restoring works even before the first StateChanged.
            lastState = main.WindowState;
            lastStyle = mainwnd.WindowStyle;
        }

        private void cmNormal_LostFocus(object sender, EventArgs e)
        {
            this.cmNormal.Close();
        }

        private void cmNormal_VisibleChanged(object sender, EventArgs e)
        {
            if (cmNormal.Visible)
                normalMenuLastShown = DateTime.Now;
        }

        /// <summary>
        /// Keeps the normal menu open when it is told to close within 200 ms of being shown.
        /// Example: shown at t and closing at t+150 ms for AppFocusChange, the close is cancelled,
        /// the timestamp is reset and focus goes back to the menu. A later close at t+400 ms
        /// measures against DateTime.MinValue, so the gap is huge and the menu closes.
        /// </summary>
        private void cmNormal_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            TimeSpan dif = DateTime.Now.Subtract(normalMenuLastShown);
            if (dif.TotalMilliseconds < 200)
            {
                if (e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange || e.CloseReason == ToolStripDropDownCloseReason.CloseCalled)
                {
                    e.Cancel = true;
                    normalMenuLastShown = DateTime.MinValue;
                    cmNormal.Focus();                    
                }
            }
        }

        /// <summary>
        /// Only hides the icon; the NotifyIcon passed to the constructor is not disposed here.
        /// </summary>
        public void Hide()
        {
            this.notifyIcon.Visible = false;
        }

        public bool MinimizeToTray
        {
            get { return Properties.Settings.Default.MinimizeToTray; }
            // Keeps both menus' check items in step and saves the setting at once, so every
            // assignment, including the one in menu_Opened, writes the settings file.
            set 
            {
                this.minimized1.Checked = this.minimized2.Checked = value;                
                Properties.Settings.Default.MinimizeToTray = value;
                Properties.Settings.Default.Save();                
            }
        }

        /// <summary>
        /// Nothing is shown when the ShowTrayBaloons setting is off; time is the timeout in
        /// milliseconds handed to ShowBalloonTip.
        /// </summary>
        public void ShowPopup(string title, string text, ToolTipIcon icon, int time)
        {
            if (Properties.Settings.Default.ShowTrayBaloons)
            {
                this.notifyIcon.BalloonTipIcon = icon;
                this.notifyIcon.BalloonTipTitle = title;
                this.notifyIcon.BalloonTipText = text;
                this.notifyIcon.ShowBalloonTip(time);
            }
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {            
            if (mainwnd.WindowState == WindowState.Minimized)
            {
                mainwnd.ShowInTaskbar = !this.MinimizeToTray; // preciso testar aqui pois ele intercepta o minimizar                

                // The style is saved before it may be changed, so the else branch can put back,
                // for example, SingleBorderWindow after ToolWindow.
                lastStyle = mainwnd.WindowStyle;
                if (MinimizeToTray)
                {
                    mainwnd.WindowStyle = WindowStyle.ToolWindow;
                }

                // The minimized menu, whose first item is Open, is used whenever the window is
                // minimized, whether or not tray mode is on.
                notifyIcon.ContextMenuStrip = cmMinimized;

                if (MinimizeToTray && Properties.Settings.Default.ShowMinimizeBaloon)
                {
                    this.ShowPopup("P-Navigator", "P-Navigator was minimized to tray", ToolTipIcon.Info, 2000);
                }
            }
            else
            {
                mainwnd.ShowInTaskbar = true;
                mainwnd.WindowStyle = lastStyle;
                // Only non-minimized states are recorded, so lastState holds the state the window
                // had before it was minimized.
                lastState = mainwnd.WindowState;


                notifyIcon.ContextMenuStrip = cmNormal;
            }
        }

        private void InitContextMenu()
        {
            // Configuracao do menu normal
            cmNormal = new ContextMenuStrip();
            cmNormal.ShowCheckMargin = true;
            cmNormal.ShowImageMargin = false;

            ToolStripItem normalItem = new ToolStripMenuItem("Bring to Front");
            normalItem.Click += new EventHandler(nstmOpen_Click);
            cmNormal.Items.Add(normalItem);


            cmNormal.Items.Add(new ToolStripSeparator());

            normalItem = new ToolStripMenuItem("New Search from Clipboard") { ShortcutKeyDisplayString = "Ctrl+C, Ctrl+S" };
            normalItem.Click += new EventHandler(NewSearch);
            cmNormal.Items.Add(normalItem);

            normalItem = new ToolStripMenuItem("Background Search from Clipboard") { ShortcutKeyDisplayString = "Ctrl+C, Ctrl+B" };
            normalItem.Click += new EventHandler(BackgroundSearch);
            cmNormal.Items.Add(normalItem);

            cmNormal.Items.Add(new ToolStripSeparator());

            minimized1 = new ToolStripMenuItem("Minimize to Tray");
            minimized1.Checked = Properties.Settings.Default.MinimizeToTray;
            minimized1.Click += new EventHandler(nstmMinToTray_Click);
            cmNormal.Items.Add(minimized1);

            cmNormal.Items.Add(new ToolStripSeparator());

            normalItem = new ToolStripMenuItem("Exit");
            normalItem.Click += new EventHandler(nstmClose_Click);
            cmNormal.Items.Add(normalItem);

            cmNormal.Opened += new EventHandler(menu_Opened);


            // Configuracao do menu minimizado
            cmMinimized = new ContextMenuStrip();
            cmMinimized.ShowCheckMargin = true;
            cmMinimized.ShowImageMargin = false;

            ToolStripItem minimizedItem = new ToolStripMenuItem("Open");
            minimizedItem.Click += new EventHandler(nstmOpen_Click);
            cmMinimized.Items.Add(minimizedItem);

            cmMinimized.Items.Add(new ToolStripSeparator());

            minimizedItem = new ToolStripMenuItem("New Search from Clipboard") { ShortcutKeyDisplayString = "Ctrl+C, Ctrl+S" };
            minimizedItem.Click += new EventHandler(NewSearch);
            cmMinimized.Items.Add(minimizedItem);

            minimizedItem = new ToolStripMenuItem("Background Search from Clipboard") { ShortcutKeyDisplayString = "Ctrl+C, Ctrl+B" };
            minimizedItem.Click += new EventHandler(BackgroundSearch);
            cmMinimized.Items.Add(minimizedItem);

            cmMinimized.Items.Add(new ToolStripSeparator());

            minimized2 = new ToolStripMenuItem("Minimize to Tray");
            minimized2.Checked = Properties.Settings.Default.MinimizeToTray;
            minimized2.Click += new EventHandler(nstmMinToTray_Click);
            cmMinimized.Items.Add(minimized2);

            cmMinimized.Items.Add(new ToolStripSeparator());

            minimizedItem = new ToolStripMenuItem("Exit");
            minimizedItem.Click += new EventHandler(nstmClose_Click);
            cmMinimized.Items.Add(minimizedItem);

            cmMinimized.Opened += new EventHandler(menu_Opened);
        }

        /// <summary>
        /// Both menus share this handler, so whichever menu opens, both check items are set from
        /// the stored setting.
        /// </summary>
        private void menu_Opened(object sender, EventArgs e)
        {
            this.MinimizeToTray = Properties.Settings.Default.MinimizeToTray; // Necessario atualizar as opcoes dos menus, caso tenham sido trocadas
        }

        /// <summary>
        /// Double-click toggles: a minimized window is restored, while a visible one is minimized
        /// with tray mode switched on and saved, so StateChanged then hides its taskbar button.
        /// </summary>
        private void notifyIcon_MouseDClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (mainwnd.WindowState == WindowState.Minimized)
                nstmOpen_Click(null, null);
            else
            {
                this.MinimizeToTray = true; // Gambiarra para evitar double control-box no MainWindow
                mainwnd.WindowState = WindowState.Minimized;
            }
        }
        /// <summary>
        /// One Minimize to Tray check item for each menu; the MinimizeToTray setter keeps their
        /// Checked values equal.
        /// </summary>
        ToolStripMenuItem minimized1, minimized2;

        private void nstmOpen_Click(object sender, EventArgs e)
        {
            Logging.Info("Maximizing main window");

            notifyIcon.Visible = false;
            notifyIcon.Visible = true;
            // Restores to the saved lastState only when minimized; a window that is already
            // visible just gets brought forward.
            if (mainwnd.WindowState == WindowState.Minimized)
            {
                mainwnd.WindowState = lastState;
            }
            // A failure while getting the handle or making the native call is logged, and Activate
            // still runs.
            try { SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(mainwnd).Handle); }
            catch (Exception ex) { Logging.Error(ex); }
            mainwnd.Activate();
        }

        /// <summary>
        /// Does nothing when the clipboard holds no text. Otherwise it brings the window forward
        /// first, then passes the clipboard text to the application callback as a new artifact and
        /// shows a balloon. Any exception from the clipboard or the callback is logged and
        /// swallowed.
        /// </summary>
        public void NewSearch(object sender, EventArgs e)
        {
            Logging.Info("Launching new search");

            try
            {
                if (System.Windows.Clipboard.ContainsText())
                {
                    this.nstmOpen_Click(null, null);
                    string artStr = System.Windows.Clipboard.GetText();
                    mainApp.AddArtifactStarted(this, Evderen.PExplorer.FrontendPlugin.FrontendInterfaces.NewArtifactEventArgs.Create(artStr));                    
                    this.ShowPopup("P-Navigator", "Searching for:\n" + artStr, ToolTipIcon.Info, 2000);
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex);
            }            
        }

        /// <summary>
        /// Like NewSearch but leaves the window where it is and sets DontFocus on the event
        /// arguments before handing them to the callback.
        /// </summary>
        public void BackgroundSearch(object sender, EventArgs e)
        {
            Logging.Info("Launching new background search");

            try
            {
                if (System.Windows.Clipboard.ContainsText())
                {
                    string artStr = System.Windows.Clipboard.GetText();
                    var args = Evderen.PExplorer.FrontendPlugin.FrontendInterfaces.NewArtifactEventArgs.Create(artStr);
                    args.DontFocus = true;

                    mainApp.AddArtifactStarted(this, args);
                    this.ShowPopup("P-Navigator", "Searching for:\n" + artStr, ToolTipIcon.Info, 2000);
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex);
            }       
        }


        private void nstmClose_Click(object sender, EventArgs e)
        {
            // The flag is set before Close so the window sees it when its closing runs.
            mainwnd.AllowClosing = true;
            mainwnd.Close();
        }


        /// <summary>
        /// The item's check is flipped by hand here; the setter then copies the new value to the
        /// other menu's item and saves it.
        /// </summary>
        private void nstmMinToTray_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
            this.MinimizeToTray = ((ToolStripMenuItem)sender).Checked;
            // If the window is minimized right now, the taskbar button follows the new setting at
            // once; otherwise the button stays shown.
            mainwnd.ShowInTaskbar = mainwnd.WindowState == WindowState.Minimized ? !this.MinimizeToTray : true; // preciso testar aqui pois ele intercepta o minimizar                
        }

      
    }
}
