/*
 * Parses payment card magnetic stripe text into the shared AAMVA field names, so a bank card can
 * be shown through IdentityCardPresenter. ABA reads a track-2-style "PAN=..." string and ATA a
 * track-1-style "%B PAN ^ SURNAME/NAME ^ YYMM ..." string. Both pass the account number to
 * PrimaryAccountNumber.Parse, which checks its digit layout and Luhn check digit, and both turn
 * the expiry year and month into the last day of that month. Each writes the names, expiry,
 * account number, DTYPE "CC" and IIN into a fresh _fields dictionary, and returns null whenever a
 * pattern, the check digit or the month fails, including through any exception.
 * BankCardParserAttribute tags these classes with ParserType.BankCard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.BankCard
{
    [BankCardParser("BankCard", Priority=1, Guid = "{C167EFDA-E671-4D8C-996B-BF8892A92DAE}")]
    public class ABA : IParser
    {
        #region Public methods
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Each parse starts a dictionary of its own, so a second card on this instance adds no duplicate keys.
            _fields = new Dictionary<string, string>();
            try
            {
                // The text must start with 7 to 19 digits followed by '='; anything else returns
                // null before any field is read.
                var match = Regex.Match(scannedText, @"^(?<PAN>\d{7,19})=");

                if (!match.Success)
                {
                    return null;
                }

                // Null here means the digits failed the layout or check-digit test.
                var pan = PrimaryAccountNumber.Parse(match.Groups["PAN"].ToString());

                if (pan == null)
                {
                    return null;
                }

                // Only when the major industry identifier is "59" does a three-digit country code
                // follow the separator (ISO/IEC 7813); other numbers go straight on to the expiry.
                var expression =
                    @"=" +
                    (pan.MajorIndustryIdentifier == "59" ? @"(?<CC>\d{3})" : string.Empty) + //CountryCode,
                    @"(=|" +
                    @"(?<EY>\d\d)" + //LicenseYear,
                    @"(?<EM>\d\d)" + //LicenseMonth,
                    @")(=|" +
                    @"(?<SC>\d{3})" + //PersonalNumber,
                    @")(?<DD>\d*)?"; //Checkdigit

                // This pattern is not anchored, so it matches from the first '=' in the text,
                // which the first pattern placed right after the account number.
                match = Regex.Match(scannedText, expression);
                if (!match.Success)
                {
                    return null;
                }

                // This pattern defines no SURNAME or NAME groups, so both names come out as empty
                // strings.
                var lastName = match.Groups["SURNAME"].ToString();
                var firstName = match.Groups["NAME"].ToString().TrimEnd();
                var countryCode = match.Groups["CC"].ToString();
                var licenseYear = match.Groups["EY"].ToString();
                var licenseMonth = match.Groups["EM"].ToString();

                // If the '=' alternative was taken instead of a year and month, EM is empty and
                // int.Parse throws; the catch below turns that into null.
                var monthNumber = int.Parse(licenseMonth);
                // Two-digit years are read as 2000–2099, so "25" becomes 2025.
                var yearNumber = int.Parse(licenseYear) + 2000;

                if (monthNumber < 1 || monthNumber > 12)
                {
                    return null;
                }

                // The expiry is the last day of the month: year "24" and month "02" give
                // DaysInMonth(2024, 2) = 29 and ExpirationDate "20240229", with the month string
                // keeping its leading zero.
                var day = DateTime.DaysInMonth(yearNumber, monthNumber);

                var personalNumber = match.Groups["SC"].ToString();
                var checkDigit = match.Groups["DD"].ToString();

                _fields.Add(AamvaFields.FirstName, firstName);
                _fields.Add(AamvaFields.LastName, lastName);
                _fields.Add(AamvaFields.ExpirationDate, string.Format(@"{0}{1}{2}", yearNumber, licenseMonth, day));
                // The full account number, check digit included, is stored in the license number
                // field.
                _fields.Add(AamvaFields.LicenseNumber, pan.Value);
                _fields.Add("DTYPE", "CC");
                // The IIN is the first six digits (MII plus issuer identifier) and is added only
                // when it is not blank.
                if (!string.IsNullOrWhiteSpace(pan.IssuerIdentifierNumber))
                {
                    _fields.Add(AamvaFields.IIN, pan.IssuerIdentifierNumber);
                }

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), new string[0]);
            }
            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        /// <summary>
        /// Throws for a null exception; otherwise it only resets Debug.IndentLevel to indent, and
        /// nothing about ex is recorded.
        /// </summary>
        protected static void Error(int indent, Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            Debug.IndentLevel = indent;

        }
        #endregion




        #region Protected fileds

        /// <summary>
        /// Replaced at the start of every Parse call.
        /// </summary>
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

        #endregion
    }

    /// <summary>
    /// Track-1-style parser: after "%B" it expects the account number, '^', an optional three-digit
    /// country code, the surname up to the first '/', the given name up to the next '^', then year,
    /// month, a three-digit SC group and trailing digits.
    /// </summary>
    [BankCardParser("BankCard", Priority = 1, Guid = "{5812A244-03E6-4650-A19E-89206B04867E}")]
	public class ATA : IParser
	{
		#region Public methods
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string>();
			try
			{
			    // For "%B<digits>^DOE/JANE ^2512101", the groups are SURNAME "DOE", NAME "JANE "
			    // (trimmed below to "JANE"), EY "25", EM "12" and SC "101".
			    const string expression =
				    @"%B" + 
					@"(?<PAN>\d{7,19})" +
			        @"\^" +
			        @"(?<CC>\d{3})?" + //CountryCode,
			        @"(?<SURNAME>.+?)" +
			        @"/" +
			        @"(?<NAME>.*?)" +
			        @"\^" +
			        @"(^" +
			        @"|" +
			        @"(?<EY>\d\d)" + //LicenseYear,
			        @"(?<EM>\d\d)" + //LicenseMonth,
			        @")" +
			        @"(^" +
			        @"|" +
			        @"(?<SC>\d{3})" + //PersonalNumber,
			        @")" +
			        @"(?<DD>\d*)?" //Checkdigit
			        ;

				var match = Regex.Match(scannedText, expression);

				if (!match.Success)
				{
					return null;
				}

				var pan = PrimaryAccountNumber.Parse(match.Groups["PAN"].ToString());

				if (pan == null)
				{
					return null;
				}

				var lastName = match.Groups["SURNAME"].ToString();
				var firstName = match.Groups["NAME"].ToString().TrimEnd();
				var countryCode = match.Groups["CC"].ToString();
				var licenseYear = match.Groups["EY"].ToString();
				var licenseMonth = match.Groups["EM"].ToString();

			    // As in ABA, a non-numeric month throws and ends in null, a month outside 1–12
			    // returns null directly, and the expiry is the last day of that month in 2000 +
			    // YY.
			    var monthNumber = int.Parse(licenseMonth);
                var yearNumber = int.Parse(licenseYear) + 2000;

                if (monthNumber < 1 || monthNumber > 12)
                {
                    return null;
                }

                var day = DateTime.DaysInMonth(yearNumber, monthNumber);

                var personalNumber = match.Groups["SC"].ToString();
			    var checkDigit = match.Groups["DD"].ToString();

				_fields.Add(AamvaFields.FirstName, firstName);
				_fields.Add(AamvaFields.LastName, lastName);
                _fields.Add(AamvaFields.ExpirationDate, string.Format(@"{0}{1}{2}", yearNumber, licenseMonth, day));
				_fields.Add(AamvaFields.LicenseNumber, pan.Value);
                _fields.Add("DTYPE", "CC");
				if (!string.IsNullOrWhiteSpace(pan.IssuerIdentifierNumber))
				{
					_fields.Add(AamvaFields.IIN, pan.IssuerIdentifierNumber);
				}

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), new string[0]);
            }
			catch (Exception ex)
			{
                Error(Debug.IndentLevel, ex);
				return null;
			}
		}

	    /// <summary>
	    /// Same behavior as ABA.Error: a null ex throws, otherwise only the indent level is set.
	    /// </summary>
	    protected static void Error(int indent, Exception ex)
	    {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
	        Debug.IndentLevel = indent;

	    }
		#endregion




		#region Protected fileds

        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

		#endregion
	}

    /// <summary>
    /// Applies once per class and is not inherited, so a subclass of a tagged parser is not tagged
    /// itself; Version holds the positional string and ParserType is fixed to BankCard.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class BankCardParserAttribute : Attribute, IParserAttribute
    {

        public BankCardParserAttribute(string positionalString)
        {
            Version = positionalString;
        }

        public string Version { get; private set; }
        public int Priority { get; set; }
        public string Guid { get; set; }

        public ParserType ParserType
        {
            get { return ParserType.BankCard; }
        }

        public string CountryCode { get; set; }
        public string JC { get; set; }
    }

    /// <summary>
    /// Holds an account number split into its parts; instances come from Parse, which returns null
    /// for any number that fails the layout or check-digit test.
    /// </summary>
    internal class PrimaryAccountNumber
    {
        public PrimaryAccountNumber(string value, string iin, string individualAccountIdentifier, string issuerIdentifier, string countryCode, string majorIndustryIdentifier)
        {
            Value = value;
            IssuerIdentifierNumber = iin;
            IndividualAccountIdentifier = individualAccountIdentifier;
            IssuerIdentifier = issuerIdentifier;
            CountryCode = countryCode;
            MajorIndustryIdentifier = majorIndustryIdentifier;
        }

        public string Value { get; private set; }
        public string IssuerIdentifierNumber { get; private set; }
        public string IndividualAccountIdentifier { get; private set; }
        public string IssuerIdentifier { get; private set; }
        public string CountryCode { get; private set; }
        public string MajorIndustryIdentifier { get; private set; }

        /// <summary>
        /// Two layouts are tried. The first takes a two-digit industry identifier of 00, 59 or 89
        /// with a four-digit issuer part, and the second any single digit with a five-digit issuer
        /// part. Either way six digits precede the 0–12 digit account part and one check digit, for
        /// 7 to 19 digits in all, with surrounding whitespace allowed.
        /// </summary>
        internal static PrimaryAccountNumber Parse(string text)
        {
            var match = Regex.Match(text, @"^\s*" +
                                          @"(?<MII>(00|59|89))" +
                                          @"(?<II>" +
                                              @"[\d]{4}" +
                                          @")" +
                                          @"(?<IAI>" +
                                              @"[\d]{0,12}" +
                                          @")" +
                                          @"(?<cd>\d)" +
                                          @"\s*$");

            // A failed Match has Length 0, which is what triggers the fallback pattern.
            if (match.Length == 0)
            {
                match = Regex.Match(text, @"^\s*" +
                                          @"(?<MII>[\d])" +
                                          @"(?<II>" +
                                             @"[\d]{5}" +
                                          @")" +
                                          @"(?<IAI>" +
                                             @"[\d]{0,12}" +
                                          @")" +
                                          @"(?<cd>\d)" +
                                          @"\s*$");
                if (match.Length == 0)
                {
                    return null;
                }
            }

            var issuerIdentifier = match.Groups["II"].ToString();
            var individualAccountIdentifier = match.Groups["IAI"].ToString();
            var majorIndustryIdentifier = match.Groups["MII"].ToString();

            // member is the first six digits and becomes IssuerIdentifierNumber.
            var member = majorIndustryIdentifier + issuerIdentifier;
            var value = member + individualAccountIdentifier + match.Groups["cd"];
            // Only the single-digit identifier "9" from the second pattern sets a country code,
            // taken from the first three issuer digits; "59" and "89" leave it empty.
            var countryCode = majorIndustryIdentifier == "9" ? issuerIdentifier.Substring(0, 3) : string.Empty;
           //Checksum:
            var reversed = value.Reverse().ToArray();
            var count = reversed.Length;
            var sum = 0;
            for (var i = 1; i < count; i++)
            {
                var digit = int.Parse(reversed[i].ToString());
                
                if ((i % 2) != 0)
                {
                    var tmp = (digit << 1);
                    var left = tmp % 10;
                    var right = tmp / 10;
                    digit = left + right;
                }

                sum += digit;
            }
            // The outer % 10 maps a sum ending in 0 to check digit 0 instead of 10.
            var check = ((10 - (sum % 10)) % 10);

            return check == int.Parse(reversed[0].ToString()) ?
                new PrimaryAccountNumber(value, member,
                individualAccountIdentifier, issuerIdentifier,
                countryCode,
                majorIndustryIdentifier) : null;
        }
    }
	
}
