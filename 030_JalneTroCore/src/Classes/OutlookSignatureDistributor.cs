/*
 * Builds Outlook signatures through OutlookSignatureFactory, renames each built package to its
 * signature file name and extracts it into the Outlook signature folder. The batch method records
 * each built signature in the config file from OutlookSignatureConfigHandler. Only after that file
 * is saved does it remove obsolete signatures and set the registry defaults. The single-signature
 * methods look up a template from the config's default entries, or write an empty signature. On a
 * reset they extract under the current default signature's file name so its files are overwritten.
 */
using MorseCode.ITask;
using Newtonsoft.Json.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Scripting;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// Holds no state of its own; every method loads the config file again when it starts.
    /// </summary>
    public static class OutlookSignatureDistributor
    {


        /// <summary>
        /// Builds the given signatures, extracts them into the Outlook signature folder and records them in the config file.
        /// 
        /// The signatures relevant for the default mail profile are built first.
        /// After the config file has been saved, obsolete signatures are removed and the default signatures are set.
        /// 
        /// </summary>
        
        public static void BuildAndPublishTheseSignatures(IRepositoryProxy proxy, int lcid, IList<JalneTroService.Template> sigs)
        {
          

            Trace.TraceInformation("SignaturePublishing invoked for '{0}' signatures.", sigs.Count);

            // A MinValue sync time means no synchronization has succeeded yet; the run stops
            // before the config file is loaded, so nothing is built, extracted or removed.
            if (proxy.LastSucceededSyncTime == DateTime.MinValue)
            {
                Trace.TraceWarning("SignaturePublishing canceled - cache is not ready. LastSucceededSyncTime is null.");
                return;
            }

            var configFile = OutlookSignatureConfigHandler.LoadConfigFile();
            // The default mail profile supplies both the profile each signature is built for and
            // the organization unit used to find the default signatures.
            var defaultProfile = proxy.GetDefaultMailProfile();

            Trace.TraceInformation("SignaturePublishing - Build will start for Lcid '{0}' and Profile named '{1}'", lcid, defaultProfile.Title);

            // create a "special order" to make sure the default is build in the first place
            // I start with the default
            var orgIdOfDefaultProfile = defaultProfile.OrganizationUnitId ?? Guid.Empty;


            Trace.TraceInformation("Try to calculate default signature for prioritization.");
            // Reads the new-mail and reply defaults for this organization unit and language from
            // the config as it was before this run; a null result leaves the priority list empty
            // and skips the log line below.
            var affectedDefaultSignatureInitIds = OutlookSignatureConfigHandler.CalculateDefaultSignatures(orgIdOfDefaultProfile, lcid, configFile);

            var prioritySignatures = new List<Guid>(); // this is a list of TemplateIds (non internal ids)
            if (affectedDefaultSignatureInitIds != null)
            {
                // i don't need to differ reply an newmail, its just about "important signatures"
                foreach (var entry in affectedDefaultSignatureInitIds)
                {
                    // Guid.Empty marks a missing default and is never added; the Any checks stop
                    // an id that is the default for both new and reply mail from appearing twice.
                    if (!prioritySignatures.Any(x => x == entry.NewMailSignatureId) && entry.NewMailSignatureId != Guid.Empty) prioritySignatures.Add(entry.NewMailSignatureId);
                    if (!prioritySignatures.Any(x => x == entry.ReplyMailSignatureId) && entry.ReplyMailSignatureId != Guid.Empty) prioritySignatures.Add(entry.ReplyMailSignatureId);
                }

                var sb = new StringBuilder();

                sb.AppendLine("High-Priority signatures are: ");

                if (prioritySignatures.Any())
                {
                    foreach (var si in prioritySignatures)
                    {
                        sb.Append($"{si}; ");
                    }
                }
                else
                {
                    sb.Append("No high prio signatures were found.");
                }
                Trace.TraceInformation(sb.ToString());
            }

            // IndexOf is -1 for non-priority templates, so sorting descending puts priority
            // templates first, in reverse of their list order, and keeps the rest in their
            // original order because OrderByDescending is stable. Example: priorities [A, B] and
            // sigs [C, A, B] give indexes -1, 0, 1 and the build order B, A, C.
            var orderedSigList = sigs.ToList().OrderByDescending(d => prioritySignatures.IndexOf(d.Id)).ToList();

            // collect all files created (and set the configFile entry
            var createdFilesOfPublishedSignatures = new List<string>();
            

            // Each signature has its own try block, so a failure is logged and the loop goes on
            // with the next one; a failure before AddOrUpdateConfiguredSignatures leaves that
            // template without a config entry from this run.
            foreach (var sig in orderedSigList)
            {
                
                try
                {
                    // Read on every pass, so each build uses the preferred campaign currently in
                    // the settings.
                    var campaignId = JalneTroSettingsProvider<JalneTroSettings>.Settings.PreferredEmailCampaignId;
                    Trace.TraceInformation("SignaturePublishing - Start Building for Template '{0}' ", sig.Id);

                    // Built for the default profile with campaigns not suppressed.
                    var result = OutlookSignatureFactory.Build(proxy, sig,
                            new JalneTro.Shared.DocumentFunction.Profile(defaultProfile.Id), lcid,
                            campaignId, false,CreationMode.Specific);

                    // Build returns null when the template has no stored document data; such a
                    // template is skipped without a config entry or extracted files.
                    if (result == null) continue;
                    
                    Trace.TraceInformation("SignaturePublishing - Built Signature '{0}' - try to add it to the Config file, which currently holds '{1}' entries.", sig.Id, configFile.ConfiguredSignatureFiles.Count);

                    //add or update config entry

                    OutlookSignatureConfigHandler.AddOrUpdateConfiguredSignatures(configFile, sig.Id, result.Name,
                        result.OrganizationUnitPermissions, result.SupportedLanguages, result.Configuration, out string untouchedFilename);

                    // rename inner xml
                    Trace.TraceInformation("SignaturePublishing - set inner zip to name to :'{0}'.", result.Name);
                    // The package is renamed to result.Name, the same name just recorded in the
                    // config entry, before it is extracted.
                    result.Content = OutlookSignatureUtility.Rename(result.Name, result.Content);

                    Trace.TraceInformation("SignaturePublishing - Start extracting for Signature '{0}' (Name '{1}').", sig.TemplateId, result.Name);

                    // The name is recorded before extraction, so a signature whose extraction
                    // throws is still in the list of files the cleanup preserves.
                    createdFilesOfPublishedSignatures.Add(result.Name); 
                    OutlookSignatureUtility.ExtractTo(OutlookSignatureConstants.OutlookSignaturePath, result.Content);
                }
                catch (Exception e)
                {
                    Trace.TraceError("Couldn't build or publish Signature with Id '{0}'. Error: {1} \r\n {2}", sig.TemplateId, e.ToMessageStack(), e.ToFullStackTrace());
                }
            }

            Trace.TraceInformation("SignaturePublishing - finished.");


            // update config file, if we succeeded in saving
            if (OutlookSignatureConfigHandler.TryToSaveConfigFile(configFile))
            {
                // Reached only when the config file was saved; if saving fails, no old signature
                // is removed and no default is set, and only the newly extracted files have
                // changed.
                Trace.TraceInformation("SignaturePublishing - published and config file saved. Next step: Cleanup old entries.");

                // remove obsolete signatures
                var cleaner = new OutlookSignatureRegistryAndFolderHandler(new RegistryHelper());
                // Every template id passed in is preserved, including those that failed to build,
                // together with the file names created in this run; the cleaner decides what
                // counts as obsolete.
                cleaner.RemoveObsoleteSignaturesButPreserveFollowing(sigs.Select(x => x.Id).ToList(), createdFilesOfPublishedSignatures);

                Trace.TraceInformation("SignaturePublishing - Cleanup done, set registry settings for orgIdOfDefaultProfile: {0}, lcid: {1}", orgIdOfDefaultProfile, lcid);

                // Defaults are set from the saved config for the default profile's organization
                // unit and the given language.
                cleaner.SetDefaultSignature(orgIdOfDefaultProfile, lcid, configFile);
            }
        }

        /// <summary>
        /// Creates a signature for a specific variation, with a given HTML Extract path
        /// </summary>
      
        public static OutlookSignatureBuildAndDeployResult BuildAndPublishFor(IRepositoryProxy repositoryProxy, int lcid, JalneTro.Shared.DocumentFunction.Profile profile, string domain, bool forNewMail, Guid preferredEmailCampaignId, bool suppressCampaign, bool overwriteDefaultSignatureFiles = false)
        {

            #region logging comments
            System.Diagnostics.Trace.TraceInformation(string.Format("Try to build signature for Lcid:'{0}' Org:'{1}' Domains:'{2}' NewMail:{3}, suppressCampaign:{4}, preferredCampaign: {5}, overwriteDefaultSignatureFiles: {6}", lcid, profile.OrganizationId, domain, forNewMail, suppressCampaign, preferredEmailCampaignId, overwriteDefaultSignatureFiles));
            #endregion

            // Unlike the batch method, this one only reads the config file; it neither adds an
            // entry nor saves it.
            var configFile = OutlookSignatureConfigHandler.LoadConfigFile();

            // logic to support the "reset" function - to not change the filename on reset
            string forcedFilename = null;
            // For a reset, the files are written under the current default signature's file name,
            // so the existing signature files are overwritten rather than a second set appearing
            // under the template's own name.
            if (overwriteDefaultSignatureFiles)
            {
                forcedFilename = GetFileNameOfDefaultMailProfileSignature(repositoryProxy, configFile);
            }

            // The template comes from the config's default-signature entries for this language,
            // organization unit, domain and mail kind (new mail or reply).
            var templateId = OutlookSignatureConfigHandler.GetTemplateIdFromDefaultSignature(configFile, lcid, profile.OrganizationId, domain, forNewMail);

            // we cannot use GetTemplates, because of resolved custom content and possibly other not serializable content (like template content which decides to reuse)
            var template = repositoryProxy.GetTemplate(TemplateIds.Internal(templateId), CreationMode.Specific);

            // Covers a template id the repository cannot resolve; the caller gets null and nothing
            // is extracted.
            if (template == null)
            {
                Trace.TraceWarning("BuildAndDeployFor: can't find a mail signature with id {0}", templateId);
                return null;
            }
            
            Trace.TraceInformation(string.Format("Build Signature for TId:'{0}'.", template.Id)); 

            // Exceptions thrown by the factory reach the caller, since this method has no try
            // block; a null result means the template has no stored document data.
            var result = OutlookSignatureFactory.Build(repositoryProxy, template, profile, lcid, preferredEmailCampaignId, suppressCampaign, CreationMode.Specific);

            if (result == null) return null;

            // Example: on a reset with forcedFilename "Default" and result.Name "Sales", the
            // package is renamed and extracted as "Default"; without a reset it is "Sales".
            var resultedZipFilename = forcedFilename ?? result.Name;
            
            result.Content = OutlookSignatureUtility.Rename(resultedZipFilename, result.Content);

            Trace.TraceInformation(string.Format("Signature change - extract result for TemplateId '{0}' (named '{1}')", templateId, forcedFilename));

            OutlookSignatureUtility.ExtractTo(OutlookSignatureConstants.OutlookSignaturePath, result.Content);

            // The returned Name stays the template's own file name even when a forced name was
            // used for extraction.
            return result;
        }

        /// <summary>
        /// Writes an empty signature under the current default new-mail signature's file name,
        /// blanking that signature's content without touching the config file.
        /// </summary>
        public static OutlookSignatureBuildAndDeployResult BuildAndPublishEmptySignatureOntoDefaultNewMailSignature(IRepositoryProxy repositoryProxy)
        {
            #region logging comments
            System.Diagnostics.Trace.TraceInformation("Try to build empty signature and overwriting the current default new-mail signature files");
            #endregion

            // NOTE: we DO NOT consider multiple signatures at all
            var configFile = OutlookSignatureConfigHandler.LoadConfigFile();

            string resultedZipFilename = GetFileNameOfDefaultMailProfileSignature(repositoryProxy, configFile);

            var result = OutlookSignatureFactory.BuildEmptySignature();

            result.Content = OutlookSignatureUtility.Rename(resultedZipFilename, result.Content);

            Trace.TraceInformation("Signature change - extract result for empty signature (named '" + resultedZipFilename + "')");

            OutlookSignatureUtility.ExtractTo(OutlookSignatureConstants.OutlookSignaturePath, result.Content);
            return result;
        }

        /// <summary>
        /// Returns the filename of the expected "default signature". Concept has been changed due new-mail situations. This is the "current default mail-profile signature" then. It takes the current email language of the user settings into account for lcid selection.
        /// </summary>
       
        private static string GetFileNameOfDefaultMailProfileSignature(IRepositoryProxy repositoryProxy, OutlookSignatureConfiguredSignatures configFile)
        {
            // A profile without an organization unit falls back to Guid.Empty for the default
            // lookup.
            var orgIdOfFolderProfile = repositoryProxy.GetDefaultMailProfile().OrganizationUnitId ?? Guid.Empty;
            var lcidOfCurrentUser = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentEmailLanguageId;

            // Domain "*" and forNewMail true select the default new-mail entry, using the user's
            // current email language rather than a language passed in.
            var templateId = OutlookSignatureConfigHandler.GetTemplateIdFromDefaultSignature(
                    configFile,
                    lcidOfCurrentUser,
                orgIdOfFolderProfile, "*", true);

          var sigTemplate  = repositoryProxy.GetTemplate(TemplateIds.Internal(templateId), CreationMode.Specific);

            // The name is taken in the default UI language, the same language Build uses, so it
            // matches the file name Build produced for this template.
            return OutlookSignatureFactory.GetSignatureFilename(sigTemplate, repositoryProxy.GetDefaultUiLanguage().LCID);
        }
    }

    /// <summary>
    /// Carries one built signature: Content is the package that callers rename and extract, Name
    /// doubles as its file name, and the remaining members feed the config entry.
    /// </summary>
    public class OutlookSignatureBuildAndDeployResult
    {
        public byte[] Content { get; set; }
        public string Configuration { get; set; }
        /// <summary>
        /// One entry for each organization unit that can see the template.
        /// </summary>
        public List<OutlookSignatureConfiguredSignaturesOrganizationUnit> OrganizationUnitPermissions { get; set; }
        /// <summary>
        /// Invariant-culture LCIDs joined with semicolons, for example "1031;1033".
        /// </summary>
        public string SupportedLanguages { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Settable only within this assembly.
        /// </summary>
        public Guid InternalTemplateId { get; internal set; }
    }
}
