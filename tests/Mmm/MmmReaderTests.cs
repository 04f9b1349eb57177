/*
 * Tests that drive the page reader and the swipe reader end to end. Each test opens a reader with
 * Open, lays a prepared document folder onto the ReaderGlass, then takes from NextCard the raw
 * text and card that the glass's CardIssuingService published. The glass is built with the test
 * instance and set up before any reader is constructed. Dispose releases the reader before the
 * glass, whose base scope then restores every setting a test changed. The "Settings" collection
 * keeps these tests from running in parallel with others that share the same static settings.
 */
using System;
using System.IO;
using System.Linq;
using DalviVia.MmmCardReader;
using DalviVia.MmmReader;
using MMM.Readers;
using SELVARIA.Shared;
using WizzForms.Tests.PageReader;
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
        /// <summary>
        /// The passport's two TD3 lines. A passport scan must publish them joined by CR LF, and the
        /// bad-check-digit test changes the digit that follows the document number.
        /// </summary>
        const string PassportLine1 = "P<CANHALVORSEN<<KARIN<ELISE<<<<<<<<<<<<<<<<<";
        const string PassportLine2 = "HK472915<9CAN8203173F3109258ZE184226B<<<<<14";

        /// <summary>
        /// CallerFilePath resolves to this file's folder, so "Mmm" selects tests/Mmm/Documents as
        /// the source of laid documents.
        /// </summary>
        readonly ReaderGlass glass = new ReaderGlass("MMM_READERS_FOLDER", "Mmm");
        /// <summary>
        /// Stays null in tests that never call Open, which is why Dispose checks for null.
        /// </summary>
        Shared.CardReader reader;

        public void Dispose()
        {
            // The reader is released first, so it no longer uses the glass when the glass deletes
            // its folder and restores the settings.
            reader?.Dispose();
            glass.Dispose();
        }

        /// <summary>
        /// Availability is asserted first: a reader that did not find the glass by its name would
        /// never publish, and NextCard would only time out. Loaded is subscribed before Enabled is
        /// set, so the handler is in place before the reader starts reading.
        /// </summary>
        void Open(Shared.CardReader opened)
        {
            reader = opened;
            Assert.True(reader.IsAvailable);
            reader.Loaded += glass.Service.Process;
            reader.Enabled = true;
        }

        /// <summary>
        /// The expected values come from PassportLine2. For example, birth 820317 gives 1982-03-17,
        /// expiry 310925 gives 2031-09-25, and ZE184226B is the optional personal number.
        /// </summary>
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
            // The three-letter code CAN is expected as the full country name.
            Assert.Equal("CANADA", card.IssuedByCountryName);
        }

        [Fact]
        public void PassportPageGivesAnMrzCardAndItsImageIsSaved()
        {
            Open(new MmmPageReader());
            glass.Lay(new[] { "passport" });

            // Item1 is the raw text the reader passed on and Item2 is the parsed card.
            var published = glass.NextCard();
            AssertPassport(published.Item2);
            Assert.Equal(PassportLine1 + "\r\n" + PassportLine2, published.Item1);
            // The image is written after the card is published, so the loop polls up to 50 times
            // at 100 ms. Saved reports the time stamp as "T".
            string[] images = new string[0];
            for (int i = 0; i < 50 && images.Length == 0; i++, System.Threading.Thread.Sleep(100))
                images = glass.Saved();
            Assert.Equal(new[] { "KARIN_HALVORSEN_T_Front.jpg" }, images);
        }

        [Fact]
        public void LicencePageIsParsedFromItsBarcode()
        {
            Open(new MmmPageReader());
            glass.Lay(new[] { "licence" });

            Card card = glass.NextCard().Item2;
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
            // Both documents' files go into one folder, so the scan mode alone decides which code
            // is published.
            glass.Lay(new[] { "passport", "licence" });
            Assert.Equal("HALVORSEN", glass.NextCard().Item2.LastName);

            PageSettings.Default.ScanMode = 4; // PDF417AndMRZ: the barcode first
            glass.Lay(new[] { "passport", "licence" });
            Assert.Equal("OKAFOR", glass.NextCard().Item2.LastName);
        }

        [Fact]
        public void RepeatedCaptureOfAnImageKindStillGivesTheCard()
        {
            Open(new MmmPageReader());
            // Two front images in one document: the front is captured twice before the Scan event.
            glass.Lay(new[] { "passport" }, "ImageLightFront.png", File.ReadAllBytes(Path.Combine(glass.Document("passport"), "ImageLightFront.jpg")));
            AssertPassport(glass.NextCard().Item2);
        }

        [Fact]
        public void BadCheckDigitIsRejectedAndTakesTheUnrecognizedWay()
        {
            // Changing the check digit from 9 to 8 makes CheckMrz reject the two-line code. The
            // three-line code with the same Incorrect result must still pass, so only the TD3 path
            // is rejected here.
            var td3 = new CodelineDataExtension { Line1 = PassportLine1, Line2 = PassportLine2.Replace("HK472915<9", "HK472915<8"), CodelineValidationResult = CheckDigitResult.Incorrect };
            Assert.False(MrzValidation.CheckMrz(td3));
            var td1 = new CodelineDataExtension { Line1 = "DLUSAE204188375<<<<<<<<<<<<<<<", Line2 = "9006049M2906047USA<<<<<<<<MI<7", Line3 = "TREMBLAY<<JEAN<LUC<<<<<<<<<<<<", CodelineValidationResult = CheckDigitResult.Incorrect };
            Assert.True(MrzValidation.CheckMrz(td1));

            // With this flag the rejected scan still reaches the service as an unrecognized card,
            // and that card is what NextCard waits for.
            ProgramSettings.Default.IsRunProfileOnUnrecognizedScan = true;
            Open(new MmmPageReader());
            // The extra file is written after the copies, so it replaces any file of the same name
            // from the passport document. Its lines are joined with LF.
            glass.Lay(new[] { "passport" }, "MrzData.txt", System.Text.Encoding.ASCII.GetBytes(PassportLine1 + "\n" + td3.Line2 + "\n"));

            Card card = glass.NextCard().Item2;
            Assert.Equal(TypeScan.unrecognized, card.DataType);
            Assert.True(string.IsNullOrEmpty(card.LastName));
        }

        [Fact]
        public void ReaderNotConnectedIsNotOffered()
        {
            // The reader's name no longer matches the glass folder, so no device of that name is
            // found.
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
            // The swipe reader reports its port as its ID.
            Assert.Equal("COM1", reader.ID);

            glass.Lay(new[] { "stripe" });
            var stripe = glass.NextCard();
            // Only the start is compared, so text after the given tracks does not affect the test.
            Assert.StartsWith("%MIMARQUETTE^OKAFOR$BENEDICT$CHIDI^4410 LAKE SHORE DR^?;6360321234567890=270719791107?%!!49855", stripe.Item1);
            Assert.Equal("OKAFOR", stripe.Item2.LastName);
            Assert.Equal("BENEDICT", stripe.Item2.FirstName);

            // A second document on the same open reader: cards come out of NextCard in the order
            // they were published.
            glass.Lay(new[] { "edl" });
            Card edl = glass.NextCard().Item2;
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
