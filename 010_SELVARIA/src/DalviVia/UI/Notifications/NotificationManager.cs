using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DalviVia.UI.Notifications
{
    /// <summary>
    /// Shows short notices to the user in a small window at the corner of the screen that closes by itself
    /// after a few seconds or on a click. Callers may be on any thread: each notice runs on its own UI thread.
    /// </summary>
    public class NotificationManager
    {
        public static NotificationManager Instance { get; } = new NotificationManager();

        public void NotifyWarn(string message, string title)
        {
            Show(message, title, SystemIcons.Warning);
        }

        private static void Show(string message, string title, Icon icon)
        {
            var thread = new Thread(() =>
            {
                var area = Screen.PrimaryScreen.WorkingArea;
                var form = new Form
                {
                    Text = title,
                    FormBorderStyle = FormBorderStyle.FixedToolWindow,
                    ShowInTaskbar = false,
                    TopMost = true,
                    StartPosition = FormStartPosition.Manual,
                    Size = new Size(320, 110),
                };
                form.Location = new Point(area.Right - form.Width - 8, area.Bottom - form.Height - 8);
                var picture = new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 16), Size = new Size(32, 32) };
                var label = new Label { Text = message, Location = new Point(56, 16), Size = new Size(240, 50) };
                form.Controls.Add(picture);
                form.Controls.Add(label);
                label.Click += (sender, e) => form.Close();
                var timer = new System.Windows.Forms.Timer { Interval = 5000 };
                timer.Tick += (sender, e) => form.Close();
                form.Shown += (sender, e) => timer.Start();
                form.FormClosed += (sender, e) => timer.Dispose();
                Application.Run(form);
            }) { IsBackground = true, Name = "Notification" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}
