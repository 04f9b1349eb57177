/*
 * Tests that a document laid on a ReaderGlass is read by RegulaCardReader and published as a Card
 * with the expected fields. Each test calls Open, which hooks the reader's Loaded event to
 * glass.Service.Process, so glass.NextCard returns what was published as a pair of raw result text
 * and Card. The tests change static settings and the current culture, so the shared xUnit
 * collection keeps them from running in parallel with other tests in it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DalviVia.RegulaModule;
using ImageProcessing;
using SELVARIA.Shared;
using WizzForms.Tests.PageReader;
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
        readonly ReaderGlass glass = new ReaderGlass("READERDEMO_FOLDER", "Regula");
        RegulaCardReader reader;

        public RegulaReaderTests()
        {
            // No saved images: the scans here are about the card.
            PageSettings.Default.AutoSaveImg = false;
        }

        public void Dispose()
        {
            // The reader is null if Open was never reached or its constructor threw.
            reader?.Dispose();
            glass.Dispose();
        }

        void Open()
        {
            reader = new RegulaCardReader();
            Assert.True(reader.Enabled);
            // This subscription routes each loaded result into the glass's service.
            reader.Loaded += glass.Service.Process;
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
            glass.Lay(new[] { "passport" });

            var published = glass.NextCard();
            AssertPassport(published.Item2);
            // Item1 is the raw result text, which carries the MRZ field as an XML element.
            Assert.Contains("<Field_MRZ>X4821937</Field_MRZ>", published.Item1);
        }

        [Fact]
        public void EmptyResultGoesTheUnrecognizedWay()
        {
            // With this set, an empty result is expected to still publish a card, typed
            // unrecognized.
            ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = true;
            Open();
            glass.Lay(new[] { "blank" });

            Card card = glass.NextCard().Item2;
            Assert.Equal(TypeScan.unrecognized, card.DataType);
            Assert.True(string.IsNullOrEmpty(card.LastName));
            // No further cards are left waiting after the single unrecognized one.
            Assert.Equal(0, glass.Waiting);
        }

        [Fact]
        public void ImagesHandedInAreRecognisedWhateverTheCulture()
        {
            // Lay comes before Open here, so the passport folder exists when glass.Document
            // resolves its path.
            glass.Lay(new[] { "passport" });
            Open();
            IOcrModule ocr = reader;
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // The image goes straight through the IOcrModule interface rather than through
                // Loaded.
                ocr.LoadImages(new Dictionary<ImagesType, byte[]> { { ImagesType.Normal, File.ReadAllBytes(Path.Combine(glass.Document("passport"), "white.jpg")) } });
                ocr.TryOcrOnFrontImages();
                Assert.True(ocr.OcrSuccess());
                ocr.HandleResult();
                AssertPassport(glass.NextCard().Item2);
            }
            finally
            {
                // Restoring the culture keeps en-US from leaking into later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
