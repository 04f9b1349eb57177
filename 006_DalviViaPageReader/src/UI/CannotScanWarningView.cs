using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// Shown when a scan is not recognised; IsCaptureImageOnly tells whether the user chose to keep the
    /// scan's images anyway. The WPF window is named only inside ShowWindow, so where WPF cannot load
    /// (Mono) the same question is asked in a WinForms message box.
    /// </summary>
    public class CannotScanWarningView
    {
        public bool IsCaptureImageOnly { get; private set; }

        public void ShowDialog()
        {
            try
            {
                ShowWindow();
            }
            catch (FileNotFoundException)
            {
                IsCaptureImageOnly = MessageBox.Show("The document could not be recognized. Keep its images only?", "WizzForms",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWindow()
        {
            var window = new CannotScanWarningWindow();
            window.ShowDialog();
            IsCaptureImageOnly = window.IsCaptureImageOnly;
        }
    }
}
