/*
 * Keeps a pair of Outlook signature names (new message and reply/forward) for one mail item and
 * writes them into Word's e-mail options. The names come either from the Outlook profile registry,
 * matched by the current account name, or from the signature settings Word already reports for the
 * item's inspector. Setting either property marks the handler as modified. Update then writes the
 * non-empty names through a Word editor taken from the context, the current item or a temporary
 * mail item, and clears the flag.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.AddIn.Outlook.Wrapper;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.Core.Classes;
using JalneTro.Shared.Helper;
using System.Diagnostics;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Outlook.Class
{
    internal class InternalOutlookSignatureHandler
    {
        private readonly MailItem currentMailItem;
        private readonly IMailItemContext context;
        private readonly IRegistryHelper _registryHelper;
        /// <summary>
        /// Name of the subkey under each profile that holds one child key per account with its
        /// signature values; the profile scan appends it to each profile path.
        /// </summary>
        public static string OutlookProfileSettingsRegistryKey = "9375CFF0413111d3B88A00104B2A6676";

        private string newMessageSignature;
        private string replyMessageSignature;
        private bool isModified;

        public InternalOutlookSignatureHandler(IMailItemContext context, IRegistryHelper registryHelper)
        {
            _registryHelper = registryHelper;
            this.currentMailItem = context.MailItem;
            this.context = context;

            // store registry settings
            TryLoadDefaultSignatureFromRegistry(true);
            // Update therefore does nothing after construction until a property is set or force is
            // passed.
            isModified = false;
        }

        /// <summary>
        /// Without a context, Update later takes the Word editor from this item's inspector; the
        /// fields start from Word's current signature settings rather than the registry.
        /// </summary>
        public InternalOutlookSignatureHandler(MailItem mailItem, IRegistryHelper registryHelper)
        {
            _registryHelper = registryHelper;
            this.currentMailItem = mailItem;
            this.SetSignatureDataFromMailItem();
        }

        /// <summary>
        /// Assigning either signature through its property sets isModified, even when the value is
        /// unchanged, so the next Update writes it.
        /// </summary>
        public string NewMessageSignature
        {
            get => this.newMessageSignature;
            set { this.newMessageSignature = value; this.isModified = true; }
        }

        public string ReplyMessageSignature
        {
            get => this.replyMessageSignature;
            set { this.replyMessageSignature = value; this.isModified = true; }
        }

        /// <summary>
        /// Returns the registry names as (new, reply); both are empty strings when no account
        /// matches. Only with setCurrentData and a match are the fields overwritten, and the
        /// modified flag is left as it is.
        /// </summary>
        public Tuple<string, string> TryLoadDefaultSignatureFromRegistry(bool setCurrentData = false)
        {
            var accountName = GetCurrentAccountName();
            var newSignature = string.Empty;
            var replySignature = string.Empty;
            if (this.GetDefaultSignaturesFromRegistry(accountName, ref newSignature, ref replySignature))
            {
                if (setCurrentData)
                {
                    this.newMessageSignature = newSignature;
                    this.replyMessageSignature = replySignature;
                }
            }

            return new Tuple<string, string>(newSignature, replySignature);
        }

        private void SetSignatureDataFromMailItem()
        {
            // Every link from the inspector's Word editor down to EmailSignature must be present;
            // otherwise the fields keep their previous values.
            if (this.currentMailItem.GetInspector.WordEditor is Document document &&
                document.Application != null &&
                document.Application.EmailOptions != null &&
                document.Application.EmailOptions.EmailSignature != null)
            {
                this.newMessageSignature = document.Application.EmailOptions.EmailSignature.NewMessageSignature;
                this.replyMessageSignature = document.Application.EmailOptions.EmailSignature.ReplyMessageSignature;
                this.isModified = false;
            }
        }

        /// <summary>
        /// The SMTP address comes from the session's current user, then the item's sending account,
        /// then its sender address, else empty. If an Outlook account has that address
        /// (case-insensitive), its display name is returned, otherwise the address itself.
        /// </summary>
        private string GetCurrentAccountName()
        {
            var session = this.currentMailItem.Application.Session;
            var accounts = session.Accounts;
            Recipient current = null;
            // A failure reading CurrentUser is only logged, leaving current null so the address
            // chain below moves on to the mail item.
            try
            {
                current = session.CurrentUser;
            }
            catch (Exception x)
            {
                Trace.TraceWarning("Session.CurrentUser failed @GetCurrentAccountName: " + x.ToMessageStack());
            }

            // get account by users email
            string smtpAddress = current?.GetSmtpAddress()
                                 ?? this.currentMailItem.SendUsingAccount?.SmtpAddress
                                 ?? this.currentMailItem.SenderEmailAddress ?? "";

            var account = accounts.FirstOrDefault(a => string.Equals(a.SmtpAddress, smtpAddress, StringComparison.CurrentCultureIgnoreCase));
            if (account == null)
                return smtpAddress;
            return account.DisplayName;
        }

        private bool GetDefaultSignaturesFromRegistry(string accountName, ref string newSignature, ref string replySignature)
        {
            var subkey = GetRegistryBasePathToProfilesRoot();
            var found = this.GetDefaultSignaturesFromRegistry(subkey, accountName, ref newSignature, ref replySignature);
            if (!found)
            {
                Trace.TraceError(
                    "SignatureNameHandler:GetDefaultSignaturesFromRegistry:can not retrieve default signature names from " +
                    accountName);
            }

            return found;
        }

        public static string GetRegistryBasePathToProfilesRoot()
        {
            // Before Office 2013 profiles live under the Windows Messaging Subsystem key, from
            // 2013 on under the versioned Office key; e.g. Version 16 gives
            // Software\Microsoft\Office\16.0\Outlook\Profiles\. The trailing backslash is needed
            // because profile names are appended directly.
            return !OfficeVersion.IsOffice2013OrHigher
                ? @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\"
                : string.Format(@"Software\Microsoft\Office\{0}.0\Outlook\Profiles\",
                    OfficeVersion.Version);
        }

        /// <summary>
        /// Scans every profile below the root under HKEY_CURRENT_USER and stops at the first one
        /// whose settings key yields a matching account. Each opened key is closed in a finally
        /// block, also on the early return; a missing root returns false.
        /// </summary>
        private bool GetDefaultSignaturesFromRegistry(string subkey, string accountName, ref string newSignature, ref string replySignature)
        {
            var profileKey = Registry.CurrentUser.OpenSubKey(subkey);
            if (profileKey == null)
            {
                return false;
            }
            
            try
            {
                foreach (var profile in profileKey.GetSubKeyNames())
                {
                    var settingsKey = Registry.CurrentUser.OpenSubKey(subkey + profile + "\\" + OutlookProfileSettingsRegistryKey);
                    if (settingsKey != null)
                    {
                        try
                        {
                            if (this.GetDefaultSignaturesFromRegistry(settingsKey, accountName, ref newSignature, ref replySignature))
                            {
                                return true;
                            }
                        }
                        finally
                        {
                            settingsKey.Close();
                        }
                    }
                }
            }
            finally
            {
                profileKey.Close();
            }

            return false;
        }

        /// <summary>
        /// Compares the trimmed, lower-cased account name with the lower-cased Account Name value
        /// of each child key and copies both signature values from the first match.
        /// </summary>
        private bool GetDefaultSignaturesFromRegistry(RegistryKey key, string accountName, ref string newSignature, ref string replySignature)
        {
            accountName = accountName.Trim().ToLower();

            // Strips the hive prefix from the key's full name so the helper can reopen the path
            // under the current-user hive; e.g. HKEY_CURRENT_USER\Software\X becomes Software\X.
            var descendant = key.Name.Remove(0, key.Name.IndexOf(@"\", StringComparison.Ordinal) + 1);

            var valueNames = key.GetSubKeyNames();
            foreach (var valueName in valueNames)
            {
                using (var entryKey = this._registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, descendant + "\\" + valueName))
                {
                    if (entryKey != null)
                    {
                        var name = this._registryHelper.ReadStringFromRegistry(entryKey, "Account Name").ToLower();
                        if (accountName != name) continue;
                        newSignature = this._registryHelper.ReadStringFromRegistry(entryKey, "New Signature");
                        replySignature = this._registryHelper.ReadStringFromRegistry(entryKey, "Reply-Forward Signature");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a new MailItem which will be deactivated later. This Method needs to be called when speed is neccessary
        /// (too expensive for IL). Timing Signature-Update on active mailitem approximately 0.394sec. When created mail in
        /// addvance:0.0044sec. This method does not have any negative side-effects (at least nothing observed up to now).
        /// </summary>
        /// <returns></returns>
        private MailItem CreateTempMailItem()
        {
            MailItem tempMailItem = this.currentMailItem.Application.CreateItem(OlItemType.olMailItem) as MailItem;
            if (tempMailItem == null)
                return null;
            try
            {
                // If assigning the message class throws, the item is discarded and disposed and
                // null is returned, which makes Update return without writing.
                var messageClass = string.Format("IPM.Note{0}.{1}", ".Signatur", Guid.Empty);
                tempMailItem.MessageClass = messageClass;
            }
            catch (Exception e)
            {
                Trace.TraceError("CreateTempMailItem:CreateTempMailItem:{0}, {1}", e.ToMessageStack(), e.ToFullStackTrace());
                tempMailItem.Close(OlInspectorClose.olDiscard);
                tempMailItem.Dispose();
                tempMailItem = null;
            }

            return tempMailItem;
        }

        /// <summary>
        /// With indirect set, a temporary mail item is created for the write and discarded
        /// afterwards; force writes even when nothing was modified.
        /// </summary>
        internal void Update(bool indirect = false, bool force = false)
        {
            if (!this.isModified && !force)
            {
                Trace.TraceInformation("Signatures: Nothing modified - return...");
                return;
            }

            var mailItem = indirect ? this.CreateTempMailItem() : this.currentMailItem;
            if (mailItem == null)
                return;

            try
            {
                Document doc = null;
                // A context's Word editor takes precedence over the chosen mail item's inspector,
                // also when indirect is set; with no Document the method returns, and the finally
                // block still runs.
                if (this.context != null)
                {
                    doc = this.context.WordEditor as Document;
                }
                else
                {
                    doc = mailItem.GetInspector.WordEditor as Document;
                }
                if (doc == null)
                    return;

                var emailSignature = doc.Email.Application.EmailOptions.EmailSignature;

                // Empty or null names are skipped, so Word keeps its existing value for that slot;
                // exceptions are logged, not rethrown.
                if (!string.IsNullOrEmpty(this.newMessageSignature))
                {
                    Trace.TraceInformation("Signatures: NewMessageSignature '{0}'", this.newMessageSignature);
                    emailSignature.NewMessageSignature = this.newMessageSignature;
                }

                if (!string.IsNullOrEmpty(this.replyMessageSignature))
                {
                    Trace.TraceInformation("Signatures: ReplyMessageSignature '{0}'", this.replyMessageSignature);
                    emailSignature.ReplyMessageSignature = this.replyMessageSignature;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("SignatureNameHander:Update:{0}, {1}", e.ToMessageStack(), e.ToFullStackTrace());
            }
            finally
            {
                if (indirect)
                {
                    // deactivate timing create new item and saving of it
                    mailItem.Close(OlInspectorClose.olDiscard);
                    mailItem.Dispose();
                }
                // The flag is cleared even after a failure or an early return, so a failed write
                // is not repeated without force.
                this.isModified = false;
            }
        }
    }
}
