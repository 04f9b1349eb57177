/*
 * Starts the program. It sets the working folder, installs logging and checks the licence. It then
 * shows an optional splash and runs the shell with the main work item until the window closes. The
 * data folder under the common application data folder is shared by the log, the licence provider
 * and the work item. The licence check finishes before any window is built, and the splash closes
 * once the shell is first shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DalviVia.LicenseManager.License;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;

namespace SELVARIA
{
    static class Program
    {
        /// <summary>
        /// Logging, the licence gate, the splash screen, then the shell with the main work item and
        /// its readers.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Relative names (DeviceHost.exe, the licence message files) are the program folder's.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Nautilus", "WizzForms"));
            try
            {
                // A failure here is logged and startup continues without the installed log.
                LogInstaller.Install(appPath, Assembly.GetEntryAssembly());
            }
            catch (Exception e)
            {
                Log.Instance.Error("Cannot install the log.", e);
            }
            Log.Info("WizzForms " + Application.ProductVersion + " started");

            // The licence provider gets the data folder before CheckLicense and the work item
            // query the licence.
            LicenseProvider.SetAppPath(appPath);
            CheckLicense();

            Form splash = MainWorkItemBaseSettings.Default.ShowSplashScreen ? ShowSplash() : null;
            // The work item is disposed before the shell, closing its readers and timer while the
            // window still exists.
            using (var shell = new Shell())
            using (var wi = new MainWorkItem(appPath))
            {
                wi.Start(shell);
                if (splash != null)
                    shell.Shown += (sender, e) => splash.Close();
                Application.Run(shell);
            }
        }

        /// <summary>
        /// Registered: a warning when the support period ends soon or has ended. Not registered: the
        /// trial notice with the scans left (the work item counts them down and refuses at 0).
        /// </summary>
        static void CheckLicense()
        {
            if (License.IsRegistered())
            {
                ExpiriedProgam expiration = License.IsLicenseNearExpirience();
                if (expiration.IsNecessaryUpdate())
                {
                    try
                    {
                        ShowLicenseWarningsWindow(expiration);
                    }
                    catch (Exception e) when (IsWpfMissing(e))
                    {
                        MessageBox.Show(expiration.GetMessage(), expiration.GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                return;
            }
            try
            {
                ShowTrialWaitWindow();
            }
            catch (Exception e) when (IsWpfMissing(e))
            {
                MessageBox.Show(string.Format(Properties.Resources.EvalStartMessage, License.ScanRemainder), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>PresentationFramework cannot be loaded (Mono): the WPF windows are replaced by a message box.</summary>
        static bool IsWpfMissing(Exception e)
        {
            return e is FileNotFoundException || e is FileLoadException || e is TypeLoadException || e is TypeInitializationException;
        }

        /// <summary>
        /// No inlining keeps the WPF window type inside this small method. A missing assembly then
        /// fails when this method is compiled at its call inside the try, not when CheckLicense
        /// itself is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowTrialWaitWindow()
        {
            new TrialWaitWindow().ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowLicenseWarningsWindow(ExpiriedProgam expiration)
        {
            new LicenseWarningsWindow(expiration).ShowDialog();
        }

        static Form ShowSplash()
        {
            var splash = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(360, 120),
                BackColor = Color.SteelBlue,
                ShowInTaskbar = false
            };
            splash.Controls.Add(new Label
            {
                Text = Application.ProductName + Environment.NewLine + "Version " + Application.ProductVersion,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold)
            });
            splash.Show();
            // Lets the splash paint before the main thread goes on to build the shell.
            Application.DoEvents();
            return splash;
        }
    }
}
