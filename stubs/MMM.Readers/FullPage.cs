// Stand-in for the 3M full-page reader API (MMM.Readers.FullPage): one reader, the document
// folder (see DocumentFolder). Each new document is replayed as the SDK reports a page:
// EventCode.Connect, one DataDelegate call per image (System.Drawing.Bitmap), the PDF417 text
// (string, only while the "PDF417" plugin is enabled) and the codeline (CodelineData), then
// EventCode.Scan.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace MMM.Readers.FullPage
{
    public enum EventCode
    {
        Connect,
        RelNocheck,
        Scan
    }

    public enum DataType
    {
        ImageIrFront,
        ImageIrRear,
        ImageUVFront,
        ImageUVRear,
        ImageLightFront,
        ImageLightRear,
        ImageBarcode,
        MrzData
    }

    public delegate void DataDelegate(DataType type, object data);

    public delegate void EventDelegate(EventCode code);

    public static class Reader
    {
        private static readonly object sync = new object();
        private static readonly HashSet<string> plugins = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static string selected;
        private static DocumentFolder device;
        private static DataDelegate onData;
        private static EventDelegate onEvent;

        public static ErrorCode EnableLogging(bool enabled, int level, int maxSize, string file)
        {
            return ErrorCode.Ok;
        }

        public static ErrorCode GetConnectedScanners(ref string[] scanners)
        {
            scanners = DocumentFolder.Connected();
            return ErrorCode.Ok;
        }

        public static ErrorCode GetErrorMessage(ErrorCode code, ref string message)
        {
            switch (code)
            {
                case ErrorCode.Ok: message = "No error."; break;
                case ErrorCode.ScannerNotFound: message = "No reader folder is set or it does not exist."; break;
                default: message = "Reader error " + code + "."; break;
            }
            return ErrorCode.Ok;
        }

        public static ErrorCode SelectScanner(string name)
        {
            if (!DocumentFolder.Connected().Contains(name))
                return ErrorCode.ScannerNotFound;
            selected = name;
            return ErrorCode.Ok;
        }

        /// <summary>
        /// Starts the reader: RelNocheck is reported at once, then the documents as they arrive.
        /// </summary>
        public static ErrorCode Initialise(DataDelegate data, EventDelegate events, ErrorDelegate errors, object reserved, bool threaded, bool autoDetect)
        {
            Shutdown();
            var folder = DocumentFolder.Configured;
            if (selected == null || !DocumentFolder.Connected().Contains(selected))
                return ErrorCode.ScannerNotFound;
            onData = data;
            onEvent = events;
            events(EventCode.RelNocheck);
            device = new DocumentFolder(folder, Replay, () =>
            {
                device = null;
                errors?.Invoke(ErrorCode.ScannerNotFound, "The reader is gone.");
            });
            return ErrorCode.Ok;
        }

        public static bool IsInitialised()
        {
            return device != null;
        }

        public static ErrorCode Shutdown()
        {
            device?.Stop();
            device = null;
            return ErrorCode.Ok;
        }

        public static ErrorCode IsPluginEnabled(string name, ref bool enabled)
        {
            lock (sync)
                enabled = plugins.Contains(name);
            return ErrorCode.Ok;
        }

        public static ErrorCode EnablePlugin(string name, bool enable)
        {
            lock (sync)
            {
                if (enable) plugins.Add(name); else plugins.Remove(name);
            }
            return ErrorCode.Ok;
        }

        private static void Replay(string doc)
        {
            onEvent(EventCode.Connect);
            foreach (DataType type in Enum.GetValues(typeof(DataType)))
            {
                // Each file of a kind is one capture, so two files are a repeated capture.
                foreach (var image in Directory.GetFiles(doc, type + ".*").Where(f => !f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Bitmap bitmap;
                    try
                    {
                        using (var file = Image.FromFile(image))
                            bitmap = new Bitmap(file);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    using (bitmap)
                        onData(type, bitmap);
                }
            }
            var barcode = DocumentFolder.Text(doc, DataType.ImageBarcode.ToString());
            bool pdf417 = false;
            IsPluginEnabled("PDF417", ref pdf417);
            if (!string.IsNullOrEmpty(barcode) && pdf417)
                onData(DataType.ImageBarcode, barcode);
            var mrz = DocumentFolder.Lines(doc, DataType.MrzData.ToString());
            var codeline = mrz == null ? null : Codeline.Read(mrz);
            if (codeline != null)
                onData(DataType.MrzData, codeline.Value);
            onEvent(EventCode.Scan);
        }
    }
}
