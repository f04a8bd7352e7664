/*
 * Opens a .docx, .xlsx or .pptx file through an IFileSystem and reads the template ids from its
 * JalneTroDocumentPart. Parse converts the package to flat OPC XML, records the sender type,
 * copies the raw file bytes into the result, and then looks up the part by XPath to fill the
 * GUIDs. Ids that are absent or do not parse stay Guid.Empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    /// Reads JalneTro metadata out of documents.
    /// </summary>
    public class DocumentParser
    {
        /// <summary>
        /// Empty paths, unreadable files and documents without the part all return a Result, with
        /// the fields that could not be read left at their defaults.
        /// </summary>
        public class Result
        {
            public string DocumentLocation { get; set; }
            public byte[] DocumentData { get; set; }
            public Guid TemplateId { get; set; }
            public SenderType SenderType { get; set; }
            public Guid MetaTemplateId { get; set; }
            public Guid InternalTemplateId { get; set; }
        }

        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Uses the real file system; the other constructor takes an abstraction so the file access
        /// can be substituted.
        /// </summary>
        public DocumentParser()
            : this(new FileSystem())
        {
        }

        public DocumentParser(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Parses a document containing JalneTro metadata
        /// of Word, Excel and PowerPoint document types.
        /// </summary>
        /// <param name="documentLocation">Location of the document to parse.</param>
        /// <returns><see cref="Result"/> with the data parsed from the document at <paramref name="documentLocation"/>.</returns>
        public Result Parse(string documentLocation)
        {
            var result = new Result();

            // A null or empty location returns an empty Result instead of throwing.
            if (string.IsNullOrEmpty(documentLocation))
            {
                return result;
            }

            // Environment variables such as %TEMP% are expanded before the extension and existence
            // checks, and the expanded path is what ends up in the result.
            string expandedDocumentLocation = Environment.ExpandEnvironmentVariables(documentLocation);
            string extension = Path.GetExtension(expandedDocumentLocation);

            if (string.IsNullOrWhiteSpace(extension))
            {
                // this could be a directory, not a filename
                throw new ArgumentException("DocumentLocation must point to a valid file.", expandedDocumentLocation);
            }

            string lowerCaseExtension = extension.ToLowerInvariant();

            // selected file does not exist
            if (!this.fileSystem.File.Exists(expandedDocumentLocation))
            {
                throw new FileNotFoundException("Document Not Found.", expandedDocumentLocation);                
            }

            XDocument flatOpcDoc = null;

            try
            {
                using (var defaultxmldoc = this.fileSystem.File.Open(expandedDocumentLocation, FileMode.Open, FileAccess.Read))
                {
                    // The argument is already a lower-case extension, so GetExtension returns it
                    // unchanged and the match is case-insensitive.
                    switch (Path.GetExtension(lowerCaseExtension))
                    {
                        case ".docx":    // word processing
                            using (var wordDoc = WordprocessingDocument.Open(defaultxmldoc, false))
                            {
                                flatOpcDoc = OpcHelper.OpcToFlatOpc(wordDoc.Package);
                                result.SenderType = SenderType.Word;
                            }
                            break;

                        case ".xlsx":    // spreadsheetml
                            using (var spreadDoc = SpreadsheetDocument.Open(defaultxmldoc, false))
                            {
                                flatOpcDoc = OpcHelper.OpcToFlatOpc(spreadDoc.Package);
                                result.SenderType = SenderType.Excel;
                            }
                            break;

                        case ".pptx":    // presentationml
                            using (var presDoc = PresentationDocument.Open(defaultxmldoc, false))
                            {
                                flatOpcDoc = OpcHelper.OpcToFlatOpc(presDoc.Package);
                                result.SenderType = SenderType.PowerPoint;
                            }
                            break;

                        default:
                            throw new ArgumentException("DocumentLocation must point to a .docx/.xlsx/.pptx file.");
                    }

                    // read the document back into a data buffer.

                    defaultxmldoc.Position = 0;
                    // The package was opened from this same stream, so it is rewound and copied in
                    // 16 KB chunks to capture the whole file as bytes.
                    var buffer = new byte[16384];
                    using (var mStream = new MemoryStream())
                    {
                        int bytes;
                        while ((bytes = defaultxmldoc.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            mStream.Write(buffer, 0, bytes);
                        }
                        result.DocumentData = mStream.ToArray();
                    }

                }
            }
            catch (Exception)
            {
                // Any exception from opening or reading is traced and swallowed; parsing continues
                // with whatever was filled before the failure.
                Trace.TraceError("DocumentParser can't read the file '{0}' - maybe it is already open or protected?", expandedDocumentLocation);
            }

            // The location is set even when reading failed, so callers always get the expanded
            // path back.
            result.DocumentLocation = expandedDocumentLocation;
            if (flatOpcDoc == null)
            {
                return result;
            }

            // The namespace manager supplies the pkg and docPart prefixes used in this XPath.
            XElement offixId = flatOpcDoc.XPathSelectElement(@"pkg:package/pkg:part/pkg:xmlData/docPart:JalneTroDocumentPart", XmlHelper.CreateNamespaceManager());
            // Documents without a JalneTroDocumentPart are valid; their ids simply stay Guid.Empty.
            if (offixId == null)    // no JalneTro tags in flat xml
            {
                return result;
            }

            if (Guid.TryParse(offixId.Attribute("tId").Value, out var templateId))
            {
                result.TemplateId = templateId;
            }

            // The null-conditional makes internalTId optional; a missing or malformed value leaves
            // the id as Guid.Empty.
            if (Guid.TryParse(offixId.Attribute("internalTId")?.Value, out var internalTemplateId))
            {
                result.InternalTemplateId = internalTemplateId;
            }

            if (Guid.TryParse(offixId.Attribute("mtId").Value, out var metaTemplateId))
            {
                result.MetaTemplateId = metaTemplateId;
            }

            return result;
        }
    }
}
