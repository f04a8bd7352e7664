/*
 * Applies an Office theme and theme-bound images to a Word document as a template-pipeline module,
 * and lets an administrator edit the XML configuration that drives it. Execute takes the Word
 * container from the content, ExecuteWithDocument turns the first command into an initial or a
 * follow-up run, and ApplyTheme merges the configuration. ApplyTheme then asks
 * FindApplicableThemeConfig for the Theme element matching the profile's organization unit, swaps
 * image data and the theme part, and writes the custom XML back. On an initial run the chosen
 * group's type is stored as the document's color mode, and later runs look up themes by that
 * stored mode. EditConfiguration deserializes the current configuration and shows a modal dialog;
 * an accepted result is serialized back through the save callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core.Classes;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Wpf;
using JalneTro.Themes.Resources;
using JalneTro.Themes.View;
using JalneTro.Themes.ViewModel;

namespace JalneTro.Themes
{
    /// <summary>
    /// Exported to MEF twice: as a Prism module under ModuleName and as a plain IFunctionModule
    /// part.
    /// </summary>
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class ThemesModule : BaseDocumentFunctionModule
    {
        #region Constants

        public const string ModuleName = "Themes";

        #endregion

        #region Fields

        /// <summary>
        /// Source of profiles, organization units and image data, injected by the importing
        /// constructor and used by both the theme lookup and the image replacement.
        /// </summary>
        private readonly IRepositoryProxy _repositoryProxy;

        /// <summary>
        /// Built on the first read of ConfigurationCommands and reused afterwards.
        /// </summary>
        private List<ConfigurationCommand> configurationCommands;

        #endregion Fields

        #region Constructor

        [ImportingConstructor]
        public ThemesModule(IRepositoryProxy repositoryProxy)
        {
            _repositoryProxy = repositoryProxy;
        }

        #endregion Constructor

        #region Properties

        public override int FontAwesomeIcon
        {
            get { return 0xf009; }
        }

        /// <summary>
        /// If the current configuration does not deserialize into ThemeConfiguration, the error is
        /// traced and no dialog is shown.
        /// </summary>
        public void EditConfiguration(ServiceContainer services, string configuration, Action<string> saveConfig)
        {
            var useRuntimeDefaultConfig = false;
            var curConfig = GetCurrentConfiguration(configuration);

            ThemeConfiguration typedConfiguration = null;
            try
            {
                typedConfiguration = XmlHelper.DeserializeNotStrict<ThemeConfiguration>(curConfig);
            }
            catch (Exception)
            {
                Trace.TraceError("ThemesModule: Invalid configuration xml");
            }

            if (typedConfiguration == null)
                return;

            // useRuntimeDefaultConfig is false here, so the view model receives
            // GlobalConfiguration, or DefaultConfiguration when that is null.
            var viewModel = new ConfigurationViewModel(typedConfiguration,
                useRuntimeDefaultConfig ? DefaultConfiguration : GlobalConfiguration ?? DefaultConfiguration);

            var dialog = new ConfigurationWindow()
            {
                DataContext = viewModel,
            };

            var dialogHelper = services.GetService<IDialogHelper>();

            // The dialog helper gets a window factory and a result callback; the callback receives
            // a nullable result.
            dialogHelper.ShowModal(() => new ConfigurationWindow()
            {
                DataContext = viewModel,
            },
            result =>
            {
                // Inactive theme groups are dropped from the edited configuration whatever the
                // dialog result, and they are collected first so the collection is not changed
                // while it is being enumerated.
                var toRemove = viewModel.Configuration.Themes.Where(t => !t.IsActive).ToList();
                for (int i = toRemove.Count - 1; i >= 0; i--)
                {
                    viewModel.Configuration.Themes.Remove(toRemove[i]);
                }
                // Only an explicit true result persists the configuration; false or null saves
                // nothing.
                if (result ?? false)
                {
                    saveConfig(XmlHelper.Serialize(viewModel.Configuration));
                }
            });
        }

        #endregion Properties

        #region Overrides of BaseDocumentFunctionModule

        public override IEnumerable<ConfigurationCommand> ConfigurationCommands
        {
            get
            {
                // The first reader creates the single-command list, and later reads return that
                // same instance.
                if (configurationCommands == null)
                {
                    configurationCommands = new List<ConfigurationCommand>
                    {
                        new ConfigurationCommand
                        {
                            // Execute is bound to EditConfiguration, which receives the services,
                            // the configuration string and the save callback.
                            FontAwesomeIcon = 0xf08e,
                            HasIcon = true,
                            Tooltip = Resources.Resources.ConfigurationCommands_Edit,
                            Text = Resources.Resources.ConfigurationCommands_Edit,
                            Execute = EditConfiguration,
                        }
                    };
                }
                return configurationCommands;
            }
        }

        public override Guid Id
        {
            get
            {
                return KnownDocumentFunctions.ThemesModuleId;
            }
        }

        public override string Name
        {
            get
            {
                return ModuleName;
            }
        }

        public override string DisplayName
        {
            get
            {
                return Resources.Resources.DisplayName;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.Resources.Description;
            }
        }

        public override string Version
        {
            get
            {
                return "1.0";
            }
        }

        /// <summary>
        /// Builds a new array on each read.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordLayoutTemplate.ID, WordStyleTemplate.ID };

        public override string DefaultConfiguration
        {
            get
            {
                // Re-reads the embedded default configuration resource on each access.
                return GetDefaultConfigurationFromResource("JalneTro.Themes.Configuration.defaultconfig.xml", false);
            }
        }

        #endregion Overrides of BaseDocumentFunctionModule

        /// <summary>
        /// Only the first command is inspected: null arguments, a null command list or a null first
        /// entry log a warning and return OK, while an empty list makes First throw.
        /// </summary>
        private ExecutionResult ExecuteWithDocument(IDocumentFunctionArgs arguments, WordprocessingDocument document, string configuration)
        {
            var command = arguments?.Commands?.First();
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }

            switch (command)
            {
                // Data-creation commands pick the theme from the group flagged default and fix the
                // document's color mode.
                case "InitialData":
                case "SilentInitialData":
                case "DesignData":

                    return ApplyTheme(arguments, document, configuration, initial: true);

                // Update commands keep the color mode already stored in the document and re-select
                // the theme for that mode.
                case ModuleName:
                case "ProfileData":
                case "ChangeDocumentParameter":
                case "ChangeRecipientAddress":
                case "PreviousRecipientAddressAction":
                case "NextRecipientAddressAction":
                case "ChangeSigner":
                case "RefreshData":

                    return ApplyTheme(arguments, document, configuration, initial: false);
            }

            // Unknown commands are traced and treated as success.
            Trace.WriteLine(Name + $": Command '{command}' not handled");
            return ExecutionResult.OK();
        }

        private ExecutionResult ApplyTheme(IDocumentFunctionArgs args, WordprocessingDocument document,
            string configuration, bool initial)
        {
            var result = ExecutionResult.OK();
            // An empty profile id in the arguments falls back to the repository's default profile.
            var profileContainer = _repositoryProxy.GetProfileContainer(args.Profile.ProfileId != Guid.Empty ? args.Profile.ProfileId : _repositoryProxy.DefaultProfileId);
            var profile = profileContainer.Profile;
            var profileOuId = profile.OrganizationUnitId;

            var cxml = document.GetCxml<JalneTroDocumentPart>();
            // A document without the custom XML part is left untouched and reports success.
            if (cxml == null)
                return result;

            cxml.CreateSections();

            string currentConfiguration = this.GetCurrentConfiguration(configuration);
            var mergedConfig = result.MergeAndReturnValue(CreateConfiguration(currentConfiguration, false), "");
            // The merged configuration's XML is the document searched for theme groups.
            var mergedThemesDfConfig = mergedConfig.Xml;

            XElement themeConfigNode;
            if (initial)
            {
                // A null color mode makes the lookup use the default group; that group's type
                // attribute must be a DocumentColorMode name, or Enum.Parse throws.
                themeConfigNode = FindApplicableThemeConfig(mergedThemesDfConfig, profileOuId, _repositoryProxy, null);
                if (themeConfigNode?.Parent != null)
                {
                    string typeOnTheme = themeConfigNode.Parent.Attribute("type").Value;
                    cxml.ColorMode = (DocumentColorMode)Enum.Parse(typeof(DocumentColorMode), typeOnTheme);
                }
            }
            else
            {
                themeConfigNode = FindApplicableThemeConfig(mergedThemesDfConfig, profileOuId, _repositoryProxy, cxml.ColorMode);
            }

            // A Theme selected by the lookup always sits under a Themes group, so this check in
            // effect tests whether anything was found.
            if (themeConfigNode?.Parent != null)
            {
                // Fields are keyed by id and LCID, with duplicate keys not failing, for the image
                // binding lookups below.
                IDictionary<(string Id, int LCID), FieldContainer> fieldsDictionary = profileContainer.Fields.ToDictionaryIgnoreDuplicates(f => (f.Field.FieldId, f.Field.LCID));
                // Images are declared on the group rather than on the individual Theme, so every
                // theme in a group shares them.
                List<XElement> activeImages = themeConfigNode.Parent.XPathSelectElements("Images/Image").ToList();
                var documentImages = cxml.ExtractImages(false);

                foreach (var imageElement in activeImages)
                {
                    var name = imageElement.Attribute("name").Value;
                    var id = imageElement.Attribute("id").Value;

                    // An image is replaced only when the document already has an image of that
                    // name; configured images with no match are ignored, and document images that
                    // are not listed keep their data.
                    if (documentImages.ContainsKey(name))
                    {
                        documentImages[name].ImageBase64 = _repositoryProxy.GetImageDataForBinding(fieldsDictionary, id, cxml.LCID);
                    }
                }

                // An id that does not parse leaves themeId as Guid.Empty, because the TryParse
                // result is ignored.
                Guid.TryParse(themeConfigNode.Attribute("id").Value, out var themeId);
                var theme = new ThemeHandler().GetTheme(themeId);
                // Empty or whitespace theme text leaves the document's existing theme part in
                // place.
                if (!string.IsNullOrWhiteSpace(theme))
                {
                    using (var stream = new MemoryStream())
                    {
                        // The writer is flushed and the stream rewound so FeedData reads the whole
                        // text from the start; disposing the writer here would also close the
                        // memory stream.
                        var writer = new StreamWriter(stream);
                        writer.Write(theme);
                        writer.Flush();
                        stream.Position = 0;

                        // FeedData replaces the theme part's contents with the stream.
                        document.MainDocumentPart.ThemePart.FeedData(stream);

                        document.MainDocumentPart.Document.Save();
                        document.Package.Flush();
                    }
                }
            }
            else
            {
                // A missing theme is a warning, not a failure; the detailed text carries the
                // profile, the OU and the merged configuration for diagnosis.
                var reasonText = $"Cannot find applicable theme.\r\n" +
                    $"Profile ID: {profile.Id}\r\nOU ID: {profileOuId}\r\nMerged configuration of themes document function:\r\n{mergedThemesDfConfig.ToString()}";
                var message = $"Cannot find applicable theme.";

                result.AddWarning(reasonText, message);
            }

            // Content is rebuilt and written back whether or not a theme was applied, so a color
            // mode set on an initial run is persisted.
            cxml.CreateContent();

            document.UpdateCxml(cxml);

            return result;
        }

        /// <summary>
        /// Returns the Theme assigned to the nearest organization unit on the path from profileOuId
        /// up through its parents. If no unit on that path has one, it returns the Theme assigned
        /// to Guid.Empty, or null.
        /// </summary>
        public static XElement FindApplicableThemeConfig(XDocument mergedThemesDfConfig, Guid? profileOuId, IRepositoryProxy repositoryProxy, DocumentColorMode? colorModeNullable)
        {
            IEnumerable<XElement> documentTypeNodeList;
            // A color mode selects groups by their type attribute; null selects the group flagged
            // default.
            if (colorModeNullable != null)
            {
                var colorMode = (DocumentColorMode)colorModeNullable;
                documentTypeNodeList = mergedThemesDfConfig.XPathSelectElements($"/Configuration/Themes[@type = '{colorMode}']/Theme");
            }
            else
            {
                documentTypeNodeList = mergedThemesDfConfig.XPathSelectElements($"/Configuration/Themes[@default = 'true']/Theme");
            }

            // Each Theme lists its units as semicolon-separated GUIDs, and each unit becomes a
            // key. A malformed GUID makes Guid.Parse throw, and a unit assigned to two themes in
            // the selected groups makes ToDictionary throw.
            Dictionary<Guid, XElement> themeConfigNodesForDevelopers = documentTypeNodeList.
                SelectMany(themeConfigNode => themeConfigNode.Attribute("organizationUnitId").Value.
                Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(themeConfigNodeOuIdString => Guid.Parse(themeConfigNodeOuIdString)).
                Select(themeConfigNodeOuId => new KeyValuePair<Guid, XElement>(themeConfigNodeOuId, themeConfigNode))).ToDictionary(x => x.Key, x => x.Value);

            // The flag is set on the first match and ends the walk on the next pass, after one
            // more parent lookup.
            bool lookFurtherTheme = false;
            XElement furthestThemeConfigNode = null;
            Guid? furthestOrganizationUnitId = profileOuId;

            // Example: profile unit A has parent B, B has no parent, and a theme lists B. A
            // misses; B matches and sets the flag; B's null parent ends the loop; B's theme is
            // returned. A Guid.Empty id also ends the walk.
            while (furthestOrganizationUnitId != null)
            {
                if (furthestOrganizationUnitId == Guid.Empty || lookFurtherTheme)
                {
                    break;
                }

                if (themeConfigNodesForDevelopers.ContainsKey((Guid)furthestOrganizationUnitId))
                {
                    furthestThemeConfigNode = themeConfigNodesForDevelopers[(Guid)furthestOrganizationUnitId];
                    lookFurtherTheme = true;
                }

                furthestOrganizationUnitId = repositoryProxy.GetOrganizationUnit((Guid)furthestOrganizationUnitId).ParentId;
            }

            if (furthestThemeConfigNode == null && themeConfigNodesForDevelopers.ContainsKey(Guid.Empty))
            {
                // if no other used default has been found, fall back to global default (with guid 0000.... )
                furthestThemeConfigNode = themeConfigNodesForDevelopers[Guid.Empty];
            }

            return furthestThemeConfigNode;
        }

        #region Implementation of ITemplateModule

        /// <summary>
        /// Reads the Word container from the current template data, runs the command against its
        /// document, and stores the container back as the current template data.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context,
            ContentContainer content,
            string configuration)
        {
            var container = content.GetCurrentTemplateData<WordProcessingDocContainer>();
            var result = ExecuteWithDocument(context.GetService<IDocumentFunctionArgs>(), container.Document, configuration);
            content.SetCurrentTemplateData(container);
            return result;
        }

        #endregion
    }
}
