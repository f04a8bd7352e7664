using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml;
using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources.Plato
{
    /// <summary>
    /// This class is only meant to be used when the plato app is present on the machine
    /// and the current document has a custom part containing the plato document ID as part
    /// of its LogDocument element.
    /// </summary>
    public class PlatoFileSource : FileSource
    {
        /// <summary>
        /// Determines whether this source provider is available for the given document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>
        /// </returns>
        public override bool IsAvailable(Document document)
        {
            // Both the COM registration and a stored document ID are required; without the ID, the
            // import dialogs have no parent document to start from.
            if (Type.GetTypeFromProgID(PlatoComServer.PlatoProgId) != null)
            {
                return ExtractPlatoDocumentId(document) != null;
            }

            return false;
        }

        private int? ExtractPlatoDocumentId(Document document)
        {
            // Only documents that carry this LogDocument custom XML part can be linked to a Plato
            // parent document.
            var customXmlParts = document.CustomXMLParts.SelectByNamespace("http://www.all-consulting.ch/XML/RedArrow/LogDocument");
            if (customXmlParts.Count > 0)
            {
                // Office collections are 1-based, so this takes the first matching part.
                var logXmlPart = customXmlParts[1];
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(logXmlPart.XML);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xml.NameTable);
                // The prefix "x" is bound to whatever namespace the root element actually uses, so
                // the XPath below matches even if that namespace differs from the one used in the
                // selection.
                nsmgr.AddNamespace("x", xml.DocumentElement.NamespaceURI);

                // TryParse rejects a non-numeric Id, which yields null and makes the source
                // unavailable.
                if (int.TryParse(xml.SelectSingleNode("/x:LogDocument/x:Id", nsmgr).InnerText, out int platoDocId))
                {
                    return platoDocId;
                }
            }

            return null;
        }

        /// <summary>
        /// Imports multiple files using the source provider (multi-selection).
        /// </summary>
        /// <param name="ownerWindow">The parent window for the dialog.</param>
        /// <param name="target">The target document.</param>
        /// <param name="caption">The caption to be displayed on on the import dialog.</param>
        /// <returns>
        /// The list of evidences to be imported.
        /// </returns>
        public override Evidence[] ImportMultipleFiles(IntPtr ownerWindow, Document target, string caption)
        {
            List<Evidence> evidences = new List<Evidence>();

            using (var platoServer = new PlatoComServer())
            {
                // Value throws if the document has no ID; callers are expected to have checked
                // IsAvailable first.
                int documentId = ExtractPlatoDocumentId(target).Value;
                int[] result = platoServer.SelectDocuments(ownerWindow, documentId);

                // Cancelled selections are reported as -1, so those entries are filtered out
                // rather than turned into evidence.
                foreach (int platoDocId in result)
                {
                    if (platoDocId != -1)
                    {
                        var evidence = ConvertInput(ownerWindow, platoDocId, platoServer);
                        evidences.Add(evidence);
                    }
                }
            }

            return evidences.ToArray();
        }

        /// <summary>
        /// Imports the single file using the source provider.
        /// </summary>
        /// <param name="ownerWindow">The parent window for the dialog.</param>
        /// <param name="target">The target document.</param>
        /// <param name="caption">The caption to be displayed on on the import dialog.</param>
        /// <returns>
        /// The evidence instance to be imported. Or null if import failed.
        /// </returns>
        public override Evidence ImportSingleFile(IntPtr ownerWindow, Document target, string caption)
        {
            // The ID is read before the COM server starts, so a document without an ID fails
            // without launching Plato.
            int documentId = ExtractPlatoDocumentId(target).Value;
            Evidence evidence = null;

            using (var platoServer = new PlatoComServer())
            {
                int result = platoServer.SelectDocument(ownerWindow, documentId);

                if (result != -1)
                {
                    evidence = ConvertInput(ownerWindow, result, platoServer);
                }
            }

            return evidence;
        }

        /// <summary>
        /// Gets the icon as an image source.
        /// </summary>
        public override ImageSource Icon => Business.Utilities.BitmapToBitmapSource(Resource.Plato, true);

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public override string DisplayName => "Plato";

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public override string Id => "JalneTro.AddIn.Word.OfferOfEvidence.ExternalInterfaces.Plato";

        /// <summary>
        /// Converts the input.
        /// </summary>
        /// <param name="hwnd">The hwnd.</param>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="server">The server.</param>
        /// <returns>The evidence representing the plato data.</returns>
        private Evidence ConvertInput(IntPtr hwnd, int fileId, PlatoComServer server)
        {
            string text;
            DateTime date;
            string[] keywords;
            string notes;
            string path = server.GetDocumentInfo(hwnd, fileId, out text, out date, out keywords, out notes);

            var result = new Evidence
            {
                CreationTime = DateTime.Now,
                Creator = Utilities.GetCurrentUserName(),
                File = new EvidenceFile
                {
                    DisplayName = System.IO.Path.GetFileName(path),
                    Source = new Uri($"{Protocol}://{fileId}/{System.IO.Path.GetFileName(path)}")
                },
                ID = Guid.NewGuid(),
                Number = -1,
                Keywords = String.Join(", ", keywords),
                Notes = notes,
                Text = new EvidenceText { Language = System.Threading.Thread.CurrentThread.CurrentCulture, Text = text },
                UseDate = true,
                Date = date
            };
            return result;
        }

        /// <summary>
        /// Gets the file path for a based on a Uri.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="document">The word document.</param>
        /// <returns>
        /// A local file path.
        /// </returns>
        public override string GetFilePath(Uri uri, Document document)
        {
            // The host part carries the numeric Plato document ID; a non-numeric host makes Parse
            // throw.
            int platoDocumentId = Int32.Parse(uri.Host);

            using (var platoServer = new PlatoComServer())
            {
                // Only the returned path is needed; the title out slot is reused to receive the
                // notes, and the other values are discarded.
                return platoServer.GetDocumentInfo(IntPtr.Zero, platoDocumentId, out string title, out DateTime creationDate,
                    out string[] keywords, out title);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this files source's implementation is exclusive.
        /// Exclusive sources will hide other generators not marked as exclusive unless 
        /// HideExclusiveGenerators = false is set.
        /// </summary>
        public override bool IsExclusive => true;

        /// <summary>
        /// Gets the display name used on the import files button.
        /// Return null to use the default import button, else a menu bound to this source will be 
        /// created.
        ///
        /// Display name for multi import
        /// </summary>
        public override string ImportMultipleFilesDisplayName => "Plato";

        /// <summary>
        /// Gets the protocol.
        /// </summary>
        public override string Protocol => "plato";

        /// <summary>
        /// Determines whether a Uri with the current protocol
        /// can also be imported into the repository.
        /// This has to be respected in the migration. 
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can import into repository] the specified file; otherwise, <c>false</c>.
        /// </returns>
        public override bool ImportIntoRepository(Uri file)
        {
            // Plato files stay referenced by ID and are never copied into the repository.
            return false;
        }

        /// <summary>
        /// If true, media are stored in the repository anyway (like external urls)
        /// </summary>
        public override bool IsAlwaysExternal
        {
            get { return true; }
        }
    }
}
