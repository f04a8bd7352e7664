using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// Keeps the signature folder and Outlook's default-signature registry values in step with the
    /// signatures listed in Signature.xml.
    /// </summary>
    public class OutlookSignatureRegistryAndFolderHandler
    {
        /// <summary>
        /// Registry key of Outlook's mail accounts below a mail profile.
        /// </summary>
        private const string AccountsKey = "9375CFF0413111d3B88A00104B2A6676";

        /// <summary>
        /// Class id of Exchange accounts; the account list "EXC" of a signature means these.
        /// </summary>
        private const string ExchangeAccountClsid = "{ED475414-B0D6-11D2-8C3B-00104B2A6676}";

        private static readonly string[] s_officeVersions = { "16.0", "15.0", "14.0" };

        private readonly IRegistryHelper _registryHelper;

        public OutlookSignatureRegistryAndFolderHandler(IRegistryHelper registryHelper)
        {
            _registryHelper = registryHelper;
        }

        /// <summary>
        /// Removes the files and config entries of signatures that are no longer distributed: every
        /// entry whose id is not in <paramref name="signatureIds"/>. Files named in
        /// <paramref name="preservedNames"/> stay even then, because a current signature wrote them.
        /// </summary>
        public void RemoveObsoleteSignaturesButPreserveFollowing(List<Guid> signatureIds, List<string> preservedNames)
        {
            var config = OutlookSignatureConfigHandler.LoadConfigFile();
            var obsolete = config.ConfiguredSignatureFiles.Where(x => !signatureIds.Contains(x.Id)).ToList();
            if (!obsolete.Any())
            {
                return;
            }

            foreach (var entry in obsolete)
            {
                if (!preservedNames.Contains(entry.Name, StringComparer.OrdinalIgnoreCase))
                {
                    DeleteSignatureFiles(entry.Name);
                }
                config.ConfiguredSignatureFiles.Remove(entry);
            }

            OutlookSignatureConfigHandler.TryToSaveConfigFile(config);
        }

        /// <summary>
        /// Sets the default new-mail and reply signature of the matching Outlook accounts from the
        /// entries of <paramref name="config"/> that are defaults for the organization unit and language.
        /// </summary>
        public void SetDefaultSignature(Guid organizationUnitId, int lcid, OutlookSignatureConfiguredSignatures config)
        {
            var defaults = OutlookSignatureConfigHandler.CalculateDefaultSignatures(organizationUnitId, lcid, config);
            foreach (var accountKeyPath in GetAccountKeyPaths())
            {
                using (var accountKey = _registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, accountKeyPath, true))
                {
                    if (accountKey == null)
                    {
                        continue;
                    }

                    var accountName = _registryHelper.ReadStringFromRegistry(accountKey, "Account Name");
                    var isExchange = string.Equals(_registryHelper.ReadStringFromRegistry(accountKey, "clsid"), ExchangeAccountClsid, StringComparison.OrdinalIgnoreCase);
                    foreach (var signature in defaults.Where(d => IsAccountMatch(d.Account, accountName, isExchange)))
                    {
                        SetSignatureName(accountKey, "New Signature", signature.NewMailSignatureId, config);
                        SetSignatureName(accountKey, "Reply-Forward Signature", signature.ReplyMailSignatureId, config);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every signature JalneTro distributed, and Signature.xml itself.
        /// </summary>
        public void CleanSignatureFolder()
        {
            foreach (var entry in OutlookSignatureConfigHandler.LoadConfigFile().ConfiguredSignatureFiles)
            {
                DeleteSignatureFiles(entry.Name);
            }

            try
            {
                if (OutlookSignatureConfigHandler.DoesConfigFileExists())
                {
                    File.Delete(OutlookSignatureConfigHandler.SignatureConfigFilePath);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("CleanSignatureFolder: cannot delete the config file: {0}", e.ToMessageStack());
            }
        }

        private static bool IsAccountMatch(string configuredAccount, string accountName, bool isExchange)
        {
            return configuredAccount == "*"
                   || (configuredAccount == "EXC" && isExchange)
                   || string.Equals(configuredAccount, accountName, StringComparison.OrdinalIgnoreCase);
        }

        private static void SetSignatureName(IRegistryKey accountKey, string valueName, Guid signatureId, OutlookSignatureConfiguredSignatures config)
        {
            var entry = signatureId == Guid.Empty ? null : config.ConfiguredSignatureFiles.FirstOrDefault(x => x.Id == signatureId);
            if (entry != null)
            {
                accountKey.SetValue(valueName, entry.Name, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Paths below HKEY_CURRENT_USER of all mail accounts of all Outlook profiles.
        /// </summary>
        private static IEnumerable<string> GetAccountKeyPaths()
        {
            var result = new List<string>();
            foreach (var version in s_officeVersions)
            {
                var profilesPath = $@"Software\Microsoft\Office\{version}\Outlook\Profiles";
                using (var profiles = Registry.CurrentUser.OpenSubKey(profilesPath))
                {
                    if (profiles == null)
                    {
                        continue;
                    }

                    foreach (var profile in profiles.GetSubKeyNames())
                    {
                        var accountsPath = $@"{profilesPath}\{profile}\{AccountsKey}";
                        using (var accounts = Registry.CurrentUser.OpenSubKey(accountsPath))
                        {
                            if (accounts != null)
                            {
                                result.AddRange(accounts.GetSubKeyNames().Select(a => $@"{accountsPath}\{a}"));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes name.htm/.rtf/.txt/.config, the name_files folder and the name-Parts folder.
        /// </summary>
        private static void DeleteSignatureFiles(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            var folder = OutlookSignatureConstants.OutlookSignaturePath;
            try
            {
                foreach (var extension in new[] { ".htm", ".rtf", ".txt", ".config" })
                {
                    var file = Path.Combine(folder, name + extension);
                    if (File.Exists(file))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }

                foreach (var directory in new[] { Path.Combine(folder, name + "_files"), OutlookSignatureConfigHandler.GetSignaturePartFolder(name) })
                {
                    if (Directory.Exists(directory))
                    {
                        Directory.Delete(directory, true);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Cannot remove signature '{0}': {1}", name, e.ToMessageStack());
            }
        }
    }
}
