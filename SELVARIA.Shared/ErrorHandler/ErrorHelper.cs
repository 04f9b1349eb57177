using System;

namespace SELVARIA.Shared.ErrorHandler
{
	/// <summary>
	/// Records an exception that was caught and not handled otherwise in the log.
	/// </summary>
	public sealed class ErrorHelper
	{
		public static readonly ErrorHelper Instance = new ErrorHelper();

		public void ProcessException(Exception exception)
		{
			LogWriter.Write("Error", exception.ToString());
		}
	}
}
