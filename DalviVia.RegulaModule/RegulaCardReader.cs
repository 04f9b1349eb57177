/*
 * Connects a document reader component (m_RegulaReader) to a shared ScanProcessor as a card reader
 * and OCR module. In normal scanning, the rr_ handlers react to reader callbacks: rr_OnDataReady
 * collects barcode, MRZ/OCR and raw image results in a fixed order, then has the processor finish
 * the result and clears the reader. In the OCR-only mode, callers first fill OcrImages with
 * LoadImages, then call TryOcrOnFrontImages or TryOcrOnBackImages, which append those images to
 * the reader and start processing. The OcrModeFor3M flag, shared with the handlers, makes the next
 * data-ready pass read text results only and leave completion to HandleResult.
 */
using SELVARIA.Shared.ErrorHandler;
using ImageProcessing;
using DalviVia.PageReader;
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DalviVia.RegulaModule
{
    public partial class RegulaCardReader : CardReader, DalviVia.PageReader.IPageReader, IOcrModule
    {
        /// <summary>
        /// A null reader makes IsAvailable false and makes rr_OnDataReady return before touching
        /// any state.
        /// </summary>
        private READERDEMO.RegulaReader m_RegulaReader;
        public static readonly string ReaderName = "IDS 7017/7027 Document Reader";
        public static bool MustKillRegula = false;
        
        #region Variables

        /// <summary>
        /// The TryOcr methods set this to true. While it is true, data-ready skips image fetching,
        /// HandleResult and ClearResults, and processing-started skips Refresh. The finally block
        /// in rr_OnDataReady resets it, so it covers one result pass.
        /// </summary>
        private bool OcrModeFor3M = false;
        private ScanProcessor _scanProcessor;

        /// <summary>
        /// Keeps the OCR warning message box to one showing per result pass; each data-ready pass
        /// sets it back to false.
        /// </summary>
        internal bool IsWarningWasShowed = false;
        public static bool IsRealReader = false;

        /// <summary>
        /// GetReadyDataFromScanner walks this list in order, so barcodes are handled first, then
        /// MRZ/OCR text, then raw images.
        /// </summary>
        private List<READERDEMO.eRPRM_ResultType> RegulaScannerDataResult = new List<READERDEMO.eRPRM_ResultType>()
        {
            READERDEMO.eRPRM_ResultType.RPRM_ResultType_BarCodes,
            READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze,
            READERDEMO.eRPRM_ResultType.RPRM_ResultType_RawImage,
        };

        private string portName = string.Empty;
        /// <summary>
        /// This settings object is read for the image and OCR switches. HandleInitializeFailure and
        /// the warning notification also write to it.
        /// </summary>
        private AssemblySettings _pageCfg = AssemblySettings.Default;

        /// <summary>
        /// Holds the images used in OCR-only mode, keyed by type. The front side uses Normal, IR
        /// and UV; the back side uses ReverseBack, IRReverseBack and UVReverseBack.
        /// </summary>
        private Dictionary<ImageProcessing.ImagesType, byte[]> OcrImages;

        #endregion

        #region Properties

        public override string ID
        {
            get { return portName; }
        }

        public override bool IsAvailable
        {
            get
            {
                // The reader is reported available only when it exists and reports the device as
                // ready.
                return m_RegulaReader != null && m_RegulaReader.IsDeviceReady;
            }
        }

        public override bool Enabled { get; set; }

        #endregion

        #region Functions

        public RegulaCardReader()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Kills only the first process named READERDEMO. It returns false when no such process is
        /// running.
        /// </summary>
        private bool KillRegula()
        {
            Process[] processes = Process.GetProcessesByName("READERDEMO");

            if (processes.Length == 0)
                return false;

            processes[0].Kill();

            return true;
        }

        /// <summary>
        /// Clears the configured page reader name only when it names this reader, so a different
        /// configured reader is kept.
        /// </summary>
        private void HandleInitializeFailure()
        {
            Enabled = false;
            if (_pageCfg.NamePageReader == ReaderName)
                _pageCfg.NamePageReader = string.Empty;
        }

        public void SetManualImageScan()
        {
            _scanProcessor.SetManualImageScan();
        }

        public void ShowAddImageWindow()
        {
            throw new NotSupportedException("");
        }

        void rr_OnProcessingStarted()
        {
            // In OCR-only mode the TryOcr methods have already refreshed the processor before
            // appending images, so a refresh here is skipped.
            if (!OcrModeFor3M)
                _scanProcessor.Refresh();
        }

        void rr_OnProcessingFinished()
        {
            // Finishing the processing takes the same path as data-ready, with a null sender.
            rr_OnDataReady(null, EventArgs.Empty);
        }

        void rr_OnDataReady(object sender, EventArgs e)
        {
            try
            {
                if (m_RegulaReader == null)
                {
                    Console.WriteLine("TRAX-BABAX! Regula reader is null");
                    return;
                }

                IsWarningWasShowed = false;

                GetReadyDataFromScanner();

                // In normal scanning the result is completed and the reader results are cleared
                // here. In OCR-only mode both are left for the caller's HandleResult.
                if (!OcrModeFor3M)
                {
                    _scanProcessor.HandleResult();
                    m_RegulaReader.ClearResults();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
            }
            catch (Exception ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
            }
            finally
            {
                // Runs even after an exception, so a failed OCR pass cannot leave the next device
                // scan in OCR-only mode.
                OcrModeFor3M = false;
            }
        }

        /// <summary>
        /// ACode selects the notification kind, as the inline comments name them. AValue carries
        /// its detail, which is an error code or a document-ready state.
        /// </summary>
        void rr_OnNotificationOptical(int ACode, int AValue)
        {
            switch (ACode)
            {
                case 16://RPRM_Notification_Processing:
                    {
                        Console.WriteLine("RPRM_Notification_Processing");
                    }
                    break;
                case 19:
                    {
                        Console.WriteLine("Operation_Progress");
                    }
                    break;
                case 4://RPRM_Notification_Scanning:
                    {
                        Console.WriteLine("RPRM_Notification_Scanning");
                    }
                    break;
                case 0://RPRM_Notification_Error:
                    {
                        Console.WriteLine("Error= " + AValue.ToString("X"));
                    }
                    break;
                case 18://RPRM_Notification_Warning:
                    {
                        // Disabling OcrEnable here means that later OCR-only results (text found
                        // but no MRZ) are dropped in HandleMrzAndOcr, while MRZ results still
                        // pass.
                        if (!IsWarningWasShowed)
                            MessageBox.Show("Please, contact us in order to continue using OCR Module.",
                                    "Warning!",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);

                        IsWarningWasShowed = true;
                        _pageCfg.OcrEnable = false;
                        Console.WriteLine("RPRM_Notification= " + AValue.ToString("X"));
                    }
                    break;
                case 2:  //RPRM_Notification_DocumentReady:
					{
                        Console.WriteLine("RPRM_Notification_DocumentReady");

						// Of the document-ready states, only images-ready-for-output produces a
						// user notification.
						switch (AValue)
						{
							case 0:  //RPRM_DocumentReady_SavedOnDevice         
								break;
							case 1:  //RPRM_DocumentReady_ImagesReadyForOutput
								{
                                    ImageSaver.ShowNotification("The document has been captured.", "WizzForms");
								}
								break;
							case 2:  //RPRM_DocumentReady_ClearResults 
								break;
						}
                        break;
					}
                default:
                    Console.WriteLine("ACODE = " + ACode);
                    break;
            }
        }

        private void GetReadyDataFromScanner()
        {
            int total;

            foreach (READERDEMO.eRPRM_ResultType vResType in RegulaScannerDataResult)
            {
                // The returned value is taken as the number of results of this type; zero skips
                // the type.
                total = m_RegulaReader.IsReaderResultTypeAvailable((int)vResType);

                if (total != 0)
                {
                    switch (vResType)
                    {
                        case READERDEMO.eRPRM_ResultType.RPRM_ResultType_BarCodes:
                            HandleBarCode();
                            break;
                        case READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze:
                            HandleMrzAndOcr(total);
                            break;
                        case READERDEMO.eRPRM_ResultType.RPRM_ResultType_RawImage:
                            {
                                if (!OcrModeFor3M)
                                    GetImagesFromReader();
                            }
                            break;
                    }
                }
            }
        }

        private void HandleMrzAndOcr(int total)
        {
            // Single-entry map whose value is filled in the loop below with the accepted XML
            // result.
            Dictionary<int, XmlDocument> resultType = new Dictionary<int, XmlDocument> { { (int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze, null } };

            bool isMRZ = false, isOCR = false;

            // A DBNull from GetMRZLines means no MRZ. When an MRZ exists, one result is counted as
            // the MRZ, so OCR text needs more than one. For example, total 2 with MRZ gives MRZ
            // and OCR; total 1 with MRZ gives MRZ only; total 1 without MRZ gives OCR only.
            if (m_RegulaReader.GetMRZLines() is DBNull)
            {
                isMRZ = false;
                isOCR = total > 0;
            }
            else
            {
                isMRZ = true;
                isOCR = total > 1;
            }

            if (!isMRZ && !isOCR)
                return;

            // Text found without an MRZ is used only while OCR is enabled in the settings.
            if (!isMRZ && !_pageCfg.OcrEnable)
                return;

            // Each result index is loaded as XML, and results without Document_Field_Analysis_Info
            // are skipped. Each accepted result overwrites the map entry and builds a new result
            // object, so the last accepted index wins.
            for (int idx = 0; idx < total; idx++)
            {
                var resultXml = new XmlDocument();
                resultXml
                    .LoadXml
                    (
                        (string)m_RegulaReader.CheckReaderResultXML
                        (
                            (int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze,
                            idx,
                            (int)READERDEMO.eRPRM_Tags.RPRM_Tag_NoTag
                        )
                    );

                if (resultXml.GetElementsByTagName("Document_Field_Analysis_Info").Count == 0)
                    continue;

                if (isMRZ || isOCR)
                {
                    resultType[(int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze] = resultXml;

                    //MRZ
                    _scanProcessor.isMRZ = isMRZ;
                    //OCR
                    _scanProcessor.isOcr = isOCR;
                    _scanProcessor.PageReaderResult = new RegulaCardReaderResult(resultType);
                }
            }            
        }

        private void HandleBarCode()
        {
            // With no barcode modules, the PDF417 flags on the processor are left as they were.
            int barcodeModuleCount = m_RegulaReader.GetBarcodeModuleCount();

            if (barcodeModuleCount == 0)
                return;

            byte[] DriversLicenceInfo = null;

            // Keeps the last module whose data is longer than 40 bytes. For example, with modules
            // of 12, 300 and 500 bytes, the 500-byte module is used.
            for (int i = 0; i < barcodeModuleCount; i++)
            {
                byte[] barcodeModuleDataByIdx = m_RegulaReader.GetBarcodeModuleDataByIdx(i) as byte[];

                if (barcodeModuleDataByIdx != null && barcodeModuleDataByIdx.Length > 40)
                    DriversLicenceInfo = barcodeModuleDataByIdx;
            }

            if (DriversLicenceInfo != null)
            {
                _scanProcessor.isPDF417 = true;
                // The raw barcode bytes are decoded as ASCII text.
                _scanProcessor.strPDF417 = Encoding.ASCII.GetString(DriversLicenceInfo);
            }
        }

        /// <summary>
        /// Each image is fetched only when its switch is on in the settings. White full light goes
        /// to Normal, IR full to IR, and UV to UV.
        /// </summary>
        private void GetImagesFromReader()
        {
            if (_pageCfg.NormalImage)
            {
                object img = m_RegulaReader.GetReaderFileImageByLightIndex((int)READERDEMO.eRPRM_Lights.RPRM_Light_White_Full);

                if (CheckImage(img))
                    _scanProcessor.AddImageToList(ImagesType.Normal, (byte[])img);
            }

            if (_pageCfg.IrImage)
            {
                object img = m_RegulaReader.GetReaderFileImageByLightIndex((int)READERDEMO.eRPRM_Lights.RPRM_Light_IR_Full);

                if (CheckImage(img))
                    _scanProcessor.AddImageToList(ImagesType.IR, (byte[])img);
            }

            if (_pageCfg.UvImage)
            {
                object img = m_RegulaReader.GetReaderFileImageByLightIndex((int)READERDEMO.eRPRM_Lights.RPRM_Light_UV);

                if (CheckImage(img))
                    _scanProcessor.AddImageToList(ImagesType.UV, (byte[])img);
            }
        }

        /// <summary>
        /// Accepts only a non-empty byte array. Any other non-null value is printed and rejected.
        /// </summary>
        private bool CheckImage(object img)
        {
            if (img == null)
                return false;

            if (!(img is byte[]))
            {
                Console.WriteLine(img.ToString());
                return false;
            }

            return ((byte[])img).Length != 0;
        }
        #endregion

        #region For 3-M

        public bool IsOcrFinished
        {
            get;
            private set;
        }

        /// <summary>
        /// True only when both a front white-light image (Normal) and a back one (ReverseBack) are
        /// loaded.
        /// </summary>
        public bool TwoSidesOcr
        {
            get
            {
                return OcrImages != null
                    && OcrImages.ContainsKey(ImagesType.Normal)
                    && OcrImages.ContainsKey(ImagesType.ReverseBack);
            }
        }

        /// <summary>
        /// Call after a TryOcr pass. It adds every loaded image to the processor, completes the
        /// result, clears the reader and processor, and empties OcrImages for the next document.
        /// </summary>
        public void HandleResult()
        {
            foreach (var item in OcrImages)
                _scanProcessor.AddImageToList(item.Key, item.Value);

            _scanProcessor.HandleResult();

            m_RegulaReader.ClearResults();
            _scanProcessor.Refresh();

            OcrImages.Clear();
        }

        /// <summary>
        /// Replaces the current set rather than merging with it.
        /// </summary>
        public void LoadImages(Dictionary<ImagesType, byte[]> images)
        {
            OcrImages.Clear();

            foreach (var item in images)
                OcrImages.Add(item.Key, item.Value);
        }

        /// <summary>
        /// Refresh and ClearResults run before the mode flag is set and the images are appended, so
        /// no leftover results mix in. Image types that were not loaded are skipped. The reader's
        /// results are read back by rr_OnDataReady in OCR-only mode.
        /// </summary>
        public void TryOcrOnFrontImages()
        {
            try
            {
                _scanProcessor.Refresh();
                m_RegulaReader.ClearResults();

                OcrModeFor3M = true;

                ImageSaver.ShowNotification("OCR module recieved data from FRONT side.", "Image Processing");

                if (OcrImages.ContainsKey(ImagesType.Normal))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_White_Full, OcrImages[ImagesType.Normal]);

                if (OcrImages.ContainsKey(ImagesType.IR))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_IR_Full, OcrImages[ImagesType.IR]);

                if (OcrImages.ContainsKey(ImagesType.UV))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_UV, OcrImages[ImagesType.UV]);


                DoOcrProcess();
            }
            catch (Exception ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
            }
        }

        /// <summary>
        /// Back-side images are appended under the same light types as the front ones, so the
        /// reader treats them as a single page.
        /// </summary>
        public void TryOcrOnBackImages()
        {
            try
            {
                _scanProcessor.Refresh();
                m_RegulaReader.ClearResults();

                OcrModeFor3M = true;

                ImageSaver.ShowNotification("OCR module recieved data from BACK side.", "Image Processing");

                if (OcrImages.ContainsKey(ImagesType.ReverseBack))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_White_Full, OcrImages[ImagesType.ReverseBack]);

                if (OcrImages.ContainsKey(ImagesType.IRReverseBack))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_IR_Full, OcrImages[ImagesType.IRReverseBack]);

                if (OcrImages.ContainsKey(ImagesType.UVReverseBack))
                    AppendImageToVirtualReader(READERDEMO.eRPRM_Lights.RPRM_Light_UV, OcrImages[ImagesType.UVReverseBack]);


                DoOcrProcess();
            }
            catch (Exception ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
            }
        }

        private void AppendImageToVirtualReader(READERDEMO.eRPRM_Lights type, byte[] img)
        {
            // Every image is appended with a ".jpg" extension and the chosen light type. The
            // returned code is cast to the reader's error code enum.
            READERDEMO.eRPRM_ErrorCodes ResultCode = (READERDEMO.eRPRM_ErrorCodes)m_RegulaReader.AppendImage(img, ".jpg", (int)type, 0);
            ErrorDebugLog(ResultCode);
        }

        private void DoOcrProcess()
        {
            // Starts processing of the images appended so far.
            READERDEMO.eRPRM_ErrorCodes ResultCode = (READERDEMO.eRPRM_ErrorCodes)m_RegulaReader.DoProcessImages(null);
            ErrorDebugLog(ResultCode);
        }

        public bool OcrSuccess()
        {
            // Without a processor nothing can have been read, so this reports false.
            if (_scanProcessor == null)
                return false;

            // Any one of MRZ, OCR text or a PDF417 barcode counts as success.
            return _scanProcessor.isMRZ || _scanProcessor.isOcr || _scanProcessor.isPDF417;
        }

        #endregion

        private void ErrorDebugLog(READERDEMO.eRPRM_ErrorCodes code)
        {
        }
    }
}
