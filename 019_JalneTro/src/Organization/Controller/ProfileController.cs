/*
 * Runs the profile part of the organization module. It wires the profile ribbon buttons to
 * commands, fills the navigator list with the current user's profiles, and opens a profile in the
 * main content region through Prism navigation, passing the profile container and this controller
 * as a tuple. Two fields hold the editing state: _selectedProfile holds the profile picked in the
 * navigator, and newProfile holds a created or copied profile that is not yet saved; when
 * newProfile is set, sharing and organization assignment act on it first. State gates the
 * commands: New, Copy and Delete need None, Save and Cancel need another value, and the editing
 * actions set Edit. Save writes through the repository and then runs Cancel, which reloads a clone
 * and returns State to None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Classes;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using Resources = JalneTro.Core.Resources;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;
using JalneTro.Organization.ViewModels;
using JalneTro.Organization.Views;
using JalneTro.Shared.Enum;
using JalneTro.Shell;
using JalneTro.Shell.Views;
using JalneTro.UI.Components.Shared.MessageBox;
using FontAwesome.WPF;
using Fluent;
using Image = System.Windows.Controls.Image;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// MEF creates the controller through the importing constructor and then fills the imported
    /// fields. The base class receives the repository and the organization ribbon tab view model.
    /// </summary>
    [Export]
    public class ProfileController : ControllerBase, ISelectableController
    {
        #region Constants

        /// <summary>
        /// Icon paths used as the ImageSource of rows in the share dialog. User shares and the
        /// current-user row get the user icon, and group shares get the group icon. Any other
        /// account type gets the third icon.
        /// </summary>
        private const string UserImageResourcePath = "/JalneTro.Core;Component/Resources/AccountTypeIcons/UserSmall.png";
        private const string GroupImageResourcePath = "/JalneTro.Core;Component/Resources/AccountTypeIcons/GroupSmall.png";
        private const string JalneTroGroupImageResourcePath = "/JalneTro.Core;Component/Resources/AccountTypeIcons/JalneTroGroupSmall.png";
        #endregion

        #region Fields

        /// <summary>
        /// MEF sets these imports after the constructor has run, so the constructor only touches
        /// the ribbon and never these services.
        /// </summary>
        [Import] private IRegionManager regionManager;
        [Import] private IMessageService messageService;
        [Import] private IDialogService dialogService;
        [Import] private UserController userController;
        [Import] private NavigationManager navigationManager;
        /// <summary>
        /// Created by GetProfileMenuGroup. ExpandProfileList, SetSelectedStatus, Unselect and Save
        /// all use it, so the menu group has to be built before they run.
        /// </summary>
        private MenuListViewPanel navigatorPanel;
        /// <summary>
        /// Holds a profile that was created or copied but not yet saved. Save makes it the
        /// selection and then clears it, and Cancel clears it without saving.
        /// </summary>
        private ProfileFieldContainer newProfile;
        private ProfileFieldContainer _selectedProfile;
        #endregion

        #region ClassLifecycle

        /// <summary>
        /// Hides the ribbon groups that do not apply to profiles. It then binds each profile button
        /// to a DelegateCommand whose Can method checks State, the selection or whether the
        /// repository is online. BindRibbon runs only after every command has been assigned.
        /// </summary>
        [ImportingConstructor]
        public ProfileController(IRepositoryProxy repository, OrganizationRibbonTabViewModel ribbonTab)
            : base(repository, ribbonTab)
        {
            // Ribbon
            this.ribbonUserGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonOrganizationGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonProfileGroupBox.SaveButton.Command = new DelegateCommand(this.Save, this.CanSave);
            this.ribbonProfileGroupBox.CancelButton.Command = new DelegateCommand(this.CancelDialog, this.CanCancel);
            this.ribbonProfileGroupBox.NewProfileButton.Command = new DelegateCommand(this.NewProfile, this.CanNewProfile);
            this.ribbonProfileGroupBox.CopyProfileButton.Command = new DelegateCommand(this.CopyProfile, this.CanCopyProfile);
            this.ribbonProfileGroupBox.DeleteProfileButton.Command = new DelegateCommand(this.DeleteProfile, this.CanDeleteProfile);
            this.ribbonProfileGroupBox.AssignOrganizationUnitButton.Command = new DelegateCommand(this.AssignOrganizationUnit, this.CanAssignOrganizationUnit);
            // The default e-mail button is a toggle. Its IsChecked state is set by the
            // SelectedProfile setter, NewProfile, CopyProfile and SetAsDefault, and the command
            // does not manage it.
            this.ribbonProfileGroupBox.DefaultEmailProfileButton.Command = new DelegateCommand(this.SetAsDefault, this.CanSetAsDefault);
            this.ribbonManagementGroupBox.ShareProfileButton.Command = new DelegateCommand(this.ShareProfile, this.CanShareProfile);
            this.ribbonManagementGroupBox.PermissionButton.Visibility = Visibility.Collapsed;
            this.ribbonSchedulingGroupBox.Visibility = Visibility.Collapsed;
            this.ribbonUserAdministrationGroupBox.Visibility = Visibility.Collapsed;
            this.BindRibbon();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a different container does three things. It sets the default e-mail toggle from
        /// the profile (unchecked for null), makes the ribbon group recheck its CanExecute states,
        /// and raises PropertyChanged. Assigning the instance that is already selected does
        /// nothing.
        /// </summary>
        public ProfileFieldContainer SelectedProfile
        {
            get
            {
                return this._selectedProfile;
            }
            set
            {
                if (this._selectedProfile != value)
                {
                    this._selectedProfile = value;
                    this.ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = this._selectedProfile != null && this._selectedProfile.Profile.IsDefaultEmailProfile();
                    this.ribbonProfileGroupBox.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => this.SelectedProfile);
                }
            }
        }

        #endregion

        #region Ribbon

        #region ShareProfile

        /// <summary>
        /// Sharing depends only on the repository being online and not on a selection. ShareProfile
        /// itself does nothing when there is neither a new nor a selected profile.
        /// </summary>
        private bool CanShareProfile()
        {
            return this.repository.IsOnline;
        }

        /// <summary>
        /// Builds one dialog row for the current user and one for each stored share, then shows the
        /// dialog modally. On OK it rebuilds the profile's share list from the editable rows and
        /// sets State to Edit. Nothing is written to the repository here; the changed shares stay
        /// on the in-memory profile until Save.
        /// </summary>
        private void ShareProfile()
        {
            // An unsaved new or copied profile takes priority over the navigator selection.
            var profileToShare = this.newProfile ?? this._selectedProfile;
            if (profileToShare != null)
            {
                // A null share list is replaced with an empty one, so both the row loop and the
                // rebuild after the dialog can use it directly.
                if (profileToShare.Profile.ProfileShares == null)
                {
                    profileToShare.Profile.ProfileShares = new List<ProfileShare>();
                }

                var profilePermissionDialogViewModel = new ProfilePermissionDialogViewModel(this.messageService, this.dialogService, this.repository);
                // Cleared so that the list holds only the rows added below.
                profilePermissionDialogViewModel.ProfileItems.Clear();
                profilePermissionDialogViewModel.Refresh();

                // The row for the current user cannot be changed, has empty ids, and has the
                // author and both co-signer flags set. Because Changable is false, the rebuild
                // skips it, so it never becomes a ProfileShare. Its text is "Title (login)", or
                // just the title when the login is empty.
                var profileItemSelf = new ProfileItem
                {
                    Changable = false,
                    ImageSource = UserImageResourcePath,
                    ProfileShareId = Guid.Empty,
                    AccountId = Guid.Empty,
                    SID = this.userController.SelectedUser.User.SID,
                    Text = this.userController.SelectedUser.User.Title + (!String.IsNullOrEmpty(this.userController.SelectedUser.User.LoginName) ? " (" + this.userController.SelectedUser.User.LoginName + ")" : string.Empty),
                    UseSharedProfileAsAuthor = true,
                    UseSharedProfileAsCoSigner = true,
                    UseSharedProfileAsCoSignerCertified = true
                };

                profilePermissionDialogViewModel.ProfileItems.Add(profileItemSelf);
                foreach (var profileShare in profileToShare.Profile.ProfileShares)
                {
                    // Each stored share becomes an editable row that keeps its Id and AccountId.
                    // The rebuild uses these ids to match the row back to the stored share.
                    var profileItem = new ProfileItem
                    {
                        Changable = true,
                        ImageSource = profileShare.AccountType == AccountTypeEnum.User ? UserImageResourcePath : profileShare.AccountType == AccountTypeEnum.Group ? GroupImageResourcePath : JalneTroGroupImageResourcePath,
                        ProfileShareId = profileShare.Id,
                        AccountId = profileShare.AccountId,
                        AccountType = profileShare.AccountType,
                        SID = profileShare.SID,
                        Text = profileShare.Title + (!String.IsNullOrEmpty(profileShare.LoginName) ? " (" + profileShare.LoginName + ")" : string.Empty)
                    };
                    // All four flags start false, so a share whose Permissions list is null shows
                    // nothing ticked.
                    profileItem.UseSharedProfileAsAuthor = false;
                    profileItem.UseSharedProfileAsCoSigner = false;
                    profileItem.UseSharedProfileAsCoSignerCertified = false;
                    profileItem.UseSharedProfileOnBehalfOf = false;
                    if (profileShare.Permissions != null)
                    {
                        profileItem.UseSharedProfileOnBehalfOf = profileShare.Permissions.Contains(PermissionsEnum.UseSharedProfileOnBehaveOf);
                        profileItem.UseSharedProfileAsAuthor = profileShare.Permissions.Contains(PermissionsEnum.UseSharedProfileAsAuthor);
                        profileItem.UseSharedProfileAsCoSignerCertified = profileShare.Permissions.Contains(PermissionsEnum.UseSharedProfileAsCoSignerCertified);
                        profileItem.UseSharedProfileAsCoSigner = profileShare.Permissions.Contains(PermissionsEnum.UseSharedProfileAsCoSigner);
                    }

                    profilePermissionDialogViewModel.ProfileItems.Add(profileItem);
                }


                profilePermissionDialogViewModel.ObjectName = profileToShare.Profile.Title;

                // The self row was added above, so the count is at least one here and the
                // current-user row is preselected.
                if (profilePermissionDialogViewModel.ProfileItems.Count > 0)
                {
                    profilePermissionDialogViewModel.SelectedProfileItem = profilePermissionDialogViewModel.ProfileItems.FirstOrDefault();
                }

                var view = new ProfilePermissionDialog
                {
                    DataContext = profilePermissionDialogViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                profilePermissionDialogViewModel.Window = view;
                // ShowDialog blocks until the window closes. Only a true result applies the
                // changes; false or null leaves the shares exactly as they were.
                var result = view.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // store changed permission set to architect
                    var existingShares = profileToShare.Profile.ProfileShares.ToList();
                    // The old list is copied before it is cleared, so stored titles and logins can
                    // still be looked up by share id during the rebuild.
                    profileToShare.Profile.ProfileShares.Clear();
                    foreach (var item in profilePermissionDialogViewModel.ProfileItems)
                    {
                        // Rows that cannot be changed, such as the current-user row, are not
                        // stored as shares.
                        if (item.Changable)
                        {
                            // An empty ProfileShareId or AccountId is replaced with a new Guid, so
                            // a newly added row is stored with generated ids instead of empty
                            // ones.
                            var profileShare = new ProfileShare
                            {
                                Id = item.ProfileShareId != Guid.Empty ? item.ProfileShareId : Guid.NewGuid(),
                                AccountId = item.AccountId != Guid.Empty ? item.AccountId : Guid.NewGuid(),
                                AccountType = item.AccountType,
                                ProfileId = profileToShare.Profile.Id,

                            };

                            // Existing shares keep their stored title and login. For other rows
                            // they are recovered from the display text in "Title (login)" form,
                            // split at the last '(': "Ann Smith (asmith)" gives Title "Ann Smith"
                            // and LoginName "asmith". Other text becomes the whole title with an
                            // empty login.
                            var text = item.Text;
                            // Rows from stored shares find their original here by Id; a newly
                            // added row normally finds none.
                            var original = existingShares.FirstOrDefault(s => s.Id == item.ProfileShareId);
                            // The text is only split when it ends with ')'. The login length
                            // text.Length - index - 2 drops both parentheses: for "Team (x)" the
                            // length is 8 and index is 5, so Substring(6, 1) gives "x".
                            var index = text.EndsWith(")") ? text.LastIndexOf('(') : -1;
                            if (original != null)
                            {
                                profileShare.Title = original.Title;
                                profileShare.LoginName = original.LoginName;
                            }
                            else if (index > -1)
                            {
                                profileShare.Title = text.Substring(0, index).Trim();
                                profileShare.LoginName = text.Substring(index + 1, text.Length - index - 2).Trim();
                            }
                            else
                            {
                                profileShare.Title = text;
                                profileShare.LoginName = string.Empty;
                            }
                            profileShare.SID = item.SID;
                            // Permissions are rebuilt from the four row flags, always in the same
                            // order.
                            profileShare.Permissions = new List<PermissionsEnum>();

                            if (item.UseSharedProfileOnBehalfOf)
                            {
                                profileShare.Permissions.Add(PermissionsEnum.UseSharedProfileOnBehaveOf);
                            }
                            if (item.UseSharedProfileAsAuthor)
                            {
                                profileShare.Permissions.Add(PermissionsEnum.UseSharedProfileAsAuthor);
                            }
                            if (item.UseSharedProfileAsCoSignerCertified)
                            {
                                profileShare.Permissions.Add(PermissionsEnum.UseSharedProfileAsCoSignerCertified);
                            }
                            if (item.UseSharedProfileAsCoSigner)
                            {
                                profileShare.Permissions.Add(PermissionsEnum.UseSharedProfileAsCoSigner);
                            }
                            // A row with every flag cleared is dropped, so unticking all
                            // permissions removes that share from the profile.
                            if (profileShare.Permissions.Count > 0)
                            {
                                profileToShare.Profile.ProfileShares.Add(profileShare);
                            }
                        }
                    }
                    // After this, CanCancel returns true, and CanSave does too when IsValid holds,
                    // while New, Copy and Delete report false.
                    this.State = StateEnum.Edit;
                }
            }
        }
        #endregion

        #region AssignOrganizationUnit

        /// <summary>
        /// Only a selection is needed here, although the ribbon action then prefers newProfile when
        /// one is open.
        /// </summary>
        private bool CanAssignOrganizationUnit()
        {
            return this.SelectedProfile != null;
        }

        /// <summary>
        /// This is the public path. It first records the assignment through the repository and then
        /// refreshes the container's organization data, in that order. After that it either
        /// reinitializes the current user or selects the profile in the navigator and opens it.
        /// </summary>
        public void AssignOrganizationUnit(ProfileFieldContainer profileContainer, Guid organizationId)
        {
            //assign organization id to the profile
            repository.AssignOrganizationUnitToProfile(organizationId, profileContainer.Profile.Id);

            //update the profile container with profile object and its corresponding organization data
            repository.UpdateProfileWithAssignedOrganizationData(organizationId, profileContainer);

            //if assigned profile is the current user profile then the organizationId is stored in the profile as well as in the user with "IsUserApproved" flag to false.
            //To avoid checking the role everytime, we force here the re-initialization of current user
            if (profileContainer.Profile != null &&
                profileContainer.Profile.UserId == repository.CurrentUserId && !repository.CurrentUser.IsUserApproved)
            {
                userController.SelectCurrentUser();
            }
            else
            {
                SelectProfile(profileContainer);
            }
        }

        /// <summary>
        ///     Updates the navigator menu, expands the profile menu item and navigats to the profile view
        /// </summary>
        /// <param name="profileContainer">profile</param>
        private void SelectProfile(ProfileFieldContainer profileContainer)
        {
            //change menu to profile
            navigationManager.Ribbon.SelectedTabIndex = 1;
            // Takes the first view of the navigator region. If that view is not a NavigatorMenu,
            // the menu update is skipped and only navigation happens.
            var navigatorMenu = regionManager.Regions["NavigatorRegion"].Views.FirstOrDefault() as NavigatorMenu;

            //update new profile title in the navigator menu
            if (navigatorMenu != null)
            {
                foreach (NavigationExpanderItem item in navigatorMenu.ViewViewModel.ExpanderControlList)
                {
                    // Expands only the item whose header equals the profile menu name and
                    // collapses every other item. Inside the profile panel, the entry is then
                    // selected by the profile's title.
                    item.IsControlExpanded = item.Header == Resources.OrangizationMenuProfileName;
                    if (item.IsControlExpanded)
                    {
                        if (item.Panel is MenuListViewPanel panel)
                        {
                            panel.SelectItemByName(profileContainer.Profile.Title);
                        }
                    }
                }
            }

            //show profile views
            var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(profileContainer, this));
            regionManager.RequestNavigate("MainContentRegion", uri);
        }

        /// <summary>
        /// The ribbon version of the command. It opens the organization picker with the profile's
        /// current unit preselected and rejects units the user may not use with an error. Otherwise
        /// it updates the profile's organization data, sets Edit and reopens the view. Unlike the
        /// public overload, it never calls AssignOrganizationUnitToProfile.
        /// </summary>
        private void AssignOrganizationUnit()
        {
            var dialog = ServiceLocator.Current.GetInstance<AssignOrganizationToProfileDialogViewModel>();
            var profile = this.newProfile ?? this.SelectedProfile;
            if (profile != null)
            {
                // If no organization has the profile's unit id, the preselection becomes null.
                // Without a profile, the dialog keeps its own initial selection.
                dialog.SelectedOrganization = dialog.Organizations.FirstOrDefault(x => x.Id == profile.Profile.OrganizationUnitId);
            }

            // Comparing the nullable result with true means a cancelled dialog or a null result
            // leaves everything unchanged.
            var result = this.dialogService.ShowDialog(dialog);
            if (result == true && dialog.SelectedOrganization != null)
            {
                //check is useOrganizationUnit
                if (!dialog.SelectedOrganization.UserCanUse)
                {
                    this.messageService.Error(Resources.WindowTitleOrganizationUnitAssignment, 
                        string.Format(Resources.AssignOrganizationUnitNotAllowed, 
                            dialog.SelectedOrganization.Path));
                    return;
                }

                //update organziation data of selected profile
                this.repository.UpdateProfileWithAssignedOrganizationData(dialog.SelectedOrganization.Id, profile);
                this.State = StateEnum.Edit;
                var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(profile, this));
                regionManager.RequestNavigate("MainContentRegion", uri);
            }
        }
        #endregion

        #region DeleteProfile
        /// <summary>
        /// Delete needs State None, a selection, and more than one profile owned by the current
        /// user, so the user's last profile can never be deleted. For example, with 2 own profiles
        /// the count is 2 and Delete is enabled; after one is deleted the count is 1 and Delete is
        /// disabled.
        /// </summary>
        private bool CanDeleteProfile()
        {
            return this.State == StateEnum.None && this.SelectedProfile != null && this.repository.GetProfileRowCount(p => p.UserId == this.repository.CurrentUserId) > 1;
        }

        /// <summary>
        /// Runs only after the user confirms. The selection is cleared before the list is rebuilt,
        /// and SetSelectedStatus then selects the first remaining entry or shows the empty view.
        /// </summary>
        private void DeleteProfile()
        {
            if (this.messageService.Question(Resources.ProfileControllerDeleteProfileQuestionTitle, Resources.ProfileControllerDeleteProfileQuestion))
            {
                // tell the service to delete the sercview
                this.repository.Delete(this.SelectedProfile);
                // unselect the sercview
                this.SelectedProfile = null;
                // refresh the navigator menu
                this.ExpandProfileList();
                // set the selected profile and loads the container
                this.SetSelectedStatus();
            }
        }
        #endregion

        #region CopyProfile
        /// <summary>
        /// A pending edit blocks copying, as does having no selection.
        /// </summary>
        private bool CanCopyProfile()
        {
            return this.State == StateEnum.None && this.SelectedProfile != null;
        }

        /// <summary>
        /// The repository copy becomes newProfile while the selection stays on the source profile.
        /// Cancel therefore returns to the source, and Save makes the copy the selection. The
        /// default toggle is unchecked while the copy is open.
        /// </summary>
        private void CopyProfile()
        {
            this.State = StateEnum.Edit;
            this.newProfile = this.repository.Copy(this.SelectedProfile);
            this.ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = false;

            var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(this.newProfile, this));
            regionManager.RequestNavigate("MainContentRegion", uri);
        }
        #endregion

        #region NewProfile
        /// <summary>
        /// New profiles can only be started when no edit is pending.
        /// </summary>
        private bool CanNewProfile()
        {
            return this.State == StateEnum.None;
        }

        /// <summary>
        /// Works like CopyProfile, but starts from an empty container built by the repository
        /// instead of a copy of the selection.
        /// </summary>
        private void NewProfile()
        {
            this.State = StateEnum.Edit;
            this.newProfile = this.repository.InitProfileFieldContainer();
            this.ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = false;

            var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(this.newProfile, this));
            regionManager.RequestNavigate("MainContentRegion", uri);
        }
        #endregion

        #region CancelDialog
        /// <summary>
        /// Cancel is available in any state other than None.
        /// </summary>
        private bool CanCancel()
        {
            return this.State != StateEnum.None;
        }

        /// <summary>
        /// When navigationManager.IsRedirect is set, this call only clears the flag and discards
        /// nothing. Otherwise the user is asked, and Cancel runs only when the Discard button
        /// returns true; the Cancel button returns false and keeps the edit.
        /// </summary>
        private void CancelDialog()
        {
            if (!navigationManager.IsRedirect)
            {
                GenericMessageBox.ShowDialog<bool?>(Application.Current.MainWindow, Resources.ButtonDiscardChangesTitle, Resources.ButtonDiscardChangesText, FontAwesomeIcon.None)
                    .WithButton(Resources.ButtonDiscard, true)
                    .WithButton(Resources.ButtonCancel, false, isCancel: true)
                    .Show(result =>
                    {
                        if(result.HasValue && result.Value)
                            Cancel();
                    });
            }
            else
            {
                this.navigationManager.IsRedirect = false;
            }
        }

        /// <summary>
        /// Drops newProfile and reloads from the repository. It uses the selected profile's stored
        /// container, otherwise the first profile's, and creates a fresh container only when the
        /// repository holds no profiles. With no selection the id is Guid.Empty, so the fallback to
        /// the first profile is used if that lookup returns null. A clone becomes the selection,
        /// State returns to None, and the view is reopened.
        /// </summary>
        private void Cancel()
        {
            this.newProfile = null;
            var profileId = this.SelectedProfile != null ? this.SelectedProfile.Profile.Id : Guid.Empty;
            var profileContainer = this.repository.GetProfileContainer(profileId) ?? (this.repository.Profiles.Any() ? this.repository.GetProfileContainer(this.repository.Profiles.First().Id) : this.repository.InitProfileFieldContainer());
            this.SelectedProfile = profileContainer.Clone();
            this.State = StateEnum.None;
            var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(this.SelectedProfile, this));
            regionManager.RequestNavigate("MainContentRegion", uri);
        }
        #endregion

        #region Save
        /// <summary>
        /// Saving needs a pending edit and a valid model.
        /// </summary>
        private bool CanSave()
        {
            return this.State != StateEnum.None && this.IsValid;
        }

        /// <summary>
        /// A new profile with no organization unit (null or Guid.Empty) goes through the
        /// organization picker first. It then becomes the selection, is saved, and is added to the
        /// navigator as its selected item. For an existing profile, only the navigator entry's text
        /// is updated. The final Cancel reloads the stored data and sets State back to None.
        /// </summary>
        private void Save()
        {
            // check for new profile - then organize with an organizationunit
            if (this.newProfile != null)
            {
                if (!this.newProfile.Profile.OrganizationUnitId.HasValue || this.newProfile.Profile.OrganizationUnitId == Guid.Empty)
                {
                    this.AssignOrganizationUnit();
                }
                this.SelectedProfile = this.newProfile;
            }

            // tell the service to save the sercview
            this.repository.Save(this.SelectedProfile);

            // check whether it is a new profile / tell the navigato menu to add the new profile
            if (this.newProfile != null)
            {
                // The new entry is labelled with the profile's title and id. newProfile is cleared
                // only afterwards, because both values come from it.
                this.navigatorPanel.list.SelectedItem = this.navigatorPanel.AddListBoxViewItem(this.newProfile.Profile.Title, this.newProfile.Profile.Id);
                this.newProfile = null;
            }
            else if (this.navigatorPanel != null)
            {
                // update menu text
                this.navigatorPanel.SetCurrentItemHeader(this.SelectedProfile.Profile.Title);
            }
            // begin cancel
            this.Cancel();
        }
        #endregion

        #region SetAsDefault
        /// <summary>
        /// Disabled while a new or copied profile is open, because the default flag would then go
        /// to the selection instead of the profile being edited.
        /// </summary>
        private bool CanSetAsDefault()
        {
            return this.SelectedProfile != null && this.newProfile == null;
        }

        /// <summary>
        /// RaiseChanged is called only when the profile was not already the default e-mail profile.
        /// SetDefault and the checked toggle run in both cases, so the button always ends up
        /// checked; no path here clears the default.
        /// </summary>
        private void SetAsDefault()
        {
            var profile = this.SelectedProfile;
            if (profile == null)
            {
                return;
            }

            if (!profile.Profile.IsDefaultEmailProfile())
            {
                RaiseChanged();
            }

            profile.Profile.SetDefault(ProfileDefault.Outlook);
            ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = true;
        }
        #endregion

        #endregion

        #region Navigation

        #region GetProfileMenu
        /// <summary>
        /// Builds the navigator entry for profiles and stores its panel in navigatorPanel; calling
        /// it again replaces the stored panel. The list is not filled here:
        /// profileMenu_PropertyChanged reloads it each time the item is expanded.
        /// </summary>
        public NavigationExpanderItem GetProfileMenuGroup()
        {
            // create the panel
            this.navigatorPanel = new MenuListViewPanel();
            // With the controller as DataContext, bindings inside the panel resolve against this
            // controller.
            this.navigatorPanel.DataContext = this;

            // bind selected event
            this.navigatorPanel.ItemSelected += this.NavigatorPanelItemSelected;
            this.navigatorPanel.PreviewSelection += this.navigationManager.PreviewSelection;

            // create the profile expander item + context menu
            var profileMenu = new NavigationExpanderItem
            {
                Header = Resources.OrangizationMenuProfileName,
                IsControlExpanded = false,
                Panel = this.navigatorPanel
            };

            profileMenu.PropertyChanged += this.profileMenu_PropertyChanged;
            profileMenu.Controller = this;

            this.CreateProfileContextMenu(profileMenu);

            return profileMenu;
        }

        /// <summary>
        /// Only a change to expanded reloads the list; collapsing leaves the current items in
        /// place.
        /// </summary>
        void profileMenu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsControlExpanded")
            {
                if (((NavigationExpanderItem)sender).IsControlExpanded)
                {
                    this.ExpandProfileList();
                }
            }
        }

        /// <summary>
        /// Repeats four ribbon buttons in the panel's right-click menu. Each item reuses its
        /// button's command, so it runs the same action and Can method. Header, IsEnabled and
        /// Visibility are copied from the buttons once, when the menu is built.
        /// </summary>
        private void CreateProfileContextMenu(NavigationExpanderItem profileMenu)
        {
            // context menu
            var contextMenu = new ContextMenu();
            var separator = new System.Windows.Controls.Separator();
            var newProfile = new MenuItem
            {
                Header = ribbonProfileGroupBox.NewProfileButton.Name,
                Command = ribbonProfileGroupBox.NewProfileButton.Command,
                IsEnabled = ribbonProfileGroupBox.NewProfileButton.IsEnabled,
                Visibility = ribbonProfileGroupBox.NewProfileButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/ProfileNewActiveSmall.png", UriKind.Relative))
                }
            };

            var copyProfile = new MenuItem
            {
                Header = ribbonProfileGroupBox.CopyProfileButton.Name,
                Command = ribbonProfileGroupBox.CopyProfileButton.Command,
                IsEnabled = ribbonProfileGroupBox.CopyProfileButton.IsEnabled,
                Visibility = ribbonProfileGroupBox.CopyProfileButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/ProfileCopyActiveSmall.png", UriKind.Relative))
                }
            };

            var deleteProfile = new MenuItem
            {
                Header = ribbonProfileGroupBox.DeleteProfileButton.Name,
                Command = ribbonProfileGroupBox.DeleteProfileButton.Command,
                IsEnabled = ribbonProfileGroupBox.DeleteProfileButton.IsEnabled,
                Visibility = ribbonProfileGroupBox.DeleteProfileButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/ProfileDeleteActiveSmall.png", UriKind.Relative))
                }
            };

            var shareProfile = new MenuItem
            {
                Header = ribbonManagementGroupBox.ShareProfileButton.Name,
                Command = ribbonManagementGroupBox.ShareProfileButton.Command,
                IsEnabled = ribbonManagementGroupBox.ShareProfileButton.IsEnabled,
                Visibility = ribbonManagementGroupBox.ShareProfileButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/ProfileShareActiveSmall.png", UriKind.Relative))
                }
            };

            contextMenu.Items.Add(newProfile);
            contextMenu.Items.Add(copyProfile);
            contextMenu.Items.Add(deleteProfile);
            contextMenu.Items.Add(separator);
            contextMenu.Items.Add(shareProfile);
            // The separator divides the profile actions from the share action.
            profileMenu.Panel.ContextMenu = contextMenu;
        }
        #endregion

        #region ExpandProfileList
        /// <summary>
        /// Rebuilds the list from scratch with only the current user's profiles, sorted by title.
        /// For example, profiles titled "Work" and "Home" are listed as Home, then Work.
        /// </summary>
        private void ExpandProfileList()
        {
            this.navigatorPanel.ClearItems();
            var currentUserId = this.repository.CurrentUserId;

            foreach (var profile in this.repository.Profiles.Where(x => x.UserId == currentUserId).OrderBy(x => x.Title))
            {
                this.navigatorPanel.AddListBoxViewItem(profile.Title, profile.Id);
            }
        }
        #endregion

        /// <summary>
        /// The panel passes the chosen profile's Guid as sender, and the cast depends on that. Any
        /// pending edit state is dropped and a clone of the stored container becomes the selection.
        /// The view then shows that profile, or the empty organization view when the id is not
        /// found.
        /// </summary>
        private void NavigatorPanelItemSelected(object sender, RoutedEventArgs e)
        {
            var id = (Guid) sender;
            this.State = StateEnum.None;

            var container = this.repository.GetProfileContainer(id);
            this.SelectedProfile = container ==  null ? null : container.Clone();
            
            this.BindRibbon();

            if (this.SelectedProfile != null)
            {
                var uri = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(this.SelectedProfile, this));
            regionManager.RequestNavigate("MainContentRegion", uri);
        }
            else
            {
                var uri = new NavigationUri<EmptyOrganizationView, string>(string.Empty);
                regionManager.RequestNavigate("MainContentRegion", uri);
            }
                
        }

        #endregion

        #region NavigatorListContextMenu

        /// <summary>
        /// Resets State and the selection, then asks the panel to select its first item. When
        /// SelectFirstItem returns false, the empty organization view is shown instead.
        /// </summary>
        public void SetSelectedStatus()
        {
            this.State = StateEnum.None;
            this.SelectedProfile = null;
            this.BindRibbon();

            if (!this.navigatorPanel.SelectFirstItem())
            {
                var uri = new NavigationUri<EmptyOrganizationView, string>(string.Empty);
                regionManager.RequestNavigate("MainContentRegion", uri);
            }
        }
        #endregion

        /// <summary>
        /// Empties the navigator list and clears its selection, but leaves State and
        /// SelectedProfile as they are.
        /// </summary>
        public void Unselect()
        {
            this.navigatorPanel.ClearItems();
            this.navigatorPanel.Unselect();
        }
    }
}
