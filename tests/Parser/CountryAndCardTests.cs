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

        // AAMVA 2013 Connecticut licence (IIN 636006), born 15 March 1987.
        private static string Connecticut(string number)
        {
            return "@\n\x1E\rANSI 636006080102DL00410278ZC03190008DLDAQ" + number + "\nDCSRIVERA\nDACELENA\nDADMARIE\n" +
                   "DBD02102021\nDBB03151987\nDBA03152027\nDBC2\nDAU064 IN\nDAYBRO\nDAG77 ELM ST\nDAIHARTFORD\nDAJCT\n" +
                   "DAK061030000  \nDCF0210202112345\nDCGUSA\nDDEN\nDDFN\nDDGN\nDCAD\nDCBNONE\nDCDNONE\r";
        }

        [Fact]
        public void CacBarcode_GivesTheCardholder()
        {
            var result = CommonParser.Parse(CacN);

            AssertFields(result, "DocumentType", "CAC", "FirstName", "JOHN", "MiddleName", "Q", "LastName", "DOE",
                "Birthdate", "1985-07-04", "LicenseNumber", "1234567890", "CountryCode", "USA");
            Assert.Equal("Common Access Card PDF 417", result.Specification);
            Assert.Null(result.ValidationCode);
        }

        [Fact]
        public void CacIdusCards_SponsorFlagPicksTheLayout()
        {
            var dependant = CommonParser.Parse(CacDependant);
            var sponsor = CommonParser.Parse(CacSponsor);

            AssertFields(dependant, "LastName", "DOE", "FirstName", "JANE", "MiddleName", "A", "Birthdate", "1990-03-15",
                "Height", "5'05\"", "EyeColor", "Green", "LicenseNumber", "123456789");
            AssertFields(sponsor, "LastName", "SMITH", "FirstName", "JOHN", "Birthdate", "1975-08-20", "Height", "6'00\"");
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
            Assert.Equal("Virgin Islands, U.S.", result.Specification);
        }

        [Fact]
        public void BermudaCard_AcceptedByItsCountryCode()
        {
            var result = CommonParser.Parse(Bermuda);

            AssertFields(result, "LicenseNumber", "1234567", "LastName", "BENNETT", "Birthdate", "1978-05-14",
                "ExpirationDate", "2027-05-14", "CountryCode", "BMU", "Country", "BERMUDA");
            Assert.Equal("Bermuda", result.Specification);
            Assert.NotEqual("Bermuda", CommonParser.Parse(Bermuda.Replace("DCGBMU", "DCGGBR"))?.Specification);
        }

        [Fact]
        public void ConnecticutNumber_MustStartWithTheBirthMonthCode()
        {
            var valid = CommonParser.Parse(Connecticut("031234567"));
            var invalid = CommonParser.Parse(Connecticut("151234567"));

            AssertFields(valid, "IssuedBy", "CT", "LicenseNumber", "031234567");
            Assert.True(valid.ValidationCode.IsValid);
            Assert.Null(valid.ValidationCode.Errors);
            Assert.False(invalid.ValidationCode.IsValid);
            Assert.Equal(new[] { "INVALIDNUMFORMAT" }, invalid.ValidationCode.Errors);
        }

        [Fact]
        public void CountryNamesAndCodes_RoundTrip()
        {
            Assert.Equal("MEX", ISO3166Alpha3Converter.ToCode(ISO3166Alpha3Converter.ToCountry("MEX")));
            Assert.Equal("CANADA", ISO3166Alpha3Converter.ToCountry("CAN"));
            Assert.Equal("USA", ISO3166Alpha3Converter.ToCode("united states of america"));
            Assert.Equal("GBR", ISO3166Alpha3Converter.ToCode("United Kingdom"));
            Assert.True(ISO3166Alpha3Converter.IsValid("ZAF"));
            Assert.False(ISO3166Alpha3Converter.IsValid("XYZ"));
            Assert.Equal("", ISO3166Alpha3Converter.ToCode("Atlantis"));
        }

        [Fact]
        public void Soundex_CodesSurnames()
        {
            var encode = typeof(CommonParser).Assembly.GetType("SELVARIA.SoundexEncoder").GetMethod("EncodeSoundex");
            var codes = new[] { "Robert", "Pfister", "Ashcraft", "Tymczak", "lee" }
                .Select(s => encode.Invoke(null, new object[] { s }).ToString());

            Assert.Equal(new[] { "R163", "P236", "A261", "T522", "L000" }, codes);
        }
    }
}
