/*
 * Records whether the user pressed the button that keeps only the scan's images.
 */
using System.Windows;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// The warning window of CannotScanWarningView.
    /// </summary>
    public partial class CannotScanWarningWindow : Window
    {
        public bool IsCaptureImageOnly { get; private set; }

        public CannotScanWarningWindow()
        {
            InitializeComponent();
        }

        private void CaptureImageOnly_Click(object sender, RoutedEventArgs e)
        {
            // Stays false when the window is closed any other way.
            IsCaptureImageOnly = true;
            Close();
        }
    }
}
