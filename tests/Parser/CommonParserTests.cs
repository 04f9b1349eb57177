/*
 * Tests that hand one scanned text to CommonParser.Parse and check the result it picks. Fields are
 * read through IdentityCardPresenter.ToDictionary, where dates appear as yyyy-MM-dd. The tests
 * also check the specification string, the parser type and the parser id. Parse returns null for
 * text that matches no layout. When several parsers match, the result with the most fields wins
 * and priority breaks a tie, as two of the MRZ tests show. AssertFields takes alternating field
 * names and expected values, so each test lists only the fields it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA;
using Xunit;

namespace WizzForms.Tests.Parser
{
    /// <summary>
    /// Scanned texts written from the public AAMVA DL/ID, ISO 7813 and ICAO 9303 layouts, parsed
    /// through CommonParser.Parse as the program does.
    /// </summary>
    public class CommonParserTests
    {
        // AAMVA 2013 (version 08) PDF417 text of a California licence (IIN 636014), one DL subfile.
        private const string Aamva2013Body =
            "ANSI 636014080001DL00310225DLDAQD1234567\nDCSSMITH\nDDEN\nDACJOHN\nDDFN\nDADQUINCY\nDDGN\nDCAC\nDCBNONE\n" +
            "DCDNONE\nDBD01152019\nDBB07041985\nDBA07042024\nDBC1\nDAU070 IN\nDAYBLU\nDAG123 MAIN STREET\n" +
            "DAISACRAMENTO\nDAJCA\nDAK958140000  \nDCF0115201912345\nDCGUSA\nDAZBRO\nDCK19015123456\nDDAF\nDDB08292017\n";
        /// <summary>
        /// The body is wrapped in "@", a line feed, a record separator and a carriage return, and
        /// ends with weight and a DDK field before the closing carriage return. The weight-range
        /// test uses the same body but ends it differently.
        /// </summary>
        private const string Aamva2013 = "@\n\x1E\r" + Aamva2013Body + "DAW180\nDDK1\r";

        // AAMVA DL/ID 2000 (version 01) PDF417 text of a New York licence (IIN 636001).
        private const string Aamva2000 =
            "@\n\x1E\rANSI 6360010101DL00290190DLDAAJOHNSON,MARY,ANN\nDAG45 ELM AVE\nDAIALBANY\nDAJNY\nDAK12207\n" +
            "DAQ123456789\nDARD\nDASNONE\nDATNONE\nDBA20250315\nDBB19800315\nDBCF\nDBD20170301\nDAU507\nDAYBRO\n" +
            "DAZBLK\nDAW130\r";

        // AAMVA 2000 magnetic stripe: track 1 state, city, name, address; track 2 IIN, number,
        // expiry YYMM and birth date; track 3 postal code, class, restrictions, endorsements, sex,
        // height, weight, hair and eyes at fixed places.
        private const string Track1 = "%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?";
        /// <summary>
        /// Fixed places are counted from the start. After the postal code and class,
        /// "1510180BROBLU" gives sex 1, height 510, weight 180, hair BRO and eyes BLU.
        /// </summary>
        private const string Track3 = "%!!95814      C               1510180BROBLU                          ?";

        // TD1 line 2 with a state code (MI) in the optional data, as on an enhanced licence.
        private const string Td1Line1 = "I<USAD231458907<<<<<<<<<<<<<<<";
        private const string Td1Line3 = "OCONNOR<<LIAM<PATRICK<<<<<<<<<";

        /// <summary>
        /// A null result fails here with a clear message rather than as a NullReferenceException
        /// later.
        /// </summary>
        private static SortedDictionary<string, string> Card(ParserResult result)
        {
            Assert.NotNull(result);
            return result.IdentityCardPresenter.ToDictionary();
        }

        internal static void AssertFields(ParserResult result, params string[] pairs)
        {
            var card = Card(result);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Presence is checked first so a missing field is reported by its name.
                Assert.True(card.ContainsKey(pairs[i]), pairs[i] + " missing");
                Assert.Equal(pairs[i + 1], card[pairs[i]]);
            }
        }

        [Fact]
        public void Aamva2013Barcode_GivesTheCardOfTheIssuingState()
        {
            var result = CommonParser.Parse(Aamva2013);

            // Version 08 dates are MMDDYYYY, so DBB07041985 gives 1985-07-04. DAK958140000 gives
            // 95814-0000, DBC1 gives Male, and the codes BLU and BRO give Blue and Brown.
            AssertFields(result, "LastName", "SMITH", "FirstName", "JOHN", "MiddleName", "QUINCY", "LicenseNumber", "D1234567",
                "Birthdate", "1985-07-04", "ExpirationDate", "2024-07-04", "IssueDate", "2019-01-15", "Address1", "123 MAIN STREET",
                "City", "SACRAMENTO", "PostalCode", "95814-0000", "IssuedBy", "CA", "CountryCode", "USA", "Gender", "Male",
                "EyeColor", "Blue", "HairColor", "Brown", "WeightLBS", "180", "DocumentType", "DL");
            Assert.Equal("AAMVA DL/ID 2014", result.Specification);
            Assert.Equal(ParserType.AamvaPdf417, result.IdentityCardPresenter.ParserType);
            Assert.NotEqual(Guid.Empty, result.ParserId);
            // The id on the result and the id on its presenter must be the same non-empty GUID.
            Assert.Equal(result.ParserId, result.IdentityCardPresenter.ParserGuid.Value);
        }

        [Fact]
        public void Aamva2013Barcode_IinEndingIn05_IsNotTakenForVersion05()
        {
            // The header becomes "ANSI 636005080001...". The version must still be read from the
            // two digits after the six-digit IIN, 08, and not from the IIN's last two digits.
            Assert.Equal("AAMVA DL/ID 2014", CommonParser.Parse(Aamva2013.Replace("636014", "636005")).Specification);
        }

        [Fact]
        public void Aamva2000Barcode_SplitsTheFullNameAndReadsTheIssuer()
        {
            var result = CommonParser.Parse(Aamva2000);

            // In version 01, DAA holds last, first and middle names separated by commas. Dates are
            // YYYYMMDD, DAU507 gives 5'07", DBCF gives Female and BLK gives Black.
            AssertFields(result, "LastName", "JOHNSON", "FirstName", "MARY", "MiddleName", "ANN", "LicenseNumber", "123456789",
                "Birthdate", "1980-03-15", "ExpirationDate", "2025-03-15", "IssueDate", "2017-03-01", "Address1", "45 ELM AVE",
                "City", "ALBANY", "IssuedBy", "NY", "Gender", "Female", "Height", "5'07\"", "HairColor", "Black");
            Assert.Equal("AAMVA DL/ID 2000", result.Specification);
        }

        [Fact]
        public void ThreeTrackMagneticStripe_GivesTheLicence()
        {
            // Track 2 holds IIN 636014, number 1234567, expiry 2407 and birth date 19850704. The
            // expiry day comes from the birth day, giving 2024-07-04.
            var result = CommonParser.Parse(Track1 + "\n;6360141234567=240719850704=?\n" + Track3);

            AssertFields(result, "LastName", "SMITH", "FirstName", "JOHN", "MiddleName", "Q", "LicenseNumber", "1234567",
                "Birthdate", "1985-07-04", "ExpirationDate", "2024-07-04", "Address1", "123 MAIN ST", "City", "SACRAMENTO",
                "IIN", "636014", "IssuedBy", "CA", "Gender", "Male", "Height", "5'10\"", "WeightLBS", "180",
                "HairColor", "Brown", "EyeColor", "Blue", "ClassificationCode", "C");
            Assert.Equal(ParserType.AamvaMagneticStripe, result.IdentityCardPresenter.ParserType);
        }

        [Fact]
        public void BankCardTrack1_IsACreditCard()
        {
            // Format B track 1 holds "LAST/FIRST". Expiry 2512 means YYMM and gives the last day
            // of that month, 2025-12-31.
            var result = CommonParser.Parse("%B4111111111111111^DOE/JOHN^2512101000000000000000?");

            var card = result.IdentityCardPresenter.CopyProperties<AamvaCard>();
            Assert.Equal("CC", card.DocumentType);
            Assert.Equal("DOE", card.LastName);
            Assert.Equal("JOHN", card.FirstName);
            Assert.Equal("4111111111111111", card.LicenseNumber);
            Assert.Equal(new DateTime(2025, 12, 31), card.ExpirationDate);
        }

        [Fact]
        public void BankCardTrack2_ExpiryFollowsTheSeparator()
        {
            // The number does not start with "59", so the expiry follows the separator directly.
            var result = CommonParser.Parse("6011000999901394=2904101000000000");

            // 2904 gives the last day of April 2029.
            AssertFields(result, "LicenseNumber", "6011000999901394", "ExpirationDate", "2029-04-30");
        }

        [Fact]
        public void Td3PassportMrz_GivesThePassport()
        {
            var result = CommonParser.Parse("P<CANMARTIN<<SARAH<JANE<<<<<<<<<<<<<<<<<<<<<\nAB12345671CAN8503150F3001019<<<<<<<<<<<<<<08");

            AssertFields(result, "DocumentType", "PASSPORT", "LastName", "MARTIN", "FirstName", "SARAH", "MiddleName", "JANE",
                "LicenseNumber", "AB1234567", "Birthdate", "1985-03-15", "ExpirationDate", "2030-01-01", "Gender", "Female",
                "CountryCode", "CAN");
            Assert.Equal(ParserType.Mrz, result.IdentityCardPresenter.ParserType);
        }

        [Fact]
        public void Td1IdCardMrz_GivesTheCard_PriorityBreaksTheTie()
        {
            // The enhanced-licence parser reads as many fields here; the TD1 parser has the higher priority.
            var result = CommonParser.Parse(Td1Line1 + "\n9007208M2807203USA<<<<<<<<<<<2\n" + Td1Line3);

            AssertFields(result, "LastName", "OCONNOR", "FirstName", "LIAM", "MiddleName", "PATRICK", "LicenseNumber", "D23145890",
                "Birthdate", "1990-07-20", "ExpirationDate", "2028-07-20", "Gender", "Male", "CountryCode", "USA");
            Assert.Equal("Travel Document MRtd1", result.Specification);
            Assert.Equal("USA", result.IdentityCardPresenter.ParsedFields["Nationality"]);
        }

        [Fact]
        public void Td1IdCardMrz_FillersInTheSurnameBecomeSpaces()
        {
            var result = CommonParser.Parse(Td1Line1 + "\n9007208M2807203USA<<<<<<<<<<<2\nDE<BRUIJN<<WILLEKE<<<<<<<<<<<<");

            // A single filler inside the surname becomes a space, while the double filler still
            // separates surname from given name.
            AssertFields(result, "LastName", "DE BRUIJN", "FirstName", "WILLEKE");
        }

        [Theory]
        [InlineData("P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\nL898902C3<NOR7408122F1204159459<<<<<<<<<<<20", "L898902C345")]
        [InlineData("I<UTOSTEVENSON<<PETER<JOHN<<<<<<<<<<\nD23145890<NOR3407127M95071227349<<<8", "D23145890734")]
        [InlineData("V<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\nL8988901C<NOR4009078F9612109677<<<<<<<<<<<<<", "L8988901C67")]
        public void TwoLineMrz_NationalityAndLongNumberOverflowAreReadFromLine2(string mrz, string number)
        {
            var result = CommonParser.Parse(mrz);

            AssertFields(result, "LicenseNumber", number);
            Assert.Equal("NOR", result.IdentityCardPresenter.ParsedFields["Nationality"]);
        }

        [Fact]
        public void TextOfNoKnownLayout_GivesNull()
        {
            Assert.Null(CommonParser.Parse("Hello, this is not a card at all."));
        }

        [Fact]
        public void BadHeaderAndEscapedLineFeeds_AreNormalized()
        {
            // The header uses CR LF, the separator is followed by CR LF, line feeds are written as
            // backslash-n, the name is in lower case and there is no closing CR. The result must
            // match the clean text's fields and field count.
            var escaped = "@\r\n\x1E\r\n" + Aamva2013Body.Replace("\n", "\\n").Replace("SMITH", "Smith") + "DAW180\\nDDK1";

            var result = CommonParser.Parse(escaped);

            AssertFields(result, "LastName", "SMITH", "LicenseNumber", "D1234567", "IssuedBy", "CA");
            Assert.Equal(CommonParser.Parse(Aamva2013).ParcedFields.Length, result.ParcedFields.Length);
        }

        [Fact]
        public void ResultWithMostFields_Wins()
        {
            var result = CommonParser.Parse(Td1Line1 + "\n9007208M2807203USA<<<<<<<<MI<0\n" + Td1Line3);

            Assert.Equal("Enhanced Drivers License", result.Specification);
            AssertFields(result, "JurisdictionCode", "MI", "LastName", "OCONNOR");
            Assert.Equal("USA", result.IdentityCardPresenter.ParsedFields["Nationality"]);
        }

        [Fact]
        public void ColoradoSchema_ConvertsTheNumberPrefixAndReadsTheNameFirstNameFirst()
        {
            const string body = "DL00290190DLDAAJOHN,ALLEN,SMITH\nDAG1600 PINE ST\nDAIDENVER\nDAJCO\nDAK80203\nDAQ04123456\nDBA20260101\nDBB19700101\nDBCM\r";

            // The same body is parsed under two IINs, so only the issuing state's rules differ.
            var colorado = CommonParser.Parse("@\n\x1E\rANSI 6360200101" + body);
            var missouri = CommonParser.Parse("@\n\x1E\rANSI 6360300101" + body);

            // Colorado reads DAA as first, middle, last and turns the 04 prefix of DAQ into D.
            // Missouri keeps the number and reads the last name first.
            AssertFields(colorado, "IssuedBy", "CO", "LicenseNumber", "D123456", "FirstName", "JOHN", "MiddleName", "ALLEN", "LastName", "SMITH");
            AssertFields(missouri, "IssuedBy", "MO", "LicenseNumber", "04123456", "LastName", "JOHN");
        }

        [Fact]
        public void WeightRangeCode8_Is281To320Pounds()
        {
            var result = CommonParser.Parse("@\n\x1E\r" + Aamva2013Body + "DCE8\r");

            // Range code 8 replaces a single weight with both ranges.
            AssertFields(result, "WeightLBS", "281-320", "WeightKG", "128-145");
        }

        [Fact]
        public void Stripe_ExpiryMonth88AndShortTrack3_StillParse()
        {
            // Month 88: expires on the first of the month after the birth month; track 3 ends inside the hair colour.
            var result = CommonParser.Parse(Track1 + "\n;6360141234567=288819850704=?\n%!!95814      C               1510180BR");

            // Year 28 with month 88 and a July birth date gives 2028-08-01.
            AssertFields(result, "ExpirationDate", "2028-08-01", "Gender", "Male", "Height", "5'10\"", "WeightLBS", "180");
            Assert.DoesNotContain("HairColor", result.ParcedFields);
        }

        [Fact]
        public void WrappedThreeTrackStripe_IsRead()
        {
            // Each track is wrapped in "{!|" and "|!}" with its track number and without
            // sentinels. Track 3's short postal code still gives 95814-0000.
            var result = CommonParser.Parse("{!|1CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^|!}{!|26360141234567=240719850704=|!}" +
                                            "{!|3!!95814      C               1510180BROBLU|!}");

            Assert.Equal(new Guid("{3D45BADE-FE3B-4c1e-B6AB-7EEA350B9B20}"), result.ParserId);
            AssertFields(result, "LicenseNumber", "1234567", "IIN", "636014", "JurisdictionCode", "CA", "Birthdate", "1985-07-04",
                "ExpirationDate", "2024-07-04", "PostalCode", "95814-0000", "EyeColor", "Blue");
        }
    }
}
