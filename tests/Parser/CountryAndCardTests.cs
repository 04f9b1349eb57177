/*
 * Feeds fixed barcode and stripe texts for Common Access Cards, a US territory, Bermuda, Mexican
 * cards and AAMVA licences to CommonParser.Parse, and checks the fields, Specification and
 * ValidationCode it returns. It also calls the ISO 3166 converter and the Soundex encoder
 * directly. Test data are either constants or built by Licence, which wraps a varying number and
 * IIN in an otherwise fixed AAMVA 2013 record, so each test changes one thing at a time. Field
 * checks go through AssertFields from CommonParserTests, which takes name and value pairs. The
 * tests share no state and need no order.
 */
using System.Linq;
using SELVARIA;
using Xunit;
using static WizzForms.Tests.Parser.CommonParserTests;

namespace WizzForms.Tests.Parser
{
    /// <summary>
    /// Common Access Cards, country-specific cards, licence number formats, ISO 3166 codes and
    /// Soundex, on texts written from the public layouts and parsed through CommonParser.Parse as
    /// the program does.
    /// </summary>
    public class CountryAndCardTests
    {
        // CAC PDF417 "N" format: version, PDI 123456789 and DoD ID 1234567890 in base 32, names
        // padded to 20 and 26, dates as base-32 day counts from 1000-01-01 (birth 1985-07-04),
        // category, branch, entitlement, rank, pay plan and grade, issue and expiry, card
        // instance, middle initial.
        private const string CacN =
            "N3LNJ8LS14PC0MIJOHN                DOE                       AVGCAN01CPT   ME03BCSKBDUSAQ";

        // CAC "IDUS" version 3 cards: header, sponsor flag, then fixed-width fields.
        private const string CacDependant =
            "IDUS301360DOE JANE A                 12345678902505130BROGRN1990MAR15YYYYY2023JAN102026JAN10" +
            "DD11732023JAN102026JAN10ANDEP   NAVY              AB+";
        private const string CacSponsor =
            "IDUS301141JOHN Q SMITH               987654321600180BLKBLU1975AUG20YYYDD27652023JAN102026JAN10" +
            "AAACTIVEARMY SGT   E-5 IIIAB+";

        // US Virgin Islands licence read without element separators (AAMVA 2009 order).
        private const string VirginIslands =
            "117ANSI 636062040102DL00290190DLDAQ123456789DCSDOEDACJANEDADANNDBD01152020DBB03151980" +
            "DBA03152028DBC2DAU065 INDAW130DAYBRODAZBLKDAG12 MAIN STDAICHARLOTTE AMALIEDAJVIDAK008020000" +
            "DCF0115202012345DCGUSADDENDDFNDDGNDCADDCBNONEDCDNONE";

        // Bermuda licence: AAMVA header, elements without separators, dates as d-Mon-yyyy.
        private const string Bermuda =
            "@\n\x1E\rANSI 636099040102DL00290190DLDAQ1234567DCSBENNETTDACJOHNDBB14-May-1978DBA14-May-2027" +
            "DBD14-May-2020DBC1DAU070 INDAG12 FRONT STDAIHAMILTONDAK HM11DCGBMU";

        // AAMVA 2013 licence of Connecticut (IIN 636006) or of another issuer, born 15 March 1987.
        private static string Licence(string number, string iin = "636006")
        {
            // Only the DAQ number and the IIN in the header vary. Every other element, including
            // DAJ CT and the birth date 03151987, stays fixed, so a test's outcome depends only on
            // the number and the issuer. Elements end in \n and the record ends in \r.
            return "@\n\x1E\rANSI " + iin + "080102DL00410278ZC03190008DLDAQ" + number + "\nDCSRIVERA\nDACELENA\nDADMARIE\n" +
                   "DBD02102021\nDBB03151987\nDBA03152027\nDBC2\nDAU064 IN\nDAYBRO\nDAG77 ELM ST\nDAIHARTFORD\nDAJCT\n" +
                   "DAK061030000  \nDCF0210202112345\nDCGUSA\nDDEN\nDDFN\nDDGN\nDCAD\nDCBNONE\nDCDNONE\r";
        }

