/*
 * Extracts a personal number from the second MRZ line by finding the sex letter in a fixed window.
 */
using System;
using System.Linq;
using MMM.Readers;

namespace MMM.Readers
{
    internal static class AdditionalMmm
    {
        private static int GetValidPosition(string d)
        {
            // M is looked for before F, so a window that holds both gives the index of the first
            // M.
            if (d.Contains('M')) return d.IndexOf('M');
            if (d.Contains('F')) return d.IndexOf('F');
            return -1;
        }

        public static string getPersonalNumber(string rawPersonalNumber)
        {
            if (rawPersonalNumber.Length < 42) return string.Empty;

            int pos = 0;
            int validPosition = GetValidPosition(rawPersonalNumber.Substring(17, 8));
            if (validPosition > 0)
            {
                // With the sex letter at index 20 of the line, validPosition is 3 and pos is 17 +
                // 3 + 8 = 28, so 14 characters from index 28 are read.
                pos = pos + 17 + validPosition + 8;
            }
            else
            {
                return string.Empty;
            }

            var result = rawPersonalNumber.Substring(pos, 14);
            int len = result.Length;
            // Starts at 14, so a field without any '<' is returned whole; otherwise it is cut at
            // the first '<'.
            int k = 14;
            for (int i = 0; i < len; i++)
            {
                if (result[i] == '<')
                {
                    k = i;
                    break;
                }
            }
            return result.Substring(0, k);
        }
    }
}
