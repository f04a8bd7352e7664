/*
 * Writes OpenXml core and custom document properties into Word, Excel and PowerPoint templates as
 * a step of the template pipeline. Execute filters on the pipeline command and, for the
 * data-related commands, fetches that module's service arguments from the context and passes them
 * with the configuration to DoWork. DoWork loads the document's custom XML part and builds a
 * name-to-value dictionary in one of two ways: by running an XSLT configuration over the package
 * as flat OPC XML, or by reading the Core and Meta elements of a plain XML configuration followed
 * by the connect argument Value elements. ValidateAndConvertMetaData is the shared step that
 * resolves XPath lookups, converts typed values and keeps the "Core." prefix away from Meta and
 * XSLT entries. Each resulting entry is then written as a core or custom property, and the
 * container is stored back into the content.
 */
namespace JalneTro.Server.MetaData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    
    using DocumentFormat.OpenXml.Packaging;
    
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.DocumentEngine.Documents;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
    using JalneTro.DocumentEngine.Documents.PowerPoint;
    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.DocumentEngine.Documents.Excel;
    using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    
    using JalneTro.Server.MetaData.Resources;

    [ModuleExport("Server.MetaData", typeof(IServerFunctionModule))]
    [Export(typeof(IServerFunctionModule))]
    public class MetaDataModule : BaseDocumentFunctionModule, IServerFunctionModule
    {
        public const String ModuleName = "MetaData";

        /// <summary>
        /// Marks dictionary keys that are written as core properties instead of custom ones. For
        /// example, a Core configuration element named Title becomes key "Core.Title" and is later
        /// written as core property "Title".
        /// </summary>
        private static String s_corePropertyPrefix = "Core.";

        public override Int32 FontAwesomeIcon => 0xf02b;

        public override Guid Id => Guid.Parse("c364b495-7176-4ce2-9f7c-e71f302b8096");

        public override string Name => ModuleName;

        public override string DisplayName => Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        /// <summary>
        /// Template kinds this module is offered for, covering Word variants, Excel and PowerPoint.
        /// </summary>
        public override Guid[] MetaTemplateIds =>
            new[]
                {
                    WordTemplate.ID,
                    WordVirtualTemplate.ID,
                    WordLayoutTemplate.ID,
                    WordStyleTemplate.ID,
                    ExcelTemplate.ID,
                    PowerPointTemplate.ID
                };

        public override string DefaultConfiguration => this.GetDefaultConfigurationFromResource("JalneTro.Server.MetaData.Configuration.defaultconfig.xml", true, typeof(MetaDataModule));

        public override string ConfigurationSchema => this.GetDefaultConfigurationFromResource("JalneTro.Server.MetaData.Configuration.schema.xsd", false, typeof(MetaDataModule));

        /// <summary>
        /// Returns OK for every command; only the listed data commands change the document.
        /// </summary>
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            String command = GetCommand(context);
            // A missing command is only traced as a warning and the pipeline continues with an OK
            // result.
            if (command == null)
            {
                Trace.TraceWarning(this.Name + ": Missing command");
                return ExecutionResult.OK();
            }

            switch (command)
            {
                // DesignData writes no properties.
                case "DesignData":
                    return ExecutionResult.OK();
                case "InitialData":
                case "SilentInitialData":
                case "ChangeProfileData":
                case "ProfileData":
                case "ChangeRecipientAddress":
                case "NextRecipientAddressAction":
                case "PreviousRecipientAddressAction":
                case "ChangeDocumentParameter":
                case "DocumentSaved":
                case "ConnectUpdate":
                    // The service key embeds this module's Id, giving
                    // "Arguments_c364b495-7176-4ce2-9f7c-e71f302b8096". The result may be null,
                    // which DoWork treats as having no connect arguments.
                    XElement serviceArguments =
                            ((ServiceContainer)context).GetService<XElement>(string.Format("Arguments_{0}", this.Id));

                    return this.DoWork(content, serviceArguments, this.GetCurrentConfiguration(configuration));
            }

            // Commands not listed above are traced, not reported as errors.
            Trace.WriteLine(this.Name + ": Command '" + command + "' not handled");

            return ExecutionResult.OK();
        }

        /// <summary>
        /// Script execution has no work in this module and always reports OK.
        /// </summary>
        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }
        
        /// <summary>
        /// Warnings from invalid or unconvertible entries are collected in the returned result.
        /// Errors are not added to it, but an unsupported content type or malformed XML throws.
        /// </summary>
        private ExecutionResult DoWork(
            TemplatePipeline.ContentContainer content
            , XElement connectArguments
            , string configuration)
        {
            var executionResult = ExecutionResult.OK();

            // Without content there is no package to change, so nothing is written.
            if (content.IsNull())
            {
                return executionResult;
            }

            ExcelDocContainer excelContentContainer = null;
            WordProcessingDocContainer wordContentContainer = null;
            PowerPointDocContainer powerPointContentContainer = null;

            // When the document has no stored part, an empty one is used, and XPath lookups
            // against it fall back to the configured element text.
            if (!content.GetCurrentTemplateData<ICustomXmlStore>(true).TryGetCustomXmlPart<JalneTroDocumentPart>(out var jalneTroDocumentPart))
            {
                jalneTroDocumentPart = new JalneTroDocumentPart();
            }

            jalneTroDocumentPart.CreateSections();

            OpenXmlPackage package = null;
            // The container is kept in a local variable so it can be stored back after the
            // properties are set. Any content type other than the three template names throws
            // instead of returning a warning.
            switch (content.ContentType)
            {
                case "Excel Template":
                    excelContentContainer = content.GetCurrentTemplateData<ExcelDocContainer>(true);
                    package = excelContentContainer.Document;
                    break;
                case "Word Template":
                    wordContentContainer = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
                    package = wordContentContainer.Document;
                    break;
                case "PowerPoint Template":
                    powerPointContentContainer = content.GetCurrentTemplateData<PowerPointDocContainer>(true);
                    package = powerPointContentContainer.Document;
                    break;
                default:
                    throw new NotSupportedException(
                        "Content of type " + content.ContentType + " is not supported by this document function");
            }

            var metaData = new Dictionary<string, object>();

            // The mode is chosen by a case-insensitive substring test: any configuration text
            // containing "<xsl:stylesheet" is run as XSLT, and everything else is parsed as plain
            // XML.
            if (configuration.ToLowerInvariant().Contains("<xsl:stylesheet"))
            {
                Trace.TraceInformation("MetaData xsl-config detected.");
                // Preconditions for Transform:
                // 1. The user data has to be set already and stored in the package customXmlParts
                Transform(metaData, package.ToFlatOpcDocument(), connectArguments, jalneTroDocumentPart, configuration, executionResult)
                    ;
            }
            else
            {
                var configurationElement = XElement.Parse(configuration);

                // Every element nested anywhere under Core, not only its direct children, becomes
                // a core entry keyed by its local name. For example, <Core><Title
                // XPath="/a/b">Draft</Title></Core> yields "Core.Title" with the text found at
                // /a/b, or "Draft" when nothing matches.
                foreach (var coreConfigurations in configurationElement.Descendants("Core").Descendants())
                {
                    var coreValue = string.Empty;
                    var xpath = coreConfigurations.Attribute("XPath");
                    if (xpath != null)
                    {
                        // Only the first matching element is used. If Content is null or nothing
                        // matches, the configuration element's own text is the default.
                        XElement contentElementFromXPath = jalneTroDocumentPart.Content?.XPathSelectElement(xpath.Value);
                        if (contentElementFromXPath == null)
                        {
                            coreValue = coreConfigurations.Value;
                        }
                        else
                        {
                            coreValue = contentElementFromXPath.Value;
                        }
                    }
                    else
                    {
                        coreValue = coreConfigurations.Value;
                    }

                    // The dictionary is still empty before this loop, so only two Core elements
                    // sharing a local name can collide; Add then throws ArgumentException.
                    metaData.Add(s_corePropertyPrefix + coreConfigurations.Name.LocalName, coreValue);
                }

                IEnumerable<XElement> metaDataConfiguration = configurationElement.Descendants("Meta");

                // Meta entries may not use the Core prefix, and a later entry with the same name
                // replaces an earlier one.
                MetaDataModule.ValidateAndConvertMetaData(metaData, metaDataConfiguration, false, jalneTroDocumentPart, executionResult);

                // Connect arguments are applied last, so they override Meta values of the same
                // name, and they may also set "Core."-prefixed keys.
                if (connectArguments != null)
                {
                    IEnumerable<XElement> metaDataArguments = connectArguments.Descendants("Value");

                    MetaDataModule.ValidateAndConvertMetaData(metaData, metaDataArguments, true, jalneTroDocumentPart, executionResult);
                }
            }

            if (metaData != null)
            {
                // Keys carrying the prefix go to the package's core properties with the prefix
                // removed; all other keys become custom properties.
                foreach (KeyValuePair<string, object> item in metaData)
                {
                    if (item.Key.StartsWith(s_corePropertyPrefix))
                    {
                        OpenXmlPackageHelper.SetCoreProperty(item.Key.Replace(s_corePropertyPrefix, ""), item.Value, package.Package);
                    }
                    else
                    {
                        OpenXmlPackageHelper.SetCustomProperty(item.Key, item.Value, package);
                    }
                }
            }

            // Only one of the three containers is set by the switch above. Storing it back makes
            // the changed package the current template data for later pipeline steps.
            if (excelContentContainer != null)
            {
                content.SetCurrentTemplateData(excelContentContainer);
            }

            if (powerPointContentContainer != null)
            {
                content.SetCurrentTemplateData(powerPointContentContainer);
            }

            if (wordContentContainer != null)
            {
                content.SetCurrentTemplateData(wordContentContainer);
            }

            return executionResult;
        }

        /// <summary>
        /// Precondition: the stylesheet sees only the package XML and the ConnectArgs parameter, so
        /// the user data must already be stored in the package's custom XML parts. Only Meta
        /// elements in the output are read, and none of them may use the Core prefix, so this path
        /// sets custom properties only.
        /// </summary>
        private static void Transform(
            Dictionary<string, Object> metaData
            , XDocument xDocument
            , XElement connectArguments
            , JalneTroDocumentPart jalneTroDocumentPart
            , string configuration
            , ExecutionResult executionResult)
        {
            Trace.TraceInformation("Start Transformation JalneTroDataToMetadata");
            var xslCompiledTransform = new XslCompiledTransform();
            // Setting XmlResolver to null keeps the reader from resolving external resources while
            // the stylesheet text is read.
            xslCompiledTransform.SafeLoadWithEmbeddedImportFiles(new XmlTextReader(new StringReader(configuration)) { XmlResolver = null });
            
            // Create a reader for the content
            XmlReader xml = xDocument.CreateReader();

            StringWriter outputWriter = new StringWriter();
            XsltArgumentList args = new XsltArgumentList();
            
            // The stylesheet receives $ConnectArgs as either an empty string or the flattened key
            // list built by GetConnectArgs.
            object connectArgs = connectArguments != null ? GetConnectArgs(connectArguments) : "";
            args.AddParam("ConnectArgs", "", connectArgs);
            
            xslCompiledTransform.Transform(xml, args, outputWriter);
            outputWriter.Flush();

            // The transform output must be well-formed XML, or Parse throws and the module fails.
            var newConfiguration = XDocument.Parse(outputWriter.ToString());
            IEnumerable<XElement> metaElements = newConfiguration
                    .Descendants("Meta");
            MetaDataModule.ValidateAndConvertMetaData(metaData, metaElements, false, jalneTroDocumentPart, executionResult);
            Trace.TraceInformation("End Transformation JalneTroDataToMetadata");
        }

        /// <summary>
        /// Element names are fixed, while each attribute is looked up in a few spellings. A name
        /// attribute is required, and the XPath and type attributes are optional.
        /// </summary>
        private static void ValidateAndConvertMetaData(Dictionary<string, Object> metaData, IEnumerable<XElement> xElements, Boolean allowToUseCorePrefix, JalneTroDocumentPart jalneTroDocumentPart, ExecutionResult executionResult)
        {
            // data names and xpath expression are case sensitive. the other value are in ignore case mode.
            var nameAttr = "Name";
            var keyAttr = "Key";
            var xpathAttr = "XPath";
            var typeAttr = "Type";
            var typAttr = "Typ";

            foreach (XElement xElement in xElements)
            {
                // The first attribute found among Name, name, Key and key supplies the property
                // name. A missing or empty name produces a warning, and the element is skipped.
                var nameAttrib = xElement.Attribute(nameAttr) ?? xElement.Attribute(nameAttr.ToLower())
                                   ?? xElement.Attribute(keyAttr) ?? xElement.Attribute(keyAttr.ToLower());

                if (nameAttrib == null || String.IsNullOrEmpty(nameAttrib.Value))
                {
                    var message = string.Format("MetaDataModule: Invalid metadata element '{0}'", xElement);
                    executionResult.AddWarning(message, message);
                    continue;
                }

                object value;

                // As in the Core loop, an XPath hit in the document part wins over the element's
                // own text.
                var xpathAttrib = xElement.Attribute(xpathAttr) ?? xElement.Attribute(xpathAttr.ToLower());
                if (xpathAttrib != null)
                {
                    XElement contentElementFromXPath = jalneTroDocumentPart.Content?.XPathSelectElement(xpathAttrib.Value);
                    if (contentElementFromXPath == null)
                    {
                        value = xElement.Value;
                    }
                    else
                    {
                        value = contentElementFromXPath.Value;
                    }
                }
                else
                {
                    value = xElement.Value;
                }

                // Types are compared in lower case, so "Boolean" and "INT" both match. Unknown
                // type names leave the value as a string.
                var typeAttrib = xElement.Attribute(typeAttr) ?? xElement.Attribute(typeAttr.ToLower()) 
                                   ?? xElement.Attribute(typAttr) ?? xElement.Attribute(typAttr.ToLower());

                if (typeAttrib != null)
                {
                    var type = typeAttrib.Value.ToLowerInvariant();

                    // A failed conversion is caught and only warned about; the value keeps its
                    // original text. For example, Type="int" with text "abc" throws
                    // FormatException and "abc" is stored as a string.
                    try
                    {
                        if (type.Equals("boolean") || type.Equals("bool"))
                        {
                            value = Convert.ToBoolean(value);
                        }
                        else if (type.Equals("int"))
                        {
                            value = Convert.ToInt32(value);
                        }
                        else if (type.Equals("date"))
                        {
                            // Convert.ToDateTime and Convert.ToInt32 use the current culture,
                            // while doubles are parsed with the invariant culture, so "3.5" parses
                            // the same on any server.
                            value = Convert.ToDateTime(value);
                        }
                        else if (type.Equals("double"))
                        {
                            value = Double.Parse(value.ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                        var exMsg = string.Format(
                            "MetaDataModule: Unable to convert value '{0}' to type '{1}' therefore set type to 'string'.",
                            value ?? "NULL",
                            type);
                        executionResult.AddWarning(exMsg, exMsg);
                    }
                }

                var name = nameAttrib.Value;
                // The prefix check is case-sensitive and runs after conversion, so "core.Title"
                // passes and becomes a custom property.
                if (name.StartsWith(s_corePropertyPrefix) && allowToUseCorePrefix == false)
                {
                    var message = "MetaDataModule: Invalid configuration detected for '" + name + "' - " +
                                  "the '" + s_corePropertyPrefix + "'-prefix is restricted for OpenXml Core properties. Use the <Core />-Element to configure those elements.";
                    executionResult.AddWarning(message, message);
                    continue;
                }

                // Later entries overwrite earlier ones instead of throwing, unlike the Core loop.
                if (metaData.ContainsKey(name))
                {
                    metaData[name] = value;
                }
                else
                {
                    metaData.Add(name, value);
                }
            }
        }

        /// <summary>
        /// Flattens the Value elements into "key|type:value" pairs separated by semicolons. For
        /// example, key="Lang" with text "de" and key="Count" type="int" with text "3" give
        /// "Lang|string:de;Count|int:3". Only the lowercase key and type attributes are read, and
        /// elements without a key are skipped.
        /// </summary>
        private static object GetConnectArgs(XElement arguments)
        {
            string connectArgs = "";
            foreach (var varBindingValue in arguments.Descendants("Value"))
            {
                var xKey = varBindingValue.Attribute("key");
                var xType = varBindingValue.Attribute("type");
                var type = xType != null ? xType.Value : "string";

                if (xKey != null)
                {
                    connectArgs += xKey.Value + "|" + type + ":" + varBindingValue.Value + ";";
                }
            }

            // Drops the trailing separator; with no keyed values the result is an empty string.
            return connectArgs.TrimEnd(';');
        }
    }
}
