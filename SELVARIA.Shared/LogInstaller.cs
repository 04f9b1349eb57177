using System;
using System.IO;
using System.Reflection;
using System.Xml.XPath;
using System.Configuration;
using Microsoft.Win32;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace SELVARIA.Shared
{
	public static class LogInstaller
	{	
		private static string AssemblyDirectory
		{
			get
			{
				System.UriBuilder uri = new System.UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				string path = System.Uri.UnescapeDataString(uri.Path);
				return System.IO.Path.GetDirectoryName(path);
			}
		}
		private static string GetExePath(Assembly exeAssembly)
		{
			UriBuilder uri = new UriBuilder(exeAssembly.CodeBase);
			return Uri.UnescapeDataString(uri.Path);
		}

		/// <summary>
		/// Resolves the executable's location from its assembly code base and delegates to the path
		/// overload.
		/// </summary>
		public static void Install(string appPath, Assembly exeAssembly)
		{
			string exePath = GetExePath(exeAssembly);
			Install(appPath, exePath);
		}
		/// <summary>
		/// Rewrites the rolling flat file listener's file name in the exe's config so the log lands
		/// under appPath, then saves the config. Any failure is rethrown as a plain Exception
		/// carrying the config file path.
		/// </summary>
		public static void Install(string appPath, string exePath)
		{
			System.Configuration.Configuration cfg = null;
			try
			{
				cfg = ConfigurationManager.OpenExeConfiguration(exePath);
			}
			catch(Exception exc)
			{
				throw new Exception("Invalid exe path: " + exePath, exc);
			}
			if(cfg == null)
				throw new Exception("Cannot locate config file!. FilePath: " + exePath);

			LoggingSettings loggingSections = (LoggingSettings)cfg.GetSection("loggingConfiguration");
			if(loggingSections == null)
				throw new Exception("Cannot locate section: loggingConfiguration. FilePath: " + cfg.FilePath);

			string name = "Rolling Flat File Trace Listener";
			RollingFlatFileTraceListenerData listenerData 
				= loggingSections.TraceListeners.Get(name) as RollingFlatFileTraceListenerData;
			if(listenerData == null)
				throw new Exception("Cannot locate RollingFlatFileTraceListenerData: " + name + ". FilePath: " + cfg.FilePath);

			// The folder is created before the config is saved so the listener can write its log
			// file there.
			if(!Directory.Exists(appPath)) Directory.CreateDirectory(appPath);

			try
			{
				// The listener data is edited in place; Save writes the modified section. (Removing
				// and re-adding the section loses the change under Mono, whose Add then throws.)
				// Path.Combine returns the second argument unchanged when it is already rooted, so
				// an absolute file name keeps its folder. Running this twice on a relative name
				// yields the same absolute path after the first save.
				listenerData.FileName = Path.Combine(appPath, listenerData.FileName);
			}
			catch(Exception exc)
			{
				throw new Exception("Cannot modify config file!. FilePath: " + cfg.FilePath, exc);
			}

			try
			{
				cfg.Save();
			}
			catch(Exception exc)
			{
				throw new Exception("Cannot save config file!. FilePath: " + cfg.FilePath, exc);
			}
		}
	}
}
