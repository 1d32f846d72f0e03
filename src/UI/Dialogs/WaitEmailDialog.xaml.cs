/*
 * Shows a message and an indeterminate progress bar while a given BackgroundWorker runs. The
 * worker starts when the window becomes visible, the window closes itself when the worker
 * completes, and closing the window asks the worker to cancel.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Evderen.PExplorer.UI.Dialogs
{
    public partial class WaitEmailDialog : Window
    {
        BackgroundWorker _worker = null;
        public string Message
        {
            get { return this.tblMessage.Text; }
            set { this.tblMessage.Text = value; }
        }

        public WaitEmailDialog(BackgroundWorker worker)
        {
            InitializeComponent();

            _worker = worker;
            // Hooked in the constructor, so the completion handler is in place before the worker
            // can start.
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Close();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Runs every time the window turns visible, not only the first time.
                _worker.RunWorkerAsync();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Also runs when the window closes itself after completion; the cancel request then
            // comes after the work has ended.
            _worker.CancelAsync();
        }
    }
}
