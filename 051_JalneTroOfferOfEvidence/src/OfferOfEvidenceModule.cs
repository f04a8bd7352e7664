/*
 * Plugs an offer-of-evidence function into the document pipeline as a MEF-exported module and
 * keeps its settings as XML text. Execute reads a command from the creation context. The
 * initial-data commands patch the module configuration and store it in the template as a custom
 * XML part. "EditLawConfiguration" loads that part, shows the settings dialog and stores the
 * edited data back. The configuration command edits the module configuration through the same
 * dialog and serializes it back with a fresh version comment. All patching is done with regexes on
 * the raw text, so the configuration must keep the element names they look for.
 */
namespace JalneTro.OfferOfEvidence
{
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.AddIn.Word.OfferOfEvidence;
    using JalneTro.AddIn.Word.OfferOfEvidence.Business;
    using JalneTro.AddIn.Word.OfferOfEvidence.Data;
    using JalneTro.AddIn.Word.OfferOfEvidence.View;
    using JalneTro.Core.Helper;
    using JalneTro.Core.Repository;
    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.Shared.Wpf;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Diagnostics;
    using System.Threading;
    using System.Globalization;

    /// <summary>
    /// Exported both as a Prism module under ModuleName and as a plain MEF IFunctionModule.
    /// </summary>
    [ModuleExportAttribute(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class OfferOfEvidenceModule : BaseDocumentFunctionModule
    {
        public const string ModuleName = "OfferOfEvidence";

        /// <summary>
        /// Filled by MEF import and read only by GetProfileImage to reach the default profile.
        /// </summary>
        [Import]
        private IRepositoryProxy repositoryProxy;

        /// <summary>
        /// Cache for ConfigurationCommands; null until that getter first runs.
        /// </summary>
        private List<ConfigurationCommand> configurationCommands;

        public override Guid Id
        {
            get { return Guid.Parse("BD41DF21-68CF-4CDB-A443-25A5BA994BB3"); }
        }

        public override string Name
        {
            get { return ModuleName; }
        }

        public override string DisplayName
        {
            get { return Resources.DisplayName; }
        }

        public override string Description
        {
            get { return Resources.Description; }
        }

        public override string Version
        {
            get { return "1.0"; }
        }

        public override Guid[] MetaTemplateIds
        {
            // The module is offered for both the real and the virtual Word template.
            get { return new[] { WordTemplate.ID, WordVirtualTemplate.ID }; }
        }

        private static readonly Regex DataContainerRegex = new Regex(@"\<\!\-\-DATACONTAINER Version (?<Major>[0-9]*?)\.(?<Minor>[0-9]*?)\.(?<Revision>[0-9]*?)\.(?<Build>[0-9]*?)\-\-\>");
        /// <summary>
        /// Finds the XML declaration so ConvertIntoConfiguration can put the version comment right
        /// after it.
        /// </summary>
        private static readonly Regex XmlDefRegex = new Regex(@"\<\?xml.*?\?\>");
        private static readonly Regex docLCIDRegex = new Regex(@"\<DefaultLanguageID\>(?<docLCID>[0-9]+)\<\/DefaultLanguageID\>");
        private static readonly Regex uiLCIDRegex = new Regex(@"\<UILanguageID\>(?<uiLCID>[0-9]+)\<\/UILanguageID\>");
        /// <summary>
        /// Matches only a LanguageIDs element with at least one int child, so an empty LanguageIDs
        /// element is left as it is when the language list is replaced.
        /// </summary>
        private static readonly Regex availableLCIDsRegex = new Regex(@"\<LanguageIDs\>(?<inner>\s*?\<int\>(?<lcid>[0-9]+)\<\/int\>\s*)+\<\/LanguageIDs\>", RegexOptions.Multiline);
        private static readonly Regex StampImageTypeRegex = new Regex(@"\<StampImageType\>(?<type>.+)\<\/StampImageType\>");
        private static readonly Regex StampImageBytesRegex = new Regex(@"\<StampImageBytes\>(?<bytes>.+)\<\/StampImageBytes>");
        private static readonly Regex StampImagePathRegex = new Regex(@"\<ImagePath\>(?<path>.+)\<\/ImagePath>");

        public override string DefaultConfiguration
        {
            get
            {
                // The default configuration comes from an embedded resource whose name is built
                // from the module's namespace.
                return GetDefaultConfigurationFromResource($"{GetType().Namespace}.Configuration.defaultconfig.xml", encodeLineBreak: true);
            }
        }

        public override ExecutionResult Execute(TemplatePipeline.CreationContext context,
            TemplatePipeline.ContentContainer content, string configuration)
        {
            // The arguments supply the document language and the owner window handle for the
            // dialog.
            var args = context.GetService<IDocumentFunctionArgs>();
            var command = GetCommand(context);

            // With no command, nothing is read or written back; the call still reports success.
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");
                return ExecutionResult.OK();
            }

            // Template data that can't be converted throws here instead of being silently
            // replaced.
            var templateData = content.GetCurrentTemplateData<ICustomXmlStore>(throwOnConversionError: true);

            switch (command)
            {
                case "InitialData":
                case "DesignData":
                case "SilentInitialData":
                    {
                        // All three commands produce the same result: the stamp image is embedded,
                        // the UI language comes from the current thread, and the document language
                        // becomes both the default and the only listed language. For example,
                        // language 1031 gives <DefaultLanguageID>1031</DefaultLanguageID> and
                        // <LanguageIDs><int>1031</int></LanguageIDs>.
                        var dataContainer = ProcessConfiguration(GetCurrentConfiguration(configuration), replaceImage: true, uiLCID: Thread.CurrentThread.CurrentUICulture.LCID, docLCID: args.DocumentLanguageId, args.DocumentLanguageId);

                        templateData.UpdateOrCreateCustomXmlPart(dataContainer);
                    }
                    break;
                case "EditLawConfiguration":
                    var dataCont = templateData.GetCustomXmlPart<DataContainer>();
                    var customData = Utilities.LoadFromDataContainer(dataCont, null, IntPtr.Zero);

                    var ok = DialogHelper.ShowDialog(new SettingsWindow(ViewModelController.Singleton, customData), owner: args.WindowHandle);
                    // A dialog closed without confirming (null or false) returns Cancelled before
                    // any write, so the stored part keeps its old data.
                    if (!ok.HasValue || !ok.Value)
                    {
                        return ExecutionResult.Cancelled();
                    }

                    templateData.UpdateOrCreateCustomXmlPart(Utilities.WrapIntoDataContainer(customData));
                    break;

                default:
                    Trace.WriteLine($"{Name}: Command '{command}' not handled");
                    break;
            }

            // Written back for every handled or unhandled command.
            content.SetCurrentTemplateData<ICustomXmlStore>(templateData);

            return ExecutionResult.OK();
        }

        /// <summary>
        /// No script work is done for any command.
        /// </summary>
        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Keeps the stamp as a profile reference (replaceImage false) and leaves the language IDs
        /// in the text untouched; the current UI culture is set on the loaded data instead. The
        /// configuration is saved only when the dialog returns true.
        /// </summary>
        private void EditConfigurationUi(ServiceContainer services, string configuration, Action<string> saveConfig)
        {
            var uiCulture = Thread.CurrentThread.CurrentUICulture;

            var dataContainer = ProcessConfiguration(GetCurrentConfiguration(configuration), replaceImage: false);

            var data = Utilities.LoadFromDataContainer(dataContainer, null, IntPtr.Zero);
            data.UILanguage = uiCulture;

            var dialogHelper = services.GetService<IDialogHelper>();
            dialogHelper.ShowModal(() => new SettingsWindow(ViewModelController.Singleton, data), result =>
            {
                if(result ?? false)
                    saveConfig(ConvertIntoConfiguration(data));
            });

        }

        public override IEnumerable<ConfigurationCommand> ConfigurationCommands
        {
            get
            {
                if (configurationCommands == null)
                {
                    configurationCommands = new List<ConfigurationCommand>();

                    configurationCommands.Add(new ConfigurationCommand
                    {
                        FontAwesomeIcon = 61582,
                        HasIcon = true,
                        Tooltip = Resources.ConfigurationCommands_Edit,
                        Text = Resources.ConfigurationCommands_Edit,
                        Execute = EditConfigurationUi
                    });
                }

                return configurationCommands;
            }
        }
        /// <summary>
        /// Output is the serialized data with the version comment that ProcessConfiguration
        /// requires. Without an XML declaration the failed match has index 0 and length 0, so the
        /// comment is placed at the very start.
        /// </summary>
        private string ConvertIntoConfiguration(OfferOfEvidenceDataRoot data)
        {
            var xml = XmlHelper.Serialize(data);

            var dataContainerVersionMatch = XmlDefRegex.Match(xml);

            return
                xml.Substring(0, dataContainerVersionMatch.Index + dataContainerVersionMatch.Length) +
                    $"<!--DATACONTAINER Version {DataContainer.CurrentDataVersion}-->" +
                xml.Substring(dataContainerVersionMatch.Index + dataContainerVersionMatch.Length, xml.Length - dataContainerVersionMatch.Index - dataContainerVersionMatch.Length);
        }

        private DataContainer ProcessConfiguration(string config, bool replaceImage, int uiLCID = -1, int docLCID = -1, params int[] allDocLCIDs)
        {
            var dcvMatch = DataContainerRegex.Match(config);

            // Exactly one version comment is accepted; zero or two or more throw.
            if (!dcvMatch.Success || dcvMatch.NextMatch().Success)
                throw new NotSupportedException("Invalid config as no (or more than one) DATAContainer version XML comment was found!");

            var version = new Version(int.Parse(dcvMatch.Groups["Major"].Value), int.Parse(dcvMatch.Groups["Minor"].Value), int.Parse(dcvMatch.Groups["Revision"].Value), int.Parse(dcvMatch.Groups["Build"].Value));

            if (version < new Version(1, 1, 0, 0))
                throw new NotSupportedException("Cannot parse any configs prior to data version 1.1.0.0");

            // Walks the requested culture's flattened LCID tree. If any entry is an available UI
            // language, the requested LCID itself is kept. Otherwise the first available language
            // is used, and First throws if none exist.
            if (uiLCID > -1)
            {
                var uiCulture = false;
                var uiinfo = new CultureInfo(uiLCID);
                foreach (var lcid in Utilities.GeneratedFlattenLCIDTree(uiinfo))
                {
                    if (SingletonProvider.AvailableUILanguages.FirstOrDefault(ci => ci.LCID == lcid) != null)
                    {
                        uiCulture = true;
                        uiLCID = uiinfo.LCID;
                        break;
                    }
                }

                if (!uiCulture)
                {
                    uiLCID = SingletonProvider.AvailableUILanguages.First().LCID;
                    uiCulture = true;
                }

                // This only rewrites UILanguageID elements that already exist; none is added if it
                // is missing.
                config = uiLCIDRegex.Replace(config, $"<UILanguageID>{uiLCID}</UILanguageID>");
            }

            if (docLCID > -1)
            {
                config = docLCIDRegex.Replace(config, $"<DefaultLanguageID>{docLCID}</DefaultLanguageID>");
            }

            if (allDocLCIDs.Length > 0)
            {
                // Builds the list from the params values in order; {1031, 1033} gives
                // <LanguageIDs><int>1031</int><int>1033</int></LanguageIDs>.
                var allIdsString = $"<LanguageIDs>";
                foreach (var id in allDocLCIDs)
                {
                    allIdsString += $"<int>{id}</int>";
                }

                allIdsString += $"</LanguageIDs>";
                config = availableLCIDsRegex.Replace(config, allIdsString);
            }

            // The match variable is reused here to read the stamp image type.
            dcvMatch = StampImageTypeRegex.Match(config);

            // A Profile stamp becomes Embedded, with Base64 bytes fetched from the profile field
            // named by ImagePath. An existing bytes element is overwritten; otherwise a new one is
            // added on the line after the type element.
            if (replaceImage)
                if (dcvMatch.Success && dcvMatch.Groups["type"].Value == StampImageType.Profile.ToString())
                {
                    var bytesMatch = StampImageBytesRegex.IsMatch(config);
                    var typeString = $"<StampImageType>{StampImageType.Embedded.ToString()}</StampImageType>";
                    var bytesString = $"<StampImageBytes>{GetProfileImage(StampImagePathRegex.Match(config).Groups["path"].Value)}</StampImageBytes>";
                    if (bytesMatch)
                    {
                        config = StampImageTypeRegex.Replace(config, typeString);
                        config = StampImageBytesRegex.Replace(config, bytesString);
                    }
                    else
                    {
                        config = StampImageTypeRegex.Replace(config, typeString + "\n" + bytesString);
                    }
                }

            // DataVersion comes from the version comment, and Data is the patched configuration
            // text.
            return new DataContainer
            {
                DataVersion = version,
                Data = config
            };
        }

        /// <summary>
        /// Finds the default profile's field whose definition id, as a string, equals the given
        /// value, and returns its image as Base64-encoded PNG. It returns an empty string when the
        /// field, its blob or the image is missing, which leaves the bytes element empty.
        /// </summary>
        private string GetProfileImage(string image)
        {
            var field = repositoryProxy.GetProfileContainer(repositoryProxy.DefaultProfileId).Fields.FirstOrDefault(f => f.Field.FieldDefinitionId.ToString() == image);

            if (field != null)
            {
                if (field.Blob != null)
                {
                    var img = field.Blob.GetImage();
                    if (img != null)
                    {
                        byte[] imageArray;
                        using (var memoryStream = new MemoryStream())
                        {
                            img.Save(memoryStream, ImageFormat.Png);
                            imageArray = memoryStream.ToArray();
                        }
                        return Convert.ToBase64String(imageArray);
                    }
                }
            }
            return "";
        }
    }
}
