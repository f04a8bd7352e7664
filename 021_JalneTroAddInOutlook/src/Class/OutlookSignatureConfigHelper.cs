/*
 * Reads signature configuration in two ways. It maps each mail domain to the names of signature
 * files allowed for a given organization unit and language, and it finds a named XML part inside a
 * signature's folder. The mapping keeps file order, except that default files are moved to the
 * front of each domain's list, and the result is logged before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Core.Classes;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Outlook.Class
{
    public static class OutlookSignatureConfigHelper
    {
        /// <summary>
        /// Retrieves the signature names from the file configured signatures configuration file.
        /// </summary>
        /// <param name="configFile">The config file.</param>
        /// <param name="organizationUnitId">The organization unit identifier.</param>
        /// <param name="lcid">The LCID.</param>
        /// <returns></returns>
        public static Dictionary<string, List<string>> GetConfiguredSignatureNameMappingFor(
            OutlookSignatureConfiguredSignatures configFile, Guid? organizationUnitId, int lcid)
        {
            var result = new Dictionary<string, List<string>>();
            if (configFile != null)
            {
                var orgId = organizationUnitId;
                var languageId = lcid.ToString(CultureInfo.InvariantCulture);
                foreach (var file in configFile.ConfiguredSignatureFiles)
                {
                    // Files lacking domains, languages or organization units are skipped. So are
                    // files whose units lack the requested id or whose semicolon-separated
                    // languages lack the LCID as an invariant-culture string, e.g. 1031.
                    if (string.IsNullOrEmpty(file.Domains) ||
                        string.IsNullOrEmpty(file.Languages) ||
                        !file.OrganizationUnits.Any())
                        continue;

                    // orgunit not supported?
                    if (file.OrganizationUnits.All(x => x.Id != orgId))
                        continue;

                    // language not supported?
                    if (file.Languages.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries)
                        .All(l => l != languageId))
                        continue;

                    // iterate all supported domains - store by domainname
                    foreach (var domain in file.Domains.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // A file listing several domains is added to each of them; with two
                        // default files for one domain the later one ends up first, since each is
                        // inserted at index 0.
                        if (!result.ContainsKey(domain)) result[domain] = new List<string>();
                        if (file.IsDefault)
                            result[domain].Insert(0, file.Name);
                        else
                            result[domain].Add(file.Name);
                    }
                }
            }

            // Each domain is logged as its name, a dash and its signature names joined by '¦',
            // e.g. 'a.com-Std¦Alt'.
            Trace.TraceInformation("GetDomainSignatureNameMapping for Org: {0}, Lcid: {1}, Signatures: {2}",
                organizationUnitId, lcid,
                string.Join(";",
                    result.ToList().Select(x => x.Key + "-" + string.Join("¦", x.Value)))
            );
            return result;
        }

        /// <summary>
        /// Returns the first XML file in the signature's part folder whose root element's local
        /// name equals partName. It returns null when the name or folder is empty or nothing
        /// matches. Files that fail to load are logged and skipped, and file order is whatever
        /// Directory.EnumerateFiles yields.
        /// </summary>
        public static XDocument GetDocumentPartFromSignature(string signatureName, string partName)
        {
            // The folder is resolved and logged before the name check, so it is looked up even for
            // a blank name.
            string signaturePartFolder = OutlookSignatureConfigHandler.GetSignaturePartFolder(signatureName);
            Trace.TraceInformation(
                "GetDocumentPartFromSignature invoked for Signature '{0}' & Part '{1}' - Search Folder is '{2}' ",
                signatureName, partName, signaturePartFolder);
            if (string.IsNullOrWhiteSpace(signatureName))
            {
                Trace.TraceError("SignatureName is missing in Outlook - maybe restart Outlook or check Signature-Options?");
                return null;
            }

            if (string.IsNullOrEmpty(signaturePartFolder)) return null;

            foreach (var xmlFileName in Directory.EnumerateFiles(signaturePartFolder, "*.xml"))
            {
                try
                {
                    var doc = XDocumentHelper.Load(xmlFileName);
                    if (doc.Root != null && doc.Root.Name.LocalName == partName)
                        return doc;
                }
                catch (Exception e)
                {
                    Trace.TraceError("GetCXmlPartFromSignature: {0}", e.ToMessageStack());
                }
            }

            Trace.TraceWarning("Part '{0}' not found for Signature '{1}'.", partName, signatureName);
            return null;
        }

    }
}
