using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using DalviVia.RegulaModule;
using ImageProcessing;
using SELVARIA.Parsers;
using SELVARIA.Shared;
using Xunit;
using PageSettings = DalviVia.PageReader.AssemblySettings;
using ProgramSettings = DalviVia.Configuration.WizzForms.AssemblySettings;

namespace WizzForms.Tests.Regula
{
    /// <summary>
    /// Documents laid on the Regula reader stand-in (a folder moved into READERDEMO_FOLDER) go
    /// through RegulaCardReader into CardIssuingService, joined as CardReaderFactory joins them.
    /// </summary>
    [Collection("Settings")]
    public class RegulaReaderTests : IDisposable
    {
        readonly string glass = Path.Combine(Path.GetTempPath(), "readerdemo-" + Guid.NewGuid().ToString("N"));
        readonly BlockingCollection<Tuple<string, Card>> cards = new BlockingCollection<Tuple<string, Card>>();
        readonly CardIssuingService service = new CardIssuingService();
        readonly bool showDialog = PageSettings.Default.ShowSaveImageDialog;
        readonly bool autoSave = PageSettings.Default.AutoSaveImg;
        RegulaCardReader reader;

        public RegulaReaderTests()
        {
            Directory.CreateDirectory(glass);
            Environment.SetEnvironmentVariable("READERDEMO_FOLDER", glass);
            // No image chooser and no saved images: the scans here are about the card.
            PageSettings.Default.ShowSaveImageDialog = false;
            PageSettings.Default.AutoSaveImg = false;
            service.CardCreated += (s, e) => cards.Add(e.Data);
        }

        public void Dispose()
        {
            reader?.Dispose();
            PageSettings.Default.ShowSaveImageDialog = showDialog;
            PageSettings.Default.AutoSaveImg = autoSave;
            Directory.Delete(glass, true);
        }

        static string Document(string name, [CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "Documents", name);
        }

        void Open()
        {
            reader = new RegulaCardReader();
            Assert.True(reader.Enabled);
            reader.Loaded += service.Process;
        }

        void Lay(string name)
        {
            string staged = glass + "-" + name;
            Directory.CreateDirectory(staged);
            foreach (string file in Directory.GetFiles(Document(name)))
                File.Copy(file, Path.Combine(staged, Path.GetFileName(file)));
            Directory.Move(staged, Path.Combine(glass, name));
        }

        Tuple<string, Card> NextCard()
        {
            Tuple<string, Card> next;
            Assert.True(cards.TryTake(out next, 15000), "no card was published");
            return next;
        }

        static void AssertPassport(Card card)
        {
            Assert.Equal("LINDQVIST", card.LastName);
            Assert.Equal("ANNA", card.FirstName);
            Assert.Equal("MARIA", card.MiddleName);
            Assert.Equal("X4821937", card.Number);
            Assert.Equal("P", card.mrzDocType);
            Assert.Equal(TypeScan.mrz, card.DataType);
            Assert.Equal(new DateTime(1974, 8, 12), card.Birthdate);
            Assert.Equal(new DateTime(2021, 11, 4), card.IssueDate);
            Assert.Equal(new DateTime(2031, 11, 3), card.ExpirationDate);
        }

        [Fact]
        public void DocumentOnTheReaderIsPublishedAsACard()
        {
            Open();
            Lay("passport");

            var published = NextCard();
            AssertPassport(published.Item2);
            Assert.Contains("<Field_MRZ>X4821937</Field_MRZ>", published.Item1);
        }

        [Fact]
        public void EmptyResultGoesTheUnrecognizedWay()
        {
            bool runProfile = ProgramSettings.Default.IsRunProfileOnUnrecognizedScan;
            ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = true;
            try
            {
                Open();
                Lay("blank");

                Card card = NextCard().Item2;
                Assert.Equal(TypeScan.unrecognized, card.DataType);
                Assert.True(string.IsNullOrEmpty(card.LastName));
                Assert.Empty(cards);
            }
            finally
            {
                ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = runProfile;
            }
        }

        [Fact]
        public void ImagesHandedInAreRecognisedWhateverTheCulture()
        {
            Lay("passport");
            Open();
            IOcrModule ocr = reader;
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                ocr.LoadImages(new Dictionary<ImagesType, byte[]> { { ImagesType.Normal, new byte[] { 1, 2, 3 } } });
                ocr.TryOcrOnFrontImages();
                Assert.False(ocr.OcrSuccess());

                ocr.LoadImages(new Dictionary<ImagesType, byte[]> { { ImagesType.Normal, File.ReadAllBytes(Path.Combine(Document("passport"), "white.jpg")) } });
                ocr.TryOcrOnFrontImages();
                Assert.True(ocr.OcrSuccess());
                ocr.HandleResult();
                AssertPassport(NextCard().Item2);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
