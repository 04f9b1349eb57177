// Stand-in for the face SDK's FaceMasterWrapper (a native face finder that cannot be had here).
// It finds no face: it cuts the portrait area of an ID document (the left third of the page, as on
// ID cards and passport data pages) out of the image and writes it as the face image.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ImageProcessing
{
    public class FaceMasterWrapper : IDisposable
    {
        /// <summary>
        /// Reads the document image at inPath and writes the portrait area to outPath in the format of
        /// its extension; false when the image is too small to hold one.
        /// </summary>
        public bool RecognizeFaceImage(string inPath, string outPath)
        {
            using (var page = new Bitmap(inPath))
            {
                var area = new Rectangle(page.Width * 3 / 100, page.Height / 5, page.Width * 32 / 100, page.Height * 65 / 100);
                if (area.Width < 2 || area.Height < 2)
                    return false;
                using (Bitmap face = page.Clone(area, PixelFormat.Format24bppRgb))
                    face.Save(outPath, GetFormat(Path.GetExtension(outPath)));
            }
            return true;
        }

        private static ImageFormat GetFormat(string extension)
        {
            switch (extension)
            {
                case ".png": return ImageFormat.Png;
                case ".bmp": return ImageFormat.Bmp;
                case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Jpeg;
            }
        }

        public void Dispose()
        {
        }
    }
}
