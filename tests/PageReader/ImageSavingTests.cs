/*
 * Tests for how scan images are written through the shared ScanImagesKeeper instance. Each test
 * adds JPEGs from the base scope's Jpeg helper and calls SaveImages. It then compares Saved(),
 * which lists relative paths with the time stamp replaced by "T" in ordinal order, with the files
 * it expects. The base scope's start values supply the holder names, the number, the jpg format
 * and every side and light switched on, so each test sets only what it checks. Preview dialogs and
 * face capture work beyond the calling flow. Those tests drive a WinForms timer, run forms on an
 * STA thread through OnUiThread, or watch console lines through LineHook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalviVia.Configuration.WizzForms;
using DalviVia.PageReader;
using ImageProcessing;
using Xunit;

namespace WizzForms.Tests.PageReader
{
    /// <summary>
    /// ScanImagesKeeper.SaveImages with the image settings, the file-name template and its editor, and
    /// the face image.
    /// </summary>
    [Collection("Settings")]
    public class ImageSavingTests : ScanSettingsScope
    {
        /// <summary>
        /// Each kind gets its own small JPEG; a test adds each kind at most once per scan.
        /// </summary>
        static void AddImages(params ImagesType[] kinds)
        {
            foreach (ImagesType kind in kinds)
                ScanImagesKeeper.Instance.Images.Add(kind, Jpeg());
        }

        /// <summary>
        /// All six kinds are always added, so the settings alone decide which files appear.
        /// </summary>
        static readonly ImagesType[] AllSixImages =
        {
            ImagesType.Visible, ImagesType.IR, ImagesType.UV, ImagesType.BackVisible, ImagesType.BackIR, ImagesType.BackUV
        };

        /// <summary>
        /// For example, the first row has the front off, the back on, IR on, UV off and normal on.
        /// Only BackVisible and BackIR are written, named Back and BackIR. In the third row normal
        /// is off, so neither plain Front nor plain Back is written.
        /// </summary>
        [Theory]
        [InlineData(false, true, true, false, true, "Back BackIR")]
        [InlineData(true, false, false, true, true, "Front FrontUV")]
        [InlineData(true, true, true, true, false, "BackIR BackUV FrontIR FrontUV")]
        public void SavesTheSidesAndLightsThatAreSwitchedOn(bool front, bool back, bool ir, bool uv, bool normal, string expected)
        {
            Set(App, "EnableFrontSave", front, "EnableBackSave", back);
            Set(Page, "IrImage", ir, "UvImage", uv, "NormalImage", normal);
            AddImages(AllSixImages);

            ScanImagesKeeper.Instance.SaveImages(isMRZ: false, waitAddImage: false);

            // Saved returns names in ordinal order, so each expected list is written in that
            // order: Back, BackIR, BackUV, Front, FrontIR, FrontUV.
            Assert.Equal(expected.Split(' ').Select(kind => "ANN_LEE_T_" + kind + ".jpg"), Saved());
        }

        [Fact]
        public void PassportImageIsKeptOnlyWhenThereIsOne()
        {
            // The single passport image is expected even with AutoSaveImg off.
            Set(Page, "AutoCaptureSingleImageForPassports", true, "AutoSaveImg", false);
            AddImages(ImagesType.Visible);
            ScanImagesKeeper.Instance.SaveImages(isMRZ: true, waitAddImage: false);
            Assert.Equal(new[] { "ANN_LEE_T_Front.jpg" }, Saved());

            // A passport scan without a front image adds no empty one.
            ScanImagesKeeper.Instance.Refresh();
            // After Refresh only an IR image is added. The earlier Front file is still on disk, so
            // it shows up again in the list next to FrontIR.
            Set(Page, "AutoSaveImg", true);
            AddImages(ImagesType.IR);
            ScanImagesKeeper.Instance.SaveImages(isMRZ: true, waitAddImage: false);
            Assert.Equal(new[] { "ANN_LEE_T_Front.jpg", "ANN_LEE_T_FrontIR.jpg" }, Saved());
        }

        [Fact]
        public void PreviewSavesOnlyTheImagesLeftTicked()
        {
            // With the dialog on, SaveImages opens a preview and waits on it; the timer stands in
            // for the user.
            Page.ShowSaveImageDialog = true;
            AddImages(ImagesType.Visible, ImagesType.IR, ImagesType.BackVisible);
            // A WinForms timer ticks on this thread's message loop, which the modal preview runs,
            // so the ticks come while SaveImages is waiting.
            var user = new System.Windows.Forms.Timer { Interval = 200 };
            user.Tick += (sender, e) =>
            {
                // The preview this scan opened, on this thread.
                ShowImage preview = Application.OpenForms.OfType<ShowImage>().FirstOrDefault(form => !form.InvokeRequired);
                // Ticks that come before the preview exists do nothing, and the timer tries again
                // 200 ms later.
                if (preview == null)
                    return;
                // The timer is stopped before the click so a later tick cannot act on another
                // preview.
                user.Stop();
                // Unticking FrontIR leaves Front and Back, which are the only files expected.
                Descendants(preview).OfType<CheckBox>().Single(box => box.Text == "Save FrontIR image").Checked = false;
                ((Button)preview.AcceptButton).PerformClick();
            };
            user.Start();

            ScanImagesKeeper.Instance.SaveImages(isMRZ: false, waitAddImage: false);
            user.Dispose();

            Assert.Equal(new[] { "ANN_LEE_T_Back.jpg", "ANN_LEE_T_Front.jpg" }, Saved());
        }

        /// <summary>
        /// Searches recursively because the check boxes may sit inside nested containers. Each
        /// control is followed by all of its own descendants.
        /// </summary>
        static IEnumerable<Control> Descendants(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }

        [Fact]
        public void StoredTemplateNamesTheFilesInItsFormat()
        {
            App.TypeSaveFormat = ".png";
            // Worked through: #Id gives D123, then the separator "-", then the last name with ':',
            // '/' and '?' dropped, so O'BRIEN keeps its apostrophe. Sp2 None adds no separator,
            // and the time stamp follows, reported as "T". Together these give
            // D123-O'BRIENT_Front.png.
            ImageProcessedSettings.Default.TemplateFileName = "Txt1=#Id;Sp1=-;Txt2=Last name;Sp2=None;Txt3=TimeStamp;Type=.png";
            App.LastName = "O'B:RI/EN?";
            AddImages(ImagesType.Visible);

            ScanImagesKeeper.Instance.SaveImages(isMRZ: false, waitAddImage: false);

            Assert.Equal(new[] { "D123-O'BRIENT_Front.png" }, Saved());
            byte[] png = File.ReadAllBytes(Directory.GetFiles(Folder)[0]);
            // The file's first bytes are compared as well, so its content, not only its extension,
            // must follow the template's type.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        }

        [Fact]
        public void TemplateLeavesOutNoneSlotsAndSavesProgressiveJpegAsJpg()
        {
            // TimeStamp becomes the {0} placeholder and Sp1 None adds nothing. First name gives
            // ANN and Sp2 adds "_", while Txt3 None adds nothing. The separator is kept even
            // though no text follows it. The .pjpg type is written as .jpg.
            ImageProcessedSettings.Default.TemplateFileName = "Txt1=TimeStamp;Sp1=None;Txt2=First name;Sp2=_;Txt3=None;Type=.pjpg";
            var template = new FileNameTempate();
            // NameConstruct builds the name from the stored template and is called before
            // GetFileName reads it.
            template.NameConstruct();
            Assert.Equal("{0}ANN_.jpg", template.GetFileName());
        }

        [Fact]
        public void FileNameEditorShowsTheStoredTemplateAndStoresTheEditedOne()
        {
            App.TypeSaveFormat = ".bmp";
            ImageProcessedSettings.Default.TemplateFileName = "Txt1=Last Name;Sp1=-;Txt2=#ID;Sp2=None;Txt3=TimeStamp;Type=.bmp";
            string shown = null;

            // The editor is a form, so it runs on an STA thread. Show followed by DoEvents lets it
            // load and fill its fields before they are read.
            OnUiThread(() =>
            {
                using (var editor = new ConstructorNameFiles())
                {
                    editor.Show();
                    Application.DoEvents();
                    shown = editor.Controls.Find("TemplateEdit", true).Single().Text;
                    ((ComboBox)editor.Controls.Find("comboBox2", true).Single()).SelectedItem = "_";
                    ((ComboBox)editor.Controls.Find("comboFileType", true).Single()).SelectedItem = ".*png";
                    ((Button)editor.Controls.Find("OkButton", true).Single()).PerformClick();
                }
            });

            Assert.Equal("[Last Name]-[#ID][TimeStamp].bmp", shown);
            // The ".*png" entry is stored as ".png" both in the template and in TypeSaveFormat.
            Assert.Equal("Txt1=Last Name;Sp1=_;Txt2=#ID;Sp2=None;Txt3=TimeStamp;Type=.png", ImageProcessedSettings.Default.TemplateFileName);
            Assert.Equal(".png", ExternalConfig.TypeSaveFormat);
        }

        [Fact]
        public void FrontImageGivesAFaceImage()
        {
            // The faces folder sits under Folder, so it appears in Saved and is removed by the
            // base Dispose.
            string faces = Path.Combine(Folder, "faces");
            Set(App, "EnableSaveFace", true, "PathSaveFace", faces);
            ScanImagesKeeper.Instance.Images.Add(ImagesType.Visible, Jpeg(400, 250));
            AddImages(ImagesType.BackVisible);

            ScanImagesKeeper.Instance.SaveImages(isMRZ: false, waitAddImage: false);

            string face = null;
            // The face is written by the capture worker after SaveImages returns, so the loop
            // polls up to 100 times at 100 ms.
            for (int i = 0; i < 100 && face == null; i++, Thread.Sleep(100))
                face = Directory.Exists(faces) ? Directory.GetFiles(faces).FirstOrDefault() : null;
            Assert.NotNull(face);
            // The real name carries the stamp pattern that Saved replaces with "T".
            Assert.Matches(@"^ANN_LEE_\d{8}_\d{6}_\d{3}\.jpg$", Path.GetFileName(face));
            Assert.Equal(new[] { "ANN_LEE_T_Back.jpg", "ANN_LEE_T_Front.jpg", "faces/ANN_LEE_T.jpg" }, Saved());
        }

        [Fact]
        public void FaceJobsRunAfterAFailedJobAndWhenQueuedAsTheWorkerStops()
        {
            string faces = Path.Combine(Folder, "faces");
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, "page.jpg"), Jpeg(400, 250));
            // The source page is written into Folder, so it appears in Saved as page.jpg.
            Action<string> face = name => FaceRecognizingManager.Manager.CaptureFace(new FileHelper(Folder, "page.jpg"), new FileHelper(faces, name), false);
            TextWriter console = Console.Out;
            int stops = 0;
            // The worker prints this line once it found the queue empty: a job queued then is run too.
            Console.SetOut(new LineHook("Stop Face Capturing Manager", () => { if (Interlocked.Increment(ref stops) == 1) face("late.jpg"); }));
            try
            {
                // A /proc file exists but cannot be deleted, as a locked scan.
                FaceRecognizingManager.Manager.CaptureFace(new FileHelper("/proc/self", "cmdline"), new FileHelper(faces, "locked.jpg"), true);
                face("next.jpg");
                for (int i = 0; i < 100 && stops < 2; i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // The real console is put back even when a step throws, so later output is not
                // swallowed by the hook.
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "faces/late.jpg", "faces/next.jpg", "page.jpg" }, Saved());
        }

        /// <summary>
        /// Only WriteLine(string) is overridden. Other writes go to the underlying StringWriter and
        /// are never looked at or passed on.
        /// </summary>
        sealed class LineHook : StringWriter
        {
            readonly string start;
            readonly Action hook;

            public LineHook(string start, Action hook)
            {
                this.start = start;
                this.hook = hook;
            }

            public override void WriteLine(string value)
            {
                if (value.StartsWith(start, StringComparison.Ordinal))
                    hook();
            }
        }

        /// <summary>
        /// WinForms forms need an STA thread. An exception left unhandled on another thread would
        /// end the process, so it is caught there and thrown again on the test thread after Join.
        /// </summary>
        static void OnUiThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("UI thread failed", error);
        }
    }
}