        [Fact]
        public void CacBarcode_GivesTheCardholder()
        {
            var result = CommonParser.Parse(CacN);

            // LicenseNumber holds the DoD ID 1234567890, and the birth date 1985-07-04 comes out
            // of the base-32 day count described above.
            AssertFields(result, "DocumentType", "CAC", "FirstName", "JOHN", "MiddleName", "Q", "LastName", "DOE",
                "Birthdate", "1985-07-04", "LicenseNumber", "1234567890", "CountryCode", "USA");
            Assert.Equal("Common Access Card PDF 417", result.Specification);
            // A CAC result carries no ValidationCode at all, unlike the licences below, where one
            // is present and reports IsValid.
            Assert.Null(result.ValidationCode);
        }

        [Fact]
        public void CacIdusCards_SponsorFlagPicksTheLayout()
        {
            var dependant = CommonParser.Parse(CacDependant);
            var sponsor = CommonParser.Parse(CacSponsor);

            // Height and EyeColor come out already formatted, as feet and inches and as a colour
            // name, rather than as the raw fixed-width codes.
            AssertFields(dependant, "LastName", "DOE", "FirstName", "JANE", "MiddleName", "A", "Birthdate", "1990-03-15",
                "Height", "5'05\"", "EyeColor", "Green", "LicenseNumber", "123456789");
            AssertFields(sponsor, "LastName", "SMITH", "FirstName", "JOHN", "Birthdate", "1975-08-20", "Height", "6'00\"");
            // The two layouts differ in which fields they parse: only the dependant layout yields
            // CHAMPUSFlag, and the sponsor layout yields PayGrade.
            Assert.Contains("CHAMPUSFlag", dependant.ParcedFields);
            Assert.DoesNotContain("CHAMPUSFlag", sponsor.ParcedFields);
            Assert.Contains("PayGrade", sponsor.ParcedFields);
        }

        [Fact]
        public void CacIdusCard_CardIssueAndExpiryDatesReachTheCard()
        {
            AssertFields(CommonParser.Parse(CacDependant), "IssueDate", "2023-01-10", "ExpirationDate", "2026-01-10");
        }

        [Fact]
        public void CacIdusCard_LastFieldEndingInABlank_IsReadToTheEndOfTheText()
        {
            // Replacing AB+ with O+ keeps the text the same length, so every fixed-width field
            // stays in place. Only the last field changes, and it now ends in a blank that must
            // not cut the read short.
            var result = CommonParser.Parse(CacDependant.Replace("AB+", "O+ "));

            AssertFields(result, "LastName", "DOE", "LicenseNumber", "123456789");
            Assert.Contains("BloodType", result.ParcedFields);
        }

        [Fact]
        public void VirginIslandsCard_ReadWithoutSeparators()
        {
            var result = CommonParser.Parse(VirginIslands);

            AssertFields(result, "LicenseNumber", "123456789", "LastName", "DOE", "FirstName", "JANE", "MiddleName", "ANN",
                "Birthdate", "1980-03-15", "ExpirationDate", "2028-03-15", "City", "CHARLOTTE AMALIE",
                "Country", "Virgin Islands of the U.S.", "CountryCode", "VIR", "DocumentType", "DL");
            // Specification names the issuer as Virgin Islands, U.S., while the Country field uses
            // the longer name asserted above.
            Assert.Equal("Virgin Islands, U.S.", result.Specification);
        }

        [Fact]
        public void MexicanCards_KeepEveryGivenName()
        {
            // The consular text has no separators in the name. The expected split takes the first
            // word as first name, the second as middle name, and all the rest as last name.
            var consular = CommonParser.Parse("JUAN CARLOS ALBERTO PEREZ DE LA ROSA Fec Nac. 3/7/1980 Ofna LOS ANGELES Id Doc 12345678");
            // Fields are separated by !! between BOF and EOF. The third field holds all given
            // names, and the first two hold the surnames, which the expected result joins as PEREZ
            // GARCIA.
            var card = CommonParser.Parse("BOF!!PEREZ!!GARCIA!!JUAN CARLOS MARIA!!3/7/1980!!X1!!1.75!!80!!CAFE!!3#CASTANO!!MORENO!!MEDIA!!EOF");

            AssertFields(consular, "FirstName", "JUAN", "MiddleName", "CARLOS", "LastName", "ALBERTO PEREZ DE LA ROSA");
            AssertFields(card, "FirstName", "JUAN", "MiddleName", "CARLOS MARIA", "LastName", "PEREZ GARCIA");
        }

