namespace SELVARIA.Shared
{
	/// <summary>
	/// Held by the main work item; it handles no message yet.
	/// </summary>
	public class MouseMessageHandler
	{
	}
}
