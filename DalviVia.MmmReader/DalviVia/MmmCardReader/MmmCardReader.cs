/*
 * Connects to the MMM swipe reader and raises loaded events for what it reads. The constructor
 * registers an error handler, starts logging, loads the swipe settings and initialises the swipe
 * module with data and event callbacks. Each step runs only while the previous one returned Ok.
 * ProcessData turns a codeline into a validated MmmPageReaderResult and magnetic stripe tracks
 * into one raw string, and passes both to FireLoaded. ProcessError marks the reader unavailable on
 * a COM port error.
 */
using System;
using Shared;
using SELVARIA.Shared;
using DalviVia.Configuration;
using MMM.Readers.Modules;
using DalviVia;
using MMM.Readers;
using DalviVia.MmmReader;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.MmmCardReader
{
    /// <summary>
    /// MMM Card Reader
    /// </summary>
    public class MmmCardReader : Shared.CardReader
    {
        #region Properties

        public override string ID
        {
            // Empty until construction succeeds; after that it is the COM port name built from the
            // swipe settings.
            get { return portName; }
        }

        public override bool IsAvailable
        {
            get { return isAvailable; }
        }

        public override bool Enabled
        {
            get;
            set;
        }

        #endregion Properties

        #region Init

        public override void Dispose()
        {
            // Shuts down the swipe module before the SDK logging that the constructor started.
            Swipe.Shutdown();
            Reader.ShutdownLogging();
        }

        string getPersonalNumber(string rawPersonalNumber)
        {
            if (rawPersonalNumber.Length < 42) return String.Empty;

            var result = rawPersonalNumber.Substring(29, 14);
            int len = result.Length;
            int k = 0;
            for (int i = 0; i < len; i++)
            {
                if (result[i] == '<')
                {
                    k = i;
                    break;
                }
            }
            return result.Substring(0,k);

        }

        #endregion Init

        #region Variables

        private string portName;

        private bool isAvailable;

        #endregion Variables

        #region Constructor

        public MmmCardReader()
        {
            portName = string.Empty;
            isAvailable = false;
            ErrorCode code = ErrorCode.Ok;
            Reader.SetErrorHandler(new ErrorDelegate(ProcessError), IntPtr.Zero);
            code = Reader.InitialiseLogging(false, 3, -1, "SwipeReader.Net.log");
            Swipe.SwipeSettings settings = new Swipe.SwipeSettings();
            // Once any step fails, the later steps are skipped, and isAvailable stays false with
            // an empty port name.
            if (code == ErrorCode.Ok)
                code = Reader.LoadSwipeSettings(ref settings);
            if (code == ErrorCode.Ok)
                code = Swipe.Initialise(settings, new Swipe.DataDelegate(ProcessData), new MMM.Readers.FullPage.EventDelegate(ProcessEvent));
            if (code == ErrorCode.Ok)
            {
                isAvailable = true;
                // For example, a PortNumber of 3 gives the ID "COM3".
                portName = "COM" + settings.Connection.PortNumber;
            }
        }

        private void ProcessError(ErrorCode ErrorCode, string ErrorMessage)
        {
            // Only a COM port error changes state; every other code is ignored.
            if (ErrorCode == ErrorCode.Comport)
                isAvailable = false;
        }

        #region Postprocessing
        private void ProcessData(Swipe.SwipeItem DataItem, object Data)
        {
            if (Data is CodelineData)
            {
                CodelineData code = (CodelineData)Data;
                string personalNumber = AdditionalMmm.getPersonalNumber(code.Line2);
                CodelineDataExtension ext = new CodelineDataExtension(code, personalNumber);
                // A codeline that fails MrzValidation.CheckMrz is dropped without raising any
                // event.
                if(MrzValidation.CheckMrz(ext))
                this.FireLoaded(new MmmPageReaderResult(ext));
            }

            if (Data is Swipe.MsrData)
            {
                Swipe.MsrData msr = (Swipe.MsrData)Data;
                // For tracks "A", "B" and "C" this builds "%A?;B?%C".
                string raw = "%" + msr.Track1 + "?;" + msr.Track2 + "?%" + msr.Track3;
                this.FireLoaded(raw);
            }
        }

        private void ProcessEvent(MMM.Readers.FullPage.EventCode EventCode)
        {

        }

        #endregion Postprocessing

        #endregion Constructor

    }
}