        [Fact]
        public void BermudaCard_AcceptedByItsCountryCode()
        {
            var result = CommonParser.Parse(Bermuda);

            AssertFields(result, "LicenseNumber", "1234567", "LastName", "BENNETT", "Birthdate", "1978-05-14",
                "ExpirationDate", "2027-05-14", "CountryCode", "BMU", "Country", "BERMUDA");
            Assert.Equal("Bermuda", result.Specification);
            // Changing only the DCG element from BMU to GBR must lose the Bermuda specification.
            // The ?. lets the assertion also pass when that text yields no result at all.
            Assert.NotEqual("Bermuda", CommonParser.Parse(Bermuda.Replace("DCGBMU", "DCGGBR"))?.Specification);
        }

        [Fact]
        public void ConnecticutNumber_MustStartWithTheBirthMonthCode()
        {
            var valid = CommonParser.Parse(Licence("031234567"));
            // Licence puts the birth date 03151987 into every record, so the number starting with
            // 03 passes and the one starting with 15, which is no month, is flagged.
            var invalid = CommonParser.Parse(Licence("151234567"));

            AssertFields(valid, "IssuedBy", "CT", "LicenseNumber", "031234567");
            Assert.True(valid.ValidationCode.IsValid);
            // A valid result leaves Errors null rather than empty, while a flagged one lists its
            // codes, here only INVALIDNUMFORMAT.
            Assert.Null(valid.ValidationCode.Errors);
            Assert.False(invalid.ValidationCode.IsValid);
            Assert.Equal(new[] { "INVALIDNUMFORMAT" }, invalid.ValidationCode.Errors);
        }

