using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalviVia.Configuration.WizzForms;
using DalviVia.PageReader;
using ImageProcessing;
using SELVARIA.Shared;
using Xunit;

namespace WizzForms.Tests.PageReader
{
    /// <summary>
    /// One scan through ScanProcessor as a page reader drives it: images are added, the recognition flags
    /// set, HandleResult decides by the scan mode what is fired and what is saved.
    /// </summary>
    [Collection("Settings")]
    public class ScanProcessorTests : ScanSettingsScope
    {
        const string Barcode = "@\nANSI 636014040002DL00410278ZC03190024DLDCSLEE";
        static readonly object MrzResult = new object();
        static readonly string[] AllImages = { "ANN_LEE_T_Back.jpg", "ANN_LEE_T_BackIR.jpg", "ANN_LEE_T_Front.jpg", "ANN_LEE_T_FrontIR.jpg" };

        readonly List<object> fired = new List<object>();

        ScanProcessor Scan(bool mrz, bool pdf417, Action<object> receiver = null)
        {
            var processor = new ScanProcessor(Readers.MMM, receiver ?? fired.Add);
            processor.Refresh();
            // The 3M reader's names for the images the keeper calls Visible, IR and their back sides.
            processor.AddImageToList(ImagesType.ImageFront, Jpeg());
            processor.AddImageToList(ImagesType.FrontIR, Jpeg());
            processor.AddImageToList(ImagesType.ImageRear, Jpeg());
            processor.AddImageToList(ImagesType.RearIR, Jpeg());
            processor.isMRZ = mrz;
            processor.PageReaderResult = mrz ? MrzResult : null;
            processor.isPDF417 = pdf417;
            processor.strPDF417 = pdf417 ? Barcode : string.Empty;
            return processor;
        }

        [Theory]
        [InlineData(SaveScan.PDF417, false, true, "pdf417")]
        [InlineData(SaveScan.PDF417, true, false, "unrecognized")]
        [InlineData(SaveScan.MRZandPDF417, true, true, "mrz")]
        [InlineData(SaveScan.MRZandPDF417, false, true, "pdf417")]
        [InlineData(SaveScan.MRZandPDF417, false, false, "unrecognized")]
        [InlineData(SaveScan.MRZ, false, true, "unrecognized")]
        [InlineData(SaveScan.PDF417AndMRZ, true, true, "pdf417")]
        [InlineData(SaveScan.PDF417AndMRZ, true, false, "mrz")]
        [InlineData(SaveScan.PDF417AndMRZ, false, false, "unrecognized")]
        [InlineData(SaveScan.Image, true, true, "none")]
        [InlineData(SaveScan.OCR, false, false, "none")]
        public void EachScanModeFiresWhatItRecognisesAndRunsTheProfileOnTheRest(SaveScan mode, bool mrz, bool pdf417, string expected)
        {
            Page.ScanMode = (int)mode;
            App.IsRunProfileOnUnrecognizedScan = true;

            Scan(mrz, pdf417).HandleResult();

            switch (expected)
            {
                case "mrz":
                    Assert.Same(MrzResult, Assert.Single(fired));
                    break;
                case "pdf417":
                    Assert.Equal(Barcode, Assert.Single(fired));
                    break;
                case "none":
                    Assert.Empty(fired);
                    break;
                case "unrecognized":
                    // The program gets an unrecognized card; only the front image is kept, apart.
                    Card card = Assert.IsAssignableFrom<IcardReaderResult>(Assert.Single(fired)).Parse();
                    Assert.Equal(TypeScan.unrecognized, card.DataType);
                    Assert.Equal(new[] { "Unrecognized/T_Front.jpg" }, Saved());
                    return;
            }
            Assert.Equal(AllImages, Saved());
        }

        [Fact]
        public void ParserRejectingTheMrzMakesTheScanUnrecognised()
        {
            Page.ScanMode = (int)SaveScan.MRZ;
            Page.EnableAutoSaveUnrecognizedImages = true;
            int calls = 0;

            Scan(mrz: true, pdf417: false, receiver: data => { calls++; throw new OcrException(); }).HandleResult();

            // Saved as unprocessed without the IR images, and nothing else is fired.
            Assert.Equal(1, calls);
            Assert.Equal(new[] { "Unprocessed/T_Back.jpg", "Unprocessed/T_Front.jpg" }, Saved());
        }

        [Fact]
        public void ImagesAreDroppedWithoutAutoSaveUnlessAnAddedImageIsAwaited()
        {
            Page.AutoSaveImg = false;
            Scan(mrz: true, pdf417: false).HandleResult();
            Assert.Empty(Saved());

            fired.Clear();
            ScanProcessor processor = Scan(mrz: true, pdf417: false);
            processor.waitAddImage = true;
            processor.HandleResult();

            // The awaited scan is only an image: nothing is fired, everything is saved, the wait ends.
            Assert.Empty(fired);
            Assert.False(processor.waitAddImage);
            Assert.Equal(AllImages, Saved());
        }

        [Fact]
        public void EachUnrecognisedScanAsksWhetherToKeepItsImages()
        {
            // Where WPF cannot load, Mono fails the first load with FileNotFoundException and every later
            // one with TypeLoadException: each scan still gets the message box, and Yes keeps its images.
            for (int scan = 0; scan < 3; scan++)
            {
                var scanning = new Thread(Scan(mrz: false, pdf417: false).HandleResult) { IsBackground = true };
                scanning.Start();
                Form box = null;
                for (int wait = 0; box == null && wait < 200; wait++)
                {
                    Thread.Sleep(50);
                    box = Application.OpenForms.OfType<Form>().FirstOrDefault(form => form.Modal);
                }
                Assert.NotNull(box);
                box.Invoke((Action)(() => box.DialogResult = DialogResult.Yes));
                Assert.True(scanning.Join(10000));
                Assert.Empty(fired);
                Assert.Equal(AllImages, Saved());
                Directory.Delete(Folder, true);
            }
        }
    }
}
