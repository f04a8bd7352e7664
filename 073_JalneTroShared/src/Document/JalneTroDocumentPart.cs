using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// Part containing data structure of 2.4 documents
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroDocumentPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    [KnownType(typeof(CustomContentSection))]
    [KnownType(typeof(CustomDataNode))]
    [KnownType(typeof(CustomDataNodeGroup))]
    [KnownType(typeof(LabelNode))]
    [KnownType(typeof(TextNode))]
    [KnownType(typeof(DateTimeNode))]
    [KnownType(typeof(CheckBoxNode))]
    [KnownType(typeof(ComboBoxNode))]
    [KnownType(typeof(ImageNode))]
    [KnownType(typeof(ToolNode))]
    [KnownType(typeof(Metafile))]
    [KnownType(typeof(Image))]
    [KnownType(typeof(Bitmap))]
    [KnownType(typeof(BookmarkNode))]
    [KnownType(typeof(XPathNode))]
    public partial class JalneTroDocumentPart : ICxmlPart, IMappingSource
    {
        /// <summary>
        /// Node ids for document properties, in the form "Section.Node".
        /// </summary>
        public static readonly string NodeIdSavePath = "DocumentProperties.SavePath";

        public static readonly string NodeIdDocumentName = "DocumentProperties.DocumentName";

        public static readonly string NodeIdSaveTimestamp = "DocumentProperties.SaveTimestamp";

        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroDocumentPart/1";

        /// <summary>
        /// Namespace of the DataModel root of a finalized document.
        /// </summary>
        private const string FinalizedNamespace = SharedNamespaces.DocumentPartNamespaceInnerDataModelFinalized;

        /// <summary>
        /// Namespace of the DataModel root of a document in work: none, so the sections are
        /// unqualified elements.
        /// </summary>
        private const string QualifiedNamespace = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="JalneTroDocumentPart"/> class.
        /// </summary>
        public JalneTroDocumentPart()
        {
            // Every new instance gets a fresh Id. A deserialized part overwrites it with the
            // stored id.
            Id = Guid.NewGuid();
            Sections = new List<CustomContentSection>();
        }

        /// <summary>
        /// The registered globally unique Id of the document
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the internal template identifier.
        /// This id is for match without historyversion.
        /// </summary>
        /// <value>
        /// The internal template identifier.
        /// </value>
        [DataMember]
        [XmlAttribute(AttributeName = "tId")]
        public Guid TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the internal template identifier.
        /// This id is for match with exact historyversion.
        /// </summary>
        /// <value>
        /// The internal template identifier.
        /// </value>
        [DataMember]
        [XmlAttribute(AttributeName = "internalTId")]
        public Guid InternalTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the meta template identifier.
        /// </summary>
        /// <value>
        /// The meta template identifier.
        /// </value>
        [DataMember]
        [XmlAttribute(AttributeName = "mtId")]
        public Guid MetaTemplateId { get; set; }

        /// <summary>
        /// The name of the template
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "tname")]
        public string Name { get; set; }

        /// <summary>
        /// The revision of the template this document is based upon
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "revision")]
        public ulong Revision { get; set; }

        /// <summary>
        /// The createdmajorversion of the template this document is based upon
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "createdmajorversion")]
        public int CreatedMajorVersion { get; set; }

        /// <summary>
        /// The createdminorversion of the template this document is based upon
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "createdminorversion")]
        public int CreatedMinorVersion { get; set; }

        /// <summary>
        /// The created date of the document for document data statistics
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "created")]
        public DateTime Created { get; set; }

        /// <summary>
        /// The createdmajorversion of the template this document is based upon
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "modifiedmajorversion")]
        public int ModifiedMajorVersion { get; set; }

        /// <summary>
        /// The createdminorversion of the template this document is based upon
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "modifiedminorversion")]
        public int ModifiedMinorVersion { get; set; }

        /// <summary>
        /// The modified date of the document for document data statistics
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "modified")]
        public DateTime Modified { get; set; }

        /// <summary>
        /// The id of the profile the document was created with
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "profile")]
        public Guid ProfileId { get; set; }

        /// <summary>
        /// True -> the user requested a free binding of the document (is used for the name of the target directory for the email attachment)
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "mode")]
        public JalneTroDocumentModeEnum BindingMode { get; set; }

        /// <summary>
        /// Shows in which color mode the document was last edited (color or bw).
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "colormode")]
        public DocumentColorMode ColorMode { get; set; }

        /// <summary>
        /// The lcid of the language the document should be displayed in.
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "lcid")]
        public int LCID { get; set; }

        /// <summary>
        /// Gets or sets the tree of the template.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        [XmlElement(Namespace = "http://schema.jalnetro.com/JalneTroDocumentPart/1")]
        public XElement? Content { get; set; }

        /// <summary>
        /// Gets or sets the template tree.
        /// There is different node attributeusge in the <see cref="Content"/> and the <see cref="TemplateTree"/>.
        /// Id is in the content tree and Name in the <see cref="TemplateTree"/>. Overall they share the same guid.
        /// So the load and save of user data is based on the same node id.
        /// </summary>
        /// <value>
        /// Template content object.
        /// </value>
        [DataMember]
        [XmlElement]
        public OOTemplateTree? TemplateTree { get; set; }

        /// <summary>
        /// Creates all <see cref="Sections"/> based on the current <see cref="Content"/>.
        /// </summary>
        public void CreateSections()
        {
            // Always replaces the list, so edits made to earlier Sections that were not written
            // back with CreateContent are lost.
            Sections = new List<CustomContentSection>();
            // If there is no content, Sections stays an empty list and is never null.
            if (Content == null)
            {
                return;
            }

            // Each direct child of Content becomes one section named after the element's local
            // name, without its namespace.
            foreach (var element in Content.Elements())
            {
                var newSection = new CustomContentSection(element)
                {
                    Name = element.Name.LocalName,
                    DataNodes = new List<CustomDataNode>(),
                    DataNodeGroups = new List<CustomDataNodeGroup>()
                };

                // Each child element is added as a node or a node group, depending on how
                // AddDataNodeOrNodeGroup decides.
                element.Elements().ToList().ForEach(newSection.AddDataNodeOrNodeGroup);

                this.Sections.Add(newSection);
            }
        }

        /// <summary>
        /// Creates the content element based on all sections.
        /// </summary>
        public void CreateContent()
        {
            // Builds the XML as text and parses it again, so a section ToString that produces
            // malformed XML makes XElement.Load throw.
            using (var stream = new MemoryStream())
            {
                var writer = new StreamWriter(stream, Encoding.UTF8);

                // Keeps the current finalized state. The root namespace decides IsFinalized again
                // after Content is replaced.
                if (this.IsFinalized)
                {
                    writer.WriteLine($"<DataModel xmlns=\"{FinalizedNamespace}\">");
                }
                else
                {
                    writer.WriteLine($"<DataModel xmlns=\"{QualifiedNamespace}\">");
                }

                foreach (var section in this.Sections)
                {
                    writer.WriteLine(section.ToString());
                    // Flushing after each section pushes the buffered text into the stream before
                    // the next section is written.
                    writer.Flush();
                }

                writer.WriteLine("</DataModel>");
                
                // The last flush is needed before the seek, or the tail of the buffer would not
                // reach the stream that the reader reads.
                writer.Flush();
                stream.Seek(0L, SeekOrigin.Begin);

                var reader = new StreamReader(stream, Encoding.UTF8);

                this.Content = XElement.Load(reader);
            }
        }

        /// <summary>
        /// Gets or sets the sections.
        /// </summary>
        /// <value>
        /// The sections.
        /// </value>
        [DataMember]
        [XmlIgnore]
        public List<CustomContentSection>? Sections { get; set; }

        /// <summary>
        /// The "Parameter" section with the document parameters; null when the content has none.
        /// </summary>
        public CustomContentSection? DocumentParameters
        {
            get
            {
                this.CreateSections();
                return this.Sections!.FirstOrDefault(s => s.Name == "Parameter");
            }
        }

        /// <summary>
        /// Indicates if the output should be without all meta data and all empty nodes!
        /// </summary>
        public bool IsFinalized
        {
            get
            {
                // A part with no content is never finalized. Otherwise only the namespace of the
                // root element decides.
                return (this.Content == null)
                    ? false
                    : this.Content.Name.NamespaceName == FinalizedNamespace;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var strbuilder = new StringBuilder();

            if (this.IsFinalized)
            {
                strbuilder.AppendLine($"<DataModel xmlns=\"{FinalizedNamespace}\">");
            }
            else
            {
                strbuilder.AppendLine($"<DataModel xmlns=\"{QualifiedNamespace}\">");
            }

            // Throws if Sections is null, for example after deserialization if CreateSections was
            // not called.
            foreach (var section in this.Sections!)
            {
                strbuilder.AppendLine(section.ToString());
            }

            strbuilder.AppendLine("</DataModel>");

            return strbuilder.ToString();
        }

        /// <inheritdoc />
        public string GetNamespace()
        {
            return Namespace;
        }

        #region Object Cache

        /// <summary>
        /// Create a list of all image within the document. Removes the image node as documented.
        /// </summary>
        /// <param name="remove">Set it true to remove the image nodes from the node.</param>
        /// <returns> Return all images.</returns>
        public Dictionary<string, ImageNode> ExtractImages(bool remove = true)
        {
            var result = new Dictionary<string, ImageNode>();

            // Rebuilds Sections from Content first, so the result reflects Content and not any
            // earlier in-memory edits.
            this.CreateSections();

            foreach (var section in this.Sections!)
            {
                foreach (var group in section.DataNodeGroups)
                {
                    foreach (var node in group.DataNodes.OfType<ImageNode>())
                    {
                        // Add throws ArgumentException if two image nodes share an Id, including
                        // ids that appear in different sections or groups.
                        result.Add(node.Id, node);
                    }

                    // The nodes are removed only after they are collected, so the returned nodes
                    // are the same objects that were taken out.
                    if (remove)
                    {
                        group.DataNodes.RemoveAll(x => x is ImageNode);
                    }
                }

                foreach (var node in section.DataNodes.OfType<ImageNode>())
                {
                    result.Add(node.Id, node);
                }

                if (remove)
                {
                    section.DataNodes.RemoveAll(x => x is ImageNode);
                }
            }

            // Writes Sections back into Content. This runs even when remove is false, and it
            // reformats Content.
            this.CreateContent();

            return result;
        }

        /// <summary>
        /// Find the bookmark related to the specified id.
        /// </summary>
        /// <param name="id">The id of the bookmark for finding.</param>
        /// <returns> The found bookmark.</returns>
        public BookmarkNode? FindBookmark(string id)
        {
            // Rebuilds Sections from Content, which drops any unsaved section edits. Every search
            // method below does the same.
            this.CreateSections();

            foreach (var section in this.Sections!)
            {
                // Direct nodes of a section are checked before its groups. The first match in
                // document order wins.
                var node = section.DataNodes.OfType<BookmarkNode>().FirstOrDefault(x => x.Id == id);

                if (node != null)
                {
                    return node;
                }

                foreach (var group in section.DataNodeGroups)
                {
                    node = group.DataNodes.OfType<BookmarkNode>().FirstOrDefault(x => x.Id == id);

                    if (node != null)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets a finalized flag within the finalized documents.
        /// </summary>
        public void FinalizeDocument()
        {
            // Does nothing when the part is already finalized or has no content, so calling it
            // twice changes nothing.
            if ((this.IsFinalized == false) && (this.Content != null))
            {
                using (var stream = new MemoryStream())
                {
                    var writer = new StreamWriter(stream, Encoding.UTF8);
                    writer.WriteLine($"<DataModel xmlns=\"{FinalizedNamespace}\">");
                    
                    // Child nodes are copied as text. Each one keeps its own namespace
                    // declaration, so only the root namespace changes.
                    foreach (var node in this.Content.Nodes())
                    {
                        // A child serialized without its own xmlns inherits the finalized default
                        // namespace when the text is parsed again.
                        writer.WriteLine(node.ToString());
                    }

                    writer.WriteLine("</DataModel>");

                    writer.Flush();
                    stream.Seek(0L, SeekOrigin.Begin);

                    var reader = new StreamReader(stream, Encoding.UTF8);

                    this.Content = XElement.Load(reader);
                }
            }
        }

        /// <summary>
        /// Revert the document to its original content.
        /// </summary>
        public void DeFinalizeDocument()
        {
            if ((this.IsFinalized) && (this.Content != null))
            {
                using (var stream = new MemoryStream())
                {
                    var writer = new StreamWriter(stream, Encoding.UTF8);

                    writer.WriteLine($"<DataModel xmlns=\"{QualifiedNamespace}\">");
                    
                    foreach (var node in this.Content.Nodes())
                    {
                        // Removes the finalized xmlns text from each child, so after reparsing the
                        // children fall under the qualified root namespace. Only exact text
                        // matches are removed.
                        writer.WriteLine(node.ToString().Replace($"xmlns=\"{FinalizedNamespace}\"", string.Empty));
                    }

                    writer.WriteLine("</DataModel>");

                    writer.Flush();
                    stream.Seek(0L, SeekOrigin.Begin);

                    var reader = new StreamReader(stream, Encoding.UTF8);

                    this.Content = XElement.Load(reader);
                }
            }
        }

        /// <summary>
        /// Parses the specified Xml data into a <see cref="JalneTroDocumentPart"/> object.
        /// </summary>
        /// <param name="xml">The string to parse.</param>
        /// <returns>A new object.</returns>
        public static JalneTroDocumentPart Parse(string xml)
        {
            // Deserializes in the non-strict mode of XmlHelper.
            return JalneTro.Shared.Helper.XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(xml);
        }

        /// <summary>
        /// Create a list of all tracked nodes within the document.
        /// </summary>
        /// <returns> Return dictionary of the found nodes with the id as key.</returns>
        public Dictionary<string, CustomDataNode> GetTrackedNodes()
        {
            var result = new Dictionary<string, CustomDataNode>();

            this.CreateSections();

            foreach (CustomContentSection section in this.Sections!)
            {
                foreach (CustomDataNodeGroup group in section.DataNodeGroups)
                {
                    foreach (CustomDataNode node in group.DataNodes.Where(x => x.Tracked))
                    {
                        // Uses the indexer, so when Ids repeat the last tracked node wins instead
                        // of throwing. Section nodes are visited after group nodes, so they
                        // override them.
                        result[node.Id] = node;
                    }
                }

                foreach (CustomDataNode node in section.DataNodes.Where(x => x.Tracked))
                {
                    result[node.Id] = node;
                }
            }

            return result;
        }

        /// <summary>
        /// Searches an node with the specified id.
        /// </summary>
        /// <param name="id">Node id.</param>
        /// <returns>Null or a node.</returns>
        public CustomDataNode? FindNode(string id)
        {
            this.CreateSections();

            foreach (var section in this.Sections!)
            {
                // Direct section nodes are checked before groups. The first match wins, and null
                // means no section had the id.
                var node = section.DataNodes.FirstOrDefault(x => x.Id == id);

                if (node != null)
                {
                    return node;
                }

                foreach (var group in section.DataNodeGroups)
                {
                    node = group.DataNodes.FirstOrDefault(x => x.Id == id);

                    if (node != null)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if any node of the specified type exists in the document Xml.
        /// </summary>
        /// <typeparam name="T">The type of node to check.</typeparam>
        /// <returns>True if any of the requested type exists.</returns>
        public bool HasNodeOfType<T>()
            where T : CustomDataNode
        {
            this.CreateSections();

            foreach (var section in this.Sections!)
            {
                if (section.DataNodes.OfType<T>().Any())
                {
                    return true;
                }

                foreach (var group in section.DataNodeGroups)
                {
                    if (group.DataNodes.OfType<T>().Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region IMappingSource Members

        /// <summary>
        /// Performs a lookup for the node in this document and sets it according to the result.
        /// </summary>
        /// <param name="sourceKey">Lookup node id.</param>
        /// <param name="value">Found node, if any.</param>
        /// <returns>True if the node was found; otherwise, false.</returns>
        public bool TryGetValue(string sourceKey, out object value)
        {
            var node = FindNode(sourceKey);
            // When the node is missing, value is null and the method returns false. A found node
            // may still give a null value.
            value = node?.GetValue()!;
            return node != null;
        }

        #endregion
    }
}
