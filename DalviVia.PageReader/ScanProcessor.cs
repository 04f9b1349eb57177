using System;
using System.Threading;
using System.Windows.Threading;
using DalviVia.PageReader.UI;
using System.Xml;
using ImageProcessing;
using SELVARIA.Shared;
using SELVARIA.Shared.ErrorHandler;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.PageReader
{
    /// <summary>
    /// Holds the recognition flags of one scan, fires the recognised data through the callback
    /// given at construction, and runs the popup that asks for an extra image scan on its own STA
    /// thread.
    /// </summary>
    public class ScanProcessor
    {
        /// <summary>
        /// Static, so a parser failure reported through any instance affects the next HandleResult
        /// of every instance.
        /// </summary>
        public static bool ParserFailed = false;
        public static object _syncObject = new object();
        private static AssemblySettings _cfg = AssemblySettings.Default;

        public XmlDocument ocrResults;

        /// <summary>
        /// Признак того что ссылка в PageReaderResult является MRZ данными
        /// </summary>
        public bool isMRZ;
        /// <summary>
        /// Признак того что ссылка в PageReaderResult является PDF417 данными
        /// </summary>
        public bool isPDF417;
        public bool isOcr;

        public string strPDF417 = string.Empty;
        public bool waitAddImage;

        private Action<object> FireLoaded;

        public object PageReaderResult;

        private ImageProcessing.Readers readerType;
        private bool IsTwoSidesReader;

        private Dispatcher _waitNotificationWindowDispatcher;
        private AutoPromptForImageScanNotificationWindow _waitNotificationWindow;


        public ScanProcessor(Readers type, Action<object> fire)
        {
            readerType = type;
            FireLoaded = fire;
        }
        /// <summary>
        /// Clears the flags of the previous scan, but leaves waitAddImage set, so the next
        /// HandleResult still treats the scan as an added image.
        /// </summary>
        public void Refresh()
        {
            isMRZ = false;
            isPDF417 = false;
            isOcr = false;
            ScanImagesKeeper.Instance.Refresh();
            PageReaderResult = null;
            if(waitAddImage)
             HideWaitNotificationWindow();
        }

        /// <summary>
        /// Method whichs decides what data type will be fired for result based on scan mode
        /// </summary>
        public void HandleResult()
        {
            bool cannotRecognize = false;
            
            SaveScan result = (SaveScan)_cfg.ScanMode;

            if (waitAddImage)
            {// was clicked scan button
                // A pending request for an extra image overrides the configured scan mode, so this
                // scan is only stored as an image.
                result = SaveScan.Image; // так как if больше не придерживается, переставляем сами. в следующей проверке всякий раз переводит скан в режим ты еще сфотографируй паспорт
                HideWaitNotificationWindow();
            }

            // The order of the checks sets the priority: MRZandPDF417 prefers MRZ over PDF417, while
            // PDF417AndMRZ prefers PDF417 over MRZ.
            switch (result)
            {
                case SaveScan.MRZandPDF417:
                    if (isMRZ)
                        MrzFireLoaded(ref cannotRecognize);
                    else if (isPDF417)
                        FireLoaded(strPDF417);
                    else
                        cannotRecognize = true;
                    break;
                case SaveScan.PDF417AndMRZ:
                    if (isPDF417)
                        FireLoaded(strPDF417);
                    else if (isMRZ)
                        MrzFireLoaded(ref cannotRecognize);
                    else
                        cannotRecognize = true;
                    break;
                case SaveScan.MRZ:
                    if (isMRZ)
                        MrzFireLoaded(ref cannotRecognize);
                    else
                        cannotRecognize = true;
                    break;
                case SaveScan.PDF417:
                    if (isPDF417)
                        FireLoaded(strPDF417);
                    else
                        cannotRecognize = true;
                    break;
                case SaveScan.Image:
                    // With OCR enabled, an image-only scan falls through to the OCR path below.
                    cannotRecognize = _cfg.OcrEnable;
                    if (waitAddImage)
                    {// was clicked scan button
                        ScanImagesKeeper.Instance.SaveImages(isMRZ, waitAddImage,true);
                        waitAddImage = false;
                        // Returns before ParserFailed is checked, so a failure flag that is
                        // already set carries over to the next call.
                        return; // так как if больше не придерживается, переставляем сами. в следующей проверке всякий раз переводит скан в режим ты еще сфотографируй паспорт
                   }
                    break;
            }

            // A parser failure marks the scan as unrecognised even if data was already fired
            // above.
            if (ParserFailed)
            {//if single thread mode - enable modify DL barcode
                ParserFailed = false;
                cannotRecognize = true;
            }
            if (cannotRecognize && _cfg.OcrEnable)
            {
                OcrFireLoaded(ref cannotRecognize);

                //If a card reader then stop processing
                if (readerType == Readers.CardReader) return;
            }

            if (cannotRecognize)
            { 
                OnCannotRecognizeDataFromScan();
                return; 
            }

            // When images are saved first, they are not saved again here.
            if (!_cfg.EnableSaveImagesFirst) //if it's TOS disabled image drop container
                ScanImagesKeeper.Instance.SaveImages(isMRZ, waitAddImage, result == SaveScan.Image);

            // The popup is skipped only for an MRZ scan without PDF417 when
            // NotPromptForMRZPassportImageScan is set.
            if (!isMRZ || !_cfg.NotPromptForMRZPassportImageScan || isPDF417)
                ShowAdditionDialogs();
        }

        /// <summary>
        /// Upload images to cache
        /// </summary>
        /// <param name="key"></param>
        /// <param name="img"></param>
        public void AddImageToList(ImagesType key, byte[] img)
        {
            if (img != null)
                ScanImagesKeeper.Instance.Images.Add(key, img);
        }

        /// <summary>
        /// Fires if was scanned MRZ data
        /// </summary>
        private void MrzFireLoaded(ref bool cannotRecognize)
        {
            try
            {
                // Any exception from the receiver marks the scan as unrecognised. Only exceptions
                // other than OcrException are reported.
                FireLoaded(PageReaderResult);
            }
            catch (OcrException)
            {
                cannotRecognize = true;
            }
            catch (Exception ex)
            {
                cannotRecognize = true;
                ErrorHelper.Instance.ProcessException(ex);
            }
        }

        /// <summary>
        /// Fires if was scanned OCR
        /// </summary>
        private void OcrFireLoaded(ref bool cannotRecognize)
        {
            try
            {
                switch (readerType)
                {
                    case Readers.CardReader:
                        if (_cfg.OcrEnable || ScanImagesKeeper.Instance.Images.Count <= 0)
                        {
                            // The receiver gets the image collection itself rather than parsed
                            // data.
                            FireLoaded(ScanImagesKeeper.Instance.Images);
                            cannotRecognize = false;
                        }
                        break;
                    case Readers.Scanner:
                        if (isOcr)
                        {
                            FireLoaded(PageReaderResult);
                            cannotRecognize = false;
                        }
                        break;
                }
            }
            catch (OcrException)
            {
                cannotRecognize = true;
            }
            catch (Exception ex)
            {
                cannotRecognize = true;
                ErrorHelper.Instance.ProcessException(ex);
            }
        }

        /// <summary>
        /// Shows popup window about scan
        /// </summary>
        private void ShowAdditionDialogs()
        {
            switch ((ScanImageDialogType)_cfg.ImageDialogType)
            {
                case ScanImageDialogType.Auto:
                    if (IsTwoSidesReader) return; // if two side reader finishes scan back side first and passport first sides recognized without additions.
                    ShowWaitNotificationWindow(ScanImageDialogType.Auto);
                    break;
                case ScanImageDialogType.Manual:
                    ShowWaitNotificationWindow(ScanImageDialogType.Manual);
                    
                    break;
            }
        }

        /// <summary>
        /// Shows warning message about can't scan image
        /// </summary>
        private void OnCannotRecognizeDataFromScan()
        {
            Logger.Instance.Write(string.Format("{0}", "OnCannotRecognizeDataFromScan"));
            if (DalviVia.Configuration.WizzForms.AssemblySettings.Default.IsRunProfileOnUnrecognizedScan)
            {
                // The front image is saved before the unrecognised result is fired.
                ScanImagesKeeper.Instance.SaveFront();
                Logger.Instance.Write(string.Format("{0} - IsRunProfileOnUnrecognizedScan = true", "OnCannotRecognizeDataFromScan"));
                FireLoaded(new UnrecognizedResult());
                return;
            }
            //#Auto_save_images#
            if (_cfg.EnableAutoSaveUnrecognizedImages)
            {
                ScanImagesKeeper.Instance.SaveAsUnrecognized();
                return;
            }

            // The warning window runs on its own STA thread, and the calling thread polls every
            // millisecond until the window closes, so this method blocks for as long as the dialog
            // stays open.
            bool waitFlag = true;
            bool isCaptureImageOnly = false;
            Thread thread = new Thread(() =>
            {
                var view = new CannotScanWarningView();
                view.ShowDialog();
                isCaptureImageOnly = view.IsCaptureImageOnly;
                waitFlag = false;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            while (waitFlag)
                Thread.Sleep(1);

            if (isCaptureImageOnly)
            {
                //#Auto_save_images#
                if (_cfg.EnableSaveFileAsUnrecognized)
                    ScanImagesKeeper.Instance.SaveAsUnrecognized();
                else
                    ScanImagesKeeper.Instance.SaveImages(isMRZ, waitAddImage, true);
            }
        }

        public void ShowWaitNotificationWindow(ScanImageDialogType type)
        {
            if (type == ScanImageDialogType.Disabled)
                return;

            // Set before the window exists, so the next HandleResult treats the scan as an added
            // image.
            waitAddImage = true;

            if (_waitNotificationWindow == null)
            {
                // The window gets its own thread and dispatcher loop. Later calls reach it through
                // Dispatcher.Invoke.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        _waitNotificationWindow = new AutoPromptForImageScanNotificationWindow();
                        _waitNotificationWindow.ScanProcessor = this;
                        _waitNotificationWindow.SetType(type);
                        _waitNotificationWindow.Show();
                        _waitNotificationWindowDispatcher = _waitNotificationWindow.Dispatcher;
                        Dispatcher.Run();
                    }
                    catch (Exception)
                    {
                        // Cleared so that the next call builds a new window.
                        _waitNotificationWindow = null;
                        throw;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive after the main threads end.
                thread.IsBackground = true;
                thread.Start();
            }
            else
                _waitNotificationWindow?.Dispatcher.Invoke(new Action(() => _waitNotificationWindow.ShowWithType(type)));
        }

        /// <summary>
        /// Method closes (hides) adition popup window
        /// </summary>
        private void HideWaitNotificationWindow()
        {
            // The window is hidden rather than closed, so it can be shown again on its own thread.
            _waitNotificationWindow?.Dispatcher.Invoke(DispatcherPriority.Send, new Action(_waitNotificationWindow.Hide));
        }

        /// <summary>
        /// If need to change just image scan mode from auto to manual
        /// </summary>
        public void SetManualImageScan()
        {
            // Only acts while the popup is visible.
            if (_waitNotificationWindow == null || !_waitNotificationWindow.IsVisible)
                return;

            waitAddImage = true;
            _waitNotificationWindow.SetTypeThreadSafe(ScanImageDialogType.Manual);
        }

        /// <summary>
        /// metod for disposing thread
        /// </summary>
        public void Dispose()
        {
            // The dispatcher is null until the popup has been shown at least once.
            if (_waitNotificationWindowDispatcher == null)
                return;

            if (!_waitNotificationWindowDispatcher.HasShutdownStarted && !_waitNotificationWindowDispatcher.HasShutdownFinished)
                _waitNotificationWindowDispatcher.InvokeShutdown();
        }

    }
}
