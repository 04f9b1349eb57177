using DalviVia.RegulaModule.Properties;
using ImageProcessing;
using DalviVia.PageReader;
using SELVARIA.Shared.ErrorHandler;
using System;
using System.Collections.Generic;

namespace DalviVia.RegulaModule
{
    public partial class RegulaCardReader
    {
        /// <summary>
        /// The reader server, found by name at run time as COM finds the READERDEMO server by its
        /// ProgID; the assembly is looked up next to the program.
        /// </summary>
        public static readonly string ServerTypeName = "READERDEMO.RegulaReaderClass, READERDEMO";

        /// <summary>
        /// Creates the reader server and the scan processor and joins the server's events. The
        /// reader is enabled only when the device reports itself ready; otherwise it is disabled
        /// and no longer the chosen page reader.
        /// </summary>
        private void Initialize()
        {
            _scanProcessor = new ScanProcessor(Readers.Scanner, FireLoaded);
            OcrImages = new Dictionary<ImagesType, byte[]>();

            try
            {
                m_RegulaReader = (READERDEMO.RegulaReader)Activator.CreateInstance(Type.GetType(ServerTypeName, true));
            }
            catch (Exception ex)
            {
                // A server that cannot be created is not installed; one left running by this
                // failed start is ended on Dispose.
                ErrorHelper.Instance.ProcessException(ex);
                MustKillRegula = true;
                ImageSaver.ShowNotification(Resources.OcrIsntInstalled, ReaderName);
                HandleInitializeFailure();
                return;
            }

            m_RegulaReader.OnProcessingStarted += rr_OnProcessingStarted;
            m_RegulaReader.OnProcessingFinished += rr_OnProcessingFinished;
            m_RegulaReader.OnNotificationOptical += rr_OnNotificationOptical;

            m_RegulaReader.ShowTrayIcon = false;
            m_RegulaReader.AutoConnect = true;
            m_RegulaReader.Connect();

            // Without a ready device the server still processes images handed in (IOcrModule).
            IsRealReader = m_RegulaReader.IsDeviceReady;
            Enabled = IsRealReader;

            if (!Enabled)
            {
                ImageSaver.ShowNotification(Resources.OcrIsntReady, ReaderName);
                HandleInitializeFailure();
            }
        }

        public override void Dispose()
        {
            if (m_RegulaReader != null)
            {
                m_RegulaReader.OnProcessingStarted -= rr_OnProcessingStarted;
                m_RegulaReader.OnProcessingFinished -= rr_OnProcessingFinished;
                m_RegulaReader.OnNotificationOptical -= rr_OnNotificationOptical;
                m_RegulaReader.Disconnect();
                m_RegulaReader = null;
            }

            _scanProcessor?.Dispose();

            if (MustKillRegula && KillRegula())
                MustKillRegula = false;
        }
    }
}
