// Stand-in for DeviceHost.exe, the host program of the eSeek M280 image scanner (a device). It connects to the
// program's pipe "idscannet-wf-pipe" and, for each image file that appears in the folder named by the environment
// variable DEVICEHOST_FOLDER, sends the file as base64 text, or "CapturingFailed" when the file cannot be read as an
// image. Messages are framed as the pipe server reads them: a 4-byte length, then the UTF-8 text.
// Exit codes: 0 when no folder is set (no device), 1 on a fatal error (pipe not reached or broken).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace DeviceHost
{
    internal static class Program
    {
        private const string PipeName = "idscannet-wf-pipe";
        private const string FolderVariable = "DEVICEHOST_FOLDER";

        private static int Main()
        {
            var folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                Console.Error.WriteLine(FolderVariable + " is not set: no device.");
                return 0;
            }

            try
            {
                Directory.CreateDirectory(folder);
                var present = Directory.GetFiles(folder);
                using (var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
                {
                    pipe.Connect(10000);
                    Console.WriteLine("Connected to " + PipeName + ", watching " + folder);
                    Watch(folder, present, pipe);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        // Files present at start are taken as captured before; a new file is sent once its size stops changing.
        private static void Watch(string folder, string[] present, Stream pipe)
        {
            var sent = new HashSet<string>(present);
            var sizes = new Dictionary<string, long>();
            while (true)
            {
                Thread.Sleep(300);
                foreach (var file in Directory.GetFiles(folder))
                {
                    if (sent.Contains(file))
                    {
                        continue;
                    }
                    var size = new FileInfo(file).Length;
                    if (!sizes.TryGetValue(file, out var last) || last != size)
                    {
                        sizes[file] = size;
                        continue;
                    }
                    sent.Add(file);
                    var message = Capture(file);
                    Console.WriteLine((message == "CapturingFailed" ? "Capturing failed: " : "Captured: ") + file);
                    var bytes = Encoding.UTF8.GetBytes(message);
                    pipe.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                    pipe.Write(bytes, 0, bytes.Length);
                    pipe.Flush();
                }
            }
        }

        private static string Capture(string file)
        {
            try
            {
                var bytes = File.ReadAllBytes(file);
                using (var stream = new MemoryStream(bytes))
                using (Image.FromStream(stream))
                {
                }
                return Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                return "CapturingFailed";
            }
        }
    }
}
