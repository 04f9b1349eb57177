/*
 * Maps a validated MRZ codeline to a Card, leaving a date null when any of its parts is zero, and
 * throws OcrException for a result equal to an empty card. A successful Parse also records the
 * document number and names in ExternalConfig.
 */
using System;
using SELVARIA.Shared;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.MmmReader
{
    class MmmPageReaderResult : IcardReaderResult
    {
        #region Variables
        private string rawResult;
        /// <summary>
        /// Copy of the struct given to the constructor; every Parse reads from it.
        /// </summary>
        private MMM.Readers.CodelineDataExtension codelineResult;
        #endregion Variables
        
        #region Properties
        public string RawResult { get { return rawResult; } }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns null unless year, month and day are all positive. Example: 85/3/0 gives null,
        /// while 85/3/12 gives 12 March 1985 with a window ending at 2029. An expiry year is always
        /// 20yy (a document does not expire a century back): 31/6/30 gives 30 June 2031. A month
        /// above 12 or a day past the month's end still throws.
        /// </summary>
        private DateTime? GetValueOfBirtday()
        {
            DateTime? date = null;
            if (codelineResult.DateOfBirth.Year > 0 && codelineResult.DateOfBirth.Month > 0 && codelineResult.DateOfBirth.Day > 0)
                date = new DateTime(new System.Globalization.GregorianCalendar().ToFourDigitYear(codelineResult.DateOfBirth.Year),
                    codelineResult.DateOfBirth.Month, codelineResult.DateOfBirth.Day);
            return date;
        }

        private DateTime? GetValueOfExpirationDate()
        {
            DateTime? date = null;
            // Year % 100 keeps only the last two digits, so a four-digit 2031 stays 2031 while
            // 1999 becomes 2099.
            if (codelineResult.ExpiryDate.Year > 0 && codelineResult.ExpiryDate.Month > 0 && codelineResult.ExpiryDate.Day > 0)
                date = new DateTime(2000 + codelineResult.ExpiryDate.Year % 100,
                    codelineResult.ExpiryDate.Month, codelineResult.ExpiryDate.Day);
            return date;
        }

        public Card Parse()
        {
            // Baseline for the equality test below; it is never returned.
            var card = Card.NewNullSafeCard();
            // Birthdate and ExpirationDate come from the helpers above, so a zero date part gives
            // null here instead of the exception MmmCardReaderResult gets.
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
                Birthdate = GetValueOfBirtday(),
                ExpirationDate = GetValueOfExpirationDate(),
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
                mrzPersonalNumber = codelineResult.PersonNumber,
                mrzDocType = codelineResult.DocType,
                mrzNationality = codelineResult.Nationality,
                mrzNationalityCountry = Aamva.ParserHelper.GetNameOfCountry(codelineResult.Nationality),
                RaceEthnicity = string.Empty
            };

            // If Card.IsEqual reports the parsed card equal to the baseline, OcrException is
            // thrown before ExternalConfig is touched, so callers must be ready to catch it.
            if (Card.IsEqual(parsedResult, card))
                throw new OcrException();
            // Set only after the comparison, so the equality test sees the card before its
            // DataType is assigned.
            parsedResult.DataType = TypeScan.mrz;

            // The null checks keep these values non-null when the codeline has no number or name.
            ExternalConfig.Number = parsedResult.Number ?? string.Empty;
            ExternalConfig.FirstName = parsedResult.FirstName ?? string.Empty;
            ExternalConfig.LastName = parsedResult.LastName ?? string.Empty;

            return parsedResult;
        }
        #endregion Methods

        #region Constructor
        public MmmPageReaderResult(MMM.Readers.CodelineDataExtension Result)
        {
            this.codelineResult = Result;
            // RawResult is the codeline's full Data text.
            this.rawResult = Result.Data;
        }
        #endregion Constructor

    }
}
