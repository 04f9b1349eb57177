/*
 * Base class for text exporters. Export stores the card, target path and append flag in protected
 * fields, then calls the virtual ProcessExport, which a subclass such as CsvExporter overrides to
 * write the file. Subclasses call ExportFormattedString to build one row. The row comes either
 * from a one-placeholder format applied to each of 24 card fields or from the CustomCsv template,
 * depending on the same configuration flag that CsvExporter checks for the header.
 */
using System;
using System.Linq;
using System.Text;
using SELVARIA.Shared;
using System.Globalization;
using DalviVia.Configuration.WizzForms;

namespace DataStore.CsvImport
{
    /// <summary>
    /// Base class for exporters, that produce delimited text output.
    /// </summary>
    public class FormattedTextExporterBase : IExporter
    {
        /// <summary>
        /// These fields are shared with ProcessExport in subclasses, and each Export call
        /// overwrites them before ProcessExport runs.
        /// </summary>
        protected Card _card;
        protected string _path;
        protected bool _append;


        public void Export(Card card, string path, bool append)
        {
            _card = card;
            _path = path;
            _append = append;

            this.ProcessExport();
        }

        /// <summary>
        /// Builds the exported row using the given format or the custom template.
        /// </summary>
        protected string ExportFormattedString(string Format)
        {
            if (!ExternalConfig.EnableCustomCsvFile)
            {
                //Для того, чтобы упростить поддержу, выделены функции для каждого из выгрузчиков
                return CreateDefaultCsvRow(Format);
            }
            else
            {
                var customCsv = new CustomCsv();
                return customCsv.CreateRow(_card);
            }
        }

        /// <summary>
        /// Empty by default, so calling Export on this base class itself writes nothing.
        /// </summary>
        protected virtual void ProcessExport() { }
        
        /// <summary>
        /// Создает строку, которая будет выгружена в случае стандартного режима выгрузки (без шаблонов)
        /// </summary>
        /// <param name="Format"></param>
        /// <returns></returns>
        private String CreateDefaultCsvRow(String Format)
        {
            StringBuilder row = new StringBuilder();
            // Format must hold exactly one {0} placeholder, and each AppendFormat applies it to
            // one field. Null values, such as a missing name or Age, come out as empty text inside
            // the quotes.
            row.AppendFormat(Format, string.Format("{0:MM/dd/yyyy HH:mm:ss}", DateTime.Now).ToString(CultureInfo.CurrentCulture));
            row.AppendFormat(Format, _card.FullName);
            row.AppendFormat(Format, _card.FirstName);
            row.AppendFormat(Format, _card.MiddleName);
            row.AppendFormat(Format, _card.LastName);
            row.AppendFormat(Format, _card.IIN);
            // A missing date gives an empty field. A present date uses MM/dd/yyyy with the current
            // culture's date separator.
            row.AppendFormat(Format, _card.Birthdate.HasValue ? string.Format("{0:MM/dd/yyyy}", _card.Birthdate).ToString(CultureInfo.CurrentCulture) : string.Empty);
            row.AppendFormat(Format, _card.Number);
            row.AppendFormat(Format, _card.ExpirationDate.HasValue ? string.Format("{0:MM/dd/yyyy}", _card.ExpirationDate).ToString(CultureInfo.CurrentCulture) : string.Empty);
            row.AppendFormat(Format, _card.Age);
            row.AppendFormat(Format, _card.EyesColor);
            // A height ending in a quote, such as 5'10", gets a second quote appended. After
            // wrapping, the field is "5'10""", which a CSV reader reads back as 5'10".
            if (!string.IsNullOrEmpty(_card.Height))
            {
                row.AppendFormat(Format, _card.Height.Contains("\"") ? _card.Height + "\"" : _card.Height);
            }
            else
            {
                row.AppendFormat(Format, string.Empty);
            }
            row.AppendFormat(Format, _card.Weight);
            row.AppendFormat(Format, _card.Gender);
            row.AppendFormat(Format, _card.HairColor);
            row.AppendFormat(Format, _card.MiddleInitial);
            row.AppendFormat(Format, _card.ClassOfDriversLicense);
            row.AppendFormat(Format, _card.Country);
            row.AppendFormat(Format, _card.City);
            row.AppendFormat(Format, _card.Address);
            row.AppendFormat(Format, _card.PostalCode);
            row.AppendFormat(Format, _card.IssuedBy);
            row.AppendFormat(Format, _card.IssueDate.HasValue ? string.Format("{0:MM/dd/yyyy}", _card.IssueDate).ToString(CultureInfo.CurrentCulture) : string.Empty);
            row.AppendFormat(Format, _card.JurisdictionCodeFull);

            return row.ToString();
        }
    }
}
