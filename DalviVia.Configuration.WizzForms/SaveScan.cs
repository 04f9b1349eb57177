using System.Collections.Concurrent;

namespace DalviVia.Configuration.WizzForms
{
    public enum SaveScan
    {
        PDF417 = 0,
        MRZ = 2,
        MRZandPDF417 = 1,
        PDF417AndMRZ = 4,
        Image = 3,
        OCR = 5
    }
}
