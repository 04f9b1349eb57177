/*
 * Holds the message text for the kind of extra scan expected. Skip ends the owner's ScanProcessor
 * wait and hides the window.
 */
using System.Windows;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// The prompt's window: tells the user that the next scan is saved as an extra image; Skip cancels
    /// that wait.
    /// </summary>
    public partial class AutoPromptForImageScanView : Window
    {
        private readonly AutoPromptForImageScanNotificationWindow _owner;

        public AutoPromptForImageScanView(AutoPromptForImageScanNotificationWindow owner)
        {
            _owner = owner;
            InitializeComponent();
        }

        public void SetType(ScanImageDialogType type)
        {
            // Disabled, or any other value, leaves the previous message in place.
            switch (type)
            {
                case ScanImageDialogType.Auto:
                    MessageText.Text = "Turn the document to the page you want to keep and scan it: the next scan is saved as an image.";
                    break;
                case ScanImageDialogType.Manual:
                    MessageText.Text = "Place the page you want to keep and scan it, or press Skip.";
                    break;
                case ScanImageDialogType.Add:
                    MessageText.Text = "Scan the image to add to the last document.";
                    break;
            }
        }

        private void Skip_Click(object sender, RoutedEventArgs e)
        {
            if (_owner.ScanProcessor != null)
                _owner.ScanProcessor.waitAddImage = false;
            // Hide rather than Close keeps the window alive, so the owner can show it again for a
            // later scan.
            Hide();
        }
    }
}
