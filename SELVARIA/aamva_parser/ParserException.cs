using System;

namespace SELVARIA.aamva_parser
{
    /// <summary>
    /// Raised by a parser when the text is not in its format or a field cannot be read.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message) : base(message)
        {
        }
    }
}
