/*
 * Accepts the MRZ lines only when every line is nonempty and holds just digits, capitals,
 * whitespace, '<' or '*'.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MRZ
{
    internal static class CharactersValidator
    {
        public static bool IsValid(string[] mrzText)
        {
            return mrzText.All((s) => Regex.IsMatch(s, @"^[0-9A-Z\s\<\*]+$", RegexOptions.Compiled));
        }
    }
}
