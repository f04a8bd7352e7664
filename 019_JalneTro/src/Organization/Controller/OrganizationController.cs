/*
 * Builds the organization navigation menu from expander groups supplied by four sub-controllers,
 * navigates the navigator region to it, and keeps one group expanded at a time. OnShowExecuted
 * rebuilds the group list on each show, picking groups by the current user's rights and
 * connectivity, and hooks each group's PropertyChanged to IsExpandedChanged. When the
 * organization-units controller raises FirstRootCreated, the menu is rebuilt on the panel's
 * dispatcher, the unit group is expanded and its first root selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

using JalneTro.Controls;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Shell.Views;

namespace JalneTro.Organization.Controller
{
	[Export]
	public class OrganizationController : BaseModel
	{
		[Import] private IRegionManager regionManager = null;
		[Import] private IRepositoryProxy repository = null;
        private readonly OrganizationUnitsController organizationUnitsController;
        private readonly UserController userController;
        private readonly ProfileController profileController;
        private readonly UserProfileAdministrationController userProfileAdministrationController;
        /// <summary>
        /// Assigned only when the current user can administrate organizations; otherwise it keeps
        /// whatever an earlier show stored, or stays null.
        /// </summary>
        private NavigationExpanderItem menuGroupOrganisationUnit = null;

        /// <summary>
        /// Replaced on every show; both the navigation lambda and IsExpandedChanged read this
        /// field, so they act on the latest list.
        /// </summary>
        private List<NavigationExpanderItem> organizationMenu;

		[ImportingConstructor]
		public OrganizationController(OrganizationUnitsController organizationUnitsController, UserController userController, ProfileController profileController,UserProfileAdministrationController userProfileAdministrationController)
        {
			this.organizationUnitsController = organizationUnitsController;
			this.userController = userController;
			this.profileController = profileController;
			this.userProfileAdministrationController = userProfileAdministrationController;

			ShowOrganizationViewCommand = new DelegateCommand(OnShowExecuted);

		    this.organizationUnitsController.FirstRootCreated += organizationUnitsController_FirstRootCreated;
        }

        void organizationUnitsController_FirstRootCreated(object sender, EventArgs e)
        {
            // Invoke runs the refresh synchronously on the thread that owns the unit group's
            // panel, so menu changes happen there whichever thread raised the event.
            this.Dispatcher.Invoke(RefreshNavigationAndSelectFirstRoot);
        }

        private void RefreshNavigationAndSelectFirstRoot()
        {
            this.OnShowExecuted();
            // The Navigate call above already expanded the user group; expanding the unit group
            // now goes through IsExpandedChanged, which collapses and unselects the user group, so
            // the unit group ends up as the single open one.
            this.menuGroupOrganisationUnit.IsControlExpanded = true;

            this.organizationUnitsController.SelectFirstRoot();
        }

        public DelegateCommand ShowOrganizationViewCommand { get; private set; }

        public Dispatcher Dispatcher
        {
            get
            {
                // Reads the unit group's panel, so it needs that group to have been built by an
                // earlier show; with a null group this throws.
                return this.menuGroupOrganisationUnit.Panel.Dispatcher;
            }
        }

        private void OnShowExecuted()
        {
            try
            {
                var user = repository.CurrentUser;

                this.organizationMenu = new List<NavigationExpanderItem>();
                if (user != null && user.CanAdministrateOrganizations())
                {
                    // Organisationseinheiten
                    menuGroupOrganisationUnit = this.organizationUnitsController.GetOrganizationsMenuGroup();
                    organizationMenu.Add(this.menuGroupOrganisationUnit);
                    menuGroupOrganisationUnit.PropertyChanged += this.IsExpandedChanged;
                }

                // Benutzer
                NavigationExpanderItem menuGroupUser = this.userController.GetUserMenuGroup();
                menuGroupUser.PropertyChanged += this.IsExpandedChanged;

                // Profile
                NavigationExpanderItem menuGroupProfile = this.profileController.GetProfileMenuGroup();
                menuGroupProfile.PropertyChanged += this.IsExpandedChanged;

                organizationMenu.Add(menuGroupUser);
                organizationMenu.Add(menuGroupProfile);

                // Profile & Users Verwaltung
                if (user != null && !ConnectivityManager.IsReadonly)
                {
                    if (user.CanAdministrateUsers())
                    {
                        var menuGroupUserProfileAdministration = this.userProfileAdministrationController.GetUserProfileAdministrationMenuGroup();
                        menuGroupUserProfileAdministration.PropertyChanged += this.IsExpandedChanged;
                        organizationMenu.Add(menuGroupUserProfileAdministration);
                    }
                }
                var navigationItem = new NavigationItem
                {
                    Name = Core.Resources.NavigationItemOrganization,
                    Navigate = () =>
                    {
                        var uri = new NavigationUri<NavigatorMenu, List<NavigationExpanderItem>>(organizationMenu);
                        regionManager.RequestNavigate("NavigatorRegion", uri);
                        // Expanding the user group fires IsExpandedChanged, so it becomes the open
                        // group and every other group is collapsed and unselected.
                        menuGroupUser.IsControlExpanded = true;
                    }
                };
                navigationItem.Navigate();
            }
            catch (Exception e)
            {
                // Any failure while building or navigating is shown to the user as the full
                // exception text instead of propagating.
                MessageBox.Show(e.ToString());
            }
        }

        private void IsExpandedChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change on the groups is ignored.
            if (e.PropertyName != "IsControlExpanded")
            {
                return;
            }

            var item = (NavigationExpanderItem) sender;

            if (!item.IsControlExpanded)
            {
                // Collapsing a group needs no follow-up; this also stops the handler from running
                // again when it collapses the other groups below.
                return;
            }

            // Example: with units, user and profile groups, expanding profile collapses whichever
            // of the other two is open, calls Unselect on both, then marks profile as selected.
            organizationMenu.FindAll(i => !ReferenceEquals(i, item)).ForEach(i =>
            {
                if (i.IsControlExpanded)
                {
                    i.IsControlExpanded = false;
                }

                i.Controller.Unselect();
            });

            item.Controller.SetSelectedStatus();

            // force search textbox focus
            if (item.Panel is MenuSearchTreeViewPanel)
            {
                var panel = (MenuSearchTreeViewPanel) item.Panel;
                // If the search box is not loaded yet, Loaded gives it focus once it is; the
                // queued call below covers a box that is already loaded.
                panel.searchBox.Loaded += (o, args) => panel.searchBox.Focus();
                // BeginInvoke on the current thread's dispatcher defers the focus call until the
                // running expand handling has finished.
                Dispatcher.CurrentDispatcher.BeginInvoke((Action) (() => panel.searchBox.Focus()));
            }
        }
	}
}
