/*
 * Encodes a surname as Soundex. It keeps the first letter, drops H, W and Y, and maps the other
 * letters to digits. A digit is kept only when it differs from the entry before it. The result is
 * padded or cut to three digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELVARIA
{
    internal static class SoundexEncoder
    {
        private static readonly Dictionary<char, char> _table = new Dictionary<char, char> { { 'B', '1' }, { 'F', '1' }, { 'P', '1' }, { 'V', '1' }, { 'C', '2' }, { 'G', '2' }, { 'J', '2' }, { 'K', '2' }, { 'Q', '2' }, { 'S', '2' }, { 'X', '2' }, { 'Z', '2' }, { 'D', '3' }, { 'T', '3' }, { 'L', '4' }, { 'M', '5' }, { 'N', '5' }, { 'R', '6' } };
        private static List<char> _disregard;
        private static List<char> _vowels;

        static SoundexEncoder()
        {
            _vowels = new List<char> { 'A', 'E', 'I', 'O', 'U' };
            _disregard = new List<char> { 'H', 'W', 'Y' };
        }

        /// <summary>
        /// Returns null for null input. An empty string throws from First().
        /// </summary>
        public static SoundexCode? EncodeSoundex(this string surname)
        {
            if (surname == null)
                return null;

            surname = surname.ToUpperInvariant();
            var first = surname.First();

            // Vowels and other unmapped characters become null, which splits runs: equal digits on
            // both sides of a vowel are both kept. H, W and Y are removed first, so they do not
            // split runs.
            var codes = surname.Where(c => !_disregard.Contains(c)).ToList()
                .Select(c => {
                    char digit;
                    if (!_table.TryGetValue(c, out digit))
                        return (char?)null;
                    return digit;
                }).ToList();

            var encoded = new List<char>();

            void encode(char? previous, char? head)
            {
                if (head.HasValue && previous?.GetHashCode() != head?.GetHashCode())
                {
                    encoded.Add(head.Value);
                }
            }

            // zip with the skipped list, essentially filters out repeating values
            foreach (var pair in codes.Zip(codes.Skip(1), Tuple.Create))
            {
                // Each pair is (previous, current), so the first letter's own digit is never
                // added. For example, ROBERT maps to 6,null,1,null,6,3 and keeps 1,6,3, giving
                // R163.
                encode(pair.Item1, pair.Item2);
            }
            
            // pad soundex code with zeroes.
            var code = encoded.Concat(new [] {'0', '0', '0' }).Take(3).ToArray();

            return new SoundexCode {
                Code = code,
                Letter = first
            };
        }
    }
}
