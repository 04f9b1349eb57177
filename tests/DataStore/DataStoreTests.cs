/*
 * Tests the data store: card export to CSV with the built-in and the custom header, hex conversion
 * of text, versioned blocks read from an embedded SQL script, and a server search run again after
 * an abort. CsvExportTests gives each test its own temp folder. In Dispose it restores the
 * EnableCustomCsvFile value read when the instance was built, because its tests switch that value.
 * DataStoreTests touches no shared settings, so it is not placed in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DalviVia.Configuration.WizzForms;
using DataStore.Controls;
using DataStore.Cryptography;
using DataStore.CsvImport;
using DataStore.DatabaseSqlExpress;
using SELVARIA.Shared;
using Xunit;

namespace WizzForms.Tests.DataStore
{
    /// <summary>
    /// The CSV tests switch ExternalConfig.EnableCustomCsvFile and the custom template: they run with the other settings tests.
    /// </summary>
    [Collection("Settings")]
    public class CsvExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read per instance because xUnit builds a new instance for each test. Dispose compares
        /// against this value.
        /// </summary>
        private readonly bool _custom = ExternalConfig.EnableCustomCsvFile;

        public CsvExportTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The setting is assigned only when it differs, because each assignment writes the
            // settings file.
            if (ExternalConfig.EnableCustomCsvFile != _custom)
                ExternalConfig.EnableCustomCsvFile = _custom;
            Directory.Delete(_folder, true);
        }

        private static Card NewCard()
        {
            return new Card
            {
                Number = "D1234567", FirstName = "ANNA", MiddleName = "MARIE", LastName = "SMITH", FullName = "ANNA MARIE SMITH",
                Birthdate = new DateTime(1980, 1, 2), ExpirationDate = new DateTime(2030, 1, 2), IssueDate = new DateTime(2022, 1, 2),
                Address = "1 MAIN ST", City = "ALBANY", PostalCode = "12203", Country = "USA", IssuedBy = "NY", Gender = "F", Height = "165 cm",
            };
        }

        private static string[] Lines(string path)
        {
            // Blank lines are dropped so that a trailing newline does not count as a row.
            return File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
        }

        [Fact]
        public void CardsAreWrittenUnderOneHeaderAndOverwrittenWithoutAppend()
        {
            // This test expects the built-in 24-column header, so the custom template must be off.
            if (ExternalConfig.EnableCustomCsvFile)
                ExternalConfig.EnableCustomCsvFile = false;
            string path = Path.Combine(_folder, "scans.csv");
            IExporter exporter = new CsvExporter(',');

            // Two appends to a new file: the header is expected only once, giving three non-blank
            // lines (the header and two rows).
            exporter.Export(NewCard(), path, true);
            exporter.Export(NewCard(), path, true);
            string[] lines = Lines(path);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("\"Scan Date time\",\"Full Name\"", lines[0]);
            Assert.EndsWith("\"Jurisdiction Code\"", lines[0]);
            // The header and every row are expected to have the same 24 fields.
            Assert.Equal(24, lines[0].Split(',').Length);
            Assert.All(lines.Skip(1), row => Assert.Equal(24, row.Split(',').Length));
            Assert.Contains("\"ANNA MARIE SMITH\",\"ANNA\",\"MARIE\",\"SMITH\"", lines[1]);
            Assert.EndsWith("\"NY\"", lines[1]);

            // With append set to false the file is replaced, leaving the header and a single row.
            exporter.Export(NewCard(), path, false);
            Assert.Equal(2, Lines(path).Length);
        }

        [Fact]
        public void CustomTemplateUnderCommonApplicationDataShapesHeaderAndRow()
        {
            string template = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Nautilus", "WizzForms", "CustomFormatForCsv.txt");
            // The machine-wide template is kept here and written back in finally. A template that
            // was absent is deleted again.
            string oldTemplate = File.Exists(template) ? File.ReadAllText(template) : null;
            try
            {
                ExternalConfig.EnableCustomCsvFile = true;
                if (oldTemplate != null)
                    File.Delete(template);
                // Building CustomCsv with no template file present is expected to write a default
                // template that starts with the built-in header.
                new CustomCsv();
                Assert.StartsWith("\"Scan Date time\",\"Full Name\"", File.ReadAllText(template));

                // The template alone decides the columns: only these three, in this order, and
                // split by ';' to match the exporter's separator.
                File.WriteAllText(template, "\"ID Number\";\"Last Name\";\"Address\"");
                var card = NewCard();
                // Quotes inside a value are expected to be doubled, so 1 "MAIN" ST is written as
                // "1 ""MAIN"" ST".
                card.Address = "1 \"MAIN\" ST";
                string path = Path.Combine(_folder, "custom.csv");
                new CsvExporter(';').Export(card, path, true);

                Assert.Equal(new[] { "\"ID Number\";\"Last Name\";\"Address\"", "\"D1234567\";\"SMITH\";\"1 \"\"MAIN\"\" ST\"" }, Lines(path));
            }
            finally
            {
                if (oldTemplate == null)
                    File.Delete(template);
                else
                    File.WriteAllText(template, oldTemplate);
            }
        }

        [Fact]
        public void MissingFolderIsReportedWithoutAskingTheUser()
        {
            if (ExternalConfig.EnableCustomCsvFile)
                ExternalConfig.EnableCustomCsvFile = false;
            string path = Path.Combine(_folder, "missing", "scans.csv");
            // A MessageBox here would block the thread: the error goes to ErrorHelper instead.
            var export = new Thread(() => new CsvExporter(',').Export(NewCard(), path, true)) { IsBackground = true };
            export.Start();
            Assert.True(export.Join(TimeSpan.FromSeconds(30)));
            // The missing folder is not created, so no file may appear.
            Assert.False(File.Exists(path));
        }
    }

    public class DataStoreTests
    {
        [Fact]
        public void HexadecimalRoundTripsTextOutsideTheBasicPlane()
        {
            // é and an emoji that needs a surrogate pair. A, b and é become 41, 62 and E9, and the
            // round trip must bring back the whole pair.
            string text = "Ab\u00e9\U0001F600z";
            string hex = text.ToHexadecimal();
            Assert.StartsWith("41 62 E9 ", hex);
            Assert.Equal(text, hex.FromHexadecimal());
        }

        [Fact]
        public void UpgradeScriptYieldsTheBlocksAfterTheBeginVersion()
        {
            const string resource = "DataStore.DatabaseSqlExpress.Database.sql";
            // From 0.0.0 every block counts as newer. The resource holds one block, 1.0.0, and its
            // script comes back without the Version marker.
            var all = UpgradeInfo.GetUpgradeInfo(resource, new Version(0, 0, 0)).ToList();
            Assert.Single(all);
            Assert.Equal(new Version(1, 0, 0), all[0].Version);
            Assert.Contains("CREATE TABLE [dbo].[Cards]", all[0].SQLScript);
            Assert.DoesNotContain("Version:", all[0].SQLScript);
            // A begin version equal to the only block's version returns nothing, so only strictly
            // later blocks are yielded.
            Assert.Empty(UpgradeInfo.GetUpgradeInfo(resource, new Version(1, 0, 0)));
            Assert.StartsWith("/* Version: 1.0.0 */", UpgradeInfo.GetScript(resource));
        }

        [Fact]
        public void ServerSearchCanRunAgainAfterAnAbort()
        {
            var delivered = new ManualResetEventSlim();
            // The callback sets the event once a server list reaches the caller.
            var controller = new Controller(servers => delivered.Set());
            controller.Refresh();
            // The abort comes right after the start. The flag must drop to false within 60 s
            // before the second search begins.
            controller.AbortSearching();
            Assert.True(SpinWait.SpinUntil(() => !controller.isSearchingAllowServers, TimeSpan.FromSeconds(60)));

            controller.Refresh();
            Assert.True(SpinWait.SpinUntil(() => !controller.isSearchingAllowServers, TimeSpan.FromSeconds(60)));
            // Where SMO can enumerate (not under Mono: SqlDataSourceEnumerator is not implemented there),
            // the second search reaches the caller although the first was aborted.
            if (controller.Table != null)
                Assert.True(delivered.Wait(TimeSpan.FromSeconds(5)));
        }
    }
}
