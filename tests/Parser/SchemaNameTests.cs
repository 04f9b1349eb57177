using SELVARIA;
using Xunit;

namespace WizzForms.Tests.Parser
{
    /// <summary>
    /// Full names split by the issuing state's name rules, read through CommonParser.Parse.
    /// </summary>
    public class SchemaNameTests
    {
        // California (IIN 636014) splits the full name with the default name converter.
        [Theory]
        [InlineData("JOHN DOE JR", "DOE", "JOHN", "")]
        [InlineData("DOE, ,", "DOE", "", "")]
        [InlineData("DE LA CRUZ,MARIA", "DE LA CRUZ", "MARIA", "")]
        public void CaliforniaFullName_GivesTheNameParts(string fullName, string last, string first, string middle)
        {
            var result = CommonParser.Parse("@\n\x1E\rANSI 6360140101DL00290190DLDAA" + fullName + "\nDAJCA\nDAQD1234567\r");

            CommonParserTests.AssertFields(result, "LastName", last, "FirstName", first, "MiddleName", middle);
        }
    }
}
