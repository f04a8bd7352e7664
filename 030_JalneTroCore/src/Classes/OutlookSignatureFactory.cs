/*
 * Produces the bytes of an Outlook signature package for a template. Build runs the client-side
 * pipeline to get the document part and the configuration of one fixed document-function step,
 * then fetches the template's stored document. It merges campaign and disclaimer content into that
 * document when the configuration and the caller allow it, binds the document part to the markup
 * and repacks the result. BuildEmptySignature yields a fixed empty package. GetSignatureFilename
 * derives the file name that Build and the distributor both use, so names produced in different
 * places agree.
 */
using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Repository;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Template = JalneTro.Core.JalneTroService.Template;

namespace JalneTro.Core.Classes
{
     

    /// <summary>
    /// Has no instance state; every member is static.
    /// </summary>
    public class OutlookSignatureFactory
    {
       

        /// <summary>
        /// Returns null when the template has no stored document data; an exception inside the try
        /// block is logged and rethrown as InvalidOperationException naming the root template.
        /// </summary>
        public static OutlookSignatureBuildAndDeployResult Build(IRepositoryProxy proxy, Template template, JalneTro.Shared.DocumentFunction.Profile profile, int lcid, Guid preferredCampaign, bool suppressCampaign, CreationMode mode = CreationMode.Specific)
        {
            // Computed first, so a template without a usable name fails before the pipeline runs.
            var signatureFilename = GetSignatureFilename(template, proxy.GetDefaultUiLanguage().LCID);
            
            var clientSidePipeline = new ClientSideJalneTroPipeline(proxy);

            // The document UI language comes from GetUILanguage, while the file name above uses
            // the default UI language.
            var documentUILcid = proxy.GetUILanguage().LCID;
            var tree = clientSidePipeline.CreateTreeFromTemplate(JalneTro.Shared.DocumentFunction.TemplateIds.Internal(template.Id), mode, PipelineVersion.V2);

            var chain = clientSidePipeline.CreateChain(tree, profile, lcid, documentUILcid, null, commands: DocumentFunctionCommands.RefreshDataCommand);

            var context = clientSidePipeline.GetLegacyServices(tree, chain, null, IntPtr.Zero, profile, lcid, documentUILcid, new Dictionary<string, bool>(), DocumentFunctionCommands.RefreshDataCommand);

            // Supplies the document language and profile id used below to pick the campaign and
            // disclaimer templates.
            var documentFunctionArgs = context.GetService<IDocumentFunctionArgs>();

            // execution of chain -  result contains part items of templates used - e.G. MailSignatureFormatChecker
            var result = chain.Execute(context);

            // get configuration string
            // find DFunction "withDisclaimerAndCampaign" today "InsertDisclamierAndCampaign"
            var configuration = chain.Steps.OfType<DocumentFunctionStep>().FirstOrDefault(dfs => dfs.DocumentFunction.Id.ToLower() == "03B565F9-2F3D-47E4-BB8C-9FD1523599FF".ToLower())?.Configuration ?? "";

            // disclaimer and campaign are inserted unless the configuration turns them off
            var hasDisclaimer = true;
            var hasCampaign = true;
            // A missing step or empty configuration leaves both flags true, and an element missing
            // from the configuration also defaults to true; a configuration that is not valid XML
            // makes Parse throw outside the try block, so that exception is not wrapped.
            if (!string.IsNullOrEmpty(configuration))
            {
                var configurationDocument = XDocument.Parse(configuration);
                hasDisclaimer = XDocumentHelper.GetBoolFromElement(configurationDocument, "HasDisclaimer", true);
                hasCampaign = XDocumentHelper.GetBoolFromElement(configurationDocument, "HasCampaign", true);
            }

            // read out DocumentPart
            var jalneTroDocumentPart = result.ResultData.Data.GetCurrentTemplateData<ICustomXmlStore>(true).GetCustomXmlPart<JalneTroDocumentPart>();

            // actually it's enough to got the parameters/document-function configuration out instead of calcutating the sections or even document parts
            // so the expensive return of the section info will not be needed and the filterChecker can go back in the pipeline
            // but because we not have the documentPart fully instantiate we need to create the sections first
            jalneTroDocumentPart.CreateSections();

            // extract ofdbinary (first item)
            try
            {
                // The root template's stored document is the base package that campaign and
                // disclaimer content are merged into.
                var contentStore = proxy.GetTemplateData(Guid.Parse(tree.Root.Id), BlobTypeEnum.Document);
                if (contentStore == null)
                {
                    System.Diagnostics.Trace.TraceInformation($"Signature with Id '{tree.Root.Id}' has no template data and will be skipped.");
                    return null;
                }

                // Campaign content needs both the configuration's permission and an unsuppressed
                // call; the disclaimer below depends on the configuration alone.
                if (hasCampaign && !suppressCampaign)
                {
                    // get campaign files
                    var campaignTemplates = proxy.GetCurrentCampaignTemplates(SenderType.Outlook, documentFunctionArgs.DocumentLanguageId, documentFunctionArgs.Profile.ProfileId).ToList();
                    Template campaignTemplate = null;

                    Trace.TraceInformation($"Try to select campaign with preferred template id: '{preferredCampaign}'");
                    // simplest way would be to check for only the first element and if exists take it as Campaign

                    if (preferredCampaign == Guid.Empty)
                    {
                      // Without a preferred campaign the first current campaign is used, or none
                      // if the list is empty.
                      campaignTemplate = campaignTemplates.FirstOrDefault();
                    } else
                    {
                        // SingleOrDefault throws if more than one published campaign has this
                        // template id, and that exception is caught and wrapped below.
                        campaignTemplate = campaignTemplates.SingleOrDefault(x => x.TemplateId == preferredCampaign && x.IsPublished);

                        if (campaignTemplate == null)
                        {
                            Trace.TraceInformation($"Preferred Campaign '{preferredCampaign}' couldn't be found for DocLcid '{documentFunctionArgs.DocumentLanguageId}' and ProfileId '{documentFunctionArgs.Profile.ProfileId}' - switch to firstordefault campaign.");
                            // Fallback when the preferred campaign is missing or not published.
                            campaignTemplate = campaignTemplates.FirstOrDefault();
                        }
                    }

                    if (campaignTemplate != null)
                    {
                        var campaignData = campaignTemplate.GetTemplateData(BlobTypeEnum.Document);
                        if (campaignData != null)
                        {
                            // Campaign data goes through the same split step as the final result,
                            // is renamed to "Campaign" and merged with the suffix "_MailAutoCamp";
                            // the disclaimer follows the same steps with its own name and suffix.
                            var campaignContent = OutlookSignatureUtility.SplitRealFilesAndCXmlPartFiles(campaignData);
                            campaignContent = OutlookSignatureUtility.Rename("Campaign", campaignContent);
                            contentStore = OutlookSignatureUtility.Merge(contentStore, campaignContent, "_MailAutoCamp");
                        }
                        else
                        {
                            Trace.WriteLine($"Campaign '{campaignTemplate.GetName()}' exists but has no data - couldn't insert any content.");
                        }
                    }

                }
                // Merged after the campaign, so it goes into the package that already holds the
                // campaign content.
                if (hasDisclaimer)
                {
                    // get disclaimer files
                    var disclaimerTemplate = proxy.GetCurrentDisclaimerTemplate(SenderType.Outlook, documentFunctionArgs.DocumentLanguageId, documentFunctionArgs.Profile.ProfileId);
                    // No current disclaimer, or one without data, leaves the package unchanged.
                    if (disclaimerTemplate != null)
                    {
                        var disclaimerData = disclaimerTemplate.GetTemplateData(BlobTypeEnum.Document);

                        if (disclaimerData != null)
                        {
                            var disclaimerContent = OutlookSignatureUtility.SplitRealFilesAndCXmlPartFiles(disclaimerData);
                            disclaimerContent = OutlookSignatureUtility.Rename("Disclaimer", disclaimerContent);
                            contentStore = OutlookSignatureUtility.Merge(contentStore, disclaimerContent, "_MailAutoDisc");
                        }
                        else
                        {
                            Trace.WriteLine($"Disclaimer '{disclaimerTemplate.GetName()}' exists but has no data - couldn't insert any content.");
                        }
                    }
                }
                
                var buildResult = new OutlookSignatureBuildAndDeployResult()
                {
                    Name = signatureFilename,
                    Configuration = configuration,
                    OrganizationUnitPermissions = new List<OutlookSignatureConfiguredSignaturesOrganizationUnit>(),
                    InternalTemplateId = template.Id
                };

                // Each organization unit that can see the template becomes one permission entry
                // for the config file.
                var orgs = template.GetAllOrganizationUnitsThatCanSee(null);
                buildResult.OrganizationUnitPermissions = orgs.Select(x => new OutlookSignatureConfiguredSignaturesOrganizationUnit { Id = x }).ToList();

                buildResult.SupportedLanguages = string.Empty;
                // Example: supported languages 1031 and 1033 give "1031;1033"; an empty list gives
                // an empty string.
                buildResult.SupportedLanguages = String.Join(";", template.SupportedLanguages.Select(x => x.ToString(CultureInfo.InvariantCulture)));

                // 2.Binding
                var resultContent = new OutlookSignatureBinder().BindToBindingMarkup(jalneTroDocumentPart, contentStore);

                // packing for matching with office-way of storing a complete zip64 file without any undocumented serialization data
                resultContent = OutlookSignatureUtility.SplitRealFilesAndCXmlPartFiles(resultContent);
                // The repacked, bound package; callers rename it and extract it to the signature
                // folder.
                buildResult.Content = resultContent;
                return buildResult;
            }
            catch (Exception e)
            {
                Trace.TraceError("OutlookSignatureFactory couldn't create or publish signature, exception:\r\n" + e.ToMessageStack() + " (" + e.GetType()?.FullName + ")\r\n" + e.ToFullStackTrace());
                // The original exception appears only in the trace; callers get a new exception
                // that does not carry it as an inner exception.
                throw new InvalidOperationException("OutlookSignatureFactory couldn't build signature '" + tree.Root.Id + "'.");
            }
        }

