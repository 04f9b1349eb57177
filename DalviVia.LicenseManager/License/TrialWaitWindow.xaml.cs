/*
 * Shows the product name and the remaining scan count during trial use, and keeps the window open
 * until its storyboard finishes. Storyboard_Completed enables the close button, and the Closing
 * handler cancels the close for as long as that button stays disabled.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace DalviVia.LicenseManager.License
{
    public partial class TrialWaitWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrialWaitWindow"/> class.
        /// </summary>
        public TrialWaitWindow()
        {
            InitializeComponent();
            string productName = System.Windows.Forms.Application.ProductName;

            labelProductName.Content = productName;
            // Prepends the product name to the title set in XAML.
            this.Title = productName + " - " + Title;

            int count = License.ScanRemainder;

            // Fills the "[Count]" placeholder in the label's XAML text, so a count of 42 shows as
            // 42.
            labelScansLeft.Content = labelScansLeft.Content.ToString().Replace("[Count]", count.ToString());
        }

        private void storyboard_Completed(object sender, EventArgs e)
        {

        }

        private void GlassWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Blocks closing, including by the window frame, until Storyboard_Completed has
            // enabled the button.
            e.Cancel = !buttonClose.IsEnabled;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            labelStatus.Content = "you are ready to continue";
            buttonClose.IsEnabled = true;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
