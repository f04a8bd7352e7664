using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using JalneTro.Core.Helper;
using JalneTro.DocumentEngine.Helpers;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace JalneTro.Core.Extensions
{
    /// <summary>
    /// Reading a Word document as Open XML and freezing its fields.
    /// </summary>
    public static class DocumentExtension
    {
        /// <summary>
        /// Fields that show the document's own data: REF (3), DOCVARIABLE (64) and DOCPROPERTY
        /// (85). Once the document leaves JalneTro (printed, mailed, sent to a recipient) their
        /// results must stay as they are.
        /// </summary>
        public static readonly WdFieldType[] DefaultFieldTypesToUnlink =
        {
            WdFieldType.wdFieldRef,
            (WdFieldType)64,
            (WdFieldType)85
        };

        /// <summary>
        /// Replaces the fields of the given types in every story (body, headers, footers, text
        /// boxes, ...) by their results.
        /// </summary>
        public static void UnlinkFields(this Document document, IEnumerable<WdFieldType> fieldTypes)
        {
            var types = new HashSet<WdFieldType>(fieldTypes);
            foreach (Range story in document.StoryRanges)
            {
                for (var range = story; range != null; range = range.NextStoryRange)
                {
                    foreach (var field in range.Fields.Where(f => types.Contains(f.Type)).ToList())
                    {
                        field.InvokeMember("Unlink", BindingFlags.InvokeMethod);
                    }
                }
            }
        }

        /// <summary>
        /// The document as flat OPC. When Word cannot give the whole document (it fails for some
        /// documents), the main story is given.
        /// </summary>
        public static string WordOpenXMLSafe(this Document document)
        {
            try
            {
                return document.WordOpenXML;
            }
            catch (COMException e)
            {
                Trace.TraceWarning("WordOpenXML of '{0}' failed, taking the main story: {1}", document.FullName, e.Message);
                return document.Content.WordOpenXML;
            }
        }

        /// <summary>
        /// The document as .docx package.
        /// </summary>
        public static byte[] WordOpenXMLAsByteArray(this Document document)
        {
            using (var stream = XDocument.Parse(document.WordOpenXMLSafe()).FlatToOpc())
            {
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The document as last saved, read from its file (Word keeps it open, so it is read
        /// shared); a document never saved is taken as it is.
        /// </summary>
        public static byte[] WordOpenXMLAsByteArrayFromFile(this Document document)
        {
            if (string.IsNullOrEmpty(document.Path) || !File.Exists(document.FullName))
                return document.WordOpenXMLAsByteArray();

            using (var file = new FileStream(document.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var copy = new MemoryStream())
            {
                file.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
