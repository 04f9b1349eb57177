using System;
using System.IO;
using SELVARIA.Shared;

namespace SELVARIA
{
    /// <summary>Writes the raw text of each unrecognized scan to a file in the Unrecognized folder of the data folder.</summary>
    public class SavingService : ISavingService
    {
        readonly string _folder;

        public SavingService(string appPath)
        {
            _folder = Path.Combine(appPath, "Unrecognized");
        }

        public void SaveUnrecognized(string rawData)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt"), rawData ?? string.Empty);
        }
    }
}
