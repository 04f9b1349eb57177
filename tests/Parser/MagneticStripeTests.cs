using System;
using SELVARIA;
using Xunit;

namespace WizzForms.Tests.Parser
{
    /// <summary>
    /// Magnetic stripe layouts other than the plain three lines, parsed through CommonParser.Parse.
    /// </summary>
    public class MagneticStripeTests
    {
        // Month 88: expires on the first of the month after the birth month (July 1985, so 2028-08-01).
        [Theory]
        [InlineData("%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?;636014=1234567=288819850704?%!!95814      C    ")]
        [InlineData("{!|1CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^|!}{!|26360141234567=288819850704=|!}{!|3!!95814      C|!}")]
        [InlineData("OHCOLUMBUS^DOE$JANE^12 OAK ST^6360231234567=2888198507040143210  C               151")]
        public void ExpiryMonth88_IsTheFirstOfTheMonthAfterTheBirthMonth(string swipe)
        {
            CommonParserTests.AssertFields(CommonParser.Parse(swipe), "ExpirationDate", "2028-08-01");
        }

        // Track 3 ends inside the fixed fields: the missing ones are left out, the rest is read.
        [Theory]
        [InlineData("%ABEDMONTON^DOE$JANE^12 OAK ST^?;6360281234567=240719850704?#!!T5J3E4      5               M1?",
            "{7A9D047E-6169-4268-BDD6-8E5D93957CFE}")]
        [InlineData("%CASACRAMENTO^SMITH$JOHN$Q^123 MAIN ST^?;%!!95814      C               1510180BROBLU           12345",
            "{A135477F-75A7-48DC-A9F1-82843CF97FC6}")]
        public void ShortTrack3_StillParses(string swipe, string parserGuid)
        {
            var result = CommonParser.Parse(swipe);

            Assert.Equal(new Guid(parserGuid), result?.ParserId);
            CommonParserTests.AssertFields(result, "Gender", "Male");
        }

        [Fact]
        public void Track2Alone_OverflowDigitsEndTheLicenceNumber()
        {
            var result = CommonParser.Parse(";6360151234567=240719850704=8=?");

            CommonParserTests.AssertFields(result, "LicenseNumber", "12345678", "IIN", "636015");
        }
    }
}
