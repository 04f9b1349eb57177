/*
 * Turns the reader's XML results, keyed by result-type number, into a Card. Parse takes the
 * lexical-analysis document, walks each Document_Field_Analysis_Info entry whose LCID is "0", and
 * maps its field type onto a Card property; a later entry of the same type overwrites an earlier
 * one. It then fills middle name and race from fallback fields, throws OcrException when the card
 * is unchanged from a blank one, copies number and names into ExternalConfig, and serialises the
 * whole dictionary into RawResult. RawResult stays empty until a Parse call completes.
 */
using SELVARIA.Shared;
using DalviVia.Configuration.WizzForms;
using ImageProcessing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;

namespace DalviVia.RegulaModule
{
    public class RegulaCardReaderResult : IcardReaderResult
    {
        private string rawResult;
        /// <summary>
        /// This is the caller's dictionary itself, so entries the caller adds or removes later show
        /// up in Parse and in the raw result.
        /// </summary>
        private Dictionary<int, XmlDocument> data;

        public string RawResult => rawResult;

        /// <summary>
        /// Visual text wins, and MRZ text is used only when the visual element is missing or empty.
        /// The result is null when neither element exists, because Item(0) then returns null and
        /// the ?. yields null.
        /// </summary>
        private string GetValue(XmlElement node)
        {
            string val = string.Empty;
            val = node.GetElementsByTagName("Field_Visual").Item(0)?.InnerText;
            if (string.IsNullOrEmpty(val))
            {
                val = node.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText;
            }
            return val;
        }

