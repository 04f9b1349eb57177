/*
 * Shows a support-expiry warning built from an ExpiriedProgam. The caption colour depends on its
 * state, and the caption and message text come from GetCaption and GetMessage. The renew button
 * tries to open the purchase page and, if that fails, shows the address in a message box. Both
 * buttons close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace DalviVia.LicenseManager.License
{
    /// <summary>
    /// Interaction logic for LicenseWarningsWindow.xaml
    /// </summary>
    public partial class LicenseWarningsWindow : Window
    {
        public LicenseWarningsWindow(ExpiriedProgam expirPrg)
        {
            InitializeComponent();
            if (expirPrg.state == ExpirProgam.Expiried)
            { 
                CaptionControl.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                // Any state other than expired, including not expired, gets the darker colour.
                CaptionControl.Foreground = System.Windows.Media.Brushes.Firebrick;
            }
            CaptionControl.Text = expirPrg.GetCaption();
            MessageControl.Text = expirPrg.GetMessage();
        }
        
        private void RenewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start with a URL passes it to the shell's default handler; if that
                // throws, the address is shown instead.
                Process.Start("http://store.example/product.asp?itemid=65");
            }
            catch (Exception)
            {
                string message = "Please, go to link http://store.example/product.asp?itemid=65";
                System.Windows.MessageBox.Show(this, message, System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
           Close();
            
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Blocks the UI thread for 1.5 seconds after the window closes, which delays whatever
            // runs next on that thread.
            Thread.Sleep(1500);
        }
    }
}
