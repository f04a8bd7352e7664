using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// The document part for fine grained image size definition
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroImageDefinitionPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroImageDefinitionPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroImageDefinitionPart/1";

        /// <summary>
        /// Initializes a new instance of the <see cref="JalneTroImageDefinitionPart"/> class.
        /// </summary>
        public JalneTroImageDefinitionPart()
        {
            // Starts with an empty list. Entries are a list, not a map, so duplicate Ids are not
            // rejected here.
            this.ImageDefinitions = new List<ImageSizeDefinition>();
        }

        /// <summary>
        /// The image size definitions. Key is Imageid - value is imagesize for the type (max possible value)
        /// </summary>
        [DataMember]
        public List<ImageSizeDefinition> ImageDefinitions { get; set; }

        /// <inheritdoc />
        public string GetNamespace()
        {
            // Returns the namespace constant that the part attributes also use.
            return Namespace;
        }

        /// <summary>
        /// Specifies whether the object has changed
        /// </summary>
        [XmlIgnore]
        public bool IsChanged { get; set; }
    }

    /// <summary>
    /// This class handles the configuration for automatic image resizing
    /// </summary>
    public class ImageSizeDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSizeDefinition"/> class.
        /// </summary>
        public ImageSizeDefinition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSizeDefinition"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public ImageSizeDefinition(int id, int width, int height)
        : this()
        {
            // Keeps the three values as given, with no range check. Zero or negative sizes are
            // stored unchanged.
            this.Id = id;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        [DataMember]
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        [DataMember]
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the XPath.
        /// </summary>
        /// <value>
        /// The XPath.
        /// </value>
        [DataMember]
        public string? XPath { get; set; }

        /// <summary>
        /// Gets or sets the hash.
        /// </summary>
        /// <value>
        /// The hash.
        /// </value>
        [DataMember]
        public string? ImageHash { get; set; }
    }
}
