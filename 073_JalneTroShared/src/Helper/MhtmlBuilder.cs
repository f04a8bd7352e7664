/*
 * Packs an HTML string into one multipart/related MIME text. BuildMhtml writes the headers,
 * rewrites every src attribute to a generated Content-Location and every href to "#", and emits
 * the HTML as a quoted-printable part. It then appends one base64 part per image it can resolve,
 * taken either from an inline data URI or from an existing local file. Images it cannot resolve
 * are logged through Trace and skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// This builder takes HTML text as input and creates a MHTML document based on this HTML text
    /// </summary>
    /// <remarks>
    /// The builder deducts the images from the IMG elements of the provided HTML text and embed these into the MHTML document
    /// </remarks>
    public static class MhtmlBuilder
    {
        /// <summary>
        /// Each part starts with a line of "------" followed by this tag, and the closing line adds
        /// a trailing "--".
        /// </summary>
        private const string MimeBoundaryTag = "----=_NextPart_000_00";

        public static string BuildMhtml(string title, string html)
        {
            var mhtml = new StringBuilder();

            mhtml.AppendLine("From: <Saved by " + Environment.UserName + " on " + Environment.MachineName + ">");
            mhtml.AppendLine("Subject: " + title);
            mhtml.AppendLine("Date: " + DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss zzz")); // e.g. Thu, 7 Jul 2016 15:46:57 +0200
            mhtml.AppendLine("MIME-Version: 1.0");
            mhtml.AppendLine("Content-Type: multipart/related;");
            mhtml.AppendLine("\t" + "type=\"text/html\";");
            mhtml.AppendLine("\t" + "boundary=\"" + MimeBoundaryTag + "\"");
            mhtml.AppendLine("X-MimeOLE: Produced by MhtmlBuilder " + Assembly.GetExecutingAssembly().GetName().Version);
            mhtml.AppendLine();
            mhtml.AppendLine("This is a multi-part message in MIME format.");
            mhtml.AppendLine();
            mhtml.AppendLine("------" + MimeBoundaryTag);

            // replace images
            var images = new Dictionary<string, string>(); // key is the Content-Location, value the original html reference to the image, including the src attribute name
            // Only double-quoted src values match, with optional whitespace before '=' but none
            // after it; each match is remembered with its full original text, including "src=".
            var regex = new Regex(@"src\s*=""(?<Value>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var i = 0;
            html = regex.Replace(html.Trim(), m =>
            {
                // The counter gives C:\image_0, C:\image_1 and so on in document order, so keys
                // are unique and the dictionary Add cannot collide.
                var contentLocation = "C:\\image_" + i++;
                images.Add(contentLocation, m.Value);
                return $"src=\"{contentLocation}\"";
            });

            // replace hyperlinks
            regex = new Regex(@"href\s*=""(?<Value>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Every double-quoted href becomes "#", so links in the saved document point only to
            // the page itself.
            html = regex.Replace(html, m => "href=\"#\"");

            // write the contents of the HTML file into the MHTML document as raw text
            // this enables us to embed the images (next write to the document) and to directly reference them from the HTML document 
            mhtml.AppendLine("Content-Type: text/html;");
            mhtml.AppendLine("\t" + "charset=\"" + Encoding.UTF8.WebName + "\"");
            mhtml.AppendLine("Content-Transfer-Encoding: quoted-printable");
            mhtml.AppendLine("Content-Location: C:\\test.html");
            mhtml.AppendLine();
            mhtml.AppendLine(EncodeQuotedPrintable(html)); // assume UTF-8 encoding if no encoding is stated in HTML, otherwise this encoding will be used

            // write the contents of images extracted from the HTML file into MHTML file as base 64
            foreach (KeyValuePair<string, string> image in images)
            {
                string content;
                string contentType;

                var posData = image.Value.IndexOf("data:", StringComparison.InvariantCulture);
                var posFile = image.Value.IndexOf("file:///", StringComparison.InvariantCulture);
                if (posData > 0)
                {
                    var posMimeType = image.Value.IndexOf("base64,", StringComparison.InvariantCulture);
                    if (posMimeType < 0)
                    {
                        Trace.TraceInformation("Invalid image entry '{0}'", image.Value);
                        continue;
                    }

                    // For src="data:image/png;base64,AAAA", posData is 5 and posMimeType is 20.
                    // The type is then the 9 characters "image/png", with the ';' before "base64,"
                    // skipped, and the content is the 4 characters "AAAA", with the closing quote
                    // cut off.
                    contentType = image.Value.Substring(posData + 5, posMimeType - posData - 6);
                    content = image.Value.Substring(posMimeType + 7, image.Value.Length - posMimeType - 8);
                }
                else if (posFile > 0)
                {
                    try
                    {
                        var path = new Uri(image.Value.Substring(posFile, image.Value.Length - posFile - 1));
                        if (path.IsFile && File.Exists(path.LocalPath))
                        {
                            contentType = GetContentTypeFromExtension(Path.GetExtension(path.LocalPath));

                            byte[] bytes;
                            // A file whose extension has no known MIME type is loaded through
                            // System.Drawing and re-encoded as JPEG; files of known types are
                            // copied byte for byte.
                            if (string.IsNullOrEmpty(contentType))
                            {
                                var img = Image.FromFile(path.LocalPath);
                                using (var imgMemoryStream = new MemoryStream())
                                {
                                    img.Save(imgMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    bytes = imgMemoryStream.ToArray();
                                    contentType = GetContentTypeFromExtension(".jpg");
                                }
                            }
                            else
                            {
                                bytes = File.ReadAllBytes(path.LocalPath);
                            }
                            // InsertLineBreaks wraps the base64 text at 76 characters per line.
                            content = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                        }
                        else
                        {
                            Trace.TraceInformation("Invalid image entry '{0}'", image.Value);
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure, such as a malformed URI or an unreadable or undecodable
                        // file, drops only that image.
                        Trace.TraceInformation("Invalid image entry");
                        continue;
                    }
                }
                else
                {
                    // Sources other than data URIs and file URLs, such as http addresses or
                    // relative paths, get no part.
                    Trace.TraceWarning("MhtmlBuilder: Unhandled source");
                    continue;
                }

                mhtml.AppendLine();
                mhtml.AppendLine("------" + MimeBoundaryTag);
                mhtml.AppendLine("Content-Type: " + contentType);
                mhtml.AppendLine("Content-Transfer-Encoding: base64");
                mhtml.AppendLine("Content-Location: " + image.Key);
                mhtml.AppendLine();
                mhtml.AppendLine(content);
            }

            mhtml.AppendLine();
            mhtml.AppendLine("------" + MimeBoundaryTag + "--");

            return mhtml.ToString();
        }

        private static string GetContentTypeFromExtension(string extension)
        {
            string contentType = null;
            // The match ignores case, so ".PNG" works; any other extension returns null, and the
            // caller then re-encodes the file as JPEG.
            switch (extension.ToLowerInvariant())
            {
                case ".png":
                    contentType = "image/png";
                    break;
                case ".tiff":
                case ".tif":
                    contentType = "image/tiff";
                    break;
                case ".jpeg":
                case ".jpg":
                    contentType = "image/jpeg";
                    break;
                case ".gif":
                    contentType = "image/gif";
                    break;
                case ".bmp":
                    contentType = "image/bmp";
                    break;
            }
            return contentType;
        }

        private static string EncodeQuotedPrintable(string value)
        {
            // Null or empty input is returned unchanged; any other input yields at least one
            // output character, so the last-character check below always has something to read.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            var bytes = Encoding.UTF8.GetBytes(value);
            foreach (var theByte in bytes)
            {
                // Tab and bytes 32..60 and 62..126 pass through. '=' (61), line breaks and every
                // non-ASCII byte become =XX in uppercase hex, so "é" (UTF-8 C3 A9) is written as
                // "=C3=A9" and CR LF as "=0D=0A".
                if (theByte == 9 || theByte >= 32 && theByte <= 60 || theByte >= 62 && theByte <= 126)
                {
                    builder.Append(Convert.ToChar(theByte));
                }
                else
                {
                    builder.Append('=');
                    builder.Append(theByte.ToString("X2"));
                }
            }

            // CR and LF are already escaped, so only a trailing space or tab can remain here; it
            // is written as =20 or =09, because quoted-printable does not allow literal whitespace
            // at the end of a line.
            var lastChar = builder[builder.Length - 1];
            if (Char.IsWhiteSpace(lastChar))
            {
                builder.Remove(builder.Length - 1, 1);
                builder.Append('=');
                builder.Append(((int) lastChar).ToString("X2"));
            }

            return builder.ToString();
        }

    }
}
