using SELVARIA.Shared;

namespace DataStore.CsvImport
{
    /// <summary>
    /// Exports a scanned card to a file.
    /// </summary>
    public interface IExporter
    {
        void Export(Card card, string path, bool append);
    }
}
