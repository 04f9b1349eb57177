using System.Windows.Forms;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// A command shown as a combo box (ToolStripComboBoxEx): Items are its choices, DefaultItem the
    /// one selected at first, and a choice is executed only when CanExecute accepts it.
    /// </summary>
    public abstract class ComboBoxCommand : UICommand
    {
        public virtual int Width
        {
            get { return 121; }
        }

        public virtual ComboBoxStyle DropDownStyle
        {
            get { return ComboBoxStyle.DropDown; }
        }

        public new object[] Items { get; protected set; }

        public object DefaultItem { get; set; }

        public virtual bool CanExecute(object argument)
        {
            return true;
        }
    }
}
