/*
 * Handles document-engine commands for the "Parameter" custom content section of a document's
 * custom XML part, and provides the WPF designer and connect-wizard page for its configuration.
 * Execute picks a branch from the command; most branches load the part, call CreateSections,
 * change the section, call CreateContent, and write the part back into the template data.
 * UpdateDocumentPart and DoWork rebuild the section from the configuration template, refresh it
 * and load its data, then optionally show a dialog whose cancel aborts the command. OpenDesigner
 * expands global-configuration placeholders before the designer runs and collapses them again when
 * it saves. Two static fields keep at most one designer window open across all instances.
 */
using JalneTro.Core.Helper;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.Designer.Views;
using JalneTro.DocumentParameter.View;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using JalneTro.Core.Settings;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using Configuration = JalneTro.DocumentParameter.Designer.Models.Configuration;
using CustomContentSection = JalneTro.Shared.Document.CustomContentSection;
using Resources = JalneTro.Server.DocumentParameter.Resources;
using JalneTro.Security.Cryptography;
using JalneTro.Server.GlobalConfigurationProvider;
using JalneTro.DocumentEngine;

namespace JalneTro.DocumentParameter
{
    /// <summary>
    /// Exported both as a Prism MEF module named "DocumentParameter" and as a plain MEF export,
    /// each under the IFunctionModule contract.
    /// </summary>
    [ModuleExport("DocumentParameter", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class DocumentParameterModule : Server.DocumentParameter.DocumentParameterModule, IWpfWizardModule
    {
        #region Properties

        /// <summary>
        /// Supplied by MEF composition; PreprocessDesignerConfiguration uses it to find the global
        /// configuration provider module.
        /// </summary>
        [Import]
        private IDocumentFunctionModuleRegister _moduleRegister;

        private List<ConfigurationCommand> _configurationCommands;

        /// <summary>
        /// Window currently shown by OpenDesigner, shared by all instances; set inside the
        /// ShowModal factory and cleared when the dialog closes or preprocessing fails.
        /// </summary>
        private static DesignerWindow s_designerWindow;
        /// <summary>
        /// True from the start of OpenDesigner until the close callback or an error path resets it;
        /// while true, further calls only re-show the existing window.
        /// </summary>
        private static bool s_designerOpen;

        #endregion

        /// <summary>
        /// Expands placeholders, builds the designer model, and shows DesignerWindow modally
        /// through IDialogHelper; on OK the collapsed XML is handed to saveConfig, otherwise
        /// nothing is saved.
        /// </summary>
        private void OpenDesigner(ServiceContainer services, string configuration, Action<string> saveConfig)
        {
            if (s_designerOpen)
            {
                // The window can still be null here if the flag is set but the factory has not run
                // yet; the null-conditional call then does nothing.
                s_designerWindow?.Show();

                return;
            }
            // Set before the possibly slow preprocessing, so a second call made meanwhile takes
            // the early return above.
            s_designerOpen = true;

            Configuration config;
            try
            {
                // Placeholders must be expanded first, so that the model is generated from
                // resolved content rather than from {[Key]} text.
                configuration = PreprocessDesignerConfiguration(configuration);
                config = ConfigurationProvider.GenerateConfiguration(GetCurrentConfiguration(configuration));
            }
            catch (Designer.Helpers.DocumentParameterDesignerException ex)
            {
                // An empty exception message falls back to the generic error text; otherwise the
                // message is inserted into the formatted text.
                var errorContent = string.IsNullOrEmpty(ex.Message)
                    ? Resources.Resources.Designer_Error_Text
                    : string.Format(Resources.Resources.Designer_Error_Message, ex.Message);
                UI.Components.Shared.MessageBox.GenericMessageBox.ShowDialog<bool>((System.Windows.Window)null, Resources.Resources.Designer_Error_Title, errorContent)
                    .WithButton(Core.Resources.ButtonOK, true)
                    .Show();

                // Both fields are reset so the next call can open the designer again.
                s_designerWindow = null;
                s_designerOpen = false;

                return;
            }
            catch
            {
                // Any other exception only clears the flag and is rethrown unchanged to the
                // caller.
                s_designerOpen = false;
                throw;
            }

            s_designerWindow = null;
            services.GetService<IDialogHelper>().ShowModal(() =>
                {
                    // The window is created lazily by the dialog helper and stored in the static
                    // field, so the close callback and re-entrant calls can reach it.
                    s_designerWindow = new DesignerWindow(config);

                    return s_designerWindow;
                }, 
                (designerResult) =>
            {
                // The XML is read on every close, but it is only used when the result is true.
                var xmlConfig = s_designerWindow.GetXmlConfiguration();

                // designerResult is a nullable bool; only an explicit true saves, while false and
                // null both discard the edits.
                if (designerResult == true)
                {
                    // Reference-tagged elements are folded back into {[Key]} placeholders, so the
                    // saved configuration keeps the placeholders rather than their resolved
                    // values.
                    xmlConfig = PostprocessDesignerConfiguration(xmlConfig);

                    saveConfig?.Invoke(xmlConfig);
                }

                // Runs on every close, so the designer can be opened again afterwards.
                s_designerWindow = null;
                s_designerOpen = false;
            }, false);
        }

        /// <summary>
        /// Example: "x{[Addr]}y" matches with Begin "x", Key "Addr" and End "y". The character
        /// class also excludes '(' and ')', and a placeholder at the very start or end of the
        /// string has no neighbour, so it is not matched.
        /// </summary>
        private string PreprocessDesignerConfiguration(string configuration)
        {
            // Finds global-configuration placeholders of the form {[Key]} that are not directly
            // enclosed in quotes, capturing one neighbouring character on each side so that
            // character can be written back unchanged. The Key group is lazy, so it ends at the
            // first "]}" and two placeholders on one line give two matches.
            var regexPattern = new Regex(@"(?'Begin'[^(\"")])(?'Element'{\[(?'Key'.*?)\]})(?'End'[^(\"")])");
            // The global module is looked up only when a placeholder exists; First throws
            // InvalidOperationException if no GlobalConfigurationProviderModule is registered.
            if (regexPattern.IsMatch(configuration))
            {
                var globalConfigurationModule = _moduleRegister.GetGlobalFunctionModules()
                    .OfType<GlobalConfigurationProviderModule>()
                    .First();

                // The empty Placeholder group marks where the attributes are inserted. Because a
                // letter must follow '<', only start tags match, and closing tags such as
                // "</Node>" stay unchanged.
                var referencePattern = new Regex(@"(?'Begin'<(?'ElementName'[a-zA-Z]+))(?'Placeholder')(?'End'\s|>)");
                configuration = regexPattern.Replace(configuration, (globalMatch) =>
                {
                    // A new group id is made for each placeholder occurrence, so two uses of the
                    // same key form separate groups and each is restored as its own placeholder.
                    var refGroup = Guid.NewGuid();
                    var key = globalMatch.Groups["Key"].Value;
                    // Example: value "<Node a=\"1\"/>" becomes "<Node ReferenceKey=\"Addr\"
                    // ReferenceGroup=\"…\"  a=\"1\"/>"; the captured space and the formatted space
                    // give two spaces.
                    var keywordValue = globalConfigurationModule.GetKeywordValue(key);
                    if (keywordValue != null)
                    {
                        // Every element start tag in the resolved keyword value is tagged with the
                        // key and a shared ReferenceGroup, so that
                        // PostprocessDesignerConfiguration can collapse the whole group back into
                        // one placeholder after the designer saves. The neighbouring characters are
                        // written back around it.
                        return string.Format("{0}{1}{2}", globalMatch.Groups["Begin"], referencePattern.Replace(keywordValue, (elementMatch) =>
                        {
                            return string.Format("{0} ReferenceKey=\"{1}\" ReferenceGroup=\"{2}\" {3}",
                                        elementMatch.Groups["Begin"], key, refGroup, elementMatch.Groups["End"]);
                        }), globalMatch.Groups["End"]);
                    }

                    // A key with no value is kept as a CDATA marker holding the key, which the XML
                    // parser still accepts as text.
                    return string.Format("{0}<![CDATA[ReferenceContentKey={1}]]>{2}", globalMatch.Groups["Begin"], key, globalMatch.Groups["End"]);
                });
            }

            return configuration;
        }

        /// <summary>
        /// Matches an element whose start tag has ReferenceKey right after its name, plus a
        /// ReferenceGroup attribute. The match runs through either "/&gt;" or the next occurrence
        /// of the element name followed by '&gt;'. The first match of each group becomes "{[Key]}",
        /// and later matches of the same group are removed.
        /// </summary>
        private string PostprocessDesignerConfiguration(string configuration)
        {
            // Group ids already replaced during this call; this list is what lets only the first
            // element of a multi-element value produce the placeholder.
            var handledGroups = new List<string>();
            var regexPattern = new Regex(
                @"<(?'ElementName'[a-zA-Z]+)\sReferenceKey=\""(?'Key'.*)\""(.*?)ReferenceGroup=\""(?'Group'[^(\"")]+)\""((.*?)(\/>)|([\s\S]*?)(\k'ElementName')>)");

            configuration = regexPattern.Replace(configuration, (match) =>
            {
                if (!handledGroups.Contains(match.Groups["Group"].Value))
                {
                    handledGroups.Add(match.Groups["Group"].Value);
                    // The neighbouring characters captured in preprocessing were written back
                    // there, so only the braces and the key are restored here.
                    return "{[" + match.Groups["Key"].Value + "]}";
                }
                return string.Empty;
            });

            return configuration;
        }

        /// <summary>
        /// Returns OK for a missing, handled or unknown command, and Cancelled only when a
        /// parameter dialog is cancelled. The configuration is parsed afresh on each call, so
        /// DoWork's edits to it never outlive one call.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            // Receives the parsed "UpdateXPathNodes" setting in the DocumentSaved branch.
            bool showTextToSpeechCheckBox;
            string command = GetCommand(context);
            // A missing command is logged as a warning and treated as success, not as an error.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }

            // Parsing throws if the current configuration is not well-formed XML.
            var config = XDocument.Parse(GetCurrentConfiguration(configuration));

            string docContext = null;

            var args = context.GetService<IDocumentFunctionArgs>();
            var settings = context.GetService<DocumentFunctionSettings>().GetViewFor(this);

            switch (command)
            {
                // These three commands update the part and then also refresh the combo boxes on
                // the sender.
                case "ConnectUpdate":
                case "InitialData":
                case "SilentInitialData":
                    JalneTroDocumentPart documentPart;
                    // False means a dialog was cancelled; the part is then not written back.
                    if (!UpdateDocumentPart(context, content, args, command, config, out documentPart))
                    {
                        return ExecutionResult.Cancelled();
                    }

                    UpdateComboBoxesIfNeeded(args.Sender, content, config, documentPart);
                    break;

                // These commands only update the part, with no combo box refresh.
                case "ChangeRecipientAddress":
                case "NextRecipientAddressAction":
                case "PreviousRecipientAddressAction":
                case "ChangeDocumentParameter":
                    JalneTroDocumentPart _;
                    if (!UpdateDocumentPart(context, content, args, command, config, out _))
                    {
                        return ExecutionResult.Cancelled();
                    }

                    break;

                case "DesignData":
                    ICustomXmlStore customXmlStore1 = content.GetCurrentTemplateData<ICustomXmlStore>();
                    JalneTroDocumentPart doc1 = customXmlStore1.GetCustomXmlPart<JalneTroDocumentPart>();
                    // The same sequence as in UpdateDocumentPart: CreateSections before the
                    // sections are read, then CreateContent, then the part is written back into
                    // the store and the store into the template data.
                    doc1.CreateSections();

                    BuildDesignData(doc1, config);

                    doc1.CreateContent();
                    customXmlStore1.UpdateOrCreateCustomXmlPart(doc1);

                    content.SetCurrentTemplateData(customXmlStore1);

                    break;

                case "DocumentSaved":
                    // Runs only when the setting exists and parses as a bool with the value true;
                    // "True" and "true" both qualify.
                    if (settings != null && settings.ContainsKey("UpdateXPathNodes") && bool.TryParse(settings["UpdateXPathNodes"], out showTextToSpeechCheckBox) && showTextToSpeechCheckBox)
                    {
                        ICustomXmlStore customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
                        JalneTroDocumentPart doc2 = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
                        doc2.CreateSections();

                        // Can be null when the part has no Parameter section; it is passed on as
                        // it is.
                        CustomContentSection customSection = doc2.Sections.FirstOrDefault(s => s.Name == "Parameter");
                        UpdateXPathNodes(content, customSection);

                        customXmlStore.UpdateOrCreateCustomXmlPart(doc2);
                        content.SetCurrentTemplateData(customXmlStore);
                    }
                    break;

                case "DocumentContext":
                    var doc = content
                        .GetCurrentTemplateData<ICustomXmlStore>()
                        .GetCustomXmlPart<JalneTroDocumentPart>();

                    // The context is built only for new documents; in every other mode docContext
                    // stays null.
                    if (doc.BindingMode == JalneTroDocumentModeEnum.NewDocument)
                    {
                        doc.CreateSections();
                        var customSection = doc.Sections.FirstOrDefault(s => s.Name == "Parameter");
                        if (customSection != null)
                        {
                            // Joins "Id=Value" pairs with ';' and skips nodes whose Id or Value is
                            // empty. Example: nodes (A,"1"), (B,""), (C,"x") give "A=1;C=x".
                            docContext = customSection.GetNodes()
                                .OfType<XPathNode>()
                                .Aggregate("", (current, newNode) =>
                                    !string.IsNullOrEmpty(newNode.Value) && !string.IsNullOrEmpty(newNode.Id)
                                    ? string.IsNullOrEmpty(current)
                                    ? newNode.Id + "=" + newNode.Value
                                    : current + ";" + newNode.Id + "=" + newNode.Value
                                    : current);
                        }
                        if (!string.IsNullOrWhiteSpace(docContext))
                        {
                            Trace.TraceInformation("DocumentContextCommand invoked and Context set to: " + docContext);
                        }
                    }
                    break;

                default:
                    // An unknown command is only traced and still returns OK.
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }
            // Written on every path that reaches this line, so any command other than
            // DocumentContext stores null here.
            settings["DocumentContext"] = docContext;
            return ExecutionResult.OK();
        }

        /// <summary>
        /// InitialData and ChangeDocumentParameter show a dialog unless the ShowDialog setting
        /// parses to false. Every other command runs silently. The method returns false only when
        /// DoWork reports a cancel; otherwise the rebuilt part is written back and it returns true.
        /// </summary>
        private bool UpdateDocumentPart(CreationContext context, ContentContainer content,
            IDocumentFunctionArgs documentFunctionArgs, string command, XDocument config,
            out JalneTroDocumentPart documentPart)
        {
            var isChangeDocumentParameter = command.Equals("InitialData") || command.Equals("ChangeDocumentParameter");

            var connectArgs = context.GetService<XElement>(string.Format("Arguments_{0}", Id));

            var settings = context.GetService<DocumentFunctionSettings>().GetViewFor(this);
            // Example: ShowDialog "false" turns InitialData silent, and an unparsable value keeps
            // the default. For silent commands the setting cannot turn a dialog on.
            if (isChangeDocumentParameter && settings != null && settings.Any() && settings.ContainsKey("ShowDialog"))
            {
                bool showDialog;
                if (bool.TryParse(settings["ShowDialog"], out showDialog))
                    isChangeDocumentParameter = showDialog;
            }

            var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
            documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
            documentPart.CreateSections();

            // Only ConnectUpdate counts as an update, and because it is never a change command it
            // always runs silently.
            var isUpdate = command.Equals("ConnectUpdate");
            // The connect arguments are looked up under "Arguments_" followed by the module Id.
            // DoWork returns true only when the user cancelled a dialog.
            if (DoWork(documentPart, content, connectArgs: context.GetService<XElement>(string.Format("Arguments_{0}", Id)), config: config,
                arguments: context.GetService<IDocumentFunctionArgs>(), silentMode: !isChangeDocumentParameter, isUpdate: isUpdate))
            {
                return false;
            }

            // Content is regenerated from the sections before the part is stored; the store is
            // fetched again before writing.
            documentPart.CreateContent();
            customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
            customXmlStore.UpdateOrCreateCustomXmlPart(documentPart);
            content.SetCurrentTemplateData(customXmlStore);

            return true;
        }

        /// <summary>
        /// Adds the desing data to the current document part
        /// </summary>
        /// <param name="documentPart">The document part where the data should be add to.</param>
        /// <param name="config">The transformation configuration (see <see cref="DocumentParameterModule.GetCurrentConfiguration" />)</param>
        private void BuildDesignData(JalneTroDocumentPart documentPart, XDocument config)
        {
            // Design data is added only when no Parameter section exists; an existing section is
            // left as it is.
            CustomContentSection customContentSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Parameter");
            if (customContentSection == null)
            {
                // Uses the language from the global settings, not a language from the function
                // arguments.
                customContentSection = GetDocumentParameter("GetDesignData", "Parameter",
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId, config.XPathSelectElement("//CustomContentSection").ToString());
                if (customContentSection != null)
                {
                    documentPart.Sections.Add(customContentSection);
                }
            }
        }

        /// <summary>
        /// Returns true only when the user cancels a dialog; every other outcome, including early
        /// exits, returns false. The order is: rebuild the section if needed, refresh XPath nodes,
        /// load data sources, then show the UI when not silent.
        /// </summary>
        private bool DoWork(
            JalneTroDocumentPart documentPart,
            ContentContainer content,
            XElement connectArgs,
            XDocument config,
            IDocumentFunctionArgs arguments,
            bool silentMode,
            bool isUpdate
        )
        {
            var customContentSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Parameter");
            // The section is rebuilt when it is missing, or on a silent ConnectUpdate, which
            // always applies to ConnectUpdate.
            if (customContentSection == null || (isUpdate && silentMode))
            {
                var customSection = config.XPathSelectElement("//CustomContentSection");
                // Without a template section there is nothing to build, and the step still reports
                // success.
                if (customSection == null)
                {
                    return false;
                }

                if (connectArgs != null)
                {
                    // On an update the current section is appended inside the template before the
                    // connect arguments, so the GetInitialData request carries the previous values
                    // too.
                    if (isUpdate && customContentSection != null)
                    {
                        var parameter = customContentSection.ToString();
                        customSection.Add(XElement.Parse(parameter));
                    }

                    customSection.Add(connectArgs);
                }

                // Kept so the previous section can be restored if the rebuild produces nothing.
                var oldSection = customContentSection;
                if (customContentSection != null)
                {
                    documentPart.Sections.Remove(customContentSection);
                }

                customContentSection = GetDocumentParameter("GetInitialData", "Parameter",
                        arguments.DocumentLanguageId, customSection.ToString());
                if (customContentSection != null)
                {
                    documentPart.Sections.Add(customContentSection);
                }
                else
                {
                    // When no initial data is produced, the old section is put back, and the step
                    // still reports success.
                    if (oldSection != null)
                    {
                        documentPart.Sections.Add(oldSection);
                    }
                    return false;
                }
            }

            // The section is non-null from here on, either found in the part or freshly built.
            UpdateXPathNodes(content, customContentSection);

            var dataSources = config.XPathSelectElement("//DataSources");
            var dataNodes = config.XPathSelectElement("//Views/DataNodes");
            if (dataSources != null)
            {
                // If FromConfig returns null, data loading is skipped.
                var datasourceConfig = DatasourceConfig.FromConfig(dataSources.ToString());
                if (datasourceConfig != null)
                {
                    var currentLoadBehavior = DataSourceLoader.GetCurrentLoadBehavior(arguments);
                    // The section returned by LoadDataQueries replaces the current one for all
                    // following steps.
                    customContentSection = DataSourceLoader.LoadDataQueries(customContentSection, datasourceConfig, currentLoadBehavior, dataNodes);
                }
            }

            // Remove followed by Add leaves the section as it stands after data loading, placed
            // last in the list.
            if (customContentSection != null)
            {
                documentPart.Sections.Remove(customContentSection);
                documentPart.Sections.Add(customContentSection);
            }

            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;

            // In silent mode no UI is shown and the section stays as loaded.
            if (!silentMode)
            {
                var views = config.XPathSelectElement("//Views");
                // Without a Views element, the generic DocumentParameterDialog is used, followed
                // by an XSLT conversion.
                if (views == null)
                {
                    var documentParameterDialog = ServiceLocator.Current.GetInstance<DocumentParameterDialog>();
                    documentParameterDialog.CustomContentSection = customContentSection;

                    // The dialog is skipped when no node is visible, but the conversion below
                    // still runs.
                    if (!documentParameterDialog.AllNodesInvisible)
                    {
                        using (PerformanceStatistics.MeasureTime("DocumentEngine.Execution.Step", $"{Name}_UI"))
                        {
                            var dialogResult = DialogHelper.ShowDialog(documentParameterDialog, arguments.WindowHandle, true);
                            // A dialog result of false or null counts as a cancel.
                            if (!dialogResult.HasValue || !dialogResult.Value)
                            {
                                return true;
                            }
                        }
                    }
                    // The conversion receives the document language, the section name as prefix,
                    // and the command name as parameters.
                    var cultureArgument = new XsltArgumentList();
                    cultureArgument.AddParam("LCID", string.Empty, arguments.DocumentLanguageId);

                    cultureArgument.AddParam("Prefix", string.Empty, SectionName);
                    cultureArgument.AddParam("Cmd", string.Empty, "ChangeDocumentParameter");

                    var converter = new Server.DocumentParameter.CustomXmlHandling.DocumentParameterConverter();
                    documentPart.Sections.Remove(customContentSection);
                    customContentSection =
                        (CustomContentSection)converter.Convert(customContentSection, typeof(CustomContentSection),
                            cultureArgument, CultureInfo.CurrentCulture);
                    // The converted section is renamed to SectionName before it is added back.
                    customContentSection.Name = SectionName;

                    documentPart.Sections.Add(customContentSection);
                }
                else
                {
                    var sectionNode = config.XPathSelectElement("//CustomContentSection");

                    var documentParameterViewContainer = new DocumentParameterViewContainer();
                    documentParameterViewContainer.ViewContainer = ViewContainer.FromConfig(views.ToString(), sectionNode);

                    // Nodes are keyed by their lower-cased Id; two ids that differ only in case
                    // make ToDictionary throw an ArgumentException.
                    documentParameterViewContainer.ViewContainer.CustomDataNodes = customContentSection.DataNodes.ToDictionary(d => d.Id.ToLowerInvariant(), d => d);
                    documentParameterViewContainer.ViewContainer.CurrentDocCulture = new CultureInfo(arguments.DocumentLanguageId);

                    
                    documentParameterViewContainer.Init(arguments.DocumentLanguageId);
                    // Read after Init, and decides both whether the dialog is shown and whether
                    // the nodes stay visible.
                    var multipleTooltipsShowen = documentParameterViewContainer.ViewContainer.IsVisible;
                    
                    if (multipleTooltipsShowen)
                    {
                        using (PerformanceStatistics.MeasureTime("DocumentEngine.Execution.Step", $"{Name}_UI"))
                        {
                            var dialogResult = DialogHelper.ShowDialog(documentParameterViewContainer, arguments.WindowHandle, true);
                            if (!dialogResult.HasValue || !dialogResult.Value)
                            {
                                return true;
                            }
                        }
                    }

                    // Whitespace values will be interpreted as empty values.
                    // Therefor a whitespace value has to be expected and has
                    // to be handled correctly by generating the document.
                    documentPart.Sections.Remove(customContentSection);

                    // Only TextNode values are replaced; other node types keep an empty value.
                    foreach (var dataNode in documentParameterViewContainer.ViewContainer.CustomDataNodes.Values)
                    {
                        if (dataNode is TextNode && string.IsNullOrEmpty(dataNode.GetValue()))
                        {
                            dataNode.SetValue(" ");
                        }
                    }

                    // The edited nodes replace the section's list, in the order the dictionary
                    // enumerates them.
                    customContentSection.DataNodes = documentParameterViewContainer.ViewContainer.CustomDataNodes.Values.ToList();
                    
                    // When nothing was shown, every node is hidden in the stored section.
                    if (!multipleTooltipsShowen)
                    {
                        customContentSection.DataNodes.ForEach(x =>
                        {
                            x.Visible = false;
                        });
                    }
                    
                    documentPart.Sections.Add(customContentSection);
                }
            }

            return false;
        }

        /// <summary>
        /// Always builds one page that carries the raw configuration and type "IWpfWizardModule";
        /// it returns true only for the Wpf platform, and pages are set even when it returns false.
        /// </summary>
        public override bool TryGetWizardUI(string configuration, Profile profile, int lcid, ConnectWizardTargetPlatform platform, KeyContainer keyContainer,
            IList<ConnectWizardError> errorList, out IEnumerable<ConnectWizardPage> pages)
        {
            pages = new List<ConnectWizardPage>()
            {
                new ConnectWizardPage()
                {
                    Configuration = configuration,
                    Type = "IWpfWizardModule"
                }
            };
            return platform == ConnectWizardTargetPlatform.Wpf;
        }

        /// <summary>
        /// Returns an XML fragment with a Settings element and an Arguments element, or null when
        /// there are no Views or the dialog is cancelled.
        /// </summary>
        public string ShowWizardPage(ConnectWizard wizard, ConnectWizardPage page, IntPtr ownerWindow)
        {
            var config = XDocument.Parse(GetCurrentConfiguration(page.Configuration));

            var views = config.XPathSelectElement("//Views");

            if (views != null)
            {
                var section = config.XPathSelectElement("//CustomContentSection");
                var documentParameterViewContainer = new DocumentParameterViewContainer();
                documentParameterViewContainer.ViewContainer = ViewContainer.FromConfig(views.ToString(), section);

                var customContentSection = config.XPathSelectElement("//CustomContentSection");

                // Initial values come from the configuration template converted with no XSLT
                // parameters, not from a document.
                var convertedSection = (CustomContentSection)(new Server.DocumentParameter.CustomXmlHandling.DocumentParameterConverter().Convert(customContentSection.ToString(), typeof(CustomContentSection), new XsltArgumentList(), CultureInfo.CurrentCulture));
                documentParameterViewContainer.ViewContainer.CustomDataNodes = convertedSection.DataNodes.ToDictionary(cdn => cdn.Id.ToLowerInvariant(), cdn => cdn);
                // The view is initialised with the wizard's UI language.
                documentParameterViewContainer.Init(wizard.UILcid);

                var windowResult = DialogHelper.ShowDialog(documentParameterViewContainer, ownerWindow, true);

                if (!windowResult.HasValue || !windowResult.Value)
                {
                    return null;
                }

                foreach (var dataNode in documentParameterViewContainer.ViewContainer.CustomDataNodes.Values)
                {
                    if (dataNode is TextNode && String.IsNullOrEmpty(dataNode.GetValue()))
                    {
                        // Empty text values become a single space, the same rule DoWork applies.
                        dataNode.SetValue(" ");
                    }
                }

                var sb = new StringBuilder();
                // Writing ShowDialog as false makes a later InitialData run silently, because
                // UpdateDocumentPart reads this setting.
                sb.Append("<Settings><Value key=\"ShowDialog\">false</Value></Settings>");
                sb.Append("<Arguments>");
                foreach (var dataNode in documentParameterViewContainer.ViewContainer.CustomDataNodes.Values)
                {
                    if (dataNode is CheckBoxNode)
                    {
                        // Ids and values are XML-escaped, so '<', '&' or '"' in them keep the output
                        // well-formed.
                        sb.Append("<Value key=\"" + SecurityElement.Escape(dataNode.Id) + "\">" + (((CheckBoxNode)dataNode).IsChecked ? "true" : "false") + "</Value>");
                    }
                    else if (dataNode is DateTimeNode)
                    {
                        // Dates are written in the round-trip "o" format; a null DateTime writes
                        // an empty value.
                        sb.Append("<Value key=\"" + SecurityElement.Escape(dataNode.Id) + "\">" + ((DateTimeNode)dataNode).DateTime?.ToString("o") + "</Value>");
                    }
                    else { sb.Append("<Value key=\"" + SecurityElement.Escape(dataNode.Id) + "\">" + SecurityElement.Escape(dataNode.GetValue()) + "</Value>"); }

                }
                sb.Append("</Arguments>");

                // The result has two root elements, so it is a fragment rather than a complete XML
                // document.
                return sb.ToString();
            }
            return null;
        }
    }
}
