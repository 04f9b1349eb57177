using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DalviVia.MmmCardReader;
using DalviVia.MmmReader;
using MMM.Readers;
using SELVARIA.Parsers;
using SELVARIA.Shared;
using Xunit;
using PageSettings = DalviVia.PageReader.AssemblySettings;
using ProgramSettings = DalviVia.Configuration.WizzForms.AssemblySettings;

namespace WizzForms.Tests.Mmm
{
    /// <summary>
    /// Documents laid on the 3M reader stand-in (a folder moved into MMM_READERS_FOLDER) go through
    /// MmmPageReader or MmmCardReader into CardIssuingService, joined as CardReaderFactory joins them.
    /// </summary>
    [Collection("Settings")]
    public class MmmReaderTests : IDisposable
    {
        const string PassportLine1 = "P<CANHALVORSEN<<KARIN<ELISE<<<<<<<<<<<<<<<<<";
        const string PassportLine2 = "HK472915<9CAN8203173F3109258ZE184226B<<<<<14";

        readonly string glass = Path.Combine(Path.GetTempPath(), "mmm-" + Guid.NewGuid().ToString("N"));
        readonly string saved;
        readonly BlockingCollection<Tuple<string, Card>> cards = new BlockingCollection<Tuple<string, Card>>();
        readonly CardIssuingService service = new CardIssuingService();
        readonly string name = PageSettings.Default.NamePageReader;
        readonly bool showDialog = PageSettings.Default.ShowSaveImageDialog;
        readonly int dialogType = PageSettings.Default.ImageDialogType;
        readonly int scanMode = PageSettings.Default.ScanMode;
        readonly string path = ProgramSettings.Default.PathSaveImage;
        readonly bool front = ProgramSettings.Default.EnableFrontSave;
        readonly bool runProfile = ProgramSettings.Default.IsRunProfileOnUnrecognizedScan;
        Shared.CardReader reader;

        public MmmReaderTests()
        {
            saved = glass + "-images";
            Directory.CreateDirectory(glass);
            Environment.SetEnvironmentVariable("MMM_READERS_FOLDER", glass);
            PageSettings.Default.NamePageReader = Path.GetFileName(glass);
            // No image chooser and no prompt for more images; the images go to a folder of the test.
            PageSettings.Default.ShowSaveImageDialog = false;
            PageSettings.Default.ImageDialogType = 0;
            ProgramSettings.Default.PathSaveImage = saved;
            ProgramSettings.Default.EnableFrontSave = true;
            service.CardCreated += (s, e) => cards.Add(e.Data);
        }

        public void Dispose()
        {
            reader?.Dispose();
            PageSettings.Default.NamePageReader = name;
            PageSettings.Default.ShowSaveImageDialog = showDialog;
            PageSettings.Default.ImageDialogType = dialogType;
            PageSettings.Default.ScanMode = scanMode;
            ProgramSettings.Default.PathSaveImage = path;
            ProgramSettings.Default.EnableFrontSave = front;
            ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = runProfile;
            // A scan saves the program's settings (the last holder), so the restored ones are saved too.
            ProgramSettings.Default.Save(false);
            Directory.Delete(glass, true);
            if (Directory.Exists(saved))
                Directory.Delete(saved, true);
        }

        static string Document(string name, [CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "Documents", name);
        }

        void Open(Shared.CardReader opened)
        {
            reader = opened;
            Assert.True(reader.IsAvailable);
            reader.Loaded += service.Process;
            reader.Enabled = true;
        }

        /// <summary>Lays a document made of the files of the given test documents and one more file.</summary>
        void Lay(string[] documents, string extraName = null, byte[] extra = null)
        {
            string staged = glass + "-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(staged);
            foreach (string file in documents.SelectMany(d => Directory.GetFiles(Document(d))))
                File.Copy(file, Path.Combine(staged, Path.GetFileName(file)));
            if (extraName != null)
                File.WriteAllBytes(Path.Combine(staged, extraName), extra);
            Directory.Move(staged, Path.Combine(glass, Path.GetFileName(staged)));
        }

        Tuple<string, Card> NextCard()
        {
            Tuple<string, Card> next;
            Assert.True(cards.TryTake(out next, 15000), "no card was published");
            return next;
        }

        static void AssertPassport(Card card)
        {
            Assert.Equal(TypeScan.mrz, card.DataType);
            Assert.Equal("HALVORSEN", card.LastName);
            Assert.Equal("KARIN", card.FirstName);
            Assert.Equal("ELISE", card.MiddleName);
            Assert.Equal("HK472915", card.Number);
            Assert.Equal("F", card.Gender);
            Assert.Equal(new DateTime(1982, 3, 17), card.Birthdate);
            Assert.Equal(new DateTime(2031, 9, 25), card.ExpirationDate);
            Assert.Equal("ZE184226B", card.mrzPersonalNumber);
            Assert.Equal("CANADA", card.IssuedByCountryName);
        }

