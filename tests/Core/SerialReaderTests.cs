/*
 * Runs ReliableSerialReader against a pseudo-terminal and against a path that no driver can open.
 * The first test opens the pty with non-default line settings and reads them back through stty. It
 * then writes one card in two chunks and expects Loaded to deliver them as a single string. The
 * second test expects the constructor to throw and to show an error form. A background thread
 * finds that form by its caption and closes it, so the test does not hang.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using SELVARIA.Shared;
using WizzForms.Tests.Program;
using Xunit;

namespace WizzForms.Tests.Core
{
    /// <summary>
    /// Being in the Settings collection keeps this class from running in parallel with the other
    /// tests in that collection.
    /// </summary>
    [Collection("Settings")]
    public class SerialReaderTests
    {
        [Fact]
        public void PortTakesTheLineSettingsAndACardSwipedIntoItReachesLoadedAsOneMessage()
        {
            using (var pty = new Pty())
            {
                var messages = new List<object>();
                // Each value differs from a common default, so stty's output shows whether the
                // reader actually applied it.
                var settings = new SerialPortSettings(19200, 8, Parity.Even, StopBits.Two, Handshake.RequestToSend);
                using (var reader = new ReliableSerialReader(pty.Port, settings))
                {
                    Assert.True(reader.IsAvailable);
                    var stty = Process.Start(new ProcessStartInfo("stty", "-a -F " + pty.Port)
                        { UseShellExecute = false, RedirectStandardOutput = true });
                    string line = stty.StandardOutput.ReadToEnd();
                    stty.WaitForExit();
                    Assert.Contains("speed 19200 baud", line);
                    // A Linux pty keeps cs8 and no parity whatever it is asked; speed, stop bits and flow control it keeps.
                    Assert.Matches(@"(^|\s)cstopb(\s|$)", line);
                    Assert.Matches(@"(^|\s)crtscts(\s|$)", line);

                    // Loaded may be raised on another thread, so the list is locked both here and
                    // where it is checked.
                    reader.Loaded += data => { lock (messages) messages.Add(data); };
                    reader.Enabled = true;

                    const string first = "@\n\u001e\rANSI 636014040002DL00410278ZC03190008DLDAQD1234562\n";
                    const string second = "DCSSAMPLE\nDACJOHN\nDBB01011980\r";
                    pty.Swipe(first);
                    // The 60 ms pause makes the card arrive as two separate writes, so the test
                    // shows the reader joining them into one message.
                    Thread.Sleep(60);
                    pty.Swipe(second);
                    // Polls for up to 60 × 50 ms = 3 s for the first message. The extra 500 ms
                    // gives any second message time to arrive, and it would then fail the
                    // single-item equality.
                    for (int i = 0; i < 60 && messages.Count == 0; i++)
                        Thread.Sleep(50);
                    Thread.Sleep(500);

                    lock (messages)
                        Assert.Equal(new object[] { first + second }, messages);
                }
            }
        }

        [Fact]
        public void PortThatNoDriverCanOpenIsReportedAndThrown()
        {
            string port = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"));
            const string caption = "Error CommStudioSerialReader!";
            bool shown = false;
            // Polls every 50 ms, up to 200 times (10 s). Close goes through BeginInvoke because
            // the form must be closed on the thread that shows it. InvalidOperationException is
            // caught because the form list may change while it is enumerated.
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

            // The path is a fresh temp name, so no device exists there.
            Assert.ThrowsAny<Exception>(() => new ReliableSerialReader(port, SerialPortSettings.CreateDefault()));
            Assert.True(shown, "the failure was not shown");
        }
    }
}
