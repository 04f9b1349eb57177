/*
 * Shows each scan image as a zoomed picture with a check box that starts checked, one pair per
 * image kind in the given dictionary. LoadText has to be called to give the caption and the check
 * boxes their text. On closing, whether by OK or any other way, the check states are copied into
 * ListSaveImage. Boxes left unchanged therefore mean every image is kept.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ImageProcessing;

namespace DalviVia.PageReader
{
    /// <summary>
    /// Preview of a scan's images before they are saved: a picture and a check box per image kind.
    /// When it closes, ListSaveImage holds the answer for each kind.
    /// </summary>
    public class ShowImage : Form
    {
        /// <summary>
        /// Empty until the form closes.
        /// </summary>
        public Dictionary<ImagesType, bool> ListSaveImage = new Dictionary<ImagesType, bool>();

        private readonly Dictionary<ImagesType, CheckBox> _checks = new Dictionary<ImagesType, CheckBox>();
        private readonly List<Image> _pictures = new List<Image>();

        public ShowImage(Dictionary<ImagesType, byte[]> images)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            foreach (var image in images)
            {
                var item = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
                // The decoded copies are kept here so Dispose can free them together with the
                // form.
                Image picture = LoadPicture(image.Value);
                _pictures.Add(picture);
                item.Controls.Add(new PictureBox { Size = new Size(240, 160), SizeMode = PictureBoxSizeMode.Zoom, Image = picture });
                var check = new CheckBox { Checked = true, AutoSize = true };
                item.Controls.Add(check);
                _checks[image.Key] = check;
                panel.Controls.Add(item);
            }

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(panel);
            Controls.Add(ok);
            AcceptButton = ok;
            ClientSize = new Size(780, 440);
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            FormClosing += (sender, e) =>
            {
                foreach (var check in _checks)
                    ListSaveImage[check.Key] = check.Value.Checked;
            };
        }

        /// <summary>
        /// Sets the caption and the text of each check box.
        /// </summary>
        public void LoadText()
        {
            Text = "Choose the images to save";
            foreach (var check in _checks)
                check.Value.Text = "Save " + ImageTypeCorresponding.GetCorrespondString(check.Key) + " image";
        }

        /// <summary>
        /// Image.FromStream needs its stream for the image's whole life, so the image is copied
        /// into a new Bitmap, and both the stream and the first image are disposed here. Data that
        /// is not an image throws.
        /// </summary>
        private static Image LoadPicture(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _pictures.ForEach(picture => picture.Dispose());
            base.Dispose(disposing);
        }
    }
}