        [Fact]
        public void PassportPageGivesAnMrzCardAndItsImageIsSaved()
        {
            Open(new MmmPageReader());
            Lay(new[] { "passport" });

            var published = NextCard();
            AssertPassport(published.Item2);
            Assert.Equal(PassportLine1 + "\r\n" + PassportLine2, published.Item1);
            string[] images = new string[0];
            for (int i = 0; i < 50 && images.Length == 0; i++, System.Threading.Thread.Sleep(100))
                images = Directory.Exists(saved) ? Directory.GetFiles(saved) : images;
            Assert.Single(images);
            Assert.StartsWith("KARIN_HALVORSEN_", Path.GetFileName(images[0]));
            Assert.EndsWith("_Front.jpg", images[0]);
        }

        [Fact]
        public void LicencePageIsParsedFromItsBarcode()
        {
            Open(new MmmPageReader());
            Lay(new[] { "licence" });

            Card card = NextCard().Item2;
            Assert.Equal(TypeScan.pdf417, card.DataType);
            Assert.Equal("OKAFOR", card.LastName);
            Assert.Equal("M53208814", card.Number);
            Assert.Equal("MI", card.JurisdictionCodeAbbr);
        }

        [Fact]
        public void PageWithBothCodesFollowsTheScanMode()
        {
            Open(new MmmPageReader());
            PageSettings.Default.ScanMode = 1; // MRZandPDF417: the MRZ first
            Lay(new[] { "passport", "licence" });
            Assert.Equal("HALVORSEN", NextCard().Item2.LastName);

            PageSettings.Default.ScanMode = 4; // PDF417AndMRZ: the barcode first
            Lay(new[] { "passport", "licence" });
            Assert.Equal("OKAFOR", NextCard().Item2.LastName);
        }

        [Fact]
        public void RepeatedCaptureOfAnImageKindStillGivesTheCard()
        {
            Open(new MmmPageReader());
            // Two front images in one document: the front is captured twice before the Scan event.
            Lay(new[] { "passport" }, "ImageLightFront.png", File.ReadAllBytes(Path.Combine(Document("passport"), "ImageLightFront.jpg")));
            AssertPassport(NextCard().Item2);
        }

        [Fact]
        public void BadCheckDigitIsRejectedAndTakesTheUnrecognizedWay()
        {
            var td3 = new CodelineDataExtension { Line1 = PassportLine1, Line2 = PassportLine2.Replace("HK472915<9", "HK472915<8"), CodelineValidationResult = CheckDigitResult.Incorrect };
            Assert.False(MrzValidation.CheckMrz(td3));
            var td1 = new CodelineDataExtension { Line1 = "DLUSAE204188375<<<<<<<<<<<<<<<", Line2 = "9006049M2906047USA<<<<<<<<MI<7", Line3 = "TREMBLAY<<JEAN<LUC<<<<<<<<<<<<", CodelineValidationResult = CheckDigitResult.Incorrect };
            Assert.True(MrzValidation.CheckMrz(td1));

            ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = true;
            Open(new MmmPageReader());
            Lay(new[] { "passport" }, "MrzData.txt", System.Text.Encoding.ASCII.GetBytes(PassportLine1 + "\n" + td3.Line2 + "\n"));

            Card card = NextCard().Item2;
            Assert.Equal(TypeScan.unrecognized, card.DataType);
            Assert.True(string.IsNullOrEmpty(card.LastName));
        }

        [Fact]
        public void ReaderNotConnectedIsNotOffered()
        {
            PageSettings.Default.NamePageReader = "another reader";
            using (var absent = new MmmPageReader())
            {
                Assert.False(absent.IsAvailable);
                Assert.False(DalviVia.Configuration.WizzForms.ExternalConfig.EnableMmmReader);
            }
        }

        [Fact]
        public void SwipeReaderPassesTracksAndCodelines()
        {
            Open(new MmmCardReader());
            Assert.Equal("COM1", reader.ID);

            Lay(new[] { "stripe" });
            var stripe = NextCard();
            Assert.StartsWith("%MIMARQUETTE^OKAFOR$BENEDICT$CHIDI^4410 LAKE SHORE DR^?;6360321234567890=270719791107?%!!49855", stripe.Item1);
            Assert.Equal("OKAFOR", stripe.Item2.LastName);
            Assert.Equal("BENEDICT", stripe.Item2.FirstName);

            Lay(new[] { "edl" });
            Card edl = NextCard().Item2;
            Assert.Equal(TypeScan.mrz, edl.DataType);
            Assert.Equal("TREMBLAY", edl.LastName);
            Assert.Equal("JEAN", edl.FirstName);
            Assert.Equal("LUC", edl.MiddleName);
            Assert.Equal("E20418837", edl.Number);
            Assert.Equal("MI", edl.JurisdictionCodeAbbr);
            Assert.Equal("UNITED STATES OF AMERICA", edl.IssuedByCountryName);
        }
    }
}
