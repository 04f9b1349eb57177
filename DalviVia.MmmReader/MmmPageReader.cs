/*
 * Drives a full-page MMM scanner through the SDK's non-blocking callbacks and passes images and
 * MRZ results to a ScanProcessor, which reports finished scans through FireLoaded. The constructor
 * checks the configured scanner, enables logging, selects the scanner and initialises the SDK with
 * DataCallback, EventCallback and ErrorDelegate. DataCallback stores each image as JPEG bytes in
 * ScanImages and routes barcode and MRZ data according to the configured ScanMode. EventCallback
 * clears that buffer on Connect and checks the PDF417 plugin on RelNocheck. On Scan, it copies the
 * buffer into the processor and asks the processor to handle the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DalviVia.Configuration;
using DalviVia.Configuration.WizzForms;
using DalviVia.MmmReader;
using DalviVia.PageReader;
using MMM.Readers;
using MMM.Readers.FullPage;
using ImageProcessing;
using Shared;
using PageReaderAssemblySettings = DalviVia.PageReader.AssemblySettings;

namespace DalviVia.MmmReader
{
    public partial class MmmPageReader : CardReader, IPageReader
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

        public bool WaitAddImage
        {
            get { return _scanProcessor.waitAddImage; }
            set { _scanProcessor.waitAddImage = value; }
        }
        #endregion Properties

        #region Variables

        private string portName;

        private bool isAvailable;

        private AssemblySettings _cfg;
        /// <summary>
        /// Page reader settings shared with other readers; they supply the scanner name and the
        /// ScanMode checked here.
        /// </summary>
        private PageReaderAssemblySettings _pageCfg;

        /// <summary>
        /// List of an images.
        /// <Type of Image, Data of Image>
        /// </summary>
        private List<Tuple<ImagesType, byte[]>> ScanImages;

        /// <summary>
        /// Variable that сontrols whether the error handler will be 
        /// triggered if the scanner is not found.
        /// </summary>
        private bool ErrorHand;

        private bool IsFrontSide;

        private bool IsBackSide;

        /// <summary>
        /// Reset to null on each Connect. AddImagesToBuffer keeps image keys unchanged while this
        /// is null or true and negates them when it is false.
        /// </summary>
        private bool? IsBack;

        #endregion Variables

        #region Constructors

        private readonly ScanProcessor _scanProcessor;

        /// <summary>
        /// Builds the processor without any SDK call: ScanImages is not created, nothing is
        /// selected or initialised, and isAvailable and Enabled keep their false defaults.
        /// </summary>
        public MmmPageReader(bool isVirtualDebug)
        {
            this._cfg = AssemblySettings.Default;
            this._pageCfg = PageReaderAssemblySettings.Default;
            ErrorHand = true;
            this._scanProcessor = new ScanProcessor(Readers.MMM, FireLoaded);
        }

        /// <summary>
        /// Order matters: a configured scanner name other than "None", then logging, then presence
        /// in the connected list, then selection, then initialisation. Any early return leaves
        /// _scanProcessor and ScanImages null. Dispose guards against that with ?., but the other
        /// members expect both to be set.
        /// </summary>
        public MmmPageReader()
        {
            _cfg = AssemblySettings.Default;
            _pageCfg = PageReaderAssemblySettings.Default;
            ErrorHand = true;
            // No configured scanner, or the name "None", disables the reader without showing any
            // message.
            if (string.IsNullOrEmpty(_pageCfg.NamePageReader) || _pageCfg.NamePageReader == "None")
            {
                this.MmmReaderFailed();
                return;
            }
            var code = Reader.EnableLogging(false, 1, -1, "HLNonBlockingExample.Net.log");
            if (code != ErrorCode.Ok)
            {
                this.MmmReaderFailed();
                return;
            }
            {
                // A name missing from the connected list also fails silently, and SelectScanner is
                // never called.
                if (GetAvailablePageReaders().Contains(_pageCfg.NamePageReader))
                {
                    code = Reader.SelectScanner(_pageCfg.NamePageReader);
                }
                else
                {
                    this.MmmReaderFailed();
                    return;
                }
            }
            if (code != ErrorCode.Ok)
            {
                // ErrorOccurred fills {0} with the error code name and {1} with the SDK's message,
                // then marks the reader failed.
                this.ErrorOccurred(code, "The scanner " + _pageCfg.NamePageReader +
                    "' is not connected." + Environment.NewLine +
                    "Error with name {0}  occurred." + Environment.NewLine +
                    "Error message: ' {1}");
                return;
            }
            // Registers DataCallback, EventCallback and ErrorDelegate with the SDK. These
            // callbacks use _scanProcessor and ScanImages, so both are assigned first.
            this._scanProcessor = new ScanProcessor(Readers.MMM, FireLoaded);
            this.ScanImages = new List<Tuple<ImagesType, byte[]>>();
            code = Reader.Initialise(DataCallback, EventCallback, ErrorDelegate, null, true, true);
            if (code == ErrorCode.Ok)
            {
                this.Enabled = true;
            }
            else
            {
                this.ErrorOccurred(code, "The scanner is not initialized." + Environment.NewLine +
                    "Error with name {0}  occurred." + Environment.NewLine +
                    "Error message: ' {1}");
            }

            // For example, if Initialise returns Ok but ErrorDelegate has reported
            // UnableToLoadCameraUserSettings, ErrorHand is false, so both flags and
            // ExternalConfig.EnableMmmReader end up false.
            this.isAvailable = this.Enabled && this.ErrorHand;
            this.Enabled = this.Enabled && this.ErrorHand;
            ExternalConfig.EnableMmmReader = this.Enabled;
        }

        #endregion Constructors

        #region Methods

        public override void Dispose()
        {
            // Shutdown is called only when the SDK reports an initialised session, so disposing
            // after a failed constructor skips it.
            if (Reader.IsInitialised())
            {
                Reader.Shutdown();
            }
            this._scanProcessor?.Dispose();
        }

        public static string[] GetAvailablePageReaders()
        {
            string[] scanners = new string[0];
            var code = Reader.GetConnectedScanners(ref scanners);
            // Any SDK error gives the caller an empty array.
            if (code != ErrorCode.Ok)
            {
                string message = string.Empty;
                Reader.GetErrorMessage(code, ref message);
                return new string[0];
            }
      
            // Because && binds tighter than ||, an empty result and a single empty name both count
            // as no scanners; for example, {""} returns an empty array.
            if (scanners.Length == 0 || scanners.Length == 1 && scanners[0] == string.Empty)
            {
                return new string[0];
            }
            return scanners;
        }

        /// <summary>
        /// Show window in manual mode
        /// </summary>
        public void SetManualImageScan()
        {
            this._scanProcessor.SetManualImageScan();
        }

        public void ShowAddImageWindow()
        {
            this._scanProcessor.ShowWaitNotificationWindow(ScanImageDialogType.Add);
        }

        /// <summary>
        /// Diplays a notification of an error.
        /// </summary>
        private void ErrorOccurred(ErrorCode errorCode, string Message)
        {
            string errorMessage = string.Empty;
            Reader.GetErrorMessage(errorCode, ref errorMessage);
            // MessageBox.Show is modal, so MmmReaderFailed runs only after the user closes the
            // box.
            MessageBox.Show(string.Format(Message, errorCode.ToString(), errorMessage), "Warning!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            this.MmmReaderFailed();
        }

        private void MmmReaderFailed()
        {
            // Clears all three availability flags together, so the reader's own flags and
            // ExternalConfig agree that the reader is off.
            ExternalConfig.EnableMmmReader = false;
            this.Enabled = false;
            this.isAvailable = false;
        }

        #region Callbacks

        /// <summary>
        /// Set ErrorHaddle in false if the scanner specified in the 
        /// configuration file was not initialized due to an error
        /// " UNABLE_TO_LOAD_CAMERA_USER_SETTINGS"
        /// </summary>
        /// <param name="code">Error Code.</param>
        /// <param name="mes">Error Message.</param>
        private void ErrorDelegate(ErrorCode code, string mes)
        {
            // Other error codes are ignored; only this one stops the constructor from marking the
            // reader available.
            if (code == ErrorCode.UnableToLoadCameraUserSettings)
            {
                ErrorHand = false;
            }
        }

        /// <summary>
        /// Delegate for control events.
        /// </summary>
        /// <param name="code">The code.</param>
        private void EventCallback(EventCode code)
        {
            switch (code)
            {
                case EventCode.Connect:
                    // Resets the processor state, the side flag and the image buffer, so images
                    // from an earlier scan are not sent with the next one.
                    _scanProcessor.Refresh();
                    IsBack = null;
                    this.ScanImages.Clear();
                    break;
                case EventCode.RelNocheck:
                    // The plugin state is checked against the current ScanMode on every RelNocheck
                    // event.
                    LoadPlugins();
                    break;
                case EventCode.Scan:
                    // The buffer is copied before HandleResult so the processor has all the
                    // images. Any exception ends the sequence and is discarded, so it never leaves
                    // this callback.
                    try
                    {
                        this.AddImagesToBuffer();
                        this._scanProcessor.HandleResult();
                        ScanImagesKeeper.Instance.Refresh();
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the bitmap as JPEG bytes. If encoding throws ExternalException, the image is
        /// skipped. A repeated key replaces the earlier image of that kind.
        /// </summary>
        public void CaptureImage(Bitmap img, ImagesType key)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] imageBytes = null;
                try
                {
                    img.Save(ms, ImageFormat.Jpeg);
                    imageBytes = ms.ToArray();
                }
                catch (ExternalException)
                {
                    imageBytes = null;
                }
                if (imageBytes != null)
                {
                    // Removing first keeps at most one entry per kind; the new entry is appended,
                    // so it moves to the end of the list.
                    ScanImages.RemoveAll(t => t.Item1 == key);
                    ScanImages.Add(Tuple.Create(key, imageBytes));
                }
            }
        }

        private void DataCallback(DataType code, object obj)
        {
            // Each image type is stored under its own key, and the white-light images also set the
            // side flags.
            if (code == DataType.ImageIrFront)
            {
                CaptureImage((Bitmap)obj, ImagesType.FrontIR);
                return;
            }
            if (code == DataType.ImageIrRear)
            {
                CaptureImage((Bitmap)obj, ImagesType.RearIR);
                return;
            }
            if (code == DataType.ImageUVFront)
            {
                CaptureImage((Bitmap)obj, ImagesType.FrontUV);
                return;
            }
            if (code == DataType.ImageUVRear)
            {
                CaptureImage((Bitmap)obj, ImagesType.RearUV);
                return;
            }
            if (code == DataType.ImageLightFront)
            {
                IsFrontSide = true;
                CaptureImage((Bitmap)obj, ImagesType.ImageFront);
                return;
            }
            if (code == DataType.ImageLightRear)
            {
                IsBackSide = true;
                CaptureImage((Bitmap)obj, ImagesType.ImageRear);
                return;
            }
            //   PDF417
            if (code == DataType.ImageBarcode)
            {
                // In OnlyMrz mode a barcode image falls through to the MRZ check below, which
                // ignores it.
                if (_pageCfg.ScanMode == (int)ScanMode.OnlyPdf417 ||
                    _pageCfg.ScanMode == (int)ScanMode.Both ||
                    _pageCfg.ScanMode == (int)ScanMode.Global)
                {
                    HandleBarcode(obj);
                    return;
                }
            }
            // MRZ Data
            if (code == DataType.MrzData && (_pageCfg.ScanMode == (int)ScanMode.OnlyMrz ||
                _pageCfg.ScanMode == (int)ScanMode.Both) || _pageCfg.ScanMode == (int)ScanMode.Global)
            {
                // Because && binds tighter than ||, in Global mode every data type not handled
                // above reaches HandleMrz, which returns unless the object is CodelineData.
                HandleMrz(obj);
                return;
            }
        }

        private void HandleMrz(object obj)
        {
            if (!(obj is CodelineData))
                return;
            CodelineData code = (CodelineData)obj;

            string personalNumber = AdditionalMmm.getPersonalNumber(code.Line2);
            CodelineDataExtension ext = new CodelineDataExtension(code, personalNumber);

            // Only a valid MRZ replaces PageReaderResult; an invalid one just clears isMRZ and
            // leaves any earlier result in place.
            if (MrzValidation.CheckMrz(ext))
            {
                _scanProcessor.isMRZ = true;
                _scanProcessor.PageReaderResult = new MmmPageReaderResult(ext);
            }
                else 
                _scanProcessor.isMRZ = false;
        }
        private void AddImagesToBuffer()
        {
            // Example: with IsBack false, an entry whose key has the value 2 is added under the
            // ImagesType value -2.
            if (IsBack == null || IsBack.Value)
            {
                foreach (var item in ScanImages)
                    this._scanProcessor.AddImageToList(item.Item1, item.Item2);
            }
            else
            {
                foreach (var item in ScanImages)
                {
                    var key = (ImagesType)((int)item.Item1 * (-1));
                    this._scanProcessor.AddImageToList(key, item.Item2);
                }
            }
        }

        private void LoadPlugins()
        {
            bool pdf417 = _pageCfg.ScanMode == (int)ScanMode.OnlyPdf417 || _pageCfg.ScanMode == (int)ScanMode.Both || _pageCfg.ScanMode == (int)ScanMode.Global;
            // Starts true, so if the first query fails and leaves it unchanged, neither the enable
            // step nor the warning happens.
            bool plugin = true;
            if (Reader.IsPluginEnabled("PDF417", ref plugin) == ErrorCode.Ok && !plugin)
            {
                // Enabling does not update the local flag, which is why the next condition queries
                // the SDK again.
                Reader.EnablePlugin("PDF417", true);
            }
            // The warning appears only when a PDF417 scan mode is set and the plugin still reports
            // disabled after the enable attempt.
            if (!plugin && pdf417 && Reader.IsPluginEnabled("PDF417", ref plugin) == ErrorCode.Ok && !plugin)
            {
                MessageBox.Show("Plagin PDF417 is not found. Please check the file settings Aplication.ini of scanner 3M QS1000", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion Callbacks
        #endregion Methods
    }
}
