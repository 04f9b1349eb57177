using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// Shown when a scan is not recognised; IsCaptureImageOnly tells whether the user chose to keep the
    /// scan's images anyway. The WPF window is named only inside ShowWindow, so where WPF cannot load
    /// (Mono reports the first failed load as FileNotFoundException and every later one as TypeLoadException)
    /// the same question is asked in a WinForms message box, each time.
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
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is TypeLoadException || e is TypeInitializationException)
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
