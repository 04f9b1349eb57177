/*
 * Turns a UICommand tree into Windows Forms menu items and keeps each item in step with its
 * command. CreateMenu maps the shared Separator to a ToolStripSeparator and a ComboBoxCommand to a
 * ToolStripComboBoxEx sized from the command. Any other command becomes a ToolStripMenuItemEx
 * whose children are built recursively from Items. Each menu item copies the command's display
 * state on creation and on every Changed event. A click runs Execute with the item's Argument.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVARIA.UICommands
{
    public class ToolStripMenuItemEx : ToolStripMenuItem
    {
        UICommand _command;
        object _argument;

        public static ToolStripItem CreateMenu(UICommand command)
        {
            // Reference check against the static Separator instance; a different empty UICommand
            // becomes a normal menu item.
            if (command == UICommand.Separator)
                return new ToolStripSeparator();
            else if (command is ComboBoxCommand)
            {
                var item = new ToolStripComboBoxEx(command);
                item.Size = new Size((command as ComboBoxCommand).Width, item.Height);
                item.DropDownStyle = (command as ComboBoxCommand).DropDownStyle;
                return item;
            }
            else
            {
                var item = new ToolStripMenuItemEx(command);
                // Cancels a close caused by clicking an item inside this submenu, so several
                // options can be toggled while it stays open.
                item.DropDown.Closing += (sender, e) =>
                {
                    if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                        e.Cancel = true;
                };
                foreach (var c in command.Items)
                {
                    item.DropDownItems.Add(CreateMenu(c));
                }
                return item;
            }
        }

        public UICommand Command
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

        public ToolStripMenuItemEx(UICommand command)
            : this(command, ToolStripItemDisplayStyle.ImageAndText)
        { }
        public ToolStripMenuItemEx(UICommand command, ToolStripItemDisplayStyle style)
        {
            this.DisplayStyle = style;
            _command = command;
            this.MergeIndex = command.MergeIndex;
            command.Changed += new EventHandler(command_Changed);
            Update();

            // Calls ChangeState(null) once through the property setter, so the command can set its
            // state at construction.
            Argument = null;
        }

        private void Update()
        {
            this.Text = _command.Text;
            this.Image = _command.Image;
            this.Enabled = _command.Enabled;
            this.Visible = _command.Visible;
            this.Checked = _command.Checked;
            if (_command is CheckableCommand)
            {
                this.Checked = (_command as CheckableCommand).Checked;
            }

            // IsValidShortcut rejects Keys.None and keys that cannot act as shortcuts, so for
            // those commands ShortcutKeys keeps its previous value.
            if (ToolStripManager.IsValidShortcut(_command.Shortcut))
            {
                ShortcutKeys = _command.Shortcut;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Execute runs before base.OnClick, so Click handlers already see any state the
            // command changed.
            _command.Execute(_argument);
            base.OnClick(e);
        }

        private void command_Changed(object sender, EventArgs e)
        {
            Update();
        }


    }
}
