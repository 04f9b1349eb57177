/*
 * Starts the whole program through RunningProgram and feeds it scans, either directly through
 * CardIssuingService.Process or by writing into pty serial ports and a page-reader folder. It then
 * checks what reaches the result, counter and history views, the status bar, saved files and the
 * menu options. Options, trial count and settings are static and saved to disk, so each test first
 * calls Defaults, while the constructor and Dispose, which xUnit runs around every test, capture
 * and put back the values named in Kept. Settings outside that list are saved and restored inside
 * the test that changes them. The Settings collection keeps these tests from running in parallel
 * with other tests of that collection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalviVia.Configuration.WizzForms;
using DalviVia.EseekImageScanner;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;
using SELVARIA.UICommands;
using SELVARIA.Views;
using WizzForms.Tests.PageReader;
using Xunit;
using LicenseChecks = DalviVia.LicenseManager.License.License;

namespace WizzForms.Tests.Program
{
    /// <summary>The program's work item: scans from the readers to the views, and what the Options do.</summary>
    [Collection("Settings")]
    public class ProgramTests : IDisposable
    {
        // Each test starts from a known count of trial scans and known options; what the machine had is put back after it.
        static readonly string[] Kept = { "BarcodeDevice", "ReadingDevice", "DelayReady", "RawLog", "VerifyAge", "Comments", "Sounds" };
        /// <summary>
        /// Field initialisers run when xUnit builds the class for each test, so they capture the
        /// values before Defaults changes them.
        /// </summary>
        readonly int _scansLeft = LicenseChecks.ScanRemainder;
        /// <summary>
        /// Values are read through the settings indexer by name and kept boxed, in the same order
        /// as Kept, so Dispose can write them back by index.
        /// </summary>
        readonly object[] _kept = Kept.Select(name => Cfg[name]).ToArray();

        public void Dispose()
        {
            LicenseChecks.ScanRemainder = _scansLeft;
            for (int i = 0; i < Kept.Length; i++)
                Cfg[Kept[i]] = _kept[i];
            // Saving writes the restored values to disk, so a program started later reads them.
            Cfg.Save(true);
        }

        /// <summary>
        /// Three stripe tracks separated by \n. The second carries the IIN 636014 and the number
        /// 1234567 that the tests expect.
        /// </summary>
        const string Stripe = "%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?\n;6360141234567=240719850704=?\n" +
            "%!!95814      C               1510180BROBLU                          ?";
        /// <summary>
        /// An AAMVA record with DAQ D1234567, street 123 MAIN STREET and birth date 07041985.
        /// VerifyAgeAndCommentsActOnTheShownCard replaces that date to make the holder 18.
        /// </summary>
        const string Pdf417 = "@\n\u001e\rANSI 636014080001DL00310225DLDAQD1234567\nDCSSMITH\nDDEN\nDACJOHN\nDDFN\nDADQUINCY\nDDGN\nDCAC\n" +
            "DCBNONE\nDCDNONE\nDBD01152019\nDBB07041985\nDBA07042024\nDBC1\nDAU070 IN\nDAYBLU\nDAG123 MAIN STREET\nDAISACRAMENTO\n" +
            "DAJCA\nDAK958140000  \nDCF0115201912345\nDCGUSA\nDAZBRO\nDCK19015123456\nDDAF\nDDB08292017\nDAW180\nDDK1\r";
        /// <summary>
        /// Track-1 bank card text whose name field DOE JOHN the credit-card test expects split into
        /// last and first name.
        /// </summary>
        const string BankCard = "%B4111111111111111^DOE JOHN^2512101000000000000000?";

        static MainWorkItemBaseSettings Cfg { get { return MainWorkItemBaseSettings.Default; } }

        /// <summary>
        /// Gives a program started afterwards a known state: 100 trial scans, the serial ports
        /// passed in (empty by default), no delay before Ready, and raw log, age check, comments
        /// and sounds off. The values are saved at once so the program reads them when it starts.
        /// </summary>
        static void Defaults(string barcodePort = "", string stripePort = "")
        {
            LicenseChecks.ScanRemainder = 100;
            Cfg.BarcodeDevice = barcodePort;
            Cfg.ReadingDevice = stripePort;
            Cfg.DelayReady = 0;
            Cfg.RawLog = false;
            Cfg.VerifyAge = false;
            Cfg.Comments = false;
            Cfg.Sounds = false;
            Cfg.Save(true);
        }

        [Fact]
        public void TextFromTheIssuingServiceReachesTheViewsThroughTheBroker()
        {
            Defaults();
            using (var program = new RunningProgram())
            {
                // The assertions follow Process without pumping messages, so the path from the
                // service through the broker to the views completes within this call.
                program.WorkItem.CardIssuingService.Process(Pdf417);

                var result = program.View<ResultView>();
                Assert.NotNull(result);
                Assert.Equal("D1234567", result.Card.Number);
                // In the result list the second column holds the value; in the history list below,
                // the third column holds the card number.
                Assert.Contains(RunningProgram.Child<ListView>(result).Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "123 MAIN STREET");
                Assert.Equal(1, program.View<CounterView>().Count);
                Assert.Equal("D1234567", RunningProgram.Child<ListView>(program.View<HistoryView>()).Items[0].SubItems[2].Text);
                // After the scan, the status bar shows the Ready message again.
                Assert.Equal(OperationProgressInfo.Ready.Message, program.Status);
            }
        }

        [Fact]
        public void PassportOnThePageReaderChosenInTheSettingsIsShownWithItsName()
        {
            Defaults();
            using (var glass = new ReaderGlass("MMM_READERS_FOLDER", "Mmm"))
            {
                // The scanner is chosen before RunningProgram starts the work item, which opens
                // the readers.
                ExternalConfig.SelectScanner = "MmmPageReader";
                using (var program = new RunningProgram())
                {
                    glass.Lay(new[] { "passport" });
                    // The page reader delivers on its own, so the test pumps messages until the
                    // counter shows the passport or 30 s pass.
                    Assert.True(RunningProgram.Pump(() => program.View<CounterView>().Count == 1), "the passport did not arrive");
                    var rows = RunningProgram.Child<ListView>(program.View<ResultView>()).Items.Cast<ListViewItem>();
                    Assert.Contains(rows, i => i.Text == "Name" && i.SubItems[1].Text == "KARIN ELISE HALVORSEN");
                }
            }
        }

        [Fact]
        public void BothSerialReadersDeliverIntoTheRunningProgramAndAPortChoiceReopensTheReader()
        {
            using (var barcode = new Pty())
            using (var stripe = new Pty())
            {
                // Only the barcode port is configured at start; the stripe reader is opened later
                // through the port choice.
                Defaults(barcode.Port, "");
                using (var program = new RunningProgram())
                {
                    // Serial data arrives asynchronously, so the test pumps messages until the
                    // counter reaches 1.
                    barcode.Swipe(Pdf417);
                    Assert.True(RunningProgram.Pump(() => program.View<CounterView>().Count == 1), "the 2D scanner's text did not arrive");
                    Assert.Equal("D1234567", program.View<ResultView>().Card.Number);

                    // Setup > Magnetic Stripe Reader: choosing the port fires event://Device/Initialize, which opens the reader.
                    var choice = new SerialPortsComboBoxCommand(program.WorkItem, Reader.MagneticStripeReader);
                    var port = new SerialPortInfo(stripe.Port, stripe.Port, false);
                    Assert.True(choice.CanExecute(port));
                    choice.Execute(port);
                    // The chosen port is saved as ReadingDevice before the swipe.
                    Assert.Equal(stripe.Port, Cfg.ReadingDevice);

                    stripe.Swipe(Stripe);
                    Assert.True(RunningProgram.Pump(() => program.View<CounterView>().Count == 2), "the stripe did not arrive");
                    Card card = program.View<ResultView>().Card;
                    Assert.Equal("1234567", card.Number);
                    Assert.Equal("SMITH", card.LastName);
                    Assert.Equal(TypeScan.pdf417, card.DataType);
                    // Both scans land in the history, one row each.
                    Assert.Equal(2, RunningProgram.Child<ListView>(program.View<HistoryView>()).Items.Count);
                }
            }
        }

        [Fact]
        public void APortHeldByTheOtherReaderIsRefused()
        {
            // The barcode reader is set to a path, and the stripe reader's choice of the same path
            // must be refused. A bare WorkItem suffices because no program is started.
            Defaults("/tmp/wf-port-held", "");
            var choice = new SerialPortsComboBoxCommand(new Microsoft.Practices.CompositeUI.WorkItem(), Reader.MagneticStripeReader);
            bool accepted = true;
            // CanExecute shows an error box for the refused port. WithModal records its caption
            // and closes it so the call returns.
            string shown = RunningProgram.WithModal(() => accepted = choice.CanExecute(new SerialPortInfo("/tmp/wf-port-held", "", false)), form => form.Close());

            Assert.False(accepted);
            Assert.Contains("COM-port selection error", shown);
            // The no-port choice is accepted even while the barcode port is set.
            Assert.True(choice.CanExecute(SerialPortInfo.None));
        }

        [Fact]
        public void UnrecognizedTextIsAnUnknownCardAndIsSavedWhenAskedTo()
        {
            Defaults();
            // SaveUnrecognizedCard is not among Kept, so its value is put back in the finally
            // block.
            bool saveUnrecognized = ExternalConfig.SaveUnrecognizedCard;
            ExternalConfig.SaveUnrecognizedCard = true;
            try
            {
                using (var program = new RunningProgram())
                {
                    program.WorkItem.CardIssuingService.Process("Hello, this is not a card at all.");

                    Assert.Equal(TypeScan.unrecognized, program.View<ResultView>().Card.DataType);
                    // Single also checks that exactly one file was written under Unrecognized in
                    // the program's data folder, and it holds the text unchanged.
                    string saved = Directory.GetFiles(Path.Combine(program.DataFolder, "Unrecognized")).Single();
                    Assert.Equal("Hello, this is not a card at all.", File.ReadAllText(saved));

                    // An eSeek image without a barcode gives no card: it reaches the parsing-error subscriber, which saves it too.
                    File.Delete(saved);
                    using (var blank = new Bitmap(40, 20))
                    using (var png = new MemoryStream())
                    {
                        blank.Save(png, ImageFormat.Png);
                        // A blank 40 by 20 PNG holds no barcode to read.
                        program.WorkItem.CardIssuingService.Process(new EseekCardReaderResult(png.ToArray()));
                    }
                    // The earlier file was deleted, so the one file now present came from the
                    // image.
                    Assert.Single(Directory.GetFiles(Path.Combine(program.DataFolder, "Unrecognized")));
                }
            }
            finally
            {
                ExternalConfig.SaveUnrecognizedCard = saveUnrecognized;
            }
        }

        [Fact]
        public void ABankCardIsUnknownWhileCreditCardParsingIsOff()
        {
            Defaults();
            bool enabled = ExternalConfig.EnableCreditCardParse;
            try
            {
                using (var program = new RunningProgram())
                {
                    // The option is flipped while the program runs, so each Process reads its
                    // current value.
                    ExternalConfig.EnableCreditCardParse = true;
                    program.WorkItem.CardIssuingService.Process(BankCard);
                    Card card = program.View<ResultView>().Card;
                    Assert.Equal(TypeScan.creditCard, card.DataType);
                    // The name field "DOE JOHN" is rejoined as DOE/JOHN before parsing.
                    Assert.Equal("DOE", card.LastName);
                    Assert.Equal("JOHN", card.FirstName);

                    ExternalConfig.EnableCreditCardParse = false;
                    program.WorkItem.CardIssuingService.Process(BankCard);
                    // With parsing off, the same text is shown as unrecognized.
                    Assert.Equal(TypeScan.unrecognized, program.View<ResultView>().Card.DataType);
                }
            }
            finally
            {
                ExternalConfig.EnableCreditCardParse = enabled;
            }
        }

        [Fact]
        public void RawLogWritesEachScanIntoTheRawFilesFolder()
        {
            Defaults();
            using (var program = new RunningProgram())
            {
                program.WorkItem.CardIssuingService.Process(Stripe);
                string folder = Path.Combine(program.DataFolder, Cfg.RawFiles);
                // With RawLog off, the first scan leaves no raw-files folder.
                Assert.False(Directory.Exists(folder));

                // Executing the command flips RawLog on. The next scan is then written, text
                // unchanged, as the folder's only file.
                new RawLogCommand(program.WorkItem, program.DataFolder).Execute(null);
                Assert.True(Cfg.RawLog);
                program.WorkItem.CardIssuingService.Process(Stripe);
                Assert.Equal(Stripe, File.ReadAllText(Directory.GetFiles(folder).Single()));
            }
        }

        [Fact]
        public void SaveToCsvWritesEachProcessedCardIntoTheCsvLog()
        {
            Defaults();
            var settings = AssemblySettings.Default;
            // These CSV settings belong to AssemblySettings rather than Kept, so they are captured
            // here and restored and saved in the finally block.
            object[] kept = { settings.SaveToCSV, settings.CSVLogFolderPath, settings.IsCreateSingleFileForEachScan, settings.EnableCustomCsvFile };
            try
            {
                using (var program = new RunningProgram())
                {
                    string folder = Path.Combine(program.DataFolder, "csv");
                    settings.SaveToCSV = true;
                    settings.CSVLogFolderPath = folder;
                    settings.IsCreateSingleFileForEachScan = false;
                    settings.EnableCustomCsvFile = false;
                    program.WorkItem.CardIssuingService.Process(Stripe);
                    program.WorkItem.CardIssuingService.Process(Pdf417);

                    string[] lines = File.ReadAllLines(Directory.GetFiles(folder).Single());
                    // Two scans into one file give three lines: a first line before the rows, then
                    // one row per card in the order processed, with values in double quotes.
                    Assert.Equal(3, lines.Length);
                    Assert.Contains("\"1234567\"", lines[1]);
                    Assert.Contains("\"D1234567\"", lines[2]);
                }
            }
            finally
            {
                settings.SaveToCSV = (bool)kept[0];
                settings.CSVLogFolderPath = (string)kept[1];
                settings.IsCreateSingleFileForEachScan = (bool)kept[2];
                settings.EnableCustomCsvFile = (bool)kept[3];
                settings.Save(true);
            }
        }

        [Fact]
        public void VerifyAgeAndCommentsActOnTheShownCard()
        {
            Defaults();
            Cfg.VerifyAge = true;
            Cfg.Comments = true;
            using (var program = new RunningProgram())
            {
                // The birth date is set to exactly 18 years before today in the record's MMddyyyy
                // format. The age therefore comes out as 18, under 21, and the result view's first
                // label shows it.
                string young = Pdf417.Replace("DBB07041985", "DBB" + DateTime.Today.AddYears(-18).ToString("MMddyyyy"));
                program.WorkItem.CardIssuingService.Process(young);
                var result = program.View<ResultView>();
                Assert.Equal("Age: 18 - UNDER 21", RunningProgram.Child<Label>(result).Text);

                RunningProgram.Child<TextBox>(result).Text = "came twice";
                // UpdateCardCommand appends the shown card's number, full name and comment,
                // tab-separated, to Comments.txt in the data folder, and the status shows Saved.
                new UpdateCardCommand(program.WorkItem).Execute(null);
                Assert.Contains("D1234567\tJOHN SMITH\tcame twice", File.ReadAllText(Path.Combine(program.DataFolder, "Comments.txt")));
                Assert.Equal("Saved", program.Status);
            }
        }

        [Fact]
        public void EachOptionFlipsAndSavesItsSetting()
        {
            Defaults();
            // WriteToLog is set off first because its command can only turn it on, as checked at
            // the end.
            Cfg.WriteToLog = false;
            var wi = new Microsoft.Practices.CompositeUI.WorkItem();
            var toggles = new Tuple<UICommand, Func<bool>>[]
            {
                Tuple.Create<UICommand, Func<bool>>(new SoundsCommand(wi), () => Cfg.Sounds),
                Tuple.Create<UICommand, Func<bool>>(new VerifyAgeCommand(wi), () => Cfg.VerifyAge),
                Tuple.Create<UICommand, Func<bool>>(new ShowSplashScreenCommand(wi), () => Cfg.ShowSplashScreen),
                Tuple.Create<UICommand, Func<bool>>(new RawLogCommand(wi), () => Cfg.RawLog),
                Tuple.Create<UICommand, Func<bool>>(new SaveUnrecognizedCommand(wi), () => ExternalConfig.SaveUnrecognizedCard),
            };
            foreach (var toggle in toggles)
            {
                bool before = toggle.Item2();
                // Each command runs twice. The first run must flip the value, the command's
                // Checked state and the saved file; the second must restore the value, leaving the
                // settings as they were.
                toggle.Item1.Execute(null);
                Assert.Equal(!before, toggle.Item2());
                Assert.Equal(!before, toggle.Item1.Checked);
                // A bool formats as True or False, matched between the element's angle brackets.
                // SaveUnrecognizedCard is saved in the Configuration file, the others in
                // MainWorkItemBase.
                Assert.Contains(">" + !before + "<", SavedSettings(toggle.Item1 is SaveUnrecognizedCommand ? "Configuration" : "MainWorkItemBase"));
                toggle.Item1.Execute(null);
                Assert.Equal(before, toggle.Item2());
            }

            // Write to log can be turned on, but not off again from the menu.
            var writeToLog = new WriteToLogCommand(wi);
            writeToLog.Execute(null);
            writeToLog.Execute(null);
            Assert.True(Cfg.WriteToLog);
            Assert.Contains("\"WriteToLog\" group=\"MainWorkItemBase\">True<", SavedSettings("MainWorkItemBase"));
        }

        [Fact]
        public void HideResultKeepsTheDialogsNumberAndHidesTheResultAfterIt()
        {
            Defaults();
            using (var program = new RunningProgram())
            {
                var hideResult = new HideResultCommand(program.WorkItem);
                // The dialog is answered from the timer inside WithModal: its one NumericUpDown is
                // set to 1, and OK closes it.
                RunningProgram.WithModal(() => hideResult.Execute(null), form =>
                {
                    form.Controls.OfType<NumericUpDown>().Single().Value = 1;
                    form.DialogResult = DialogResult.OK;
                });
                Assert.Equal(1, Cfg.DelayReady);
                Assert.Contains("\"DelayReady\" group=\"MainWorkItemBase\">1<", SavedSettings("MainWorkItemBase"));
                // ChangeState refreshes Checked, which must be on once the delay is nonzero.
                hideResult.ChangeState(null);
                Assert.True(hideResult.Checked);

                program.WorkItem.CardIssuingService.Process(Stripe);
                Assert.NotNull(program.Shell.MainWorkspace.ActiveSmartPart);
                // Process shows the result at once. After the delay the workspace has no active
                // part, and Pump waits for that for up to 30 s.
                Assert.True(RunningProgram.Pump(() => program.Shell.MainWorkspace.ActiveSmartPart == null), "the result stayed shown");
            }
        }

        /// <summary>The trial: each scan uses one of the scans left, and at 0 a scan is refused.</summary>
        [Fact]
        public void EachScanCountsDownAndAScanAtZeroIsRefused()
        {
            Defaults();
            // The trial count applies because the program is not registered, which the test checks
            // first.
            Assert.False(LicenseChecks.IsRegistered());
            using (var program = new RunningProgram())
            {
                LicenseChecks.ScanRemainder = 1;
                program.WorkItem.CardIssuingService.Process("%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?");
                // The accepted scan uses the last scan left and is counted.
                Assert.Equal(0, LicenseChecks.ScanRemainder);
                Assert.Equal(1, program.View<CounterView>().Count);

                // The refused scan opens one modal box whose caption is the Warning resource. That
                // caption and the '|' separator are all that WithModal returns.
                string shown = RunningProgram.WithModal(() => program.WorkItem.CardIssuingService.Process("%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?"), form => form.Close());
                // The strings come from the program's own resources in the Shell assembly, so the
                // test does not hard-code their text.
                var resources = new System.Resources.ResourceManager("AG.Properties.Resources", typeof(SELVARIA.Shell).Assembly);
                Assert.Equal(resources.GetString("Warning") + "|", shown);
                Assert.Equal(1, program.View<CounterView>().Count);
                // The refused scan adds nothing to the counter and leaves the evaluation-limit
                // message in the status bar.
                Assert.Equal(resources.GetString("EvalLimitationMessage"), program.Status);
            }
        }

        static string SavedSettings(string prefix)
        {
            // Settings are saved per group as an XML file named after the group, under the common
            // application data folder.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nautilus", "WizzForms", "Settings");
            return File.ReadAllText(Path.Combine(folder, prefix + ".settings.xml"));
        }
    }
}
