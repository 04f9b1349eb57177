using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using SELVARIA;
using SELVARIA.Shared;
using DalviVia.Configuration.WizzForms;
using ZXing;

namespace DalviVia.EseekImageScanner
{
    /// <summary>
    /// An image captured by the eSeek M280: its PDF417 barcode is decoded and parsed into a Card the way
    /// CardIssuingService builds one from parser results. An image without a readable barcode gives no card.
    /// </summary>
    public class EseekCardReaderResult : IcardReaderResult
    {
        private readonly byte[] _image;

        public EseekCardReaderResult(byte[] image)
        {
            _image = image;
        }

        /// <summary>
        /// The decoded barcode text; null until Parse has found a barcode.
        /// </summary>
        public string RawResult { get; private set; }

        public Card Parse()
        {
            RawResult = Decode(_image);
            if (RawResult == null)
            {
                return null;
            }

            AamvaCard aamva = null;
            try
            {
                var result = CommonParser.Parse(RawResult);
                if (result != null && result.IdentityCardPresenter != null)
                {
                    aamva = SmartCopy.CopyProperties<AamvaCard>(result.IdentityCardPresenter);
                }
            }
            catch (Exception)
            {
            }

            Card card;
            if (aamva == null || (!ExternalConfig.EnableCreditCardParse && aamva.DocumentType == "CC"))
            {
                card = new Card { DataType = TypeScan.unrecognized };
                ExternalConfig.Number = string.Empty;
                ExternalConfig.FirstName = string.Empty;
                ExternalConfig.LastName = string.Empty;
                return card;
            }

            card = Card.FromAamva(aamva);

            ExternalConfig.Number = card.Number ?? string.Empty;
            ExternalConfig.FirstName = card.FirstName ?? string.Empty;
            ExternalConfig.LastName = card.LastName ?? string.Empty;
            return card;
        }

        // Null when the image holds no PDF417 barcode; bytes that are no image throw.
        private static string Decode(byte[] image)
        {
            using (var stream = new MemoryStream(image))
            using (var bitmap = new Bitmap(stream))
            {
                var reader = new BarcodeReader
                {
                    Options = { PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.PDF_417 }, TryHarder = true }
                };
                return reader.Decode(bitmap)?.Text;
            }
        }
    }
}
