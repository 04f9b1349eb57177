/*
 * Drives the device hub both end to end and with hand-made pipe messages. The handler type is
 * internal, so NewHandler builds it through reflection around an InterprocessCommunicationService
 * and a data callback. The first test starts the real device host and writes a generated PDF417
 * image into the folder it watches. It then waits for CardIssuingService to raise CardCreated. The
 * other two tests send one framed message through the pipe and expect either a warning form or a
 * traced FormatException, with nothing passed to the callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalviVia.Services;
using SELVARIA.Parsers;
using SELVARIA.Shared;
using Xunit;
using ZXing;
using ZXing.Common;

namespace WizzForms.Tests.Eseek
{
    /// <summary>
    /// The eSeek M280 through the device hub: pipe messages from the device host go through DeviceWorkerHandler to the
    /// program's CardIssuingService. All tests use the one fixed pipe name, so they run one after another, and a card
    /// writes the settings, hence the Settings collection.
    /// </summary>
    [Collection("Settings")]
    public class DeviceHubTests
    {
        /// <summary>
        /// The barcode payload. The created card is expected to carry this exact text as Item1, and
        /// the fields asserted below are parsed from it.
        /// </summary>
        private const string Licence = "@\n\u001e\rANSI 636014080102DL00410278ZC03190024DLDAQD1234562\nDCSPUBLIC\nDDEN\nDACJOHN\nDDFN\nDADQUINCY\nDDGN\n" +
            "DCAC\nDCBNONE\nDCDNONE\nDBD08292015\nDBB01311970\nDBA01312025\nDBC1\nDAU069 in\nDAYBRO\nDAG789 E OAK ST\nDAIANYTOWN\nDAJCA\n" +
            "DAK902230000  \nDCF83D9BN217QO983B1\nDCGUSA\nDAW180\nDAZBRO\nDCK12345678900000000000\nDDB08292012\nDDK1\r";

        [Fact]
        public void ImageDroppedForTheDeviceHostBecomesACard()
        {
            var folder = Path.Combine(Path.GetTempPath(), "m280-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The variable points the device host at the temp folder that the test writes the
            // image into.
            Environment.SetEnvironmentVariable("DEVICEHOST_FOLDER", folder);
            // DeviceHost.exe is started by its relative name, as from the program's folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // CardCreated can be raised on another thread, so a blocking collection hands the
            // result to the test with a timeout.
            var created = new BlockingCollection<Tuple<string, Card>>();
            var service = new CardIssuingService();
            service.CardCreated += (sender, e) => created.Add(e.Data);
            var ipc = new InterprocessCommunicationService();
            var connected = new ManualResetEventSlim();
            ipc.ClientConnected += (sender, e) => connected.Set();
            ipc.Start();
            var handler = NewHandler(ipc, service.Process);
            try
            {
                // Start is called through reflection because the handler's type is not visible at
                // compile time.
                handler.GetType().GetMethod("Start").Invoke(handler, null);
                Assert.True(connected.Wait(60000), "the device host did not connect");
                // 600 × 300 pixels with a margin of 10 encodes the licence text as a PDF417
                // symbol.
                var writer = new BarcodeWriter { Format = BarcodeFormat.PDF_417, Options = new EncodingOptions { Width = 600, Height = 300, Margin = 10 } };
                using (var image = writer.Write(Licence))
                {
                    image.Save(Path.Combine(folder, "capture1.png"), ImageFormat.Png);
                }

                // Allows up to 60 s for the host to pick up the file, decode it and send the
                // result back.
                Assert.True(created.TryTake(out var result, 60000), "no card was created");
                Assert.Equal(Licence, result.Item1);
                Assert.Equal("D1234562", result.Item2.Number);
                Assert.Equal("JOHN", result.Item2.FirstName);
                Assert.Equal("PUBLIC", result.Item2.LastName);
                Assert.Equal(new DateTime(1970, 1, 31), result.Item2.Birthdate);
                Assert.Equal(TypeScan.pdf417, result.Item2.DataType);
            }
            finally
            {
                ((IDisposable)handler).Dispose();
                ipc.Dispose();
                // The folder is deleted only after the handler and ipc are disposed, since the
                // device host was watching it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CapturingFailedShowsTheWarning()
        {
            var loaded = new List<object>();
            var ipc = new InterprocessCommunicationService();
            ipc.Start();
            NewHandler(ipc, loaded.Add);
            try
            {
                // This message is expected to raise a notice form rather than deliver data.
                SendThroughPipe("CapturingFailed");
                Form notice = null;
                // Polls every 100 ms, up to 100 times (10 s), for the form with the notice
                // caption.
                for (var i = 0; i < 100 && notice == null; i++)
                {
                    Thread.Sleep(100);
                    notice = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "M280 Reader");
                }

                Assert.NotNull(notice);
                Assert.Contains(notice.Controls.Cast<Control>(), c => c.Text == "Failed to capture image. Please try again.");
                // A capture failure must not reach the data callback.
                Assert.Empty(loaded);
            }
            finally
            {
                ipc.Dispose();
            }
        }

        [Fact]
        public void AMessageThatIsNoBase64GoesToTheErrorHelper()
        {
            var loaded = new List<object>();
            var errors = new TraceLines();
            // The failure is expected to appear as a trace line carrying [Error] and the exception
            // name, so trace output is collected here.
            Trace.Listeners.Add(errors);
            var ipc = new InterprocessCommunicationService();
            ipc.Start();
            NewHandler(ipc, loaded.Add);
            try
            {
                SendThroughPipe("not an image!");
                Assert.True(errors.Wait(line => line.Contains("[Error]") && line.Contains("FormatException"), 10000), "no error was reported");
                Assert.Empty(loaded);
            }
            finally
            {
                // Removed in finally so the listener does not stay in the global Trace list for
                // later tests.
                Trace.Listeners.Remove(errors);
                ipc.Dispose();
            }
        }

        // DeviceWorkerHandler is internal to the program.
        private static object NewHandler(InterprocessCommunicationService ipc, Action<object> dataLoaded)
        {
            // Passing true makes a missing type throw here instead of returning null.
            var type = typeof(InterprocessCommunicationService).Assembly.GetType("DalviVia.Services.DeviceHub.DeviceWorkerHandler", true);
            // The NonPublic flag reaches a constructor that takes the service and the callback
            // even if that constructor is not public.
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { ipc, dataLoaded }, null);
        }

        // Sends one message as the device host does: a 4-byte length, then the UTF-8 text.
        private static void SendThroughPipe(string message)
        {
            using (var pipe = new NamedPipeClientStream(".", "idscannet-wf-pipe", PipeDirection.InOut))
            {
                pipe.Connect(10000);
                var bytes = Encoding.UTF8.GetBytes(message);
                // BitConverter writes the length as four bytes in the machine's byte order. For
                // example, "not an image!" gives 13, which is 0D 00 00 00 on a little-endian
                // machine.
                pipe.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                pipe.Write(bytes, 0, bytes.Length);
                pipe.Flush();
                // The client end stays open for 500 ms so the server can read the message before
                // the pipe closes.
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Puts every trace write into a blocking queue so a test can wait for a matching line.
        /// </summary>
        private class TraceLines : TraceListener
        {
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

            public override void Write(string message) => _lines.Add(message);

            public override void WriteLine(string message) => _lines.Add(message);

            public bool Wait(Func<string, bool> match, int milliseconds)
            {
                var end = DateTime.Now.AddMilliseconds(milliseconds);
                // Each pass waits only for the time left until end, clamped at zero. Lines that do
                // not match are consumed. The method returns false once no line arrives before the
                // deadline.
                while (_lines.TryTake(out var line, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                {
                    if (match(line))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
