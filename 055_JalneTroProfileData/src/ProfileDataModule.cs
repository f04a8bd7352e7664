/*
 * Lets the document engine fill a document's custom XML part with profile data, supporting Word,
 * Excel, PowerPoint and Outlook templates. Execute loads the part, ExecuteWithDocument picks a
 * handler from the first command, and every handler ends in CreateProfilePart. CreateProfilePart
 * builds a Transform tree with Profile, Author and numbered Signer sections from repository field
 * containers and hands it to ProfileToCustomXmlConverter. Value overrides passed as arguments are
 * stored back into the part, so later calls without arguments still apply them. The part's stored
 * ProfileId and Signer_ sections decide whether signer order is kept on a profile refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.ProfileData.Resources;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.ProfileData
{
    /// <summary>
    /// Exported to MEF both as a Prism module and as a plain IFunctionModule, so both module
    /// discovery and function lookups find the same type.
    /// </summary>
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class ProfileDataModule : BaseDocumentFunctionModule, IDocumentFunction
    {
        public const string ModuleName = "ProfileData";

        /// <summary>
        /// XmlSerializer instances are expensive to construct, so one per type is built once and
        /// reused by every section written in AddProfileSection and AddAuthorSection.
        /// </summary>
        private static readonly XmlSerializer FieldSerializer = new XmlSerializer(typeof(List<FieldContainer>));
        private static readonly XmlSerializer ProfileSerializer = new XmlSerializer(typeof(Core.JalneTroService.Profile));

        /// <summary>
        /// Supplied by MEF after construction; every profile lookup and empty or default container
        /// comes from this proxy.
        /// </summary>
        [Import] private IRepositoryProxy repositoryProxy;
        [Import] private IDialogService dialogService;

        public override Guid Id
        {
            get { return Guid.Parse("5C8B5321-E02D-4A1C-80E3-627D40AEABAF"); }
        }

        public override string Name
        {
            get { return ModuleName; }
        }

        public override int FontAwesomeIcon
        {
            get { return 61447; }
        }

        public override string DisplayName
        {
            get { return Resources.Resources.DisplayName; }
        }

        public override string Description
        {
            get { return Resources.Resources.Description; }
        }

        public override string Version
        {
            get { return "1.0"; }
        }

        public override Guid[] MetaTemplateIds
        {
            get
            {
                // Thirteen template types across Word, Excel, PowerPoint and Outlook for which
                // this function is offered.
                return new [] { WordTemplate.ID, WordVirtualTemplate.ID, WordStyleTemplate.ID,
                                WordLayoutTemplate.ID, WordCampaignTemplate.ID, WordAddressCoverTemplate.ID,
                                WordLabelTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID,
                                OutlookMessageTemplate.ID, OutlookSignatureTemplate.ID,
                                OutlookDisclaimerTemplate.ID, OutlookCampaignTemplate.ID
                };
            }
        }

        public override string DefaultConfiguration
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.ProfileData.Configuration.defaultconfig.xml"); }
        }

        public override string ConfigurationSchema
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.ProfileData.Configuration.schema.xsd"); }
        }

        /// <summary>
        /// Either empty side returns the other unchanged; otherwise images from the existing
        /// configuration are carried into the incoming one before the base merge runs.
        /// </summary>
        public override ExecutionResult<string> MergeConfiguration(string existingConfig, string configToMerge, ChainBuildingContext context)
        {
            if (string.IsNullOrEmpty(existingConfig)) return ExecutionResult<string>.OK(configToMerge);
            if (string.IsNullOrEmpty(configToMerge)) return ExecutionResult<string>.OK(existingConfig);

            var executionResult = ExecutionResult.OK();
            
            // Parse results are collected in executionResult and merged onto the base result at
            // the end, so a parse message is reported together with the merge outcome.
            var existingConfigDoc = executionResult.MergeAndReturnValue(CreateXDocument(existingConfig), string.Empty);
            var configToMergeDoc = executionResult.MergeAndReturnValue(CreateXDocument(configToMerge), string.Empty);

            // Argument order matters: the incoming configuration is the target, and it gains the
            // images of the existing configuration that it lacks.
            MergeImageNodes(configToMergeDoc, existingConfigDoc);
            return base.MergeConfiguration(existingConfigDoc.ToString(), configToMergeDoc.ToString(), context).Merge(executionResult, string.Empty);
        }

        /// <summary>
        /// Copies every Image under IncludeImages in sourceConfig into targetConfig's first
        /// IncludeImages node unless an Image with the same id is already there, creating the node
        /// under the root when the target has none.
        /// </summary>
        private void MergeImageNodes(XDocument targetConfig, XDocument sourceConfig)
        {
            var images = sourceConfig.Descendants("IncludeImages").Descendants("Image");
            if (images == null) return;

            var includeNode = targetConfig.Descendants("IncludeImages").FirstOrDefault();

            if (includeNode == null)
            {
                includeNode = new XElement("IncludeImages");
                if (targetConfig.Root != null)
                    targetConfig.Root.Add(includeNode);
            }

            // The Where is evaluated lazily during the foreach, so each image is compared with
            // images already added; a second source image with a repeated id, or a second one with
            // no id, is skipped. Example: source ids a, b, a against target b adds only one a.
            foreach(var image in images.Where(image => includeNode.Elements("Image").All(x => (string)x.Attribute("id") != (string)image.Attribute("id"))))
                includeNode.Add(image);
        }

        /// <summary>
        /// Returns true only when the signer dialog is cancelled or its profile is missing, which
        /// Execute turns into a cancelled result; every other path, including a missing or unknown
        /// command, returns false.
        /// </summary>
        private bool ExecuteWithDocument(IDocumentFunctionArgs docArgs, JalneTroDocumentPart documentPart, string configuration, XElement arguments)
        {
            var command = docArgs?.Commands?.FirstOrDefault();

            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return false;
            }

            switch (command)
            {
                // Both initial commands take the same path, using the profile requested by the
                // caller.
                case "InitialData":
                case "SilentInitialData":
                    BuildInitialData(documentPart, arguments, GetCurrentConfiguration(configuration), docArgs.Profile);
                    break;
                case "DesignData":
                    BuildDesignData(documentPart, arguments, GetCurrentConfiguration(configuration));
                    break;
                case "ChangeSigner":
                    // Inverted result: a failed or cancelled signer change stops processing and is
                    // reported as "prevent execution".
                    if (!ChangeSigner(docArgs, documentPart, GetCurrentConfiguration(configuration), arguments))
                        return true;
                    break;
                case "ChangeProfileData":
                case ModuleName:
                case "DefaultData":
                case "RefreshData":
                case "ChangeDocumentParameter":
                case "ChangeRecipientAddress":
                case "NextRecipientAddressAction":
                case "PreviousRecipientAddressAction":
                case "Themes":
                    // A nonzero incoming language replaces the part's stored LCID; with zero
                    // incoming, the stored LCID is kept, and it drives the language filter in
                    // AddProfileSection.
                    if (docArgs.DocumentLanguageId != 0)
                        documentPart.LCID = docArgs.DocumentLanguageId;
                    if (documentPart.LCID == 0)
                        documentPart.LCID = docArgs.DocumentLanguageId;

                    // Signer sections are rebuilt only for these five commands; the
                    // recipient-address and Themes commands refresh profile data while leaving the
                    // existing signer sections alone.
                    var updateSigners = command == "ChangeProfileData" || command == ModuleName ||
                                        command == "DefaultData" || command == "RefreshData" ||
                                        command == "ChangeDocumentParameter";

                    Trace.TraceInformation("Profile changed invoked with DocPart-LCID '{0}'. Incomming Argument.DocLcid was: '{1}'. UpdateSigners: '{2}'", 
                        documentPart.LCID, docArgs.DocumentLanguageId, updateSigners);
                    UpdateProfile(docArgs, documentPart, GetCurrentConfiguration(configuration), updateSigners, arguments);
                 
                    break;
                default:
                    Trace.WriteLine($"{Name}: Command '{command}' not handled");
                    break;
            }

            return false;
        }

        /// <summary>
        /// Does nothing without a requested profile id or when the repository has no container for
        /// it.
        /// </summary>
        private void UpdateProfile(IDocumentFunctionArgs docArgs, JalneTroDocumentPart documentPart, string configuration, bool updateSigners, XElement arguments)
        {
            if(docArgs.Profile == null || docArgs.Profile.ProfileId == Guid.Empty)
                return;

            var profileContainer = repositoryProxy.GetProfileContainer(docArgs.Profile.ProfileId);
            if(profileContainer == null)
                return;

            // Only when the document already holds this same profile are its current signers
            // carried over, so a refresh keeps the chosen signers instead of the repository
            // defaults; a different profile brings its own signer list.
            if (documentPart.ProfileId != Guid.Empty && documentPart.ProfileId == docArgs.Profile.ProfileId)
            {
                // Each Signer_n section stores its id in a text node named "Signer_n.Id"; sections
                // without that node yield Guid.Empty and are dropped below, while text that is not
                // a GUID makes Guid.Parse throw.
                var signers = documentPart.Sections.FindAll(t => t.Name.StartsWith($"Signer_{string.Empty}")).Select(t =>
                {
                    var nodeValue = t.DataNodes.FirstOrDefault(u => u.Id == t.Name + ".Id") as TextNode;
                    return nodeValue == null ? Guid.Empty : Guid.Parse(nodeValue.Text);
                }).ToList();

                signers.RemoveAll(t => t == Guid.Empty);

                var priority = 0;

                // ToList enumerates once in section order, so priorities run 0, 1, 2…; example:
                // sections holding ids A and C (with an id-less section between) become A at 0 and
                // C at 1.
                var signatures = signers.Select(id => new Core.JalneTroService.Signature
                {
                    Id = Guid.NewGuid(),
                    SignerId = id,
                    Priority = priority++
                }).ToList();

                profileContainer.Profile.Signer = signatures;
            }

            CreateProfilePart(documentPart, "ChangeProfileData", profileContainer, configuration, arguments, updateSigners);
        }

        /// <summary>
        /// Uses the repository default profile when no profile id is given.
        /// </summary>
        private void BuildInitialData(JalneTroDocumentPart documentPart, XElement arguments, string configuration, Profile profileRequest)
        {
            ProfileFieldContainer profileContainer;
            var profileId = profileRequest?.ProfileId ?? Guid.Empty;

            if (profileRequest != null && profileRequest.OrganizationId != Guid.Empty)
            {
                // With an organization id the profile is loaded in that organization's context,
                // and its Id is cleared; CreateProfilePart then stores Guid.Empty on the part, so
                // a later UpdateProfile will not treat it as the same profile and reuse its
                // signers.
                profileContainer = repositoryProxy.GetProfile(profileId == Guid.Empty ? repositoryProxy.DefaultProfileId : profileId, profileRequest.OrganizationId);
                profileContainer.Profile.Id = Guid.Empty;
            }
            else
            {
                profileContainer = repositoryProxy.GetProfileContainer(profileId == Guid.Empty ? repositoryProxy.DefaultProfileId : profileId);
            }

            CreateProfilePart(documentPart, "GetInitialData", profileContainer, configuration, arguments);
        }

        /// <summary>
        /// Design data always comes from the default profile, and CreateProfilePart fills signer
        /// sections for it even when the signer profiles could not otherwise be shared.
        /// </summary>
        private void BuildDesignData(JalneTroDocumentPart documentPart, XElement arguments, string configuration)
        {
            var profileContainer = repositoryProxy.GetProfileContainer(repositoryProxy.DefaultProfileId);
            CreateProfilePart(documentPart, "GetDesignData", profileContainer, configuration, arguments);
        }

        private bool ChangeSigner(IDocumentFunctionArgs docArgs, JalneTroDocumentPart documentPart, string configuration, XElement arguments)
        {
            var dialogOwner = docArgs != null ? docArgs.WindowHandle : IntPtr.Zero;
            // A missing profile falls back to Guid.Empty.
            var profileId = docArgs?.Profile?.ProfileId ?? Guid.Empty;
            // Uses the arguments carried on docArgs, not the per-function arguments passed to
            // ExecuteWithDocument.
            return ProcessDialogData(dialogOwner, profileId, documentPart, docArgs.Arguments, configuration);
        }

        /// <summary>
        /// ProfileId is recorded before a null container is replaced, so a missing profile leaves
        /// Guid.Empty on the part while empty fields are still written.
        /// </summary>
        private void CreateProfilePart(JalneTroDocumentPart documentPart, string command, ProfileFieldContainer profileContainer, string configuration, XElement arguments, bool updateSigners = true)
        {
            documentPart.ProfileId = profileContainer != null && profileContainer.Profile != null ? profileContainer.Profile.Id : Guid.Empty;
            if (profileContainer == null)
                profileContainer = repositoryProxy.EmptyProfileFieldContainer();
            var overwrittenElementsFromConnect = new List<XElement>();

            // Overrides come from the current arguments or, when none are given, from the XML
            // stored in the part's ProfileOverwrittinData section by an earlier call.
            if (arguments != null || documentPart.Sections.Any(s => s.Name == "ProfileOverwrittinData"))
            {
                if (arguments == null)
                    arguments = XElement.Parse(((TextNode) documentPart.Sections.First(s => s.Name == "ProfileOverwrittinData").DataNodes.First()).Text);

                // Every Value element at any depth counts as an override; if none are found the
                // stored section is left untouched and no overrides apply.
                overwrittenElementsFromConnect = arguments.XPathSelectElements("//Value").ToList();

                if (overwrittenElementsFromConnect.Any())
                {
                    StringBuilder argXml = new StringBuilder();
                    using (XmlWriter writer = XmlWriter.Create(argXml))
                    {
                        arguments.WriteTo(writer);
                    }

                    // The old override section is replaced, not appended to, so the part holds
                    // exactly one ProfileOverwrittinData section with the latest arguments.
                    documentPart.Sections.RemoveAll(s => s.Name == "ProfileOverwrittinData");

                    // add new values
                    var contentSection = new CustomContentSection {Name = "ProfileOverwrittinData"};
                    contentSection.DataNodes.Add(new TextNode { Text = argXml.ToString()});
                    documentPart.Sections.Add(contentSection);

                    // Regenerates the part content right away so the new override section is
                    // included before the profile sections are transformed.
                    documentPart.CreateContent();
                }
            }

            var profileInfo = new XDocument();
            var transform = new XElement("Transform");
            profileInfo.Add(transform);
            var signers = false;
            // A null configuration gives an empty document, so the IncludeSignatures lookup finds
            // nothing and no signer sections are written.
            var configurationDoc = configuration != null ? XDocument.Parse(configuration) : new XDocument();

            // One stream is shared by all sections; each Add method resets position and length
            // before reusing it.
            using (var stream = new MemoryStream())
            {
                AddProfileSection(documentPart.LCID, "Profile", profileContainer.Profile, profileContainer.Fields, transform, stream, overwrittenElementsFromConnect);

                // When the profile may be used on behalf of others, the Author section comes from
                // the container returned by InitProfileFieldContainer instead of the profile's own
                // fields.
                var authorProfileContainer = profileContainer.Profile.CanUseSharedProfileOnBehalfOf() ? repositoryProxy.InitProfileFieldContainer() : profileContainer;
                AddAuthorSection(documentPart.LCID, authorProfileContainer.Fields, transform, stream, overwrittenElementsFromConnect);

                var emptyProfileContainer = repositoryProxy.EmptyProfileFieldContainer();

                if (updateSigners)
                {
                    var valueNode = configurationDoc.XPathSelectElement("//IncludeSignatures");

                    int includeSigners;
                    // A missing, non-numeric or non-positive IncludeSignatures value writes no
                    // signer sections and leaves the signers flag false.
                    if (valueNode != null && int.TryParse(valueNode.Value, out includeSigners) && includeSigners > 0)
                    {
                        // A missing withImage attribute converts to false; a value other than true
                        // or false makes Convert.ToBoolean throw FormatException.
                        signers = Convert.ToBoolean((string)valueNode.Attribute("withImage"));

                        // The count is capped at ten; example: a value of 12 writes Signer_0
                        // through Signer_9.
                        for (var priority = 0; priority < includeSigners && priority < 10; priority++)
                        {
                            var signerSectionName = $"Signer_{priority}";

                            var signatureProfile = profileContainer.Profile.Signer?.FirstOrDefault(x => x.Priority == priority);

                            // Signers without an entry at this priority, or whose profile is not
                            // found, fall back to the shared empty container.
                            var signerProfileContainer = signatureProfile != null ?
                                repositoryProxy.GetProfileContainer(signatureProfile.SignerId) ?? emptyProfileContainer :
                                emptyProfileContainer;

                            // Machine and freelance images are always stripped from signer fields;
                            // the profile image is stripped only when the signer's profile image
                            // may not be shared.
                            signerProfileContainer.Fields.FindAll(x => x.Field.ImageType == ImageTypeEnum.Machine).ForEach(t => t.Blob = null);
                            signerProfileContainer.Fields.FindAll(x => x.Field.ImageType == ImageTypeEnum.Freelance).ForEach(t => t.Blob = null);

                            if (!signerProfileContainer.Profile.CanUseProfileImageOfSharedProfile())
                                signerProfileContainer.Fields.FindAll(x => x.Field.ImageType == ImageTypeEnum.ProfileImage).ForEach(t => t.Blob = null);

                            // A signer whose profile may not be shared still gets its numbered
                            // section, filled from the empty container, so section numbers stay
                            // aligned with priorities.
                            if (signerProfileContainer.Profile.CanUseSharedProfile() || command == "GetDesignData")
                            {
                                AddProfileSection(documentPart.LCID, signerSectionName, signerProfileContainer.Profile, signerProfileContainer.Fields, transform, stream, overwrittenElementsFromConnect, priority);
                            }
                            else
                            {
                                AddProfileSection(documentPart.LCID, signerSectionName, emptyProfileContainer.Profile, emptyProfileContainer.Fields, transform, stream, overwrittenElementsFromConnect, priority);
                            }
                        }
                    }
                }
            }
            // The signers flag tells the converter whether signer images were requested through
            // the withImage attribute.
            ProfileToCustomXmlConverter.TransformProfile(documentPart, profileInfo, command, configuration, signers);
        }

        /// <summary>
        /// Appends a Section named profileSectionName holding the serialized fields of the document
        /// language followed by the serialized profile; possibleSignerNumber lets the merger pick
        /// overrides meant for that signer.
        /// </summary>
        private void AddProfileSection(int lcid, string profileSectionName, Core.JalneTroService.Profile profile, List<FieldContainer> fields, XElement transformElement, MemoryStream stream, List<XElement> valueElements,  int? possibleSignerNumber = null)
        {
            fields = ConnectProfileMerger.MergeFieldsWithIncommingArgs(fields, valueElements, possibleSignerNumber);

            var section = new XElement("Section");
            section.Add(new XAttribute("Name", profileSectionName));
            transformElement.Add(section);

            // The shared stream may still hold a previous section, so it is emptied before
            // writing.
            stream.Position = 0;
            stream.SetLength(0);

            // The writer is only flushed, never closed, because closing an XmlTextWriter also
            // closes the shared stream still needed below.
            var writer = new XmlTextWriter(stream, Encoding.UTF8);

            // Only fields whose LCID equals the document language are written; example: with lcid
            // 1031 fields for other LCIDs are dropped, and with lcid 0 only fields stored with
            // LCID 0 remain.
            FieldSerializer.Serialize(writer, fields.FindAll(x => x.Field.LCID == lcid));
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            // The StreamReader is not disposed either, since disposing it would close the shared
            // stream before the profile is serialized.
            var fieldsElement = XElement.Load(new StreamReader(stream, Encoding.UTF8));
            section.Add(fieldsElement);

            stream.Position = 0;
            stream.SetLength(0);

            ProfileSerializer.Serialize(stream, profile);
            stream.Position = 0;

            var profileElement = XElement.Load(stream);
            section.Add(profileElement);
        }

        /// <summary>
        /// Like AddProfileSection but writes only fields, with no profile element, and uses
        /// overrides without a signer number.
        /// </summary>
        private void AddAuthorSection(int lcid, List<FieldContainer> fields, XElement transformElement, MemoryStream stream, List<XElement> overwrittenElementsFromConnect)
        {
            fields = ConnectProfileMerger.MergeFieldsWithIncommingArgs(fields, overwrittenElementsFromConnect);

            var section = new XElement("Section");
            section.Add(new XAttribute("Name", "Author"));
            transformElement.Add(section);

            // Copies the list so removing signer-only fields leaves the caller's list unchanged
            // for later sections.
            var authorFields = new List<FieldContainer>(fields);
            authorFields.RemoveAll(x => x.Field.PartOf == FieldPartOfEnum.Signer);

            stream.Position = 0;
            stream.SetLength(0);

            var writer = new XmlTextWriter(stream, Encoding.UTF8);

            FieldSerializer.Serialize(writer, authorFields.FindAll(x => x.Field.LCID == lcid));
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            var fieldsElement = XElement.Load(new StreamReader(stream, Encoding.UTF8));
            section.Add(fieldsElement);
        }

        /// <summary>
        /// Returns true only after the user confirms the dialog and the part has been rebuilt; a
        /// missing profile or a cancelled or closed dialog returns false.
        /// </summary>
        private bool ProcessDialogData(IntPtr dialogOwner, Guid profileId, JalneTroDocumentPart documentPart, XElement arguments, string configuration)
        {
            var tempProfile = repositoryProxy.GetProfileContainer(profileId);
            if (tempProfile != null)
            {
                ISignatureProfileSearchDialogViewModel viewModel = null;

                // The view model is resolved by name; the callback seeds it with the profile and
                // the signer ids currently stored in the part's Signer_ sections.
                var dialogResult = dialogService.ShowDialog("JalneTro.Organization.ViewModels.SignatureProfileSearchDialogViewModel",
                    model =>
                    {
                        viewModel = model as ISignatureProfileSearchDialogViewModel;

                        if (viewModel != null)
                        {
                            var signers = documentPart.Sections.FindAll(t => t.Name.StartsWith($"Signer_")).Select(t =>
                            {
                                var nodeValue = t.DataNodes.FirstOrDefault(u => u.Id == t.Name + ".Id") as TextNode;
                                return nodeValue == null ? Guid.Empty : Guid.Parse(nodeValue.Text);
                            }).ToList();

                            signers.RemoveAll(t => t == Guid.Empty);

                            viewModel.Initialize(tempProfile, signers);
                        }
                    }, dialogOwner);

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    var priority = 0;

                    // The dialog's selection order becomes signer priority 0, 1, 2…, which
                    // CreateProfilePart maps to Signer_0, Signer_1 and so on.
                    var signatures = viewModel.SignatureProfileIds.Select(id => new Core.JalneTroService.Signature
                    {
                        Id = Guid.NewGuid(),
                        SignerId = id,
                        Priority = priority++
                    }).ToList();

                    tempProfile.Profile.Signer = signatures;

                    // Called with updateSigners left at its default of true so the new signer
                    // sections are written.
                    CreateProfilePart(documentPart, "ChangeProfileData", tempProfile, configuration, arguments);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The interface expects the id as a string, so the Guid property is exposed through its
        /// string form.
        /// </summary>
        string IDocumentFunction.Id => Id.ToString();

        /// <summary>
        /// The part must be split into sections before the handlers read or change them and turned
        /// back into content afterwards, so the order CreateSections, handler, CreateContent,
        /// UpdateOrCreateCustomXmlPart is required.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            var currentTemplateData = content.GetCurrentTemplateData<ICustomXmlStore>();

            var documentPart = currentTemplateData.GetCustomXmlPart<JalneTroDocumentPart>();
            documentPart.CreateSections();

            // Per-function arguments are looked up under a key built from this module's Id, so
            // each function instance receives only its own arguments.
            var preventExecution = ExecuteWithDocument(context.GetService<IDocumentFunctionArgs>(), documentPart, configuration, context.GetService<XElement>($"Arguments_{Id}"));

            documentPart.CreateContent();
            currentTemplateData.UpdateOrCreateCustomXmlPart(documentPart);

            content.SetCurrentTemplateData(currentTemplateData);

            // Cancelled only when ExecuteWithDocument asked to prevent further execution after a
            // failed or cancelled signer change.
            return preventExecution ? ExecutionResult.Cancelled() : ExecutionResult.OK();
        }
    }
}
