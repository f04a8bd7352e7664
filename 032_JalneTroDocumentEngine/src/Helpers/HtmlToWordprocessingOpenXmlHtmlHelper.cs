/*
 * Splits an HTML image src into an Open XML image part type and the Base64 payload that follows
 * ";base64,".
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using HtmlAgilityPack;

namespace JalneTro.DocumentEngine.Helpers
{
    public static class HtmlToWordprocessingOpenXmlHtmlHelper
    {
        public static Tuple<ImagePartType, string> GetDataAndTypeFromImageSrc(string fullSrc)
        {
            // Bmp is the default when no known MIME type appears, and the first substring that
            // matches wins.
            var type = ImagePartType.Bmp;

            if (fullSrc.Contains("image/bmp"))
                type = ImagePartType.Bmp;
            else if (fullSrc.Contains("image/png"))
                type = ImagePartType.Png;
            else if (fullSrc.Contains("image/gif"))
                type = ImagePartType.Gif;
            else if (fullSrc.Contains("image/jpeg"))
                type = ImagePartType.Jpeg;
            else if (fullSrc.Contains("image/tiff"))
                type = ImagePartType.Tiff;

            // For "data:image/png;base64,AAAA" this gives (Png, "AAAA"); a src with no ";base64,"
            // leaves the data empty, and a null src throws.
            var srcArray = fullSrc.Split(new[] { ";base64," }, StringSplitOptions.None);
            var data = "";

            if (srcArray.Length > 1)
            {
                data = srcArray[1];
            }

            return new Tuple<ImagePartType, string>(type, data);
        }
    }
}
