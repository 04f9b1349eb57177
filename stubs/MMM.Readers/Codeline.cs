// Stand-in for the 3M SDK's codeline reading (MMM.Readers): splits the MRZ lines of a document
// (TD1 3x30, TD2 2x36, TD3 2x44) into CodelineData fields and computes their check digits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MMM.Readers
{
    internal static class Codeline
    {
        /// <summary>Null when the lines are no TD1, TD2 or TD3 codeline.</summary>
        public static CodelineData? Read(string[] lines)
        {
            var l = lines.Select(s => s.Trim().ToUpperInvariant()).Where(s => s.Length > 0).ToArray();
            bool td1 = l.Length == 3 && l.All(s => s.Length == 30);
            bool td2or3 = l.Length == 2 && l[0].Length == l[1].Length && (l[0].Length == 36 || l[0].Length == 44);
            if (!td1 && !td2or3)
                return null;

            var d = new CodelineData { Line1 = l[0], Line2 = l[1], Line3 = td1 ? l[2] : string.Empty, LineCount = l.Length, Data = string.Join("\r\n", l) };
            var checks = new List<bool>();
            d.DocType = Clean(l[0].Substring(0, 2));
            d.IssuingState = Clean(l[0].Substring(2, 3));
            string name, line2;
            int dob;
            if (td1)
            {
                d.DocNumber = Clean(l[0].Substring(5, 9));
                checks.Add(Check(l[0], 5, 9));
                d.OptionalData1 = Clean(l[0].Substring(15));
                line2 = l[1];
                dob = 0;
                d.Nationality = Clean(line2.Substring(15, 3));
                d.OptionalData2 = Clean(line2.Substring(18, 11));
                name = l[2];
            }
            else
            {
                line2 = l[1];
                d.DocNumber = Clean(line2.Substring(0, 9));
                checks.Add(Check(line2, 0, 9));
                d.Nationality = Clean(line2.Substring(10, 3));
                dob = 13;
                int optionalEnd = line2.Length - (l[0].Length == 44 ? 2 : 1);
                d.OptionalData1 = Clean(line2.Substring(28, optionalEnd - 28));
                if (l[0].Length == 44)
                    checks.Add(Check(line2, 28, 14));
                d.OptionalData2 = string.Empty;
                name = l[0].Substring(5);
            }
            d.DateOfBirth = ToDate(line2.Substring(dob, 6));
            checks.Add(Check(line2, dob, 6));
            d.Sex = Clean(line2.Substring(dob + 7, 1));
            d.ShortSex = (byte)line2[dob + 7];
            d.ExpiryDate = ToDate(line2.Substring(dob + 8, 6));
            checks.Add(Check(line2, dob + 8, 6));
            // The composite digit covers the document number, both dates and the optional data.
            string composite = td1
                ? l[0].Substring(5) + line2.Substring(0, 7) + line2.Substring(8, 7) + line2.Substring(18, 11)
                : line2.Substring(0, 10) + line2.Substring(13, 7) + line2.Substring(21, line2.Length - 22);
            checks.Add(Digit(composite) == Value(line2[line2.Length - 1]));

            int split = name.IndexOf("<<", StringComparison.Ordinal);
            d.Surname = Clean(split < 0 ? name : name.Substring(0, split));
            var given = split < 0 ? new string[0] : name.Substring(split + 2).Split(new[] { '<' }, StringSplitOptions.RemoveEmptyEntries);
            d.Forenames = string.Join(" ", given);
            d.Forename = given.FirstOrDefault() ?? string.Empty;
            d.SecondName = string.Join(" ", given.Skip(1));

            d.CheckDigitDataList = checks.Select(ok => new CodelineCheckDigitData { Result = ok ? CheckDigitResult.Correct : CheckDigitResult.Incorrect }).ToArray();
            d.CheckDigitDataListCount = checks.Count;
            d.CodelineValidationResult = checks.All(ok => ok) ? CheckDigitResult.Correct : CheckDigitResult.Incorrect;
            return d;
        }

        /// <summary>The field at start of the given length is followed by its check digit.</summary>
        private static bool Check(string line, int start, int length)
        {
            return Digit(line.Substring(start, length)) == Value(line[start + length]);
        }

        /// <summary>ICAO 9303 check digit: weights 7, 3, 1; A-Z count 10-35 and the filler 0.</summary>
        private static int Digit(string field)
        {
            int[] weights = { 7, 3, 1 };
            int sum = 0;
            for (int i = 0; i < field.Length; i++)
                sum += Value(field[i]) * weights[i % 3];
            return sum % 10;
        }

        private static int Value(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'Z') return c - 'A' + 10;
            return 0;
        }

        private static Date ToDate(string yymmdd)
        {
            int n;
            if (!int.TryParse(yymmdd, out n))
                return new Date();
            return new Date { Year = n / 10000, Month = n / 100 % 100, Day = n % 100 };
        }

        private static string Clean(string field)
        {
            return field.Replace('<', ' ').Trim();
        }
    }
}
