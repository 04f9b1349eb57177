// Stand-in for the READERDEMO document reader server (a device; a COM out-of-process server on
// Windows). A managed RegulaReader that RegulaCardReader finds by name. It replays documents: the
// folder named by the READERDEMO_FOLDER environment variable is the reader's glass, and each
// folder moved into it after Connect is one document laid on the reader. A document folder holds
// *.xml (lexical-analysis results, one per file, in name order), mrz.txt (MRZ lines), barcode*
// (one barcode module's data per file) and white.*, ir.*, uv.* (images by light). Images handed in
// through AppendImage are recognised as the document whose image they equal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace READERDEMO
{
    public class RegulaReaderClass : RegulaReader
    {
        public const string DocumentsVariable = "READERDEMO_FOLDER";

        static readonly Dictionary<int, string> LightFiles = new Dictionary<int, string>
        {
            { (int)eRPRM_Lights.RPRM_Light_White_Full, "white" },
            { (int)eRPRM_Lights.RPRM_Light_IR_Full, "ir" },
            { (int)eRPRM_Lights.RPRM_Light_UV, "uv" },
        };

        readonly object sync = new object();
        readonly Dictionary<int, byte[]> appended = new Dictionary<int, byte[]>();
        List<string> lexical = new List<string>();
        List<byte[]> barcodes = new List<byte[]>();
        Dictionary<int, byte[]> images = new Dictionary<int, byte[]>();
        object mrz = DBNull.Value;
        string glass;
        Thread watcher;

        public event IRegulaReaderEvents_OnProcessingStartedEventHandler OnProcessingStarted;
        public event IRegulaReaderEvents_OnProcessingFinishedEventHandler OnProcessingFinished;
        public event IRegulaReaderEvents_OnNotificationOpticalEventHandler OnNotificationOptical;

        /// <summary>
        /// AutoConnect, ShowTrayIcon and VideoMode are only stored and nothing in this stub reads
        /// them, so setting AutoConnect does not connect; the reader server connects to the device
        /// by itself when AutoConnect is set.
        /// </summary>
        public bool AutoConnect { get; set; }
        public bool ShowTrayIcon { get; set; }
        public int VideoMode { get; set; }
        public int ProcessResultCode { get; private set; }
        public bool IsDeviceReady => glass != null;
        public bool CanScan => IsDeviceReady;

        public void Connect()
        {
            string folder = Environment.GetEnvironmentVariable(DocumentsVariable);
            if (watcher != null || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            glass = folder;
            var known = new HashSet<string>(Directory.GetDirectories(folder));
            watcher = new Thread(() => Watch(folder, known)) { IsBackground = true, Name = "READERDEMO" };
            watcher.Start();
        }

        public void Disconnect()
        {
            glass = null;
            watcher = null;
        }

        // A new folder is read on the poll after the one that saw it, so a copy has time to end.
        void Watch(string folder, HashSet<string> known)
        {
            var seen = new List<string>();
            while (glass == folder)
            {
                foreach (string doc in seen)
                    Process(doc, true);
                seen = Directory.Exists(folder) ? Directory.GetDirectories(folder).Where(known.Add).OrderBy(d => d).ToList() : new List<string>();
                Thread.Sleep(250);
            }
        }

        void Process(string doc, bool withImages)
        {
            lock (sync)
            {
                OnProcessingStarted?.Invoke();
                OnNotificationOptical?.Invoke(4, 0);
                Load(doc, withImages);
                OnNotificationOptical?.Invoke(2, 1);
                OnProcessingFinished?.Invoke();
            }
        }

        void Load(string doc, bool withImages)
        {
            var files = doc == null ? new string[0] : Directory.GetFiles(doc).OrderBy(f => f).ToArray();
            Func<string, string> name = f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant();
            lexical = files.Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).Select(File.ReadAllText).ToList();
            barcodes = files.Where(f => name(f).StartsWith("barcode")).Select(File.ReadAllBytes).ToList();
            string mrzFile = files.FirstOrDefault(f => Path.GetFileName(f).ToLowerInvariant() == "mrz.txt");
            mrz = mrzFile == null ? (object)DBNull.Value : File.ReadAllText(mrzFile).Trim();
            if (withImages)
                images = LightFiles.Where(l => files.Any(f => name(f) == l.Value))
                    .ToDictionary(l => l.Key, l => File.ReadAllBytes(files.First(f => name(f) == l.Value)));
            ProcessResultCode = (int)(lexical.Count + barcodes.Count == 0 ? eRPRM_ErrorCodes.RPRM_Error_CantRecognizeDocumentType : eRPRM_ErrorCodes.RPRM_Error_NoError);
        }

        public int IsReaderResultTypeAvailable(int AType)
        {
            switch ((eRPRM_ResultType)AType)
            {
                case eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze: return lexical.Count;
                case eRPRM_ResultType.RPRM_ResultType_BarCodes: return barcodes.Count;
                case eRPRM_ResultType.RPRM_ResultType_RawImage: return images.Count;
                default: return 0;
            }
        }

        public object CheckReaderResultXML(int AType, int AIdx, int AOutput = 0)
        {
            if (AType != (int)eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze || AIdx < 0 || AIdx >= lexical.Count)
                return DBNull.Value;
            return lexical[AIdx];
        }

        public object GetMRZLines() => mrz;

        public int GetBarcodeModuleCount() => barcodes.Count;

        public object GetBarcodeModuleDataByIdx(int AIdx) => AIdx >= 0 && AIdx < barcodes.Count ? barcodes[AIdx] : (object)DBNull.Value;

        public object GetReaderFileImageByLightIndex(int ALight)
        {
            byte[] image;
            return images.TryGetValue(ALight, out image) ? image : null;
        }

        public void ClearResults()
        {
            lock (sync)
            {
                Load(null, true);
                appended.Clear();
            }
        }

        public int AppendImage(object AImage, object AFormat, int ALightType, int APageIndex)
        {
            var image = AImage as byte[];
            if (image == null || image.Length == 0)
                return (int)eRPRM_ErrorCodes.RPRM_Error_BadInputImage;
            lock (sync)
                appended[ALightType] = image;
            return (int)eRPRM_ErrorCodes.RPRM_Error_NoError;
        }

        /// <summary>
        /// Processes the document folder given, or else the images appended since ClearResults.
        /// </summary>
        public int DoProcessImages(object AFolder)
        {
            var folder = AFolder as string;
            if (folder != null)
            {
                Process(folder, true);
                return ProcessResultCode;
            }

            Dictionary<int, byte[]> handedIn;
            lock (sync)
                handedIn = new Dictionary<int, byte[]>(appended);
            if (handedIn.Count == 0)
                return (int)eRPRM_ErrorCodes.RPRM_Error_IncompleteImagesList;

            lock (sync)
                images = handedIn;
            Process(FindDocument(handedIn), false);
            return ProcessResultCode;
        }

        string FindDocument(Dictionary<int, byte[]> handedIn)
        {
            string folder = glass ?? Environment.GetEnvironmentVariable(DocumentsVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            return Directory.GetDirectories(folder).OrderBy(d => d).FirstOrDefault(doc =>
                Directory.GetFiles(doc).Any(f => LightFiles.ContainsValue(Path.GetFileNameWithoutExtension(f).ToLowerInvariant())
                    && handedIn.Values.Any(img => img.SequenceEqual(File.ReadAllBytes(f)))));
        }
    }
}
