/*
 * Holds one configured barcode entry: its id, value source, ZXing format, text value, pixel height
 * and an optional base64 image.
 */
using ZXing;

namespace JalneTro.QRCodeGenerator.Data
{
    public class QRCode
    {
        private const int DefaultHeight = 100;

        public string Id { get; set; }
        public QRCodeType Type { get; set; }
        public BarcodeFormat Format { get; set; }
        public string Value { get; set; }
        public string ImageBase64 { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// CustomSectionGenerator builds entries with this form, so an entry keeps height 100, type
        /// Empty and format QR_CODE unless its attributes set them.
        /// </summary>
        public QRCode()
        {
            this.Height = DefaultHeight;
            this.Type = QRCodeType.Empty;
            this.Format = BarcodeFormat.QR_CODE;
        }

        public QRCode(string id, QRCodeType type, string value, int height = DefaultHeight, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            Id = id;
            Type = type;
            Value = value;
            Height = height;
            Format = format;
        }

        public QRCode(string id, QRCodeType type, string value, string imageBase64, int height = DefaultHeight, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            Id = id;
            Type = type;
            Value = value;
            ImageBase64 = imageBase64;
            Height = height;
            Format = format;
        }
    }
}
