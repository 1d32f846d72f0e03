/*
 * Handles application start-up and unhandled errors. Startup stores the arguments and start time,
 * hooks the domain-wide exception event, switches to explicit shutdown and exits with code 0 if
 * the splash screen does not show. Dispatcher exceptions are logged, marked handled and, unless
 * they are severe runtime exceptions, offered to the user as an e-mailed report. Domain-level
 * exceptions are only logged, and every entry is appended to crash-log.txt in the logs folder.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.UI.Dialogs;
using Evderen.PExplorer.UI.Util;
using Evderen.PExplorer.UI.Properties;
using System.Windows.Threading;
using Evderen.PExplorer.FrontendPlugin;

namespace Evderen.PExplorer.UI
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public static string[] CommandLineArgs;

		private static DateTime startTime;

		#region exception handling

		private static bool sendingError = false;

		private void OnException(object sender, DispatcherUnhandledExceptionEventArgs args)
		{
			HandleException(args.Exception);
			// Marking the exception handled keeps the dispatcher running instead of letting the
			// exception end the application.
			args.Handled = true;
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
		{
			var ex = args.ExceptionObject as Exception;
			// Only logged here; no report dialog is offered for exceptions raised outside the
			// dispatcher.
			LogException(ex);
		}

		private void HandleException(Exception ex)
		{
			LogException(ex);

			// For these runtime failures the log entry is still written, but no report is offered.
			if(IsSystemException(ex))
				return;

			SendError(ex);
		}

		private static void LogException(Exception ex)
		{
			Directory.CreateDirectory(FileUtility.GetLogsPath());
			var crashLogFile = Path.Combine(FileUtility.GetLogsPath(), "crash-log.txt");
			File.AppendAllText(crashLogFile, CreateLogText(ex));
		}

		private static void SendError(Exception ex)
		{
			// Re-entry guard: a second exception raised while the modal dialog is open returns
			// without opening another dialog.
			if(sendingError)
				return;
			sendingError = true;

			try
			{
				var dialog = new InternalErrorWindow { Message = Settings.Default.InternalErrorMessage };
				// Blocks until the window closes; a DialogResult of null or false counts as
				// cancel.
				dialog.ShowDialog();

				// If cancel was pressed, stop.
				if (dialog.DialogResult == false || dialog.DialogResult == null)
					return;

				// Otherwise continue.
				EmailPrepareWorker worker = new EmailPrepareWorker("bugs@support.example",
					"Internal Error " + SystemInfo.PNavigatorVersion,
					ex.ToString());

				WaitEmailDialog wd = new WaitEmailDialog(worker) {Message = Settings.Default.WaitEmailDialogMessage};
				// Show is non-modal, so the finally block clears the flag as soon as the wait
				// dialog opens.
				wd.Show();
			}
			finally
			{
				sendingError = false;
			}
		}

		private static bool IsSystemException(Exception ex)
		{
			return
				ex as OutOfMemoryException != null || ex as StackOverflowException != null ||
				ex as DataMisalignedException != null || ex as ExecutionEngineException != null ||
				ex as MemberAccessException != null || ex as AccessViolationException != null;
		}

		private static string CreateLogText(Exception ex)
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("--------------------");
			text.AppendLine(DateTime.Now.ToString());
			text.AppendLine(ex.ToString());
			return text.ToString();
		}

		#endregion

		#region constructor

		public App()
		{
		}

		#endregion

		#region properties

		public static new App Current
		{
			// Yields null if the running application is not an App.
			get { return Application.Current as App; }
		}

		internal static SplashScreen SplashScreen
		{
			get;
			set;
		}

		#endregion

		#region methods

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			startTime = DateTime.Now;
			Logging.Info("[Startup] - P-Navigator started");

			CommandLineArgs = e.Args;

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			// Keep the application running until it is shut down explicitly.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

			// Run the splash screen
			SplashScreen = new SplashScreen();
			// A false result is taken to mean another copy is running; because of explicit
			// shutdown mode, Shutdown must be called here.
			if(!SplashScreen.Show())
			{
				// If it doesn't show, it means that there's another instance 
				// of P-Navigator running already.
				Current.Shutdown(0); return;
			}
		}

		internal static TimeSpan TimeFromStart
		{
			get
			{
				// Counts from the startTime set in Application_Startup; before that runs,
				// startTime is DateTime.MinValue.
				return DateTime.Now - startTime;
			}
		}

		#endregion
	}
}
