/*
 * Collects a user name and password and checks them on a BackgroundWorker through
 * DeliciousPlugin.ChangeCredential and IsLoggedIn, closing with DialogResult true on success. The
 * constructor remembers the credential WebRequestManager held when the dialog opened and prefills
 * the fields from CredentialManager, filling the password only when the SavePassword setting is
 * on. Clicking OK disables the inputs with LoggingStateOn; the completion handler then either logs
 * out or sets DialogResult, and re-enables them. Any close without success passes the remembered
 * credential back to ChangeCredential, or empty strings when both fields are empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.Properties;
using Evderen.PExplorer.DeliciousPlugin.Exceptions;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.DeliciousPlugin.Dialogs
{
    public partial class LoginDialog : Window
    {
        /// <summary>
        /// WorkerSupportsCancellation must be true, because CancelAsync in the Closing and Cancel
        /// handlers throws InvalidOperationException otherwise.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _worker = new System.ComponentModel.BackgroundWorker() { WorkerSupportsCancellation = true };
        private System.Net.NetworkCredential _credential;
        private CredentialManager.Credential _savedCreds;

        public LoginDialog()
        {
            InitializeComponent();
            this.Closing += LoginDialog_Closing;
            // Captured before any login attempt so LoginDialog_Closing can go back to it if the
            // dialog closes without a successful login.
            _credential = DeliciousAPI.WebRequestManager.Credential;
            
            tbxLogin.Focus();

            // When GetUserCredential returns null the fields keep their initial text and only the
            // check box is set.
            _savedCreds = CredentialManager.GetUserCredential();
            if(_savedCreds != null)
            {
                this.Username = _savedCreds.Username;
                if(DeliciousSettings.Default.SavePassword)
                {
                    this.Password = _savedCreds.Password;
                }
                
            }
            this.SavePassword = DeliciousSettings.Default.SavePassword;
        }

        
        public string Username
        {
            get
            {
                return this.tbxLogin.Text;
            }
            set
            {
                this.tbxLogin.Text = value;
            }
        }
        
        public string Password
        {
            get
            {
                return this.tbxPassword.Password;
            }
            set
            {
                this.tbxPassword.Password = value;
            }
        }
        
        public bool SavePassword
        {
            get
            {
                return this.checkSavePassword.IsChecked == true;
            }
            set
            {
                this.checkSavePassword.IsChecked = value;
            }
        }

        /// <summary>
        /// Snapshot of the field values handed to RunWorkerAsync, because DoWork runs off the UI
        /// thread and must not read the WPF controls itself.
        /// </summary>
        private class WorkerArgs
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public bool SavePassword { get; set; }
        }

        private void LoggingStateOn()
        {
            this.tbxLogin.IsEnabled = false;
            this.tbxPassword.IsEnabled = false;
            this.checkSavePassword.IsEnabled = false;
            btnOk.IsEnabled = false;
            spLogging.Visibility = Visibility.Visible;
        }

        private void LoggingStateOff()
        {
            this.tbxLogin.IsEnabled = true;
            this.tbxPassword.IsEnabled = true;
            this.checkSavePassword.IsEnabled = true;
            btnOk.IsEnabled = true;
            spLogging.Visibility = Visibility.Hidden;
        }

        private void LoginDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult is true only after the completion handler saw a successful login;
            // Cancel, the window's close button and a failed attempt all take this path.
            if (this.DialogResult != true)
            {
                if (_credential != null && 
                    _credential.UserName != "" &&
                    _credential.Password != "")
                {
                    DeliciousPlugin.ChangeCredential(_credential.UserName, _credential.Password, false);
                }
                else if (this.Username == "" && this.Password == "")
                {
                    DeliciousPlugin.ChangeCredential("", "", false);
                }
            }
            
            // CancelAsync only raises CancellationPending; DoWork checks it after ChangeCredential
            // returns, so a login already in progress still runs to the end.
            if (_worker.IsBusy && !_worker.CancellationPending)
            {
                _worker.CancelAsync();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {	
			// Removing each handler before adding it keeps exactly one subscription however often
			// OK is clicked; without this the login would run once per earlier click.
			_worker.DoWork -= _worker_DoWork;
			_worker.DoWork += _worker_DoWork;
			_worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
			_worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            // RunWorkerAsync throws if the worker is still busy; LoggingStateOn disables OK on the
            // same UI thread before another click can arrive.
            _worker.RunWorkerAsync(new WorkerArgs() { Username = this.Username, Password = this.Password, SavePassword = this.SavePassword });
            LoggingStateOn();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {	
            this.DialogResult = false;
            _worker.CancelAsync();
            this.Close();
        }

        void _worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // e.Result stays null on every failure path (wrong password, service unavailable,
            // backend error), and the completion handler treats null as failure.
            e.Result = null;
            try
            {
                WorkerArgs args = e.Argument as WorkerArgs;
                DeliciousSettings.Default.SavePassword = args.SavePassword;
                DeliciousPlugin.ChangeCredential(args.Username, args.Password);
                if (DeliciousPlugin.IsLoggedIn)
                {
                    e.Result = true;
                }
                else
                {   
                    MessageBox.Show("Password is incorrect or account does not exist!", "del.icio.us Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Cancellation is noticed only here, after ChangeCredential; setting e.Cancel
                // makes the completion handler log out even if this login succeeded.
                if (_worker.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (ServiceUnavailableException)
            {
                MessageBox.Show("del.icio.us service is currently unavailable", "Login failed");
            }
            catch (BackendException ex)
            {
                Logging.Error(ex, "Failed to login");
                MessageBox.Show("Failed to connect remote service." + Environment.NewLine + "Please check you internet connection.", "Login failed");
            }

        }

        void _worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {   
            // Cancelled is tested first because reading e.Result of a cancelled run throws
            // InvalidOperationException; the || skips that read.
            if (e.Cancelled || e.Result == null)
            {   // if error occurred, then Username and Password were not set correctly
                DeliciousPlugin.LogOut();
            }
			else
			{
				// The window may already have closed through Cancel while the worker ran; only a
				// visible dialog gets DialogResult, which also closes it.
				if( this.IsVisible )
				{		
					this.DialogResult = (bool)e.Result;
				}
			}
            LoggingStateOff();
        }

        /// <summary>
        /// Refills the saved password whenever the typed user name matches the saved one, whatever
        /// the SavePassword setting.
        /// </summary>
        private void tbxLogin_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_savedCreds != null && this.Username == _savedCreds.Username)
            {
                this.Password = _savedCreds.Password;
            }
        }
    }
}
