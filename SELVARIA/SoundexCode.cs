/*
 * Soundex result made of a leading letter and its code digits. It can be given as a string such as
 * "R163" or as a sequence of characters.
 */
using System.Collections.Generic;
using System.Linq;


namespace SELVARIA
{
    internal struct SoundexCode
    {
        public char Letter { get; set; }

        public char[] Code { get; set; }

        public IEnumerable<char> ToSequence ()
        {
            return new[] { Letter }.Concat(Code);
        }

        public override string ToString ()
        {
            return Letter.ToString() + new string(Code);
        }
    }
}
