namespace SELVARIA.Shared
{
	/// <summary>
	/// Held by the main work item; it handles no message.
	/// </summary>
	public class MouseMessageHandler
	{
	}
}
