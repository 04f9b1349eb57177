/*
 * Checks that CardIssuingService reports exactly one parsing error and creates no card when it is
 * given an EseekCardReaderResult built from a PNG that holds only text. RawResult must stay null
 * afterwards. The image is drawn in memory and passed on as PNG bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DalviVia.EseekImageScanner;
using SELVARIA.Parsers;
using Xunit;

namespace WizzForms.Tests.Eseek
{
    public class EseekCardReaderResultTests
    {
        [Fact]
        public void AnImageWithoutABarcodeGivesNoCard()
        {
            byte[] image;
            using (var bitmap = new Bitmap(400, 200))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // Barcode-like text drawn as plain glyphs, so the image holds no symbol to
                    // decode.
                    graphics.DrawString("DLDAQD1234562", SystemFonts.DefaultFont, Brushes.Black, 10, 10);
                }
                bitmap.Save(stream, ImageFormat.Png);
                image = stream.ToArray();
            }
            var created = 0;
            var errors = 0;
            var service = new CardIssuingService();
            service.CardCreated += (sender, e) => created++;
            service.CardParsingError += (sender, e) => errors++;
            var result = new EseekCardReaderResult(image);

            service.Process(result);

            Assert.Equal(0, created);
            // One bad image raises one CardParsingError and no CardCreated.
            Assert.Equal(1, errors);
            Assert.Null(result.RawResult);
        }
    }
}
