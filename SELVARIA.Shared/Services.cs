namespace SELVARIA.Shared
{
	/// <summary>
	/// Shows the progress of an operation (the status bar of the shell).
	/// </summary>
	public interface IProgressService
	{
		void SetProgress(OperationProgressInfo info);
	}

	/// <summary>
	/// Keeps the raw data of a scan that could not be recognised.
	/// </summary>
	public interface ISavingService
	{
		void SaveUnrecognized(string rawData);
	}
}
