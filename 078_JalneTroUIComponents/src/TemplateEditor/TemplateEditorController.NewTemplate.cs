/*
 * Creates a new template draft. It filters the meta templates the current user may choose by
 * administration rights and by the repository's meta template policy, then shows a modal creator
 * window. If the user confirms, it builds a draft template with default document functions,
 * creator stamps, a localized name, the current document language and one group permission. It
 * saves the template through the shared repository and opens it in the editor. A static helper
 * maps a meta template configuration to its view model, and the class keeps one shared instance in
 * a static field.
 */
using FontAwesome.WPF;
using JalneTro.Core;
using JalneTro.Core.Network;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;
using JalneTro.Core.Settings;
using JalneTro.Core.WaitDialog;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Events;
using JalneTro.Shared.NetStandard;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.UI.Components.TemplateEditor.Events;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.ViewModel.MetaTemplateConfiguration;
using JalneTro.UI.Components.TemplateEditor.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using JalneTroService = JalneTro.Core.JalneTroService;
using IMetaTemplate = JalneTro.DocumentEngine.Documents.IMetaTemplate;

namespace JalneTro.UI.Components.TemplateEditor
{   
    public partial class TemplateEditorController
    {
        /// <summary>
        /// The single shared controller instance, created when the type is first initialized and
        /// held for the life of the application domain.
        /// </summary>
        private static readonly TemplateEditorController s_instance = new TemplateEditorController();

