/*
 * Accepts an MRZ when the SDK's check digit result is Correct; otherwise all three lines must be
 * present and pass a character check.
 */
using System;
using MMM.Readers;

namespace DalviVia.MmmReader
{
    public static class MrzValidation
    {
        public static bool CheckMrz(CodelineDataExtension data)
        {
            if (data.CodelineValidationResult == CheckDigitResult.Correct) return true;
            // A two-line MRZ with an empty Line3 is rejected here unless its check digits passed.
            if (string.IsNullOrEmpty(data.Line1)||string.IsNullOrEmpty(data.Line2) || string.IsNullOrEmpty(data.Line3)) return false;
           return (CheckLine(data.Line1) &&  CheckLine(data.Line2) &&
            CheckLine(data.Line3));
            }

        private static bool CheckLine(string line)
        {
            // Only the first two thirds of the line are checked; for a 30-character line, the
            // first 20 characters are tested.
            var len = line.Length / 3 * 2;
            for (int i = 0; i < len; i++)
            {
                if (!Char.IsDigit(line[i]) && !Char.IsLetter(line[i]) && !Char.IsNumber(line[i]) && line[i] != '<')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
