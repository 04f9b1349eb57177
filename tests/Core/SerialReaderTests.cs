using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SELVARIA.Shared;
using Xunit;

namespace WizzForms.Tests.Core
{
    [Collection("Settings")]
    public class SerialReaderTests
    {
        [Fact]
        public void CardSwipedIntoThePortReachesLoadedAsOneMessage()
        {
            string port = Path.Combine(Path.GetTempPath(), "port-" + Guid.NewGuid().ToString("N"));
            string device = port + "-dev";
            Process socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + device) { UseShellExecute = false });
            try
            {
                for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(device)); i++)
                    Thread.Sleep(50);
                var messages = new List<object>();
                using (var reader = new ReliableSerialReader(port, SerialPortSettings.CreateDefault()))
                {
                    Assert.True(reader.IsAvailable);
                    reader.Loaded += data => { lock (messages) messages.Add(data); };
                    reader.Enabled = true;

                    const string first = "@\n\u001e\rANSI 636014040002DL00410278ZC03190008DLDAQD1234562\n";
                    const string second = "DCSSAMPLE\nDACJOHN\nDBB01011980\r";
                    using (var swipe = new FileStream(device, FileMode.Open, FileAccess.Write))
                    {
                        swipe.Write(Encoding.ASCII.GetBytes(first), 0, first.Length);
                        swipe.Flush();
                        Thread.Sleep(60);
                        swipe.Write(Encoding.ASCII.GetBytes(second), 0, second.Length);
                        swipe.Flush();
                    }
                    for (int i = 0; i < 60 && messages.Count == 0; i++)
                        Thread.Sleep(50);
                    Thread.Sleep(500);

                    lock (messages)
                        Assert.Equal(new object[] { first + second }, messages);
                }
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
            }
        }

        [Fact]
        public void PortThatNoDriverCanOpenIsReportedAndThrown()
        {
            string port = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"));
            const string caption = "Error CommStudioSerialReader!";
            bool shown = false;
            var closer = new Thread(() =>
            {
                for (int i = 0; i < 200 && !shown; i++)
                {
                    Thread.Sleep(50);
                    try
                    {
                        foreach (Form form in Application.OpenForms)
                            if (form.Text == caption)
                            {
                                shown = true;
                                form.BeginInvoke(new Action(form.Close));
                            }
                    }
                    catch (InvalidOperationException)
                    {
                        // The list changed while it was read: look again.
                    }
                }
            }) { IsBackground = true };
            closer.Start();

            Assert.ThrowsAny<Exception>(() => new ReliableSerialReader(port, SerialPortSettings.CreateDefault()));
            Assert.True(shown, "the failure was not shown");
        }
    }
}
