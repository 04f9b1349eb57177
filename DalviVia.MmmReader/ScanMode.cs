namespace DalviVia.MmmReader
{
    /// <summary>
    /// The page reader's ScanMode setting as this reader reads it; the numbers are those of
    /// SaveScan: PDF417, MRZandPDF417, MRZ and PDF417AndMRZ.
    /// </summary>
    public enum ScanMode
    {
        OnlyPdf417 = 0,
        Both = 1,
        OnlyMrz = 2,
        Global = 4
    }
}
