/*
 * Writes one card per call as a quoted, separator-delimited line appended to a file, with a header
 * written first whenever the file does not yet exist. The base class Export sets the card, path
 * and append mode, then calls ProcessExport here. ProcessExport takes the row from the base class
 * and the header from AddHeaderInfo, and both switch to the CustomCsv template when custom CSV is
 * enabled in external configuration. File errors are shown in message boxes or passed to the
 * shared error handler rather than thrown to the caller.
 */
using System;
using System.Text;
using System.IO;
using SELVARIA.Shared;
using SELVARIA.Shared.ErrorHandler;
using DalviVia.Configuration.WizzForms;
using System.Windows.Forms;

namespace DataStore.CsvImport
{
    /// <summary>
    /// Implements CSV data export functionality.
    /// </summary>
    public class CsvExporter : FormattedTextExporterBase
    {
        private string _format;
        private char _separator;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvExporter"/> class.
        /// </summary>
        /// <param name="separator">The separator.</param>
        public CsvExporter(char separator)
        {
            _separator = separator;
            // The doubled braces keep {0} as a placeholder. With ',' the format becomes "{0}", so
            // every field is quoted and followed by the separator.
            _format = string.Format("\"{{0}}\"{0}", _separator);
        }

        protected override void ProcessExport()
        {
            // The row is built before the try block. TrimEnd drops the separator left after the
            // last field, along with any separators at the end of a custom-template row.
            string row = ExportFormattedString(_format).TrimEnd(_separator);
            try
            {
                if (!_append)
                {
                    // In overwrite mode, deleting the file first makes the Exists check below
                    // fail, so a fresh header is written.
                    File.Delete(_path);
                }
                if (!File.Exists(_path))
                {
                    AddHeaderInfo(_path);
                }
                File.AppendAllText(_path, row);
                File.AppendAllText(_path, Environment.NewLine);
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show(string.Format("Lack of rights for access to {0}", _path), "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (IOException ex) when ((ex.HResult & 0xFFFF) == 32 || (ex.HResult & 0xFFFF) == 33)
            {
                // Reached when the low word of HResult is 32 or 33, the Windows sharing and lock
                // violation codes, which occur when another program holds the file open.
                MessageBox.Show(string.Format("Can not Export CSV - file \"{0}\" is opened in another application, please close it and try scan data again", _path), "Error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                //Так как это выгрузчик плагин, то ошибка должна быть выдана в окне интерфейса WizzFroms, а не там, где используется DataStor
                ErrorHelper.Instance.ProcessException(ex);
            }
        }

        /// <summary>
        /// The default header lists the same 24 columns, in the same order, as the base class
        /// default row.
        /// </summary>
        private void AddHeaderInfo(string path)
        {
            if (!ExternalConfig.EnableCustomCsvFile)
            {
                var header = new StringBuilder();
                header.AppendFormat(_format, "Scan Date time");
                header.AppendFormat(_format, "Full Name");
                header.AppendFormat(_format, "First Name");
                header.AppendFormat(_format, "Middle Name");
                header.AppendFormat(_format, "Last Name");
                header.AppendFormat(_format, "IIN");
                header.AppendFormat(_format, "Birthdate");
                header.AppendFormat(_format, "ID Number");
                header.AppendFormat(_format, "Expiration Date");
                header.AppendFormat(_format, "Age");
                header.AppendFormat(_format, "Eyes Color");
                header.AppendFormat(_format, "Height");
                header.AppendFormat(_format, "Weight");
                header.AppendFormat(_format, "Gender");
                header.AppendFormat(_format, "Hair Color");
                header.AppendFormat(_format, "Middle Initial");
                header.AppendFormat(_format, "Class Of Drivers License");
                header.AppendFormat(_format, "Country");
                header.AppendFormat(_format, "City");
                header.AppendFormat(_format, "Address");
                header.AppendFormat(_format, "Postal Code");
                header.AppendFormat(_format, "Issued By");
                header.AppendFormat(_format, "Issue Date");
                header.AppendFormat(_format, "Jurisdiction Code");
                File.AppendAllText(path, header.ToString().TrimEnd(_separator));
                File.AppendAllText(_path, Environment.NewLine);
            }
            else
            {
                var customCsv = new CustomCsv();
                customCsv.CreateHead(_path);
            }
        }
    }
}
