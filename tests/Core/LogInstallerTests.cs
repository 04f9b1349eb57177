/*
 * Checks that LogInstaller.Install creates the data folder and points the rolling flat file
 * listener in an executable's .config at that folder. The test builds a throwaway application
 * folder holding an empty exe and a config with one logging section. It calls Install, then
 * reopens the config through ConfigurationManager and reads the listener back.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using SELVARIA.Shared;
using Xunit;

namespace WizzForms.Tests.Core
{
    public class LogInstallerTests
    {
        /// <summary>
        /// The listener has a bare fileName and a roll size of 1024 KB. The test expects the name
        /// to be joined to the data path and the roll size to stay as it is.
        /// </summary>
        private const string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""loggingConfiguration"" type=""Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings, Microsoft.Practices.EnterpriseLibrary.Logging"" />
  </configSections>
  <loggingConfiguration name=""loggingConfiguration"" tracingEnabled=""true"" defaultCategory=""General"">
    <listeners>
      <add name=""Rolling Flat File Trace Listener"" listenerDataType=""Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.RollingFlatFileTraceListenerData, Microsoft.Practices.EnterpriseLibrary.Logging"" fileName=""app.log"" rollSizeKB=""1024"" />
    </listeners>
  </loggingConfiguration>
</configuration>";

        [Fact]
        public void InstallPointsTheRollingFileListenerAtTheApplicationFolder()
        {
            // A new folder name on each run keeps the exe, its config and the data folder from
            // meeting those of an earlier run.
            string dir = Path.Combine(Path.GetTempPath(), "loginst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "app.exe");
            // The executable must exist on disk so that OpenExeConfiguration can find exe +
            // ".config" next to it. Empty content is enough.
            File.WriteAllBytes(exe, new byte[0]);
            File.WriteAllText(exe + ".config", Config);
            // The data folder does not exist yet. Install is expected to create it.
            string appPath = Path.Combine(dir, "data");

            LogInstaller.Install(appPath, exe);

            Assert.True(Directory.Exists(appPath));
            var settings = (LoggingSettings)ConfigurationManager.OpenExeConfiguration(exe).GetSection("loggingConfiguration");
            var listener = (RollingFlatFileTraceListenerData)settings.TraceListeners.Get("Rolling Flat File Trace Listener");
            // For example dir/data/app.log: the bare name from the config joined to appPath.
            Assert.Equal(Path.Combine(appPath, "app.log"), listener.FileName);
            Assert.Equal(1024, listener.RollSizeKB);
        }
    }
}
