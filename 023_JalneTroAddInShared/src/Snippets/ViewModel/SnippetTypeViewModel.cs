/*
 * Describes one stored form of a snippet: its type, priority, recognized and actual LCID, byte
 * content, MIME type, text encoding, and creation and modification data. The first constructor
 * turns raw content into bytes and a content type by branching on the snippet type. Text kinds are
 * UTF-8 encoded, and images are taken from a bitmap or a dropped file. The second constructor
 * takes a ready content type and change data and leaves Data null. All properties are get-only, so
 * an instance does not change after construction.
 */
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class SnippetTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// The same format name is used to probe the data object and to fetch the bitmap from it.
        /// </summary>
        public const string BitmapDataObjectFormat = "System.Drawing.Bitmap";

        /// <summary>
        /// SnippetType is assigned before ExtractData runs, because that method switches on the
        /// property. Change data is not set here, so it stays null and DateTime.MinValue.
        /// </summary>
        public SnippetTypeViewModel(string displayName, SnippetType snippetType, object data, int prio, int? recognizedLcid, int? actualLcid)
        {
            DisplayName = displayName;
            SnippetType = snippetType;
            Prio = prio;
            RecognizedLcid = recognizedLcid;
            ActualLcid = actualLcid;

            (Data, ContentType, Encoding) = ExtractData(data);
        }

        /// <summary>
        /// The metadata constructor stores no content bytes, so Data is null.
        /// </summary>
        public SnippetTypeViewModel(string displayName, SnippetType snippetType, int prio, int? recognizedLcid, int? actualLcid, string contentType, string createdBy, string modifiedBy, DateTime createdOn, DateTime modifiedOn)
        {
            DisplayName = displayName;
            SnippetType = snippetType;
            Prio = prio;
            RecognizedLcid = recognizedLcid;
            ActualLcid = actualLcid;
            ContentType = contentType;
            CreatedBy = createdBy;
            ModifiedBy = modifiedBy;
            CreatedOn = createdOn;
            ModifiedOn = modifiedOn;
            // Only images carry no text encoding; every other type gets UTF-8's web name, "utf-8".
            Encoding = snippetType == SnippetType.Image ? null : global::System.Text.Encoding.UTF8.WebName;
        }

        public string DisplayName { get; }

        public SnippetType SnippetType { get; }

        public int Prio { get; }

        public int? RecognizedLcid { get; }

        public int? ActualLcid { get; }

        public byte[] Data { get; }

        public string ContentType { get; }

        public string CreatedBy { get; }

        public string ModifiedBy { get; }

        public DateTime CreatedOn { get; }

        public DateTime ModifiedOn { get; }

        public string Encoding { get; }

        /// <summary>
        /// For the text kinds the object must be a string; any other type throws
        /// InvalidCastException. Null gives null data, but the encoding and content type are still
        /// set.
        /// </summary>
        private (byte[] Data, string ContentType, string Encoding) ExtractData(object dataObj)
        {
            byte[] data;
            string contentType = null;
            string encoding;
            switch (SnippetType)
            {
                case SnippetType.Text:
                case SnippetType.RichText:
                case SnippetType.OpenXml:
                    data = dataObj != null ? global::System.Text.Encoding.UTF8.GetBytes((string)dataObj) : null;
                    encoding = global::System.Text.Encoding.UTF8.WebName;
                    switch (SnippetType)
                    {
                        case SnippetType.OpenXml:
                            contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                            break;
                        case SnippetType.RichText:
                            contentType = "text/rtf";
                            break;
                        case SnippetType.Text:
                            contentType = "text/plain";
                            break;
                    }
                    break;
                // Images never carry a text encoding. A bitmap on the data object is preferred and
                // re-encoded as PNG. Otherwise a dropped file is read as-is, and anything else
                // yields no data.
                case SnippetType.Image:
                    encoding = null;
                    // A non-null object that is not an IDataObject throws InvalidCastException
                    // here, while null falls through to the final branch.
                    var dataObject = (IDataObject)dataObj;
                    // Passing true also lists formats the data object can convert to, not only the
                    // ones it stores natively.
                    if (dataObject != null && dataObject.GetFormats(true).Contains(BitmapDataObjectFormat))
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            var bitmap = (Bitmap)dataObject.GetData(BitmapDataObjectFormat);
                            bitmap.Save(stream, ImageFormat.Png);
                            data = stream.ToArray();
                            contentType = KnownMimeTypes.PNG.MimeType;
                        }
                    }
                    else if (dataObject != null && dataObject.GetDataPresent(DataFormats.FileDrop))
                    {
                        var fileDropObj = (string[])dataObject.GetData(DataFormats.FileDrop);
                        // Only the first dropped path is read, and an empty drop list makes First
                        // throw. The file is opened read-only and others may still read it.
                        using (FileStream stream = new FileStream(fileDropObj.First(), FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                stream.CopyTo(memoryStream);
                                data = memoryStream.ToArray();
                            }
                        }
                        // Bytes the detector does not recognize are labelled "image/unknown".
                        contentType = MimeTypeDetector.Detect(data)?.MimeType ?? "image/unknown";
                    }
                    else
                    {
                        data = null;
                        contentType = "image/unknown";
                    }
                    break;
                // Types not listed above cannot be converted and throw.
                default:
                    throw new InvalidOperationException();
            }
            return (data, contentType, encoding);
        }
    }
}
