/*
 * Lets the user define the CSV column layout through an editable template file kept under the
 * common application data folder. The template is a line of quoted column names. CreateHead copies
 * it as the header, and CreateRow replaces each known quoted name with the card's quoted value, so
 * columns can be reordered, removed or surrounded by other text. The static constructor fixes the
 * template path, each instance constructor recreates a missing template with the default layout
 * before CreateHead or CreateRow read it, and ShowEditor opens the file for editing.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using SELVARIA.Shared;

namespace DataStore.CsvImport
{
    /// <summary>
    /// Custom CSV data export functionality.
    /// </summary>
    public class CustomCsv
    {
        private static readonly string FilePatternCsv = "";
        /// <summary>
        /// Each token includes its quotes, so it matches only a whole quoted column name in the
        /// template, not part of a longer name.
        /// </summary>
        private const string FieldTimeScan = "\"Scan Date time\"";
        private const string FieldFullName = "\"Full Name\"";
        private const string FieldFirstName = "\"First Name\"";
        private const string FieldMiddleName = "\"Middle Name\"";
        private const string FieldLastName = "\"Last Name\"";
        private const string FieldIin = "\"IIN\"";
        private const string FieldBirthdate = "\"Birthdate\"";
        private const string FieldNumber = "\"ID Number\"";
        private const string FieldExpirationDate = "\"Expiration Date\"";
        private const string FieldAge = "\"Age\"";
        private const string FieldEyeColor = "\"Eyes Color\"";
        private const string FieldHeight = "\"Height\"";
        private const string FieldWeight = "\"Weight\"";
        private const string FieldGender = "\"Gender\"";
        private const string FieldHairColor = "\"Hair Color\"";
        private const string FieldMiddleInitial = "\"Middle Initial\"";
        private const string FieldClassDriverLicence = "\"Class Of Drivers License\"";
        private const string FieldCountry = "\"Country\"";
        private const string FieldCity = "\"City\"";
        private const string FieldAddress = "\"Address\"";
        private const string FieldPostalCode = "\"Postal Code\"";
        private const string FieldIssuedBy = "\"Issued By\"";
        private const string FieldIssuedDate = "\"Issue Date\"";
        private const string FieldJuridictionCode = "\"Jurisdiction Code\"";
        /// <summary>
        /// Initializes the <see cref="CustomCsv"/> class.
        /// </summary>
        static CustomCsv()
        {
            //Init path to pattern file:
            var directoryRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nautilus", "WizzForms");
            // Runs once per application domain, before any member is used, so FilePatternCsv is
            // set before CheckDefaultFile reads it.
            FilePatternCsv = Path.Combine(directoryRoot, "CustomFormatForCsv.txt");
            //Delete old pattern file
            var oldPath = Path.Combine(directoryRoot, "CustomCsv.txt");
            if (File.Exists(oldPath))
                File.Delete(oldPath);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCsv"/> class.
        /// </summary>
        public CustomCsv()
        {
            CheckDefaultFile();
        }

        /// <summary>
        /// Checks the default file.
        /// </summary>
        private static void CheckDefaultFile()
        {
            // The default template holds all 24 column names separated by commas, matching the
            // Field constants and the default header in CsvExporter.
            if (!File.Exists(FilePatternCsv))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePatternCsv));
                var str = "\"Scan Date time\",\"Full Name\",\"First Name\",\"Middle Name\",\"Last Name\",\"IIN\",\"Birthdate\",\"ID Number\",\"Expiration Date\",\"Age\",\"Eyes Color\",\"Height\",\"Weight\",\"Gender\",\"Hair Color\",\"Middle Initial\",\"Class Of Drivers License\",\"Country\",\"City\",\"Address\",\"Postal Code\",\"Issued By\",\"Issue Date\",\"Jurisdiction Code\"";
                File.WriteAllText(FilePatternCsv, str);
            }
        }

        /// <summary>
        /// Creates the head.
        /// </summary>
        /// <param name="dst">The dst.</param>
        public void CreateHead(string dst)
        {
            // The template is read on every call, so edits made through ShowEditor take effect at
            // the next export without a restart.
            File.AppendAllText(dst, File.ReadAllText(FilePatternCsv) + Environment.NewLine);
        }
        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="card">The card.</param>
        /// <returns></returns>
        public string CreateRow(Card card)
        {
            // Each Replace is ordinal and replaces every occurrence, so a column listed twice is
            // filled twice, names missing from the template are skipped, and other text stays as
            // written. The scan time uses the current clock in MM/dd/yyyy HH:mm:ss. A null Age
            // becomes "" and an age of 42 becomes "42".
            return File.ReadAllText(FilePatternCsv)
                .Replace(FieldTimeScan, string.Format("\"{0:MM/dd/yyyy HH:mm:ss}\"", DateTime.Now).ToString(CultureInfo.CurrentCulture))
                .Replace(FieldFullName, FormatString(card.FullName))
                .Replace(FieldFirstName, FormatString(card.FirstName))
                .Replace(FieldMiddleName, FormatString(card.MiddleName))
                .Replace(FieldLastName, FormatString(card.LastName))
                .Replace(FieldIin, FormatString(card.IIN))
                .Replace(FieldBirthdate, FormatDate(card.Birthdate))
                .Replace(FieldNumber, FormatString(card.Number))
                .Replace(FieldExpirationDate, FormatDate(card.ExpirationDate))
                .Replace(FieldAge, card.Age.HasValue ? "\"" + card.Age.Value.ToString() + "\"" : "\"\"")
                .Replace(FieldHeight, FormatString(card.Height))
                .Replace(FieldWeight, FormatString(card.Weight))
                .Replace(FieldGender, FormatString(card.Gender))
                .Replace(FieldEyeColor, FormatString(card.EyesColor))
                .Replace(FieldHairColor, FormatString(card.HairColor))
                .Replace(FieldMiddleInitial, FormatString(card.MiddleInitial))
                .Replace(FieldClassDriverLicence, FormatString(card.ClassOfDriversLicense))
                .Replace(FieldCountry, FormatString(card.Country))
                .Replace(FieldCity, FormatString(card.City))
                .Replace(FieldAddress, FormatString(card.Address))
                .Replace(FieldIssuedBy, FormatString(card.IssuedBy))
                .Replace(FieldIssuedDate, FormatDate(card.IssueDate))
                .Replace(FieldPostalCode, FormatString(card.PostalCode))
                .Replace(FieldJuridictionCode, FormatString(card.JurisdictionCodeFull));
        }

        /// <summary>
        /// Formats the string.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private string FormatString(string data)
        {
            // Null becomes an empty quoted field and embedded quotes are doubled, so Say "Hi" is
            // written as "Say ""Hi""".
            if (data == null)
                return "\"\"";
            else
                return "\"" + data.Replace("\"", "\"\"") + "\"";
        }
        /// <summary>
        /// Formats the date.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private string FormatDate(DateTime? data)
        {
            // The '/' in the pattern is replaced by the current culture's date separator, so the
            // output follows the machine's regional settings.
            if (data == null)
                return "\"\"";
            else
                return string.Format("\"{0:MM/dd/yyyy}\"", data.Value).ToString(CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Shows the editor.
        /// </summary>
        public static void ShowEditor()
        {
            // Recreates the template if it was deleted, then passes its path to Process.Start so
            // the user can edit it.
            CheckDefaultFile();
            System.Diagnostics.Process.Start(FilePatternCsv);
        }
    }
}
