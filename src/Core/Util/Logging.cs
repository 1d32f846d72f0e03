/*
 * Sends fatal, error, warning, debug and info messages to log4net through static methods. The
 * first call that passes the Enabled check reads the lazy log property. That property loads the
 * XML configuration stored beside the assembly, points every file path into a logs folder under
 * the application data path, applies it, and then fetches the logger. While Enabled is false,
 * every method returns at once, so nothing is loaded or written.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace Evderen.PExplorer.Core.Util
{
	public class Logging
	{
		public Logging()
		{
		}

		private static void Initialize()
		{
			// The configuration path is the assembly's full path with .log4net appended, so
			// Tool.exe becomes Tool.exe.log4net; if that file is missing, Load throws.
			string configPath = Assembly.GetCallingAssembly().Location + ".log4net";
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(configPath);
			foreach (XmlElement xmlElement in xmlDocument.GetElementsByTagName("file"))
			{
				if (xmlElement.HasAttribute("value"))
				{
					string logFile = xmlElement.GetAttribute("value");
					// Only the file name is kept: a value of C:\old\app.log becomes app.log inside
					// the logs folder under the application data path.
					logFile = Path.Combine(Path.Combine(FileUtility.GetAppdataPath(), "logs"), Path.GetFileName(logFile));
					xmlElement.SetAttribute("value", logFile);
				}
			}
			// log4net is configured from the edited in-memory document, so the file on disk keeps
			// its original paths.
			XmlConfigurator.Configure(xmlDocument.DocumentElement);
		}

		public static bool Enabled
		{
			get
			{
				return Logging.enabled;
			}
			set
			{
				Logging.enabled = value;
			}
		}

		private static bool enabled = true;

		private static ILog logInternal;

		private static ILog log
		{
			get
			{
				// Initialization runs only while no logger is cached; if Initialize throws,
				// logInternal stays null and the next call tries again.
				if (Logging.logInternal == null)
				{
					Logging.Initialize();
					Logging.logInternal = LogManager.GetLogger(typeof(Logging));
				}
				return Logging.logInternal;
			}
		}

		public static void Fatal(Exception e)
		{
			if (!Logging.enabled)
			{
				return;
			}
			// Overloads without a message log the fixed text Exception alongside the exception.
			Logging.log.Fatal("Exception", e);
		}

		public static void Fatal(Exception e, string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Fatal(Message, e);
		}

		public static void Error(Exception e)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Error("Exception", e);
		}

		public static void Error(Exception e, string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Error(Message, e);
		}

		public static void Error(string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Error(Message);
		}

		public static void Warning(Exception e)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Warn("Exception", e);
		}

		public static void Warning(Exception e, string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Warn(Message, e);
		}

		public static void Warning(string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Warn(Message);
		}

		public static void Debug(Exception e)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Debug("Exception", e);
		}

		public static void Debug(Exception e, string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Debug(Message, e);
		}

		public static void Debug(string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Debug(Message);
		}

		public static void Info(Exception e)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Info("Exception", e);
		}

		public static void Info(Exception e, string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Info(Message, e);
		}

		public static void Info(string Message)
		{
			if (!Logging.enabled)
			{
				return;
			}
			Logging.log.Info(Message);
		}
	}
}
