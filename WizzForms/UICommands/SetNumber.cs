/*
 * Builds a fixed-size modal dialog with one NumericUpDown bounded 0 to 3600 and OK and Cancel
 * buttons whose DialogResult values close it. The caller shows it, checks the result and then
 * reads Number.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// Small dialog that asks for a whole number (the seconds a result stays shown; 0 keeps it).
    /// </summary>
    public class SetNumber : Form
    {
        readonly NumericUpDown _number = new NumericUpDown { Minimum = 0, Maximum = 3600, Location = new Point(12, 12), Width = 120 };

        public SetNumber(int number)
        {
            Text = UICommands_Resources.HideResult;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 80);
            // A negative input starts at 0; an input above 3600 would make the Value setter throw
            // ArgumentOutOfRangeException.
            _number.Value = number < 0 ? 0 : number;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 45) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 45) };
            Controls.AddRange(new Control[] { _number, new Label { Text = "seconds", Location = new Point(140, 14), AutoSize = true }, ok, cancel });
            // Enter and Esc then act as OK and Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Number
        {
            // The value is a whole number, so the cast loses nothing.
            get { return (int)_number.Value; }
        }
    }
}
