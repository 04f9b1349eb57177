using System.Windows.Forms;

namespace ImageProcessing
{
    /// <summary>
    /// A modal warning message box.
    /// </summary>
    public static class CustomStaticMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