        public Card Parse()
        {
            // The notification is shown before any field is read, so it appears even when Parse
            // later throws.
            ImageSaver.ShowNotification("WF has processed the document.", "The Document Is Ready");
            // card is the one filled in, and nullSafeCard stays untouched as the baseline for the
            // emptiness check after the loop.
            Card card = Card.NewNullSafeCard();
            Card nullSafeCard = Card.NewNullSafeCard();

            // A missing key throws KeyNotFoundException here.
            XmlNodeList fieldNodes = this.data[(int)READERDEMO.eRPRM_ResultType.RPRM_ResultType_OCRLexicalAnalyze].GetElementsByTagName("Document_Field_Analysis_Info");
            XmlElement fieldElement;
            READERDEMO.eVisualFieldType type;
            // fieldValue is reused across cases and holds only the last field read. The three name
            // holders are kept until after the loop because they serve only as middle-name
            // fallbacks.
            string fieldValue = string.Empty;
            string motherName = string.Empty;
            string fatherName = string.Empty;
            string strMiddleName = string.Empty;

            for (int i = 0; i < fieldNodes.Count; i++)
            {
                fieldElement = (XmlElement)fieldNodes.Item(i);
                // A missing Type element throws NullReferenceException and non-numeric text throws
                // FormatException. This runs before the LCID filter, so even skipped entries must
                // carry a valid type.
                type = (READERDEMO.eVisualFieldType)Convert.ToInt32(fieldElement.GetElementsByTagName("Type").Item(0).InnerText);

                // Only entries whose LCID text is exactly "0" are mapped, and an entry with no
                // LCID element throws here.
                if (fieldElement.GetElementsByTagName("LCID").Item(0).InnerText != "0") continue;

                switch (type)
                {
                    case READERDEMO.eVisualFieldType.ft_Surname:
                        card.LastName = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Surname_And_Given_Names:
                        card.FullName = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Given_Names:
                        string givenNames = GetValue(fieldElement);
                        if (string.IsNullOrEmpty(givenNames)) break;
                        // Example: "ANNA MARIA LUISA" gives FirstName ANNA and MiddleName "MARIA
                        // LUISA". Split always returns at least one element, and a doubled space
                        // yields an empty piece that the join keeps.
                        string[] fullName = givenNames.Split(' ');
                        if (fullName.Length >= 1) card.FirstName = fullName[0];
                        if (fullName.Length >= 2) card.MiddleName = string.Join(" ", fullName, 1, fullName.Length - 1);
                        break;

                    case READERDEMO.eVisualFieldType.ft_Middle_Name:
                        // This is kept aside rather than assigned, so a middle name taken from the
                        // given names takes priority over this field.
                        strMiddleName = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Fathers_Name:
                        fatherName = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Mothers_Name:
                        motherName = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Sex:
                        card.Gender = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Date_of_Birth:
                        fieldValue = GetValue(fieldElement);
                        DateTime birthdate;
                        // Dates are read day first whatever the machine's culture; an unparsable
                        // date leaves the card's value unchanged.
                        if (TryParseDate(fieldValue, out birthdate))
                            card.Birthdate = birthdate;
                        break;
                    case READERDEMO.eVisualFieldType.ft_Place_of_Birth:
                        // Place of birth is written to Country.
                        card.Country = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Nationality:
                        // The nationality name and the nationality code go to separate properties,
                        // and both feed the race fallback after the loop.
                        card.mrzNationalityCountry = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Nationality_Code:
                        card.mrzNationality = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Race_Ethnicity:
                        fieldValue = GetValue(fieldElement);
                        if (string.IsNullOrEmpty(fieldValue)) break;
                        card.RaceEthnicity = fieldValue;
                        break;
                    // Numeric nationality codes are matched and dropped.
                    case READERDEMO.eVisualFieldType.ft_Nationality_Code_Numeric:
                        break;
                    case READERDEMO.eVisualFieldType.ft_Document_Number:
                        card.Number = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Personal_Number:
                        // Unlike GetValue, this reads only MRZ text, so an entry with no MRZ
                        // element sets mrzPersonalNumber to null, overwriting any earlier value.
                        fieldValue = fieldElement.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText;
                        card.mrzPersonalNumber = fieldValue;
                        break;

                    case READERDEMO.eVisualFieldType.ft_Date_of_Expiry:
                        fieldValue = GetValue(fieldElement);
                        DateTime expirationDate;
                        // This uses the same day-first exact parse as the birth date, and a
                        // failure keeps the previous value.
                        if (TryParseDate(fieldValue, out expirationDate))
                            card.ExpirationDate = expirationDate;
                        break;
                    case READERDEMO.eVisualFieldType.ft_Issuing_State_Code:
                        card.IssuedBy = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Issuing_State_Name:
                        card.IssuedByCountryName = GetValue(fieldElement); break;

                    case READERDEMO.eVisualFieldType.ft_Date_of_Issue:
                        fieldValue = GetValue(fieldElement);
                        DateTime issueDate;
                        if (TryParseDate(fieldValue, out issueDate))
                            card.IssueDate = issueDate;
                        break;

                    // Doc type
                    case READERDEMO.eVisualFieldType.ft_Document_Class_Code:
                        // As with the personal number, only MRZ text is used.
                        fieldValue = fieldElement.GetElementsByTagName("Field_MRZ").Item(0)?.InnerText;
                        card.mrzDocType = fieldValue;
                        break;
                    case READERDEMO.eVisualFieldType.ft_Address_City:
                        card.City = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Address_Jurisdiction_Code:
                        card.JurisdictionCodeAbbr = GetValue(fieldElement); break;
                    case READERDEMO.eVisualFieldType.ft_Address_Postal_Code:
                        card.PostalCode = GetValue(fieldElement); break;
                }
            }

            // The fallback order is explicit middle name, then father's name, then mother's name,
            // used only when the given names supplied no second word. Example: given names "JOHN"
            // with father's name "PETER" yield MiddleName PETER.
            if (string.IsNullOrEmpty(card.MiddleName))
            {
                if (!string.IsNullOrEmpty(strMiddleName)) card.MiddleName = strMiddleName;
                else if (!string.IsNullOrEmpty(fatherName)) card.MiddleName = fatherName;
                else if (!string.IsNullOrEmpty(motherName)) card.MiddleName = motherName;
            }
            // The nationality name is used when present; otherwise the nationality code is used,
            // which may itself be null.
            if (string.IsNullOrEmpty(card.RaceEthnicity))
            {
                if (string.IsNullOrEmpty(card.mrzNationalityCountry)) card.RaceEthnicity = card.mrzNationality;
                else card.RaceEthnicity = card.mrzNationalityCountry;
            }

            // The card is compared with a fresh null-safe card, so a run that changed nothing on
            // it raises OcrException instead of returning a blank card.
            if (Card.IsEqual(card, nullSafeCard))
            {
                throw new OcrException();
            }
            // This is set after the check, so the assignment cannot make an otherwise blank card
            // look filled.
            card.DataType = TypeScan.mrz;

            // ExternalConfig gets empty strings instead of null for missing values.
            ExternalConfig.Number = card.Number ?? string.Empty;
            ExternalConfig.FirstName = card.FirstName ?? string.Empty;
            ExternalConfig.LastName = card.LastName ?? string.Empty;
            // The raw result is built only on success, and a throw above leaves it at its previous
            // value.
            SetRawResult();
            return card;
        }

        /// <summary>
        /// There is no null check, so a null dictionary fails only when Parse indexes it.
        /// </summary>
        public RegulaCardReaderResult(Dictionary<int, XmlDocument> _data)
        {
            data = _data;
            rawResult = string.Empty;
        }

        /// <summary>
        /// The formats are exact and parsed with the invariant culture. "5.3.1990", "05/03/1990"
        /// and "1990-03-05" all give 5 March 1990, while month-first text such as "03/25/1990"
        /// fails because 25 is not a month.
        /// </summary>
        private static readonly string[] DateFormats = { "d.M.yyyy", "d/M/yyyy", "yyyy-MM-dd" };

        private static bool TryParseDate(string text, out DateTime date)
        {
            // This returns false for null or empty text too, leaving date at default(DateTime).
            return DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        private void SetRawResult()
        {
            rawResult = string.Empty;
            foreach (var item in data)
            {
                // Each entry becomes "<key;xml>" on its own line, in dictionary enumeration order,
                // and a null document gives "<15;>" for key 15.
                rawResult += "<" + item.Key + ";" + item.Value?.OuterXml + ">" + Environment.NewLine;
            }
        }
    }
}
