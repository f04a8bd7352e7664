/*
 * Turns a PowerPoint template's XML configuration into a DrabeVanPart and stores it as a custom
 * XML part of the document being created. Execute acts only for the InitialData, SilentInitialData
 * and DesignData commands; other commands return a plain OK result. It detaches an optional
 * Mapping element, requires the root to be named DrabeVan, renames that root to match DrabeVanPart
 * and deserializes it. If a mapping was present, values from the main document part are mapped
 * onto the new part before it is written to the custom XML store.
 */
namespace JalneTro.DocumentFunction.DrabeVan
{
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using JalneTro.DocumentEngine.Documents.PowerPoint;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.Scripting.Mapping;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.Shared.Helper;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Xml.Linq;
    using JalneTro.Scripting;
    using System.Xml;
    using JalneTro.Scripting.Mapping.Sources;
    using JalneTro.Scripting.Mapping.ObjectMapping;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
    using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

    /// <summary>
    /// The module is exported under ModuleName and as an IFunctionModule, so the same constant also
    /// names the module.
    /// </summary>
    [ModuleExport(DrabeVanModule.ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class DrabeVanModule : BaseDocumentFunctionModule
    {
        #region Constants and Fields

        /// <summary>
        /// Besides naming the export, this is the local name the configuration root element must
        /// have for Execute to accept it.
        /// </summary>
        public const string ModuleName = "DrabeVan";

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public override Guid Id => new Guid("968D46CA-9A42-4CD7-9DBB-AB5DD01E6D40");

        /// <inheritdoc />
        public override string Name => "JalneTro PowerPoint";

        /// <inheritdoc />
        public override string Version => "1.0";

        /// <inheritdoc />
        public override string DisplayName => JalneTro.DocumentFunction.DrabeVan.Resources.Resource.ModuleDisplayName;

                /// <inheritdoc />
        public override string Description => JalneTro.DocumentFunction.DrabeVan.Resources.Resource.ModuleDescription;
        /// <inheritdoc />
        public override Guid[] MetaTemplateIds => new Guid[] { PowerPointTemplate.ID };
        /// <inheritdoc />
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            // Results from later steps are merged into or added to this result, so the caller
            // receives one combined outcome.
            var executionResult = ExecutionResult.OK();
            // GetCommand is evaluated once for each comparison until one matches; any command
            // outside these three leaves the document unchanged.
            if (GetCommand(context) != "InitialData"
                && GetCommand(context) != "SilentInitialData"
                && GetCommand(context) != "DesignData")
            {
                return executionResult;
            }

            // The parsed configuration is taken out of the creation result, and that result is
            // merged into executionResult.
            var customConfigurationDocument = executionResult.MergeAndReturnValue(CreateXDocument(configuration));

            // Only direct children of the root are searched, and non-element nodes compare as
            // null. SingleOrDefault gives null when there is no Mapping element and throws when
            // there are two or more.
            var mappings = customConfigurationDocument.Root.Nodes().Where(d => (d as XElement)?.Name.LocalName == "Mapping")
                .SingleOrDefault();

            Mappings parsedMapping = null;

            if (mappings != null)
            {
                // The cast cannot fail because the filter above matched only XElement nodes.
                parsedMapping = Mappings.ParseMapping((XElement)mappings);
                // The Mapping element is detached before deserialization so that only presentation
                // settings remain under the root when it is read into DrabeVanPart.
                mappings.Remove();
            }

            // Only the local name is checked, so the root may be in any namespace. For example, a
            // DrabeVan root in namespace x becomes DrabeVanPart in x.
            if (customConfigurationDocument.Root.Name.LocalName == ModuleName)
            {
                // The root is renamed to match the XmlRoot of DrabeVanPart, keeping its namespace,
                // so that "DrabeVan" in the configuration deserializes as the part.
                customConfigurationDocument.Root.Name = XName.Get("DrabeVanPart", customConfigurationDocument.Root.Name.NamespaceName);
            }
            else
            {
                // Execute returns here before anything is written to the custom XML store.
                return executionResult.AddError("Invalid Configuration - Root Element", "Invalid Configuration - root object must be named 'DrabeVan'");
            }

            var part = JalneTro.Shared.Helper.XmlHelper.DeserializeNotStrict<DrabeVanPart>((XElement) customConfigurationDocument.Root);

            // A null deserialization result ends the run with an error, and no part is stored.
            if(part == null)
            {
                return executionResult.AddError("Invalid Configuration - Deserialization Error", "Invalid Configuration");
            }

            // The custom XML store of the current template is both the source for mapping and the
            // target for the new part.
            var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
            if (parsedMapping != null)
            {
                // The JalneTro document part serves as the source of values named in the mapping.
                var mainDocumentPart = customXmlStore.GetCustomXmlPart< JalneTroDocumentPart>();
                // Mapping runs after deserialization, so it acts on a part that already holds the
                // configured values, and it uses the auto property mapping function for
                // DrabeVanPart.
                Mapper.Map(Mapper.ToParsedMapping(parsedMapping), (IMappingSource)mainDocumentPart, part, new AutoPropertyMappingFunction<DrabeVanPart>().MappingFunction);
            }
            // The part is written whether or not a mapping was applied.
            customXmlStore.UpdateOrCreateCustomXmlPart(part);
            return executionResult;
        }

        /// <inheritdoc />
        public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.DocumentFunction.DrabeVan.Configuration.defaultconfig.xml");

        /// <inheritdoc />
        public override string ConfigurationSchema => GetDefaultConfigurationFromResource("JalneTro.DocumentFunction.DrabeVan.Configuration.schema.xsd");
        #endregion
    }

    /// <summary>
    /// XmlRoot and CustomXmlPartNamespaceAttribute share one Namespace constant, so the serialized
    /// root and the store part are identified by the same namespace.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "DrabeVanPart", Namespace = DrabeVanPart.Namespace)]
    [CustomXmlPartNamespaceAttribute(DrabeVanPart.Namespace)]
    public class DrabeVanPart : ICxmlPart
    {
        public const string Namespace = "http://schema.jalnetro.com/DrabeVanPart/1";
        /// <summary>
        /// Returns the same constant used by both attributes, so all three stay in step.
        /// </summary>
        public string GetNamespace() => Namespace;
        /// <summary>
        /// Each property is an XML child element named after the property.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public bool UserInterfaceEnabled { get; set; }

        [System.Xml.Serialization.XmlElement]
        public bool UseCurrentTemplate { get; set; }

        [System.Xml.Serialization.XmlElement]
        public int DocumentLanguageId { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string ColorThemeId { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string TemplateId { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string BrandId { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Title { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string SubTitle { get; set; }

        /// <summary>
        /// Date is kept as a string and is not parsed here.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Date { get; set; }

        [System.Xml.Serialization.XmlElement]
        public bool ShowSlideNumber { get; set; }

        [System.Xml.Serialization.XmlElement]
        public bool ShowTotalSlideNumber { get; set; }

        [System.Xml.Serialization.XmlElement]
        public int FirstSlideNumber { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Footer1 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Footer2 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string CustomField1 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string CustomField2 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string CustomField3 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string CustomField4 { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string CustomField5 { get; set; }
    }
}
