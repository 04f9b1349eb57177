namespace DalviVia.PageReader
{
    /// <summary>
    /// A page reader whose scans go through a ScanProcessor and can be followed by an extra image scan.
    /// </summary>
    public interface IPageReader
    {
        /// <summary>
        /// Switches the open extra-image prompt to wait for the next scan.
        /// </summary>
        void SetManualImageScan();

        /// <summary>
        /// Opens the prompt that saves the next scan as an added image.
        /// </summary>
        void ShowAddImageWindow();
    }
}
