/*
 * Renders a value as a barcode image of the given format and returns it base64-encoded.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;

namespace JalneTro.QRCodeGenerator
{
    public class QRCodeImageGenerator
    {
        /// <summary>
        /// Width equals height and margin is zero, so height 100 requests a 100 by 100 image; a
        /// blank value is replaced by the EmptyQRCode resource text.
        /// </summary>
        public static string GenerateBarcodeBase64(BarcodeFormat format, string value, int height)
        {
            var writer = new BarcodeWriter();
            writer.Format = format;
            writer.Options = new ZXing.Common.EncodingOptions
            {
                Height = height,
                Width = height,
                Margin = 0
            };

            if (string.IsNullOrWhiteSpace(value))
            {
                value = Resource.Resources.EmptyQRCode;
            }

            var image = writer.Write(value);
            return Convert.ToBase64String(ImageToByte(image));
        }

        public static byte[] ImageToByte(Image img)
        {
            var converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

    }
}
