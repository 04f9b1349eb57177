/*
 * A CardReader for the QS1000 in blocking mode whose constructor does no work: portName is never
 * assigned here, so ID returns null and IsAvailable stays false.
 */
using Shared;
using MMM.Readers.FullPage;
using MMM.Readers;
using DalviVia.Configuration;
using System.Drawing;
using System.Windows.Forms;
using DalviVia.PageReader;
using ImageProcessing;
using System.Drawing.Imaging;
using DalviVia.MmmReader;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.MmmReader
{
    class MmmReaderQS1000BlokingMode : CardReader
    {
        #region Properties

        public override string ID
        {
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

        #region Variables

        private string portName;

        private bool isAvailable;

        private CodelineData resMRZ;

        private string strPDF417 = string.Empty;

        private Bitmap image;

        /// <summary>
        /// Fetches the settings singleton when the object is created, and creates it if no other
        /// code has done so yet.
        /// </summary>
        private AssemblySettings _cfg = AssemblySettings.Default;

        private bool isMRZ, isPDF417;

        public bool waitAddImage;

        /// <summary>
        /// Variable that сontrols whether the error handler will be 
        /// triggered if the scanner is not found.
        /// </summary>
        private bool ErrorHand = true;

        #endregion Variables

        #region Constructor

        public MmmReaderQS1000BlokingMode()
        {
        }

        #endregion Constructor

        #region Methods

        public override void Dispose()
        {
            // Uses the same static Reader API as MmmPageReader.Dispose, so it shuts down whatever
            // SDK session is open, not one started by this object.
            if (Reader.IsInitialised())
            {
                Reader.Shutdown();
            }
        }

      
        #endregion Methods
    }
}
