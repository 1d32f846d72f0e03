/*
 * Prepares an error or bug report e-mail off the UI thread: zips a system information text and
 * the files of the logs folder into one attachment in the temp folder, then opens the mail
 * client's compose window to the given address with the subject, the body and that attachment.
 * It can be cancelled (WaitEmailDialog cancels it when it closes) until the mail is opened.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.UI.Util
{
	public class EmailPrepareWorker : BackgroundWorker
	{
		private readonly string to;
		private readonly string subject;
		private readonly string body;

		public EmailPrepareWorker(string to, string subject, string body)
		{
			this.to = to;
			this.subject = subject;
			this.body = body;
			WorkerSupportsCancellation = true;
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			string attachment = Path.Combine(Path.GetTempPath(), "P-Navigator report.zip");
			using (ZipArchive zip = new ZipArchive(new FileStream(attachment, FileMode.Create), ZipArchiveMode.Create))
			{
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry("system-info.txt").Open()))
				{
					writer.Write(GetSystemInfo());
				}
				string logs = FileUtility.GetLogsPath();
				if (Directory.Exists(logs))
				{
					foreach (string file in Directory.GetFiles(logs))
					{
						if (CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						// The log files stay open for writing by the logger, so they are read
						// with write sharing.
						using (FileStream log = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						using (Stream entry = zip.CreateEntry(Path.GetFileName(file)).Open())
						{
							log.CopyTo(entry);
						}
					}
				}
			}
			if (CancellationPending)
			{
				e.Cancel = true;
				return;
			}
			MAPI mapi = new MAPI();
			mapi.AddRecipientTo(to);
			mapi.AddAttachment(attachment);
			// Mail clients take Simple MAPI calls on a single-threaded apartment thread; the
			// worker runs on a pool thread, so the compose window is opened from a thread of its
			// own, and the work ends when it closes.
			Thread mail = new Thread(() => mapi.SendMailPopup(subject, body));
			mail.SetApartmentState(ApartmentState.STA);
			mail.Start();
			mail.Join();
		}

		/// <summary>
		/// Version, system and runtime, then every name and value the system info providers give.
		/// </summary>
		private static string GetSystemInfo()
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("P-Navigator version: " + SystemInfo.PNavigatorVersion);
			text.AppendLine("OS: " + Environment.OSVersion);
			text.AppendLine("Runtime: " + Environment.Version);
			if (SystemInfo.providers != null)
			{
				foreach (ISystemInfoProvider provider in SystemInfo.providers)
				{
					foreach (string name in provider.PropertyNames)
					{
						text.AppendLine(name + ": " + provider.GetProperty(name));
					}
				}
			}
			return text.ToString();
		}
	}
}