        /// <summary>
        /// Each row gives an IIN, the issuer code expected for it, and a number fitting the pattern
        /// in its trailing comment. DAJ stays CT in every record, so IssuedBy is expected to follow
        /// the IIN.
        /// </summary>
        [Theory]
        [InlineData("636033", "AL", "123456")]              // 1-8 digits
        [InlineData("636059", "AK", "12345")]               // 1-7 digits
        [InlineData("636026", "AZ", "AB1234")]              // 2 letters, 2-5 digits
        [InlineData("636021", "AR", "1234567")]             // 4-9 digits
        [InlineData("636020", "CO", "A1234")]               // 1 letter, 3-6 digits
        [InlineData("636020", "CO", "AB123")]               // 2 letters, 2-5 digits
        [InlineData("636011", "DE", "12345")]               // 1-7 digits
        [InlineData("636035", "IL", "A123456789012")]       // 1 letter, 11-12 digits
        [InlineData("636037", "IN", "A123456789")]          // 1 letter, 9 digits
        [InlineData("636022", "KS", "K1A2B")]               // letter, digit, letter, digit, letter
        [InlineData("636046", "KY", "A123456789")]          // 1 letter, 8-9 digits
        [InlineData("636007", "LA", "1234567")]             // 1-9 digits
        [InlineData("636041", "ME", "12345678")]            // 7-8 digits
        [InlineData("636032", "MI", "A1234567890")]         // 1 letter, 10 or 12 digits
        [InlineData("636030", "MO", "A123456")]             // 1 letter, 5-9 digits
        [InlineData("636030", "MO", "A123456R")]            // 1 letter, 6 digits, R
        [InlineData("636030", "MO", "12345678AB")]          // 8 digits, 2 letters
        [InlineData("636030", "MO", "123456789A")]          // 9 digits, 1 letter
        [InlineData("636008", "MT", "A1234ABC5")]           // letter, digit, letter or digit, 2 digits, 3 letters, digit
        [InlineData("636008", "MT", "12345678901234")]      // 13-14 digits
        [InlineData("636054", "NE", "A123456")]             // 1 letter, 6-8 digits
        [InlineData("636001", "NY", "A123456789012345678")] // 1 letter, 18 digits
        [InlineData("636001", "NY", "12345678")]            // 8 digits
        [InlineData("636001", "NY", "1234567890123456")]    // 16 digits
        [InlineData("636001", "NY", "ABCDEFGH")]            // 8 letters
        [InlineData("636004", "NC", "1234567890")]          // 1-12 digits
        [InlineData("636023", "OH", "A1234567")]            // 1 letter, 4-8 digits
        [InlineData("636023", "OH", "AB12345")]             // 2 letters, 3-7 digits
        [InlineData("636023", "OH", "12345678")]            // 8 digits
        [InlineData("636029", "OR", "123456789")]           // 1-9 digits
        [InlineData("636005", "SC", "12345678901")]         // 5-11 digits
        [InlineData("636042", "SD", "1234567890")]          // 6-10 digits
        [InlineData("636042", "SD", "123456789012")]        // 12 digits
        [InlineData("636053", "TN", "1234567")]             // 7-9 digits
        [InlineData("636015", "TX", "1234567")]             // 7-8 digits
        [InlineData("636040", "UT", "12345")]               // 4-10 digits
        [InlineData("636000", "VA", "A12345678901")]        // 1 letter, 8-11 digits
        [InlineData("636061", "WV", "AB12345")]             // 1-2 letters, 5-6 digits
        [InlineData("636060", "WY", "1234567890")]          // 9-10 digits
        [InlineData("604431", "PR", "1234567")]             // 5-7 digits
        public void LicenceNumberInAPublishedFormatOfItsIssuer_IsNotFlagged(string iin, string issuer, string number)
        {
            var result = CommonParser.Parse(Licence(number, iin));

            AssertFields(result, "IssuedBy", issuer, "LicenseNumber", number);
            Assert.True(result.ValidationCode.IsValid);
        }

        [Fact]
        public void CountryNamesAndCodes_RoundTrip()
        {
            // ToCountry turns MEX into a name, and ToCode must turn that name back into MEX.
            Assert.Equal("MEX", ISO3166Alpha3Converter.ToCode(ISO3166Alpha3Converter.ToCountry("MEX")));
            Assert.Equal("CANADA", ISO3166Alpha3Converter.ToCountry("CAN"));
            // Name lookup ignores case: the lower-case name still gives USA.
            Assert.Equal("USA", ISO3166Alpha3Converter.ToCode("united states of america"));
            Assert.Equal("GBR", ISO3166Alpha3Converter.ToCode("United Kingdom"));
            Assert.True(ISO3166Alpha3Converter.IsValid("ZAF"));
            Assert.False(ISO3166Alpha3Converter.IsValid("XYZ"));
            // An unknown name yields an empty string, not null.
            Assert.Equal("", ISO3166Alpha3Converter.ToCode("Atlantis"));
        }

        [Fact]
        public void Soundex_CodesSurnames()
        {
            // The encoder is found by reflection in CommonParser's assembly under its full name
            // and invoked as a static method with a null target. If the type or method is renamed,
            // GetType or GetMethod returns null and the test fails with a NullReferenceException.
            var encode = typeof(CommonParser).Assembly.GetType("SELVARIA.SoundexEncoder").GetMethod("EncodeSoundex");
            var codes = new[] { "Robert", "Pfister", "Ashcraft", "Tymczak", "lee" }
                .Select(s => encode.Invoke(null, new object[] { s }).ToString());

            // Robert keeps R, then b=1, r=6, t=3 gives R163. In Pfister the f shares the P's code
            // and is dropped, giving P236. In Ashcraft the c after h repeats the s's code 2 and is
            // merged, giving A261. In Tymczak z repeats c's 2, and k after a vowel counts again,
            // giving T522. lee is upper-cased and padded with zeros to L000.
            Assert.Equal(new[] { "R163", "P236", "A261", "T522", "L000" }, codes);
        }
    }
}
