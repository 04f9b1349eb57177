// Stand-in for the 3M module API with the swipe reader (MMM.Readers.Modules): the swipe reader is
// the document folder (see DocumentFolder). Each new document's MrzData.txt goes to the data
// delegate as CodelineData and its MsrData.txt (three track lines, no sentinels) as MsrData.
using System;

namespace MMM.Readers.Modules
{
    public static class Reader
    {
        internal static ErrorDelegate Errors;

        public static ErrorCode SetErrorHandler(ErrorDelegate handler, IntPtr context)
        {
            Errors = handler;
            return ErrorCode.Ok;
        }

        public static ErrorCode InitialiseLogging(bool enabled, int level, int maxSize, string file)
        {
            return ErrorCode.Ok;
        }

        public static ErrorCode ShutdownLogging()
        {
            return ErrorCode.Ok;
        }

        /// <summary>The folder stands for a swipe reader on the first serial port.</summary>
        public static ErrorCode LoadSwipeSettings(ref Swipe.SwipeSettings settings)
        {
            settings = settings ?? new Swipe.SwipeSettings();
            settings.Connection.PortNumber = 1;
            return ErrorCode.Ok;
        }
    }

    public static class Swipe
    {
        public enum SwipeItem
        {
            CodelineData,
            MsrData
        }

        public struct SwipeConnection
        {
            public int PortNumber;
        }

        public class SwipeSettings
        {
            public SwipeConnection Connection;
        }

        public class MsrData
        {
            public string Track1;
            public string Track2;
            public string Track3;
        }

        public delegate void DataDelegate(SwipeItem item, object data);

        private static DocumentFolder device;

        /// <summary>Comport when the reader folder is missing, as when the port cannot be opened.</summary>
        public static ErrorCode Initialise(SwipeSettings settings, DataDelegate data, FullPage.EventDelegate events)
        {
            Shutdown();
            var folder = DocumentFolder.Configured;
            if (folder == null || !System.IO.Directory.Exists(folder))
            {
                Reader.Errors?.Invoke(ErrorCode.Comport, "Cannot open COM" + settings.Connection.PortNumber + ".");
                return ErrorCode.Comport;
            }
            device = new DocumentFolder(folder, doc =>
            {
                var mrz = DocumentFolder.Lines(doc, "MrzData");
                var codeline = mrz == null ? null : Codeline.Read(mrz);
                if (codeline != null)
                    data(SwipeItem.CodelineData, codeline.Value);
                var tracks = DocumentFolder.Lines(doc, SwipeItem.MsrData.ToString());
                if (tracks != null)
                    data(SwipeItem.MsrData, new MsrData { Track1 = Track(tracks, 0), Track2 = Track(tracks, 1), Track3 = Track(tracks, 2) });
            }, () => Reader.Errors?.Invoke(ErrorCode.Comport, "The swipe reader is gone."));
            return ErrorCode.Ok;
        }

        public static ErrorCode Shutdown()
        {
            device?.Stop();
            device = null;
            return ErrorCode.Ok;
        }

        private static string Track(string[] lines, int i)
        {
            return i < lines.Length ? lines[i] : string.Empty;
        }
    }
}