        /// <summary>
        ///     Creates a new template draft
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public Guid CreateNewTemplate(Guid group)
        {
            // Directory
            var directory = new MetaTemplateDirectory();
            // Create view model
            var viewModel = new CreatorWindowViewModel();
            // Get all meta templates (authorization)
            var user = _repository.CurrentUser;
            // The result list starts empty. The policy branch fills it, or it is replaced by the
            // unfiltered list when there is no policy.
            List<IMetaTemplate> metaTemplates;
            var metaTemplatesNotYetCreated = new List<IMetaTemplate>();
            // The check with false runs first, so a user who passes it gets every meta template
            // even if the check with true would also pass.
            if (user.CanAdministrateTemplates(false))
            {
                // Can administrate templates -> no restriction
                metaTemplates = directory.MetaTemplates.ToList();
            }
            else if (user.CanAdministrateTemplates(true))
            {
                // Can ONLY administrate campaigns -> show campaigns
                metaTemplates = directory.MetaTemplates.Where(m => m.IsCampaign).ToList();
            }
            else
            {
                // A user who fails both checks never sees the window. The caller gets Guid.Empty,
                // the same value as a cancelled dialog.
                Trace.WriteLine("Failed to find meta template");
                return Guid.Empty;
            }

            // Policy limitations
            var policies = _repository.TemplateRepository.GetMetaTemplatePolicy();
            // A null, empty or whitespace-only policy string means no filtering at all.
            if (!string.IsNullOrWhiteSpace(policies))
            {
                // Remove the templates that are denied in policy
                foreach (var template in metaTemplates)
                {
                    // Only templates that the policy does not disable are kept, in their directory
                    // order.
                    if (!MetaTemplateDirectory.IsDisabledViaPolicy(template.Id, policies))
                    {
                        metaTemplatesNotYetCreated.Add(template);
                    }
                }
            }
            else
            {
                // This assigns the same list instance, not a copy.
                metaTemplatesNotYetCreated = metaTemplates;
            }

            viewModel.AvailableMetaTemplates = metaTemplatesNotYetCreated;
            // First() needs at least one entry and throws InvalidOperationException on an empty
            // list. When it succeeds, the window opens with the first allowed meta template
            // preselected.
            viewModel.SelectedMetaTemplate   = viewModel.AvailableMetaTemplates.First();
            viewModel.TemplateGroupId        = group;
            // The null-conditional call leaves the displayed group name null when the repository
            // returns no group for the id.
            viewModel.TemplateGroup          = _repository.GetTemplateGroup(group)
                                                          ?.GetName();

            // Create window associated with view model
            var window = new CreatorWindow {DataContext = viewModel, Owner = Application.Current.MainWindow};
            // ShowDialog blocks until the window closes and returns a nullable bool.
            // GetValueOrDefault turns null into false, so only an explicit true creates a
            // template.
            var result = window.ShowDialog();
            if (result.GetValueOrDefault())
            {
                // Build new template
                var template = new JalneTroService.Template
                               {
                                   // Generate new ids 
                                   Id           = Guid.NewGuid(),
                                   Label        = Resource.TemplateEditor_Versioning_v1,
                                   TemplateId   = Guid.NewGuid(),
                                   IsPublished  = true,
                                   IsDraft      = true,
                                   TemplateGroup_Id = viewModel.TemplateGroupId,
                                   TemplateState = (short)TemplateState.InProgress,
                                   IsSubDocument = false,
                                   WindowsClientVisibility = (byte)WindowsClientVisibility.Always,
                                   WebClientVisibility     = (byte)WebClientVisibility.Never,
                                   Configuration           = string.Empty,
                                   MetaTemplateId = viewModel.SelectedMetaTemplate
                                                             .Id,
                               };

                // Get available and default document functions
                template.DocumentFunctions = new List<JalneTroService.TemplateDocumentFunction>(_moduleLoader
                                                                               .GetDefaultDocumentFunctionModules(false)
                                                                               .Where(df => df.MetaTemplateIds.Contains(template
                                                                                                 .MetaTemplateId))
                                                                               .Select((df, i) => new JalneTroService.TemplateDocumentFunction
                                                                                                  {
                                                                                                      Id                 = Guid.NewGuid(),
                                                                                                      DocumentFunctionId = df.Id,
                                                                                                      Sort               = i,
                                                                                                      TemplateId         = template.Id
                                                                                                  }));

                // Set creator
                template.ModifiedBy = template.CreatedBy      = _repository.CurrentUser.LoginName;
                // Both change-tracking user fields copy CreatedBy, so all four user fields hold
                // the same login name.
                template.IsDraftChangedBy = template.IsPublishedChangedBy = template.CreatedBy;
                // A single DateTime.UtcNow reading is chained through all four timestamps, so they
                // are exactly equal. Default document functions were filtered to those listing
                // this meta template id and numbered by index after filtering, so their Sort
                // values run 0, 1, 2 without gaps.
                template.ModifiedOn = template.IsDraftChangedOn = template.IsPublishedChangedOn = template.CreatedOn = DateTime.UtcNow;
                var defaultLanguage                                                                  = _repository.GetDefaultUiLanguage();
                // When no default UI language is set, the code falls back to the first language
                // flagged IsUserLanguage. First() throws if there is no such language.
                var lcid                                                                             = defaultLanguage == null ? _repository.Languages.First(l => l.IsUserLanguage).LCID : defaultLanguage.LCID;
                // Set name
                template.LocalizedText = new List<JalneTroService.TemplateLocalize>
                                         {
                                             new JalneTroService.TemplateLocalize {Name = viewModel.Name, Lcid = lcid}
                                         };
                // Add tags
                template.TagItems = new List<JalneTroService.TagItem>();
                // Add document language
                template.SupportedLanguages = new List<int> { JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId };

                // Build general access permission
                var sid  = "S-1-5-11";
                // These defaults are the well-known Authenticated Users SID and a display name
                // taken from resources. Both are used unchanged when the client is not on
                // premises.
                var name = Core.Resources.JalneTroPeoplePickerEveryoneName;
                // On premises, the SID is built from WellKnownSidType.AuthenticatedUserSid and
                // translated to an NT account, so the stored name is the one Windows reports.
                if (ConnectivityManager.IsOnPremises())
                {
                    var identifier = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                    // The as cast yields null if the translation result is not an NTAccount. In
                    // that case the name keeps its resource value while the SID is still replaced.
                    var account = identifier.Translate(typeof(NTAccount)) as NTAccount;
                    // The SID comes from the identifier itself, so it is set whether or not the
                    // account name could be resolved.
                    sid = identifier.Value;
                    if (account != null)
                    {
                        // Only a successfully translated account overrides the resource name.
                        name = account.Value;
                    }
                }

                // The new template gets exactly one permission entry, which grants that group both
                // modify and using rights.
                template.Permissions = new List<JalneTroService.TemplatePermission>
                                       {
                                           new JalneTroService.TemplatePermission
                                           {
                                               // The account is a group with a fresh id, and its
                                               // Name and LoginName are set to the same value.
                                               Account = new JalneTroService.SecurityAccount
                                                         {
                                                             Id          = Guid.NewGuid(),
                                                             AccountType = AccountTypeEnum.Group,
                                                             Name        = name,
                                                             LoginName   = name,
                                                             SID         = sid
                                                         },
                                               HasModifyPermission = true,
                                               HasUsingPermission = true
                                           }
                                       };
             
                // Save new template
                _repository.Save(template);

                // Open newly generated template
                OpenTemplateEditor(template.Id, Application.Current.MainWindow, 0, 0);
                // Id is the row id that was just saved and opened in the editor. TemplateId is a
                // separate fresh Guid and is not returned.
                return template.Id;
            }

            // Reached when the dialog is cancelled or closed without confirmation. Nothing is
            // saved in that case.
            return Guid.Empty;
        }

        /// <summary>
        /// Maps a meta template configuration to its editor view model. Only the Outlook message
        /// configuration type has a view model here.
        /// </summary>
        private static IMetaTemplateConfigurationViewModel MetaTemplateConfigurationViewModelFactory(IMetaTemplateConfiguration metaTemplateConfigurationFactory)
        {
            // A null configuration gives a null view model rather than an exception.
            if (metaTemplateConfigurationFactory == null)
            {
                return null;
            }

            // A type pattern both tests the runtime type and binds the typed value, which is then
            // passed to the view model constructor.
            if (metaTemplateConfigurationFactory is DocumentEngine.Documents.MetaTemplateConfiguration.OutlookMessageTemplateConfiguration omtc)
            {
                return new OutlookMessageTemplateConfigurationViewModel(omtc);
            }

            // Any other non-null configuration type is rejected, and the exception message names
            // its full runtime type.
            throw new InvalidOperationException("Can not create view model from IMetaTemplateConfiguration of type " + metaTemplateConfigurationFactory?.GetType().FullName + ".");
        }
    }
}
