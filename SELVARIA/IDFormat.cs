/*
 * Describes an ID format entry keyed by jurisdiction code, with an optional year, type, format
 * text and rule. Find returns the entries whose JC matches exactly and case-sensitively.
 */
using System.Collections.Generic;
using System.Linq;


namespace SELVARIA
{
    internal class IDFormat
    {
        public string JC { get; set; }
        public int? Year { get; set; }
        public string Type { get; set; }
        public string Format { get; set; }
        public IDFormatValidity.RuleInfo Rule { get; set; }

        public static IDFormat[] Find(IEnumerable<IDFormat> formats, string jc)
        {
            return formats.Where(f => f.JC == jc).ToArray();
        }
    }
}
