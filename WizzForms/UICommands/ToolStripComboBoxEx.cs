/*
 * Tool strip combo box driven by a ComboBoxCommand. It fills its list from the command's Items,
 * preselects DefaultItem, and copies the text, image, enabled and visible state again whenever the
 * command raises Changed. A selection is committed only when the box loses focus, or when its
 * drop-down closes on a different item. CanExecute decides: on true Execute runs and the choice
 * becomes the new fallback, otherwise the previous selection is put back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// Only the constructor that fills the list from a command can build this control.
    /// </summary>
    public class ToolStripComboBoxEx :ToolStripComboBox 
    {
        ComboBoxCommand _command;
        object _argument;

        /// <summary>
        /// Last committed selection: the value restored when CanExecute refuses, and the reference
        /// OnDropDownClosed compares against.
        /// </summary>
        object OldSelectedItem { get; set; }
        public ComboBoxCommand Command
        {
            get { return _command; }
        }

        public object Argument
        {
            get { return _argument; }
            set
            {
                _argument = value;
                _command.ChangeState(_argument);
            }
        }

        public ToolStripComboBoxEx(UICommand command)
            : this(command, ToolStripItemDisplayStyle.ImageAndText)
        { }

        public ToolStripComboBoxEx(UICommand command, ToolStripItemDisplayStyle style)
        {
            this.DisplayStyle = style;
            // The as cast leaves _command null for any other command type, and Update below then
            // throws, so only ComboBoxCommand instances may be passed.
            _command = command as ComboBoxCommand;
            this.MergeIndex = command.MergeIndex;
            command.Changed += new EventHandler(command_Changed);
            Update();

            // Assigning through the property calls ChangeState(null) once, so the command can set
            // its state at construction.
            Argument = null;
            Items.AddRange(Command.Items);
            
            // A null DefaultItem leaves nothing selected, and that empty selection becomes the
            // committed value.
            SelectedItem = Command.DefaultItem;
            OldSelectedItem = SelectedItem;
        }

        private void Update()
        {
            this.Text = _command.Text;
            this.Image = _command.Image;
            this.Enabled = _command.Enabled;
            this.Visible = _command.Visible;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (_command != null && _command.CanExecute(SelectedItem))
            {
                _command.Execute(SelectedItem);
                OldSelectedItem = SelectedItem;
            }
            else
            {
                SelectedItem = OldSelectedItem;
            }
            
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Mono raises no LostFocus for a combo box inside a menu, so a new choice is also committed
        /// when its list closes.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // Reference comparison: opening and closing the list without a new pick commits
            // nothing.
            if (SelectedItem != OldSelectedItem)
                OnLostFocus(e);
        }

        private void command_Changed(object sender, EventArgs e)
        {
            Update();
        }

    }
}
