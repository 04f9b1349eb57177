namespace SELVARIA.UICommands
{
    /// <summary>
    /// A command shown with a check mark (UICommand.Checked) that its Execute flips.
    /// </summary>
    public class CheckableCommand : UICommand
    {
    }

    /// <summary>
    /// Owner of a command's menu (UICommand.Owner).
    /// </summary>
    public interface IMenuProvider
    {
    }
}
