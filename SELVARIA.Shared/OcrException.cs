using System;

namespace SELVARIA.Shared
{
	/// <summary>
	/// Thrown when a page reader recognised nothing on the document.
	/// </summary>
	public class OcrException : Exception
	{
		public OcrException()
			: base("Nothing was recognised on the document.")
		{
		}
	}
}
