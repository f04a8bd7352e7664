using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Server.DocumentParameter.CustomXmlHandling;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.DocumentParameter
{
    /// <summary>
    /// Writes the document parameters, as the configuration's CustomContentSection describes them,
    /// into the Parameter section of the document part, filled from the connect arguments and the
    /// configured data sources. The server runs without a dialog; the client module derives from
    /// this one and adds the dialogs.
    /// </summary>
    [ModuleExport("Server.DocumentParameter", typeof(IServerFunctionModule))]
    [Export(typeof(IServerFunctionModule))]
    public class DocumentParameterModule : BaseDocumentFunctionModule, IServerFunctionModule
    {
        public const string ModuleName = "DocumentParameter";

        /// <summary>
        /// Name of the section in the document part that holds the parameters.
        /// </summary>
        protected const string SectionName = "Parameter";

        public override Guid Id => Guid.Parse("d4ee2ca7-09e9-45ef-ac79-05c9c0404102");

        public override string Name => ModuleName;

        public override int FontAwesomeIcon => 0xf1de;

        public override string DisplayName => Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        public override Guid[] MetaTemplateIds =>
            new[]
                {
                    WordTemplate.ID, WordVirtualTemplate.ID, WordLayoutTemplate.ID,
                    OutlookMessageTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID
                };

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            string command = GetCommand(context);
            // A missing command is no error; the step is skipped.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }

            switch (command)
            {
                case "ConnectUpdate":
                case "InitialData":
                case "SilentInitialData":
                case "DesignData":
                    var config = XDocument.Parse(GetCurrentConfiguration(configuration));
                    var args = context.GetService<IDocumentFunctionArgs>();

                    var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
                    var documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
                    documentPart.CreateSections();

                    var customContentSection = documentPart.Sections.FirstOrDefault(s => s.Name == SectionName);
                    // An existing section is kept, except on ConnectUpdate, which builds it again
                    // from the new connect arguments.
                    if (customContentSection == null || command == "ConnectUpdate")
                    {
                        var customSection = config.XPathSelectElement("//CustomContentSection");
                        // Without a CustomContentSection there are no parameters to write.
                        if (customSection == null)
                        {
                            return ExecutionResult.OK();
                        }

                        var connectArgs = context.GetService<XElement>(string.Format("Arguments_{0}", Id));
                        if (connectArgs != null)
                        {
                            customSection.Add(connectArgs);
                        }

                        if (customContentSection != null)
                        {
                            documentPart.Sections.Remove(customContentSection);
                        }

                        customContentSection = GetDocumentParameter(command == "DesignData" ? GetDesignDataXslCmd : GetInitialDataXslCmd,
                            SectionName, args.DocumentLanguageId, customSection.ToString());
                        documentPart.Sections.Add(customContentSection);
                    }

                    // Design data shows the configured nodes only; document values and queries
                    // are not applied.
                    if (command != "DesignData")
                    {
                        UpdateXPathNodes(content, customContentSection);

                        var dataSources = config.XPathSelectElement("//DataSources");
                        if (dataSources != null)
                        {
                            var loaded = DataSourceLoader.LoadDataQueries(customContentSection, DatasourceConfig.FromConfig(dataSources.ToString()),
                                DataSourceLoader.GetCurrentLoadBehavior(args), config.XPathSelectElement("//Views/DataNodes"));
                            documentPart.Sections.Remove(customContentSection);
                            documentPart.Sections.Add(loaded);
                        }
                    }

                    documentPart.CreateContent();
                    customXmlStore.UpdateOrCreateCustomXmlPart(documentPart);
                    content.SetCurrentTemplateData(customXmlStore);

                    if (command != "DesignData")
                    {
                        UpdateComboBoxesIfNeeded(args.Sender, content, config, documentPart);
                    }
                    return ExecutionResult.OK();
            }

            Trace.WriteLine(Name + ": Command '" + command + "' not handled");
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Builds the section named <paramref name="prefix"/> from the CustomContentSection XML:
        /// its data nodes, with the values of its Arguments applied unless the command is
        /// GetDesignData. The command, prefix and language reach the stylesheet as the parameters
        /// Cmd, Prefix and LCID.
        /// </summary>
        protected CustomContentSection GetDocumentParameter(string command, string prefix, int lcid, string customContentSectionXml)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Cmd", command },
                { "Prefix", prefix },
                { "LCID", lcid }
            };

            return (CustomContentSection)new DocumentParameterConverter().Convert(customContentSectionXml, typeof(CustomContentSection), parameters, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Sets each XPath node of the section to the text its XPath selects in the document part
        /// stored in the content (an element's or attribute's value, or a computed value). Nodes
        /// whose XPath selects nothing keep their value.
        /// </summary>
        protected void UpdateXPathNodes(ContentContainer content, CustomContentSection customContentSection)
        {
            var xPathNodes = customContentSection?.GetNodes().OfType<XPathNode>().Where(n => !string.IsNullOrEmpty(n.XPath)).ToList();
            if (xPathNodes == null || !xPathNodes.Any())
            {
                return;
            }

            var data = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>().Content;
            if (data == null)
            {
                return;
            }

            var namespaceManager = XmlHelper.CreateNamespaceManager();
            foreach (var node in xPathNodes)
            {
                var result = data.XPathEvaluate(node.XPath, namespaceManager);
                if (result is IEnumerable selection && !(result is string))
                {
                    var first = selection.Cast<XObject>().FirstOrDefault();
                    if (first is XElement element)
                    {
                        node.Value = element.Value;
                    }
                    else if (first is XAttribute attribute)
                    {
                        node.Value = attribute.Value;
                    }
                }
                else
                {
                    node.Value = Convert.ToString(result, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Data sources may have refilled the combo box nodes. A document sent from Word is not
        /// run through the pipeline's content control step, so there the combo box content
        /// controls are given the nodes' list items here.
        /// </summary>
        protected void UpdateComboBoxesIfNeeded(SenderType sender, ContentContainer content, XDocument config, JalneTroDocumentPart documentPart)
        {
            if (sender != SenderType.Word || config.XPathSelectElement("//DataSources") == null)
            {
                return;
            }

            ContentControlsHelper.UpdateContentControls(content, documentPart.LCID);
        }
    }
}