        /// <summary>
        /// Uses a fixed name and a fixed internal template id; callers that need another file name
        /// rename the content, as the distributor does.
        /// </summary>
        public static OutlookSignatureBuildAndDeployResult BuildEmptySignature()
        {
            var buildResult = new OutlookSignatureBuildAndDeployResult()
            {
                Name = "Empty Signature",
                Configuration = string.Empty,
                OrganizationUnitPermissions = new List<OutlookSignatureConfiguredSignaturesOrganizationUnit>(),
                InternalTemplateId = new Guid("fb603eb7-f651-4eee-a637-e788c88bf2f6"),
                SupportedLanguages = string.Empty,
                Content = OutlookSignatureUtility.CreateEmptySignatureZipFile()
            };

            return buildResult;
        }

        
        
        /// <summary>
        /// Example: the name "Sales/EMEA" becomes "SalesEMEA", because '/' is an invalid file-name
        /// character; the name is read in the given UI language.
        /// </summary>
        public static string GetSignatureFilename(Template template, int defaultUiLanguage)
        {
            var filename = template.GetName(defaultUiLanguage);

            filename = string.Join(string.Empty, filename.Split(Path.GetInvalidFileNameChars()));

            // A name made up only of invalid characters or whitespace is rejected, so callers
            // never receive an empty file name.
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new InvalidOperationException($"Signature must have a name (at least in the defaultLanguage) for template {template.Id}.");
            }

            return filename;
        }

    }
}
