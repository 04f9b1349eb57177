using System.Windows;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// Shown when a scan is not recognised; IsCaptureImageOnly tells whether the user chose to keep
    /// the scan's images anyway.
    /// </summary>
    public partial class CannotScanWarningView : Window
    {
        public bool IsCaptureImageOnly { get; private set; }

        public CannotScanWarningView()
        {
            InitializeComponent();
        }

        private void CaptureImageOnly_Click(object sender, RoutedEventArgs e)
        {
            IsCaptureImageOnly = true;
            Close();
        }
    }
}
