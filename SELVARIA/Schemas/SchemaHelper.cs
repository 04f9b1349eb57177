/*
 * Normalizes a US postal code to "ddddd-dddd" by keeping digits, padding with zeros and cutting to
 * nine, so "12345" becomes "12345-0000". Null or blank input is returned unchanged.
 */
using System.Linq;

namespace SELVARIA.Schemas
{
    internal static class SchemaHelper
    {
        public static string CleanupUSPostalCode(this string postalCode)
        {
            if (string.IsNullOrWhiteSpace(postalCode))
                return postalCode;

            // отбираем только цифры, отбрасываем " " и "-"
            postalCode = new string((postalCode + "000000000")
                .Where(char.IsDigit)
                .Take(9)
                .ToArray());

            // вставляем "-" после первых 5 цифр.
            postalCode = postalCode.Insert(5, "-");

            return postalCode;
        }
    }
}
