/*
 * Wraps a CodelineDataExtension and maps it to a Card marked as MRZ data for the IcardReaderResult
 * consumer. Parse also records the document number and names in ExternalConfig.
 */
using System;
using SELVARIA.Shared;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.MmmCardReader
{
    public class MmmCardReaderResult : IcardReaderResult
    {
        #region Variables

        private string rawResult;
        /// <summary>
        /// Copy of the struct passed to the constructor; Parse reads every card field from it.
        /// </summary>
        private MMM.Readers.CodelineDataExtension codelineResult;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The full codeline text, taken from the extension's Data field.
        /// </summary>
        public string RawResult { get { return rawResult; } }

        #endregion Properties

        #region Methods

        public Card Parse()
        {
            // Both dates go through ToFourDigitYear. It leaves years of 100 or more unchanged and
            // maps two-digit years by the calendar's window, which ends at 2029 by default, so 85
            // gives 1985 and 25 gives 2025. A zero or out-of-range date part makes the DateTime
            // constructor throw ArgumentOutOfRangeException, so Parse then fails.
            var parsedResult = new Card
            {
                // MMM codeline reader return all dates in 20* format( 20-09-2030), HID AAMVA PDF417 - 19**, so HID more precise, beacuse dates in dl greater than now
                Number = codelineResult.DocNumber,
                Country = codelineResult.IssuingState,
                Address = string.Empty,
                JurisdictionCodeAbbr = Aamva.ParserHelper.GetJurisdictionCode(codelineResult.IssuingState, codelineResult.OptionalData2),
                City = string.Empty,
                PostalCode = string.Empty,
                MiddleName = codelineResult.SecondName,
                Birthdate = new DateTime(new System.Globalization.GregorianCalendar().ToFourDigitYear(codelineResult.DateOfBirth.Year),
                    codelineResult.DateOfBirth.Month, codelineResult.DateOfBirth.Day),
                ExpirationDate = new DateTime(new System.Globalization.GregorianCalendar().ToFourDigitYear(codelineResult.ExpiryDate.Year),
                    codelineResult.ExpiryDate.Month, codelineResult.ExpiryDate.Day),
                FirstName = codelineResult.Forename,
                LastName = codelineResult.Surname,
                FullName = string.Empty,
                Gender = codelineResult.Sex,
                IssuedBy = codelineResult.IssuingState,
                IssuedByCountryName = Aamva.ParserHelper.GetNameOfCountry(codelineResult.IssuingState),
                IIN = string.Empty,
                Height = string.Empty,
                Weight = string.Empty,
                HairColor = string.Empty,
                mrzNationality = codelineResult.Nationality,
                mrzNationalityCountry = Aamva.ParserHelper.GetNameOfCountry(codelineResult.Nationality),
                mrzDocType = codelineResult.DocType,
                mrzPersonalNumber = codelineResult.PersonNumber,
                IssueDate = null,
                DataType = TypeScan.mrz,
                RaceEthnicity = string.Empty
            };

            // The null checks keep ExternalConfig values non-null even when the codeline has no
            // number or name.
            ExternalConfig.Number = parsedResult.Number ?? string.Empty;
            ExternalConfig.FirstName = parsedResult.FirstName ?? string.Empty;
            ExternalConfig.LastName = parsedResult.LastName ?? string.Empty;

            return parsedResult;
        }

        #endregion Methods

        #region Constructor

        public MmmCardReaderResult(MMM.Readers.CodelineDataExtension Result)
        {
            // CodelineDataExtension is a struct, so this stores a copy of its fields; the check
            // digit array is still shared by reference.
            this.codelineResult = Result;
            this.rawResult = Result.Data;
        }

        #endregion Constructor
    }
}
