/*
 * Parses text that begins with the header "117ANSI 636062" by cutting it at markers listed in a
 * resource string. Each concrete class passes its own resource to the base constructor. The
 * constructor maps each field name to its start marker and to the marker of the following line,
 * and Parse takes the text between each pair of markers as that field's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.VIR
{
    [CountrySpecialParser("Virgin Islands, U.S.",
        Priority = 1,
        Guid = "{081B71EF-C858-448D-8949-1F5AE0846F4F}")]
    class VI_2D_wo_sep2 : VI_2D_wo_sepBase
    {
        public VI_2D_wo_sep2() : base(AamvaParserResources.VirElements2)
        {
        }
    }

    class VirElement
    {
        public String First { get; set; }
        public String Next { get; set; }
        public string Name { get; set; }

        public static VirElement Create(string name, string first, string next)
        {
            return new VirElement() { First = first, Next = next, Name = name };
        }
    }

    [CountrySpecialParser("Virgin Islands, U.S.",
        Priority = 1,
        Guid = "{66C4F813-BA01-475C-ACED-4CE7FEC54E5C}")]
    class VI_2D_wo_sep : VI_2D_wo_sepBase
    {
        public VI_2D_wo_sep() : base(AamvaParserResources.VirElements)
        {
        }
    }

    abstract class VI_2D_wo_sepBase : IParser
    {
        private readonly Dictionary<string, VirElement> _elements;

        protected VI_2D_wo_sepBase(string tags)
        {
            this._elements = VI_2D_wo_sepBase.DataElementMap(tags);
        }

        protected static Dictionary<string, VirElement> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list))
                throw new ArgumentException("list");

            Func<string, string> trim = s => s.Trim(new[] { ' ', '\t', '\r', '\n' });

            var map = new Dictionary<string, VirElement>();

            var lines = list.Split(new[] { '\n' });

            for (int i = 0; i < lines.Length; i++)
            {

                string line = lines[i];

                // Blank lines and lines starting with '#' are skipped, and every other line needs
                // a tab, since tokens[1] is read.
                if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                    continue;

                var tokens = line.Split(new[] { '\t' });

                var name = trim(tokens[1]);
                var start = trim(tokens[0]);

                // Next comes from the very next raw line, even when that line is blank or a
                // comment. The last line gets null, which Parse turns into "$".
                var next = i < lines.Length - 1 ? trim(lines[i + 1].Split(new[] { '\t' })[0]) : null;

                var el = VirElement.Create(name, start, next);

                // For a repeated name, the first line wins.
                if (!map.ContainsKey(name))
                    map.Add(name, el);
            }

            return map;
        }

        public virtual ParserResult Parse(string normalizedText, string scannedText)
        {
            if (!scannedText.StartsWith("117ANSI 636062"))
                return null;

            var result = new Dictionary<string, string>();

            foreach (var el in this._elements.Values)
            {
                var start = el.First;
                var next = el.Next ?? "$";

                var name = el.Name;

                // Markers go into the pattern unescaped, so they act as regex. Greedy .+ ends at
                // the last next marker on the line, so with "AB" and "CD" the text "xABfooCDy"
                // gives "foo".
                var data = Regex.Match(scannedText, string.Format("{0}(?<data>.+){1}", start, next));

                if (data.Success)
                {
                    var val = data.Groups["data"].Value.Trim();

                    result.Add(name, val);
                }
            }



            // Parse has no try/catch, so an exception here or above, such as Add meeting a name
            // already used, reaches the caller.
            result.Add("DTYPE", "DL");
            result.Add("Country", "Virgin Islands of the U.S.");

            return new ParserResult(
                new IdentityCardPresenter(result),
                result.Keys.ToArray(),
                new string[0]);
        }

    }

}
