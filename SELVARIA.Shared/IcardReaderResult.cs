namespace SELVARIA.Shared
{
	/// <summary>
	/// What a page or card reader delivers: the raw text it read and the card parsed from it.
	/// </summary>
	public interface IcardReaderResult
	{
		string RawResult { get; }

		Card Parse();
	}
}
