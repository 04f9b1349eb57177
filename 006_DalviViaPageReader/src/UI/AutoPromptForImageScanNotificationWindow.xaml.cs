using System;
using System.Windows;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// Tells the user that the next scan is saved as an extra image; Skip cancels that wait.
    /// </summary>
    public partial class AutoPromptForImageScanNotificationWindow : Window
    {
        public ScanProcessor MHandler { get; set; }

        public AutoPromptForImageScanNotificationWindow()
        {
            InitializeComponent();
        }

        public void SetType(ScanImageDialogType type)
        {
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

        public void ShowWithType(ScanImageDialogType type)
        {
            SetType(type);
            Show();
        }

        public void SetTypeThreadSafe(ScanImageDialogType type)
        {
            Dispatcher.Invoke(new Action(() => SetType(type)));
        }

        private void Skip_Click(object sender, RoutedEventArgs e)
        {
            if (MHandler != null)
                MHandler.waitAddImage = false;
            Hide();
        }
    }
}
