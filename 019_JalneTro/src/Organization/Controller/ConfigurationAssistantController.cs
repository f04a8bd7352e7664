/*
 * Offers a first-run assistant that attaches one of the current user's unassigned profiles to an
 * organization unit. InitialConfigurationAssistant collects the user's profiles that have no
 * organization unit into the profiles field. If there are any, it queues a modal window whose
 * organization unit list uses the imported assignment view model. When the window raises Finished,
 * the handler reads the unit selected in that same view model. It then either passes the matching
 * profile container to ProfileController or reports through the message service that the unit may
 * not be used, relying on the profiles field filled by the earlier call.
 */
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Organization.ViewModels;
using JalneTro.Shell.Views;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.Organization.Controller
{
    [Export]
    public class ConfigurationAssistantController
    {
        [Import]
        private InitialConfigurationAssistantWindow initialConfigurationAssistantWindow;

        [Import]
        private OrganizationUnitAssignmentDialogViewModel organizationUnitAssignmentDialogViewModel;

        [Import]
        private IMessageService messageService;

        [Import]
        private ProfileController profileController;

        [Import]
        private RepositoryProxy repository;

        /// <summary>
        /// Profiles of the current user that lack an organization unit; filled by
        /// InitialConfigurationAssistant and searched again by the Finished handler.
        /// </summary>
        private System.Collections.Generic.List<Core.JalneTroService.Profile> profiles;

        public void InitialConfigurationAssistant(System.Windows.Window owner)
        {
            this.profiles = this.repository.Profiles.Where(p => p.UserId == this.repository.CurrentUserId && !p.OrganizationUnitId.HasValue).ToList();
            if (this.profiles.Any())
            {
                // Queued at ContextIdle priority, so the dialog opens only after the dispatcher
                // has handled pending higher-priority work, and this method returns before the
                // dialog is shown.
                _ = System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this.initialConfigurationAssistantWindow.Owner = owner;
                        this.initialConfigurationAssistantWindow.FirstRun = true;
                        // The list is non-empty here, so the first entry exists; its title is
                        // matched again in the Finished handler to find the profile.
                        this.initialConfigurationAssistantWindow.ProfileName = this.profiles.FirstOrDefault().Title;
                        this.initialConfigurationAssistantWindow.OrganizationUnits.DataContext = this.organizationUnitAssignmentDialogViewModel;
                        this.initialConfigurationAssistantWindow.Finished += this.initialConfigurationAssistantWindow_Finished;
                        this.initialConfigurationAssistantWindow.ShowDialog();
                    }),
                    System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        private void initialConfigurationAssistantWindow_Finished(object sender, EventArgs e)
        {
            // No selection means the assistant closes without assigning anything.
            var ouViewModel = this.organizationUnitAssignmentDialogViewModel.SelectedListItem;
            if (ouViewModel != null)
            {
                if (ouViewModel.UserCanUse)
                {
                    // The profile is resolved by the title the window holds, not by id, so
                    // profiles sharing a title resolve to the first in list order.
                    var profileContainer = this.profiles
                        .Select(t => this.repository.GetProfileContainer(t.Id))
                        .FirstOrDefault(t => t.Profile.Title == this.initialConfigurationAssistantWindow.ProfileName);
                    this.profileController.AssignOrganizationUnit(profileContainer, ouViewModel.Id);
                }
                else
                {
                    this.messageService.Error(Core.Resources.WindowTitleOrganizationUnitAssignment, string.Format(Core.Resources.AssignOrganizationUnitNotAllowed, ouViewModel.Path));
                }
            }
        }
    }
}
