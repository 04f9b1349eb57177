using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace SELVARIA.Shared
{
	/// <summary>
	/// The one writer behind Log, Logger, ReaderLogger and ErrorHelper: it appends timestamped lines to
	/// the file of the "Rolling Flat File Trace Listener" in the exe's config (the file LogInstaller
	/// points at the application folder), re-reading the config when the file changes.
	/// </summary>
	internal static class LogWriter
	{
		private const string ListenerName = "Rolling Flat File Trace Listener";
		private static readonly object Sync = new object();
		private static DateTime _configTime;
		private static string _logFile;

		public static void Write(string level, string message)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
			lock (Sync)
			{
				try
				{
					string file = GetLogFile();
					if (file == null)
					{
						Trace.WriteLine(line);
						return;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.AppendAllText(file, line + Environment.NewLine);
				}
				catch (Exception exc)
				{
					Trace.WriteLine(line + " (log file: " + exc.Message + ")");
				}
			}
		}

		private static string GetLogFile()
		{
			string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			DateTime time = File.Exists(config) ? File.GetLastWriteTimeUtc(config) : DateTime.MinValue;
			if (time != _configTime)
			{
				_configTime = time;
				var settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("loggingConfiguration") as LoggingSettings;
				var listener = settings == null ? null : settings.TraceListeners.Get(ListenerName) as RollingFlatFileTraceListenerData;
				_logFile = listener == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, listener.FileName);
			}
			return _logFile;
		}
	}

	public sealed class Log
	{
		public static readonly Log Instance = new Log();

		public static void Info(string message)
		{
			LogWriter.Write("Info", message);
		}

		public void Error(string message, Exception exception)
		{
			LogWriter.Write("Error", message + Environment.NewLine + exception);
		}
	}

	public sealed class Logger
	{
		public static readonly Logger Instance = new Logger();

		/// <summary>Whether Write writes: the program's "Write to log" option.</summary>
		public bool Enabled { get; set; }

		public void Write(string message)
		{
			if (Enabled)
				LogWriter.Write("Info", message);
		}
	}

	/// <summary>
	/// The log of the device host programs.
	/// </summary>
	public sealed class ReaderLogger
	{
		public static readonly ReaderLogger Instance = new ReaderLogger();

		public void Write(string message)
		{
			LogWriter.Write("Reader", message);
		}
	}
}
