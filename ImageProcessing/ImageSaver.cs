/*
 * Saves the images of one scan to disk and shows short desktop notices. Each SaveScanImage sets a
 * base file name and a target folder from ExternalConfig. Save then writes one file per image
 * kind, filtered by the front and back switches, and passes the front image to face capture.
 * WriteImage picks the encoding from the file extension. Notices are posted to one hidden control
 * on a background STA thread, created under a lock on first use, whose own message loop keeps
 * callers from blocking.
 */
namespace ImageProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using DalviVia.Configuration.WizzForms;

    /// <summary>
    /// Writes scan images into ExternalConfig.PathSaveImage in ExternalConfig.TypeSaveFormat, and shows
    /// the small notices of the image jobs.
    /// </summary>
    public static class ImageSaver
    {
        /// <summary>
        /// Images of a recognised scan, keyed by their ImageTypeCorresponding names. They are named by the
        /// file-name template plus the kind, e.g. "ANN_LEE_20250101_120000_000_Front.jpg"; the front image
        /// goes on to the face capture when EnableSaveFace is set.
        /// </summary>
        public static void SaveScanImage(Dictionary<string, byte[]> images, Readers reader)
        {
            // string.Format puts the timestamp into the template's {0} slot, if it has one; the
            // extension of the result then decides the encoding in Save and WriteImage.
            var template = new FileNameTempate();
            template.NameConstruct();
            Save(images, ExternalConfig.PathSaveImage, string.Format(template.GetFileName(), TimeStamp()), true);
        }

        public static void SaveScanImage(byte[] image, Readers reader, bool captureFace, EUnrecognizedImages kind)
        {
            SaveScanImage(new Dictionary<ImagesType, byte[]> { { ImagesType.Visible, image } }, reader, captureFace, kind);
        }

        /// <summary>
        /// Images of a scan that was not recognised go into the subfolder named after kind, named by
        /// the time alone, since no holder is known.
        /// </summary>
        public static void SaveScanImage(Dictionary<ImagesType, byte[]> images, Readers reader, bool captureFace, EUnrecognizedImages kind)
        {
            string root = ExternalConfig.PathSaveImage;
            var named = images.ToDictionary(p => ImageTypeCorresponding.GetCorrespondString(p.Key), p => p.Value);
            // An empty root passes through unchanged, so Save reports the missing folder instead
            // of writing into a bare kind subfolder.
            Save(named, root == string.Empty ? root : Path.Combine(root, kind.ToString()), TimeStamp() + ExternalConfig.TypeSaveFormat, captureFace);
        }

        private static string TimeStamp()
        {
            // Milliseconds keep two scans in the same second apart; the invariant culture fixes
            // the digits, e.g. 20250101_120000_000.
            return DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
        }

        private static void Save(Dictionary<string, byte[]> images, string folder, string fileName, bool captureFace)
        {
            // Nothing is written and the caller gets no error back; only the notice tells the
            // user.
            if (string.IsNullOrEmpty(folder))
            {
                ShowNotificationError("Please select a folder to save the images to the menu 'image Scanning/Save ID image to...'", "The images are not saved");
                return;
            }
            Directory.CreateDirectory(folder);

            // A ".pjpg" name is saved as ".jpg", which WriteImage then encodes as JPEG through its
            // default case.
            string extension = Path.GetExtension(fileName) == ".pjpg" ? ".jpg" : Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            foreach (var image in images)
            {
                // Ordinal prefix test: "Back", "BackIR" and "BackUV" follow EnableBackSave, while
                // every other name, "Barcode" included, follows EnableFrontSave.
                bool isBack = image.Key.StartsWith(ImageTypeCorresponding.BackPrefix, StringComparison.Ordinal);
                if (isBack ? !ExternalConfig.EnableBackSave : !ExternalConfig.EnableFrontSave)
                    continue;

                string file = name + "_" + image.Key + extension;
                WriteImage(image.Value, Path.Combine(folder, file));

                // Only the "Front" image goes to face capture, and only if it was written above;
                // the face file reuses the base name without the kind suffix.
                if (captureFace && ExternalConfig.EnableSaveFace && image.Key == ImageTypeCorresponding.GetCorrespondString(ImagesType.Visible))
                    FaceRecognizingManager.Manager.CaptureFace(new FileHelper(folder, file), new FileHelper(ExternalConfig.PathSaveFace, name + extension), false);
            }
        }

        /// <summary>
        /// Bytes already in the wanted format are written as they are; others are converted.
        /// </summary>
        private static void WriteImage(byte[] data, string path)
        {
            ImageFormat format;
            // The match is exact and case-sensitive; any other extension, ".jpg" included, selects
            // JPEG.
            switch (Path.GetExtension(path))
            {
                case ".png": format = ImageFormat.Png; break;
                case ".bmp": format = ImageFormat.Bmp; break;
                case ".tiff": format = ImageFormat.Tiff; break;
                default: format = ImageFormat.Jpeg; break;
            }

            // GDI+ may read the stream for as long as the image lives, so the using order disposes
            // the image before the stream.
            using (var stream = new MemoryStream(data))
            using (var image = Image.FromStream(stream))
            {
                // Bytes that already decode as the target format are copied verbatim, avoiding a
                // lossy second JPEG encode.
                if (image.RawFormat.Guid == format.Guid)
                    File.WriteAllBytes(path, data);
                else
                    image.Save(path, format);
            }
        }

        private static readonly object _noticeSync = new object();
        /// <summary>
        /// Owned by the notice thread; BeginInvoke on it runs code there. It stays null if creation
        /// failed, so the next notice tries again.
        /// </summary>
        private static Control _noticeHost;

        public static void ShowNotification(string text, string title)
        {
            ShowNotice(text, title, SystemColors.Info);
        }

        public static void ShowNotificationError(string text, string title)
        {
            ShowNotice(text, title, Color.MistyRose);
        }

        /// <summary>
        /// Notices are non-modal windows that close by themselves. They live on one background UI thread,
        /// so the caller (a reader callback, the face queue) never waits for them.
        /// </summary>
        private static void ShowNotice(string text, string title, Color color)
        {
            lock (_noticeSync)
            {
                if (_noticeHost == null)
                {
                    var ready = new ManualResetEvent(false);
                    var thread = new Thread(() =>
                    {
                        try
                        {
                            var host = new Control();
                            // Reading Handle creates the window handle on this thread, which
                            // BeginInvoke needs and which binds the control to this thread's
                            // message loop.
                            IntPtr handle = host.Handle;
                            _noticeHost = host;
                        }
                        catch (Exception)
                        {
                            // Without a display there is nowhere to show notices.
                        }
                        // Set on success and on failure alike, so the waiting caller never hangs.
                        ready.Set();
                        if (_noticeHost != null)
                            Application.Run();
                    });
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    // Waiting inside the lock makes a second caller find the finished host instead
                    // of starting another thread.
                    ready.WaitOne();
                }
            }
            // Posted outside the lock and not awaited; without a host the notice is dropped.
            _noticeHost?.BeginInvoke(new Action(() => new NoticeForm(text, title, color).Show()));
        }

        private sealed class NoticeForm : Form
        {
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 5000 };

            public NoticeForm(string text, string title, Color color)
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                ShowInTaskbar = false;
                TopMost = true;
                Text = title;
                BackColor = color;
                StartPosition = FormStartPosition.Manual;
                Size = new Size(320, 110);
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                // Bottom-right of the working area with an 8-pixel margin: for a 1920x1040 area
                // the form sits at (1592, 922).
                Location = new Point(area.Right - Width - 8, area.Bottom - Height - 8);
                var label = new Label { Dock = DockStyle.Fill, Text = text, TextAlign = ContentAlignment.MiddleCenter };
                label.Click += (s, e) => Close();
                Controls.Add(label);
                // The WinForms timer ticks on the form's thread, closing it after five seconds;
                // closing a non-modal form disposes it, which disposes the timer below.
                _timer.Tick += (s, e) => Close();
                _timer.Start();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _timer.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
