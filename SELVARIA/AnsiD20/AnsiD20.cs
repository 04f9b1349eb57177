using System.Collections.Generic;

namespace SELVARIA.AnsiD20
{
    /// <summary>
    /// ANSI D20 eye colour codes as words; an unknown code passes through.
    /// </summary>
    internal static class EyeColor
    {
        private static readonly Dictionary<string, string> _colors = new Dictionary<string, string>
        {
            { "BLK", "Black" }, { "BLU", "Blue" }, { "BRO", "Brown" }, { "DIC", "Dichromatic" }, { "GRY", "Gray" },
            { "GRN", "Green" }, { "HAZ", "Hazel" }, { "MAR", "Maroon" }, { "PNK", "Pink" }, { "UNK", "Unknown" }
        };

        public static string GetColor(string code)
        {
            return code != null && _colors.TryGetValue(code.Trim().ToUpper(), out var color) ? color : code;
        }
    }

    /// <summary>
    /// ANSI D20 hair colour codes as words; an unknown code passes through.
    /// </summary>
    internal static class HairColor
    {
        private static readonly Dictionary<string, string> _colors = new Dictionary<string, string>
        {
            { "BAL", "Bald" }, { "BLK", "Black" }, { "BLN", "Blond" }, { "BRO", "Brown" }, { "GRY", "Gray" },
            { "RED", "Red/Auburn" }, { "SDY", "Sandy" }, { "WHI", "White" }, { "UNK", "Unknown" }
        };

        public static string GetColor(string code)
        {
            return code != null && _colors.TryGetValue(code.Trim().ToUpper(), out var color) ? color : code;
        }
    }
}
