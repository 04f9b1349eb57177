using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SELVARIA;

namespace WizzForms.Tests.Program
{
    /// <summary>
    /// Starts the program's work item on the test thread as Program.Main joins it (shell, services,
    /// workspaces, CardIssuingService, menus, readers), without showing the window.
    /// </summary>
    internal sealed class RunningProgram : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N"));
        public readonly Shell Shell;
        public readonly MainWorkItem WorkItem;

        public RunningProgram()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Shell = new Shell();
            WorkItem = new MainWorkItem(DataFolder);
            WorkItem.Start(Shell);
        }

        public T View<T>() where T : Control
        {
            return Shell.MainWorkspace.Controls.OfType<T>().Concat(Shell.HistoryWorkspace.Controls.OfType<T>())
                .Concat(Shell.CounterWorkspace.Controls.OfType<T>()).FirstOrDefault();
        }

        /// <summary>The first control of the type among the parent's own controls.</summary>
        public static T Child<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().First();
        }

        public string Status
        {
            get { return Child<StatusStrip>(Shell).Items[0].Text; }
        }

        /// <summary>Runs the message loop until the condition holds (or 30 s pass).</summary>
        public static bool Pump(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 30000)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs the action; each modal form it opens on this thread (other tests run on other threads) is handed to
        /// onModal, which closes it. Returns their captions.
        /// </summary>
        public static string WithModal(Action action, Action<Form> onModal)
        {
            var captions = new StringBuilder();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (!form.InvokeRequired && form.Modal && form.Visible)
                        {
                            captions.Append(form.Text).Append('|');
                            onModal(form);
                        }
                };
                timer.Start();
                action();
            }
            return captions.ToString();
        }

        public void Dispose()
        {
            WorkItem.Dispose();
            Shell.Dispose();
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>A socat pty pair: Port is what the program opens, and Swipe writes into the other end.</summary>
    internal sealed class Pty : IDisposable
    {
        readonly Process _socat;
        readonly string _device;
        public readonly string Port;

        public Pty()
        {
            Port = Path.Combine(Path.GetTempPath(), "wfport-" + Guid.NewGuid().ToString("N"));
            _device = Port + "-dev";
            _socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + _device) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(_device)); i++)
                Thread.Sleep(50);
        }

        public void Swipe(string data)
        {
            using (var stream = new FileStream(_device, FileMode.Open, FileAccess.Write))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(data);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            if (!_socat.HasExited)
                _socat.Kill();
            _socat.WaitForExit(2000);
        }
    }
}
