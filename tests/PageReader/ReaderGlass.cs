using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SELVARIA.Parsers;
using SELVARIA.Shared;
using Xunit;

namespace WizzForms.Tests.PageReader
{
    /// <summary>
    /// The glass of a page-reader stand-in (the folder its environment variable names, also the 3M reader's name) with the
    /// settings of ScanSettingsScope: a test document (tests/READER/Documents/NAME) is laid on it by moving a copy in whole,
    /// and the cards that Service publishes are collected.
    /// </summary>
    public sealed class ReaderGlass : ScanSettingsScope
    {
        readonly string glass = Path.Combine(Path.GetTempPath(), "glass-" + Guid.NewGuid().ToString("N"));
        readonly string documents;
        readonly BlockingCollection<Tuple<string, Card>> cards = new BlockingCollection<Tuple<string, Card>>();
        public readonly CardIssuingService Service = new CardIssuingService();

        public ReaderGlass(string variable, string reader, [CallerFilePath] string here = "")
        {
            documents = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), reader, "Documents");
            Directory.CreateDirectory(glass);
            Environment.SetEnvironmentVariable(variable, glass);
            Page.NamePageReader = Path.GetFileName(glass);
            Service.CardCreated += (s, e) => cards.Add(e.Data);
        }

        public string Document(string name)
        {
            return Path.Combine(documents, name);
        }

        /// <summary>Lays a document made of the files of the given test documents and one more file.</summary>
        public void Lay(string[] names, string extraName = null, byte[] extra = null)
        {
            string staged = glass + "-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(staged);
            foreach (string file in names.SelectMany(name => Directory.GetFiles(Document(name))))
                File.Copy(file, Path.Combine(staged, Path.GetFileName(file)));
            if (extraName != null)
                File.WriteAllBytes(Path.Combine(staged, extraName), extra);
            Directory.Move(staged, Path.Combine(glass, Path.GetFileName(staged)));
        }

        public Tuple<string, Card> NextCard()
        {
            Tuple<string, Card> next;
            Assert.True(cards.TryTake(out next, 15000), "no card was published");
            return next;
        }

        public int Waiting
        {
            get { return cards.Count; }
        }

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(glass, true);
        }
    }
}
