using SELVARIA.Shared;

namespace DalviVia.PageReader
{
    /// <summary>
    /// Fired for a scan in which nothing was recognised, so the program can still run its profile on
    /// it: an empty card marked unrecognized, with no raw text.
    /// </summary>
    public class UnrecognizedResult : IcardReaderResult
    {
        public string RawResult
        {
            get { return string.Empty; }
        }

        public Card Parse()
        {
            Card card = Card.NewNullSafeCard();
            card.DataType = TypeScan.unrecognized;
            return card;
        }
    }
}
