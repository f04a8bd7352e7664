/*
 * Reads, changes and writes the XML file that lists the configured Outlook signatures, and derives
 * default signature choices from it. LoadConfigFile deserializes Signature.xml into
 * OutlookSignatureConfiguredSignatures and falls back to an empty object.
 * AddOrUpdateConfiguredSignatures changes that object in memory, and TryToSaveConfigFile writes it
 * back through a temporary file. GetTemplateIdFromDefaultSignature and CalculateDefaultSignatures
 * only read the loaded object and filter its entries by organization unit, language id and, in the
 * first case, domain. The class is static, and its members share only the file locations built
 * from OutlookSignatureConstants.OutlookSignaturePath.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

using JalneTro.Shared.Helper;

#endregion

namespace JalneTro.Core.Classes
{
    public static class OutlookSignatureConfigHandler
    {
        /// <summary>
        /// Returns the deserialized file, or a new empty object when the file is absent or cannot
        /// be read. If the document loads but does not deserialize with the default root, a second
        /// serializer that expects a 'signature' root is tried on the same document, and an
        /// exception from that attempt leaves this method.
        /// </summary>
        public static OutlookSignatureConfiguredSignatures LoadConfigFile()
        {
            XDocument xDoc = null;
            try
            {
                if (DoesConfigFileExists())
                {
                    xDoc = XDocumentHelper.Load(SignatureConfigFilePath);

                    var serializer = new XmlSerializer(typeof(OutlookSignatureConfiguredSignatures));
                    return (OutlookSignatureConfiguredSignatures) serializer.Deserialize(xDoc.CreateReader());
                }
            }
            catch (Exception x)
            {
                // xDoc is set only after XDocumentHelper.Load has returned, so this branch handles
                // a failed deserialization, not a failed read.
                if (xDoc != null)
                {
                    var serializer = new XmlSerializer(typeof(OutlookSignatureConfiguredSignatures), new XmlRootAttribute("signature"));
                    return (OutlookSignatureConfiguredSignatures)serializer.Deserialize(xDoc.CreateReader());
                }
                
                // This point is reached only when the document was never loaded. The raw file
                // text, or a placeholder if it cannot be read, is gathered only so that it appears
                // in the trace below.
                var fileContent = string.Empty;
                try
                {
                    if (File.Exists(SignatureConfigFilePath))
                    {
                        fileContent = File.ReadAllText(SignatureConfigFilePath);
                    }
                }
                catch (Exception)
                {
                    fileContent = "Couldn't read the file.";
                }
                
                Trace.TraceError("OutlookSignatureJalneTroConfigHandler:Cannot read xml file - return empty outlook signature object:\n{0} \nXML FileContent was\n {1}", x.ToMessageStack(), fileContent);
            }

            // return am empty config file
            return new OutlookSignatureConfiguredSignatures();
        }

        /// <summary>
        /// Recomputed on every access from the signature folder.
        /// </summary>
        public static string SignatureConfigFilePath => Path.Combine(OutlookSignatureConstants.OutlookSignaturePath, "Signature.xml");

        public static bool DoesConfigFileExists()
        {
            return File.Exists(SignatureConfigFilePath);
        }

        /// <summary>
        /// Example: 'Standard' gives 'Standard-Parts', and GetSignaturePartFolder places that name
        /// under the signature folder.
        /// </summary>
        public static string GetSignaturePartFolderName(string signatureName)
        {
            return signatureName + PartFolderExtension;
        }

        public static string PartFolderExtension => "-Parts";

        public static string GetSignaturePartFolder(string signatureName)
        {
            return Path.Combine(OutlookSignatureConstants.OutlookSignaturePath, GetSignaturePartFolderName(signatureName));
        }

        /// <summary>
        /// Returns the Id of the best matching entry for a new mail or a reply, or Guid.Empty when
        /// nothing matches. An entry matches when one of its organization units has organizationId,
        /// its Languages contain lcid as invariant text, and one of its Domains equals one of the
        /// given domains exactly. Example: lcid 1031 and domains 'a.com;b.com' match Languages
        /// '1033;1031' with Domains 'b.com'. A literal '*' matches only a '*' in domains.
        /// </summary>
        public static Guid GetTemplateIdFromDefaultSignature(OutlookSignatureConfiguredSignatures configFile, int lcid,
                                                       Guid organizationId, string domains, bool forNewMail)
        {
            // Config Values for Default Signature:
            //  * Shared Mailbox: Domains
            // * Email Language: lcid'
            // * Email Address: organization
            var sdomains = domains.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            var slcid = lcid.ToString(CultureInfo.InvariantCulture);
            var sorganizationId = organizationId;
            // !All(l != slcid) is true when any language equals slcid, and false when Languages
            // splits into no items.
            var possibleValues = configFile.ConfiguredSignatureFiles.Where(
                x => x.OrganizationUnits.Any(o => o.Id == sorganizationId) &&
                     !x.Languages.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).All(l => l != slcid) 
                     && x.Domains.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                         .Any(o => sdomains.Any(i => i == o))).ToList();

            var foundValue = Guid.Empty;
            // OrderBy is stable, so flagged entries come first in file order. When none is
            // flagged, the first matching unflagged entry is still returned.
            if (forNewMail)
            {
                // Take first, that is default and has higher priority
                var result = possibleValues.OrderBy(x => x.IsDefault ? 0 : 1).FirstOrDefault();
                if (result != null)
                {
                    foundValue = result.Id;
                }
            }
            else
            {
                // Take first, that is default reply and has higher priority
                var result = possibleValues.OrderBy(x => x.IsDefaultReply ? 0 : 1).FirstOrDefault();
                if (result != null)
                {
                    foundValue = result.Id;
                }
            }

            return foundValue;
        }

        /// <summary>
        /// Builds one result per account for each entry that is the default or default-reply
        /// signature for the current language. When orgIdOfDefaultMailProfile is not Guid.Empty,
        /// the entry must also list that organization unit; an empty id skips that check.
        /// configuredSignatures is used when it is passed, otherwise the file is loaded.
        /// </summary>
        public static List<OutlookSignatureCalculatedDefaultSignatures> CalculateDefaultSignatures(Guid orgIdOfDefaultMailProfile, int currentEmailLanguage,
            OutlookSignatureConfiguredSignatures configuredSignatures = null)
        {
            // Get configured signatures
            var configFile = configuredSignatures ?? LoadConfigFile();

            // Get languages
            var slcid = currentEmailLanguage.ToString(CultureInfo.InvariantCulture);
            
            // Filter for all default signatures
            var defaultSignatures = configFile.ConfiguredSignatureFiles.Where(t => !string.IsNullOrEmpty(t.Languages) && !t.Languages.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).All(l => l != slcid));
            // Both Where filters are deferred and run only while the foreach below enumerates
            // them.
            defaultSignatures = defaultSignatures.Where(t =>
                    {
                        // Is not our organization => skip
                        if (orgIdOfDefaultMailProfile != Guid.Empty)
                        {
                            if (!t.OrganizationUnits
                                .Any(o => o.Id == orgIdOfDefaultMailProfile))
                              {
                                return false;
                              }
                        }

                        // Check, which default is set
                        return t.IsDefault || t.IsDefaultReply;
                    });
            var calculateDefaultSignatures = new List<OutlookSignatureCalculatedDefaultSignatures>();
            foreach (var configuredDefaultSignature in defaultSignatures)
            {
                // An entry without a Name or without Accounts produces no result, even when it is
                // flagged as a default.
                if (string.IsNullOrEmpty(configuredDefaultSignature.Name))
                {
                    // dont know which format we want to receive, skip
                    continue;
                }
               
                if (string.IsNullOrEmpty(configuredDefaultSignature.Accounts))
                {
                    // nothing useful
                    continue;
                }
                
                // Split by account seperator
                foreach (var account in configuredDefaultSignature.Accounts.Split(';'))
                {
                    // Accounts is split without removing empty items, so 'EXC;POP' gives two
                    // results and 'EXC;' gives 'EXC' plus one result with an empty Account. An
                    // entry flagged both ways puts the same Id into both fields; the field for a
                    // flag that is not set keeps the new object's default.
                    var calculatedDefaultSignature = new OutlookSignatureCalculatedDefaultSignatures();
                    calculatedDefaultSignature.Account = account;
                    if (configuredDefaultSignature.IsDefault)
                    {
                        calculatedDefaultSignature.NewMailSignatureId = configuredDefaultSignature.Id;
                    }
                    if (configuredDefaultSignature.IsDefaultReply)
                    {
                        calculatedDefaultSignature.ReplyMailSignatureId = configuredDefaultSignature.Id;
                    }
                    calculateDefaultSignatures.Add(calculatedDefaultSignature);
                }
            }


            return calculateDefaultSignatures;
        }

        /// <summary>
        /// Adds the signature to the configuration
        /// </summary>
        public static OutlookSignatureConfiguredSignatures AddOrUpdateConfiguredSignatures(OutlookSignatureConfiguredSignatures configuredSignatures, Guid templateId,
                string name, List<OutlookSignatureConfiguredSignaturesOrganizationUnit> organizationUnits, string supportedLanguages, string docFunctionConfig, out string deleteRenamedSignature)
        {
            // Try to find existing entry
            var entry = configuredSignatures.ConfiguredSignatureFiles.FirstOrDefault(x => x.Id == templateId);

            // These defaults apply when docFunctionConfig is empty or lacks an element: domains
            // '*', accounts 'EXC', not a default for new mails or replies, and disclaimer and
            // campaign on. An existing entry is overwritten with them as well, so a value missing
            // from docFunctionConfig resets that field and does not keep the stored one.
            var domains = "*";
            var accounts = "EXC";
            var isDefault = false;
            var isDefaultReply = false;
            var hasDisclaimer = true;
            var hasCampaign = true;
            // XDocument.Parse throws on text that is not well-formed XML, and nothing here catches
            // that. '//Domains' and '//Accounts' take the first element of that name at any depth,
            // and Value joins all of its text.
            if (!string.IsNullOrEmpty(docFunctionConfig))
            {
                // Read domain from config, if exists
                var document = XDocument.Parse(docFunctionConfig);
                var domainElement = document.XPathSelectElement("//Domains");
                if (domainElement != null)
                {
                    domains = domainElement.Value;
                }

                var accountElement = document.XPathSelectElement("//Accounts");
                if (accountElement != null)
                {
                    accounts = accountElement.Value;
                }

                // Each flag lookup receives the current default value as its second argument.
                isDefault = document.GetBoolFromElement("IsDefault", isDefault);
                isDefaultReply = document.GetBoolFromElement("IsDefaultReply", isDefaultReply);
                hasDisclaimer = document.GetBoolFromElement("HasDisclaimer", hasDisclaimer);
                hasCampaign = document.GetBoolFromElement("HasCampaign", hasCampaign);
            }

            // deleteRenamedSignature is set to an empty string on every path through this method.
            deleteRenamedSignature = string.Empty;
            // Entries are matched by templateId only. The list passed in is changed in place, and
            // the same instance is returned.
            if (entry == null)
            {
                // Add
               entry = new OutlookSignatureConfiguredSignaturesFileEntry
               {
                   Id = templateId,
                   Name = name,
                   Domains = domains,
                   OrganizationUnits = organizationUnits,
                   Languages = supportedLanguages,
                   Accounts = accounts,
                   HasCampaign = hasCampaign,
                   HasDisclaimer = hasDisclaimer,
                   IsDefault = isDefault,
                   IsDefaultReply = isDefaultReply
               };

                configuredSignatures.ConfiguredSignatureFiles.Add(entry);
            }
            else
            {
                entry.Name = name;
                entry.Domains = domains;
                entry.OrganizationUnits = organizationUnits;
                entry.Languages = supportedLanguages;
                entry.Accounts = accounts;
                entry.HasCampaign = hasCampaign;
                entry.HasDisclaimer = hasDisclaimer;
                entry.IsDefault = isDefault;
                entry.IsDefaultReply = isDefaultReply;
            }
            return configuredSignatures;
        }


        /// <summary>
        /// Order: write a temp file, remove the old file, move the temp file into place. If the move
        /// fails, the previous content is written back. Creating the folder is not guarded and can throw.
        /// </summary>
        public static bool TryToSaveConfigFile(OutlookSignatureConfiguredSignatures file)
        {
            // Ensure path
            if (!Directory.Exists(OutlookSignatureConstants.OutlookSignaturePath))
            {
                // CreateDirectory also creates every missing parent folder on the path.
                Directory.CreateDirectory(OutlookSignatureConstants.OutlookSignaturePath);
            }

            byte[] previousContent = null;

            // Save to temp
            var tempFilePath = Path.GetTempFileName();
            try
            {
                // Path.GetTempFileName has already created an empty file, and this writer
                // overwrites it with indented UTF-8 XML.
                using (var writer = new XmlTextWriter(tempFilePath, Encoding.UTF8) { Formatting = Formatting.Indented })
                {

                    var serializer = new XmlSerializer(typeof(OutlookSignatureConfiguredSignatures));
                    serializer.Serialize(writer, file);
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.TraceError("Error saving xml file:\n{0}", x);
                return false;
            }

            if (DoesConfigFileExists())
            {
                try
                {
                    // Remove existing

                    File.SetAttributes(SignatureConfigFilePath, FileAttributes.Normal);
                    // The attributes are reset to Normal first so that a read-only file can still
                    // be deleted. The old bytes are kept in memory so that the failure path after
                    // the move can write them back.
                    previousContent = File.ReadAllBytes(SignatureConfigFilePath);
                    File.Delete(SignatureConfigFilePath);
                }
                catch (Exception x)
                {
                    Trace.TraceError(
                        "OutlookSignatureHandler: Cannot delete xml file '{0}':\n{1}",
                        SignatureConfigFilePath, x);
                    // When this fails, the new content exists only in the temp file and the config
                    // file may still be in place.
                    return false;
                }
            }

            // Move to destination
            try
            {
                RobustFileIO.MoveFile(tempFilePath, SignatureConfigFilePath, true);

            }
            catch(Exception x)
            {
                Trace.TraceError(
                    "OutlookSignatureHandler: Cannot move config file from '{0}' to '{1}':\n{2}",
                    tempFilePath, SignatureConfigFilePath, x);
                // previousContent is null when no config file existed before, so nothing is
                // restored and the destination stays absent.
                if (previousContent != null)
                {
                    try
                    {
                        File.WriteAllBytes(SignatureConfigFilePath, previousContent);
                    }
                    catch (Exception restoreException)
                    {
                        Trace.TraceError(
                            "OutlookSignatureHandler: Cannot restore config file '{0}':\n{1}",
                            SignatureConfigFilePath, restoreException);
                    }
                }
                return false;
            }
            return true;
        }

    }
}
