/*
 * Drives the user section of the organization area. It builds the navigator entry for the current
 * user, navigates the main content region to UserView, and handles saving or discarding edits
 * through the ribbon. GetUserMenuGroup creates the panel that Save, ExpandUserList, Unselect and
 * SetSelectedStatus later use, so it must run before them. Editing is tracked through the
 * inherited State: Save and Cancel are enabled only in Edit. A save or a confirmed discard ends in
 * Cancel, which returns to None and reloads the current user. UserView receives the selected user
 * together with this controller.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Repository;
using JalneTro.Organization.ViewModels;
using JalneTro.Organization.Views;
using JalneTro.Ribbon.Interface;
using JalneTro.Shell;
using JalneTro.Shell.Views;
using JalneTro.UI.Components.Shared.MessageBox;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace JalneTro.Organization.Controller
{
    [Export]
    public class UserController : ControllerBase, ISelectableController
    {
        [Import]
        private IRegionManager regionManager;

        [Import]
        private NavigationManager navigationManager;

        public UserContainer SelectedUser { get; set; }

        private NavigationExpanderItem userMenu;

        private MenuListViewPanel navigatorPanel;

        [ImportingConstructor]
        public UserController(IRepositoryProxy repository,
            OrganizationRibbonTabViewModel ribbonTab)
            : base(repository, ribbonTab)
        {
            // The other organization ribbon groups are hidden, and the user group box's Save and
            // Cancel buttons are bound to this controller's commands.
            this.ribbonOrganizationGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonProfileGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonUserGroupBox.SaveButton.Command = new DelegateCommand(Save, CanSave);
            this.ribbonUserGroupBox.CancelButton.Command = new DelegateCommand(CancelDialog, CanCancel);
            this.ribbonManagementGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonSchedulingGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonUserAdministrationGroupBox.Visibility = Visibility.Collapsed;

            BindRibbon();
        }

        public void SelectCurrentUser()
        {
            navigationManager.Ribbon.SelectedTabIndex = 1;

            var region = regionManager.Regions["NavigatorRegion"].Views.FirstOrDefault() as NavigatorMenu;

            if (region != null)
                foreach (NavigationExpanderItem item in region.ViewViewModel.ExpanderControlList)
                {
                    // Only the expander whose header equals the user menu title stays expanded;
                    // every other section is collapsed.
                    item.IsControlExpanded = Equals(item.Header, Resources.OrangizationMenuUserName);

                    if (item.IsControlExpanded)
                        if (item.Panel is MenuListViewPanel navigatorPanel)
                            navigatorPanel.SelectItemByName(repository.CurrentUser.Title);
                }

            // SelectedUser is passed as it stands, and it may be null after SetSelectedStatus.
            var uri = new NavigationUri<UserView, Tuple<UserContainer, IOrganizationController>>(new Tuple<UserContainer, IOrganizationController>(SelectedUser, this));

            regionManager.RequestNavigate("MainContentRegion", uri);
        }

        private bool CanCancel()
        {
            return State == StateEnum.Edit;
        }

        private void CancelDialog()
        {
            // During a redirect no prompt is shown: the flag is only reset, and State is left
            // unchanged.
            if (!navigationManager.IsRedirect)
            {
                // Dialog anzeigen
                GenericMessageBox.ShowDialog<bool?>(Application.Current.MainWindow,
                    Resources.ButtonDiscardChangesTitle,
                    Resources.ButtonDiscardChangesText)
                    .WithButton(Resources.ButtonDiscard, true)
                    .WithButton(Resources.ButtonCancel, false, true)
                    .Show(result =>
                    {
                        // Only the Discard result (true) reverts; any other result keeps the
                        // edits.
                        if (result.HasValue && result.Value)
                            Cancel();
                    });
            }
            else
                navigationManager.IsRedirect = false;
        }

        private void Cancel()
        {
            State = StateEnum.None;
            // SelectedUser is replaced by repository.CurrentUserContainer, and UserView is
            // navigated again with it outside edit mode.
            SelectedUser = repository.CurrentUserContainer;

            var uri = new NavigationUri<UserView, Tuple<UserContainer, IOrganizationController>>(new Tuple<UserContainer, IOrganizationController>(SelectedUser, this));

            regionManager.RequestNavigate("MainContentRegion", uri);
        }

        private bool CanSave()
        {
            return State == StateEnum.Edit && IsValid;
        }

        public void Save()
        {
            repository.Save(SelectedUser);

            // Updates the navigator entry so it shows the saved title, then Cancel leaves edit
            // mode and reloads.
            navigatorPanel.SetCurrentItemHeader(SelectedUser.User.Title);

            Cancel();
        }

        public NavigationExpanderItem GetUserMenuGroup()
        {
            navigatorPanel = new MenuListViewPanel
            {
                DataContext = this
            };

            navigatorPanel.ItemSelected += navigatorPanel_ItemSelected;
            // Selection changes also go through the navigation manager's preview handler.
            navigatorPanel.PreviewSelection += navigationManager.PreviewSelection;

            userMenu = new NavigationExpanderItem
            {
                Header = Resources.OrangizationMenuUserName,
                IsControlExpanded = true,
                Panel = navigatorPanel
            };

            // Expanding the menu repopulates its list; collapsing does nothing.
            userMenu.PropertyChanged += userMenu_PropertyChanged;

            userMenu.Controller = this;

            return userMenu;
        }

        private void userMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsControlExpanded")
                return;

            if (!((NavigationExpanderItem)sender).IsControlExpanded)
                return;

            ExpandUserList();
        }

        private void ExpandUserList()
        {
            navigatorPanel.ClearItems();

            // The list is rebuilt with a single entry: the current user, keyed by Id.
            navigatorPanel.AddListBoxViewItem(repository.CurrentUser.Title, repository.CurrentUser.Id);
        }

        private void navigatorPanel_ItemSelected(object sender, RoutedEventArgs e)
        {
            // Selecting the entry resets to view mode, rebinds the ribbon and shows the field
            // options group before navigating.
            State = StateEnum.None;
            BindRibbon();

            ribbonTab.Adapter.SetGroupBoxViewModel<IFieldOptionsGroupBox>(ribbonFieldOptionsGroupBox);

            SelectedUser = repository.CurrentUserContainer;

            var uri = new NavigationUri<UserView, Tuple<UserContainer, IOrganizationController>>(new Tuple<UserContainer, IOrganizationController>(SelectedUser, this));

            regionManager.RequestNavigate("MainContentRegion", uri);
        }

        public void Unselect()
        {
            // Clears the list as well as the selection; expanding the menu again rebuilds it.
            navigatorPanel.ClearItems();
            navigatorPanel.Unselect();
        }

        public void SetSelectedStatus()
        {
            State = StateEnum.None;
            SelectedUser = null;

            BindRibbon();

            // When no first item can be selected, the content region shows EmptyOrganizationView
            // instead.
            if (!navigatorPanel.SelectFirstItem())
            {
                var uri = new NavigationUri<EmptyOrganizationView, string>(string.Empty);
                regionManager.RequestNavigate("MainContentRegion", uri);
            }
        }
    }
}
