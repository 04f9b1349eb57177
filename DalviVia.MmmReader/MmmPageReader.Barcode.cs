namespace DalviVia.MmmReader
{
    public partial class MmmPageReader
    {
        /// <summary>
        /// Barcode data comes as the text the PDF417 plugin decoded; ScanProcessor fires it as a
        /// licence scan. Empty data leaves the flags as they are.
        /// </summary>
        private void HandleBarcode(object obj)
        {
            var text = obj as string;
            if (string.IsNullOrEmpty(text))
                return;
            _scanProcessor.strPDF417 = text;
            _scanProcessor.isPDF417 = true;
        }
    }
}
