// Stand-in for the 3M reader hardware (MMM.Readers): the "device" is a folder named by the
// MMM_READERS_FOLDER environment variable or the "MMM.Readers.Folder" application setting. Each
// sub-folder that appears in it after start is one document laid on the reader. Its files are
// named after the data they hold: MrzData.txt (MRZ lines), ImageBarcode.txt (the PDF417 text),
// MsrData.txt (three magnetic track lines) and images named after a DataType member
// (ImageLightFront.jpg, ImageIrFront.png, ...).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;

namespace MMM.Readers
{
    internal sealed class DocumentFolder
    {
        private readonly string path;
        private readonly Action<string> onDocument;
        private readonly Action onLost;
        private readonly HashSet<string> seen;
        private readonly Thread thread;
        private volatile bool running = true;

        public static string Configured
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("MMM_READERS_FOLDER");
                if (string.IsNullOrEmpty(folder))
                    folder = ConfigurationManager.AppSettings["MMM.Readers.Folder"];
                return string.IsNullOrEmpty(folder) ? null : Path.GetFullPath(folder);
            }
        }

        /// <summary>The reader's name is the folder's own name; none while the folder is missing.</summary>
        public static string[] Connected()
        {
            var folder = Configured;
            return folder != null && Directory.Exists(folder) ? new[] { Path.GetFileName(folder) } : new string[0];
        }

        /// <summary>
        /// Watches the folder on its own thread. Documents present at start count as already read;
        /// a new one is handed on once its files have been still for half a second.
        /// </summary>
        public DocumentFolder(string path, Action<string> onDocument, Action onLost)
        {
            this.path = path;
            this.onDocument = onDocument;
            this.onLost = onLost;
            seen = new HashSet<string>(Directory.GetDirectories(path));
            thread = new Thread(Watch) { IsBackground = true, Name = "MMM.Readers device" };
            thread.Start();
        }

        /// <summary>Lets the document being handed on finish first, as a shutdown of the reader does.</summary>
        public void Stop()
        {
            running = false;
            if (Thread.CurrentThread != thread)
                thread.Join(10000);
        }

        private void Watch()
        {
            while (running)
            {
                Thread.Sleep(200);
                if (!Directory.Exists(path))
                {
                    running = false;
                    onLost();
                    return;
                }
                foreach (var doc in Directory.GetDirectories(path).OrderBy(d => d, StringComparer.Ordinal))
                {
                    if (!running || seen.Contains(doc))
                        continue;
                    var files = Directory.GetFiles(doc);
                    if (files.Length == 0 || files.Any(f => File.GetLastWriteTimeUtc(f) > DateTime.UtcNow.AddMilliseconds(-500)))
                        continue;
                    seen.Add(doc);
                    onDocument(doc);
                }
            }
        }

        /// <summary>The text of the document's file with that base name, or null.</summary>
        public static string Text(string doc, string name)
        {
            var file = Path.Combine(doc, name + ".txt");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public static string[] Lines(string doc, string name)
        {
            return Text(doc, name)?.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }
    }
}
