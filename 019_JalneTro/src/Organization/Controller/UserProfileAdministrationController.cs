/*
 * Runs the user and profile administration screen: a search panel lists users with their profiles
 * as child nodes, ribbon buttons run create, copy, delete, save and cancel, and the main content
 * region shows the user view, the profile view or an empty view. SelectedObject holds the current
 * UserContainer or ProfileFieldContainer. State switches between None and Edit, and every ribbon
 * CanExecute check reads these two values, so a handler that changes them then calls
 * RaiseRibbonChanged. GetUserProfileAdministrationMenuGroup creates the tree panel that Search,
 * Save, the delete handlers and Unselect work on, so it has to run before any of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalneTro.Core.Classes;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Core.Security;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.Organization.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Security.Views;
using JalneTro.Organization.Views;
using JalneTro.Shared.Enum;
using JalneTro.Shell;
using JalneTro.Shell.Views;
using CubicOrange.Windows.Forms.ActiveDirectory;
using JalneTro.Shared.Helper;

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// Exported to the composition container; constructor dependencies come through the importing
    /// constructor, and the other services arrive as imported fields after construction.
    /// </summary>
    [Export]
    public class UserProfileAdministrationController : ControllerBase, ISelectableController
    {
        [Import]
        private IRegionManager regionManager;
        [Import]
        private NavigationManager navigationManager;
        [Import]
        private ProfilePermissionDialogViewModel profilePermissionDialogViewModel;
        [Import]
        private IMessageService messageService;
        [Import]
        private IDialogService dialogService;

        /// <summary>
        /// Receives the login name picked in AssignAdUser, alongside the user record itself.
        /// </summary>
        [Import]
        private UserViewModel userViewModel;

        /// <summary>
        /// Created only in GetUserProfileAdministrationMenuGroup; until then every member that
        /// touches the tree would dereference null.
        /// </summary>
        private MenuSearchTreeViewPanel menuSearchTreeViewPanel;

        /// <summary>
        /// Set when a tree item is picked or the screen is first shown, and cleared by Unselect;
        /// SetSelectedStatus uses it to show the empty view only once per activation.
        /// </summary>
        private bool selected = false;

        [ImportingConstructor]
        public UserProfileAdministrationController(IRepositoryProxy repository, OrganizationRibbonTabViewModel ribbonTab)
            : base(repository, ribbonTab)
        {
            SearchCommand = new DelegateCommand(Search);

            // All group boxes are hidden first, then only the profile group is shown; the other
            // groups are made visible later by the tree selection handler.
            ribbonOrganizationGroupBox.Visibility = Visibility.Collapsed;
            ribbonProfileGroupBox.Visibility = Visibility.Collapsed;
            ribbonUserGroupBox.Visibility = Visibility.Collapsed;
            ribbonManagementGroupBox.Visibility = Visibility.Collapsed;
            ribbonSchedulingGroupBox.Visibility = Visibility.Collapsed;


            ribbonProfileGroupBox.Visibility = Visibility.Visible;
            ribbonUserGroupBox.Visibility = Visibility.Collapsed;

            // Each DelegateCommand pairs an action with its CanExecute predicate; the predicates
            // are re-read only when RaiseRibbonChanged raises CanExecuteChanged.
            ribbonProfileGroupBox.SaveButton.Command = new DelegateCommand(Save, CanSave);
            ribbonProfileGroupBox.CancelButton.Command = new DelegateCommand(Cancel, CanCancel);
            ribbonProfileGroupBox.NewProfileButton.Command = new DelegateCommand(NewProfile, CanNewProfile);
            ribbonProfileGroupBox.CopyProfileButton.Command = new DelegateCommand(CopyProfile, CanCopyProfile);
            ribbonProfileGroupBox.DeleteProfileButton.Command = new DelegateCommand(DeleteProfile, CanDeleteProfile);
            ribbonProfileGroupBox.AssignOrganizationUnitButton.Command = new DelegateCommand(AssignOrganizationUnit, CanAssignOrganizationUnit);
            ribbonProfileGroupBox.DefaultEmailProfileButton.Command = new DelegateCommand(SetAsDefault, CanSetAsDefault);

            ribbonUserAdministrationGroupBox.NewUserButton.Command = new DelegateCommand(NewUser, CanNewUser);
            ribbonUserAdministrationGroupBox.CopyUserButton.Command = new DelegateCommand(CopyUser, CanCopyUser);
            ribbonUserAdministrationGroupBox.DeleteUserButton.Command = new DelegateCommand(DeleteUser, CanDeleteUser);
            ribbonUserAdministrationGroupBox.AssignAdUserButton.Command = new DelegateCommand(AssignAdUser, CanAssignADUser);

            BindRibbon();
        }

        /// <summary>
        /// Always reports admin mode for this controller, whatever the current user.
        /// </summary>
        public override bool IsAdminMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Called after every change to SelectedObject or State so the buttons bound to the CanX
        /// predicates enable or disable themselves again.
        /// </summary>
        private void RaiseRibbonChanged()
        {
            ribbonUserAdministrationGroupBox.RaiseCanExecuteChanged();
            ribbonProfileGroupBox.RaiseCanExecuteChanged();
            ribbonUserGroupBox.RaiseCanExecuteChanged();

            ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
            ribbonManagementGroupBox.RaiseCanExecuteChanged();
            ribbonFieldOptionsGroupBox.RaiseCanExecuteChanged();
            ribbonSchedulingGroupBox.RaiseCanExecuteChanged();
        }

        private bool IsOnline()
        {
            return this.repository.IsOnline;
        }

        private void NavigateToUserView(UserContainer selectedUser)
        {
            // The view receives both the user and this controller as one tuple, so the view can
            // call back into the controller.
            var request = new NavigationUri<UserView, Tuple<UserContainer, IOrganizationController>>(new Tuple<UserContainer, IOrganizationController>(selectedUser, this));

            regionManager.RequestNavigate("MainContentRegion", request);
        }

        private void NavigateToProfileView(ProfileFieldContainer selectedProfile)
        {
            var request = new NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>(new Tuple<ProfileFieldContainer, IOrganizationController>(selectedProfile, this));

            regionManager.RequestNavigate("MainContentRegion", request);
        }

        private void NavigateToEmptyView()
        {
            var request = new NavigationUri<EmptyUserProfileAdministrationView, EmptyUserProfileAdministrationViewModel>(new EmptyUserProfileAdministrationViewModel());

            regionManager.RequestNavigate("MainContentRegion", request);
        }

        public DelegateCommand SearchCommand { get; set; }
        public string SearchText { get; set; }

        /// <summary>
        /// Looks up users on the server by SearchText and rebuilds the tree from the results; it
        /// works only while online.
        /// </summary>
        private void Search()
        {
            if (!IsOnline())
            {
                messageService.Error(Resources.UserProfileAdminSearchUserTitle, Resources.UserProfleAdminFunctionOnlyOnlineAvailable);
                return;
            }

            // The same limit goes to the server and to the later too-many-hits check, so a result
            // count that reaches it is reported as possibly cut off.
            var maxCount = JalneTroSettingsProvider<JalneTroSettings>.Settings.MaxUserListCount;
            // The service call runs on a worker task so the UI stays responsive; the continuation
            // is scheduled on the synchronization context captured here, which lets it touch the
            // tree and show messages.
            Task.Factory.StartNew(() =>
            {
                using (var proxy = Core.Repository.ServiceAdapter.WcfProxyFactory.CreateInstance<OrganizationWebServiceClient>())
                {
                    return proxy.FindUser(SearchText,maxCount);
                }
            }).ContinueWith((result) =>
            {
                // A faulted task is only logged and reported; reading Result on it would throw
                // again, so the method returns first.
                if (result.Exception != null)
                {
                    Trace.TraceError("Service Faulted in Search Method: {0}", result.Exception.Message);
                    messageService.Error(Resources.ServerErrorTitle, Resources.ServerErrorText);
                    return;
                }

                if (result.Result.Any() == false)
                {
                    messageService.Information(Resources.UserProfileAdminSearchUserTitle, string.Format(Resources.UserProfileAdminSearchNoUserFound, SearchText));
                    return;
                }

                // A full result page still gets listed; the message only tells the user that more
                // matches may exist. With a limit of 50 and 50 hits, the notice shows and all 50
                // are added.
                if (result.Result.Count >= maxCount)
                {
                    messageService.Information(Resources.UserProfileAdminSearchUserTitle, string.Format(Resources.UserProfileAdminSearchToManyHits, maxCount));
                }

                // The old results are removed before adding, so each search replaces the tree
                // instead of extending it.
                menuSearchTreeViewPanel.treeView.Items.Clear();

                foreach (var user in result.Result.OrderBy(t => t.Title))
                {

                    // Users become root items sorted by title, and each user's profiles become
                    // child items sorted by name. The selection handler relies on these objects,
                    // UserAndProfiles-style users and KeyValuePair profiles, being the item data.
                    var userTreeViewItem = menuSearchTreeViewPanel.AddTreeViewItem(null, user.Title, user.Id, user);

                    foreach (var profile in user.Profiles.OrderBy(t => t.Value))
                    {
                        menuSearchTreeViewPanel.AddTreeViewItem(userTreeViewItem, profile.Value, profile.Key, profile);
                    }
                }

                // The detail area is reset because the previous selection is no longer in the
                // tree.
                NavigateToEmptyView();

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public object SelectedObject { get; set; }

        private bool CanCancel()
        {
            return State == StateEnum.Edit;
        }

        /// <summary>
        /// Throws away unsaved edits by reloading the selected object and showing it again. Without
        /// admin rights, it only resets the state and switches the ribbon back to its first tab.
        /// </summary>
        private void Cancel()
        {
            if (!repository.CurrentUser.CanAdministrateUsers())
            {
                State = StateEnum.None;
                navigationManager.Ribbon.SelectedTabIndex = 0;
                return;
            }

            // Offline there is nothing to reload from, so the selection is dropped.
            if (!IsOnline())
            {
                SelectedObject = null;
                NavigateToEmptyView();
            }
            else if (SelectedObject is UserContainer)
            {
                var selectedUserContainer = SelectedObject as UserContainer;
                // Asks the repository again for the user by id; the edited container is replaced,
                // and a null result means it no longer exists, so the empty view is shown.
                selectedUserContainer = repository.AdminGetUser(selectedUserContainer.User.Id);
                SelectedObject = selectedUserContainer;

                if (selectedUserContainer == null)
                {
                    NavigateToEmptyView();
                }
                else
                {
                    NavigateToUserView(selectedUserContainer);
                }
            }
            else if (SelectedObject is ProfileFieldContainer)
            {
                var selectedProfile = SelectedObject as ProfileFieldContainer;
                selectedProfile = repository.AdminGetProfile(selectedProfile.Profile.Id);
                SelectedObject = selectedProfile;

                // The default-email toggle is synced with the reloaded profile, since an earlier
                // SetAsDefault may have checked it without saving.
                ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = selectedProfile != null && selectedProfile.Profile.IsDefaultEmailProfile();

                if (selectedProfile == null)
                {
                    NavigateToEmptyView();
                }
                else
                {
                    NavigateToProfileView(selectedProfile);
                }
            }

            State = StateEnum.None;

            RaiseRibbonChanged();
        }

        /// <summary>
        /// Save is allowed only in Edit state with a non-blank title on the current user or
        /// profile. Any other object type in SelectedObject is treated as a programming error and
        /// throws, even from this CanExecute check.
        /// </summary>
        private bool CanSave()
        {
            var hasValidTitle = false;

            switch (SelectedObject)
            {
                case UserContainer container:
                    hasValidTitle = !string.IsNullOrWhiteSpace(container.User.Title);
                    break;
                case ProfileFieldContainer fieldContainer:
                    hasValidTitle = !string.IsNullOrWhiteSpace(fieldContainer.Profile.Title);
                    break;
                case null:
                    break;
                default:
                    throw new InvalidOperationException("Invalid type");
            }

            return State == StateEnum.Edit && hasValidTitle;
        }

        private void Save()
        {
            if (!IsOnline())
            {
                messageService.Error(Resources.UserProfileAdminSaveTitle, Resources.UserProfleAdminFunctionOnlyOnlineAvailable);
                return;
            }
            if (!repository.CurrentUser.CanAdministrateUsers())
            {
                messageService.Error(Resources.BackgroundUnsufficientRights_Title, Resources.BackgroundUnsufficientRights);
                return;
            }

            // State is cleared before saving so the ribbon leaves edit mode; the SID conflict
            // branch puts it back to Edit to let the user correct the data.
            State = StateEnum.None;

            // The Guid tag of the selected tree item tells whether the saved object is already in
            // the tree. After NewUser clears the tree there is no selection, so selectedId is
            // Guid.Empty and the saved user is added as a new root item.
            Guid selectedId = SelectedTreeViewItem?.Tag is Guid ? (Guid)SelectedTreeViewItem.Tag : Guid.Empty;

            switch (SelectedObject)
            {
                case UserContainer userContainer:
                    try
                    {
                        // A missing SID only produces a notice; saving goes on without a directory
                        // account.
                        if (string.IsNullOrEmpty(userContainer.User.SID))
                        {
                            messageService.Information(Resources.UserProfileAdminSaveUserTitle, Resources.UserProfileAdminSaveUserADUserMissing);
                        }

                        // Asks the Web API whether another account already uses this SID, passing
                        // the user id and the SID as query parameters.
                        if (HttpClientWebApiAdapter.Get<bool>("v1", "User/SecurityAccountExists", string.Format("id={0}", userContainer.User.Id), "sid=" + userContainer.User.SID))
                        {
                            messageService.Error(Resources.UserProfileAdminSaveUserTitle, Resources.UserProfileAdminSaveUserSIDAlreadyExists);
                            // On a conflict the login name is cleared and the SID gets a new
                            // unique value from a fixed prefix and a fresh GUID, so a second save
                            // does not hit the same conflict. The record is not saved.
                            userContainer.User.LoginName = null;
                            userContainer.User.SID = "oouser-" + Guid.NewGuid().ToString();
                            State = StateEnum.Edit;
                        }
                        else
                        {
                            repository.AdminSave(userContainer);
                            // After saving, the stored copy is read back, so the views show what
                            // the repository holds rather than the edited instance.
                            SelectedObject = userContainer = repository.AdminGetUser(userContainer.User.Id);

                            if (SelectedObject == null)
                            {
                                messageService.Error(Resources.UserProfileAdminSaveUserTitle, Resources.UserProfileAdminSaveUserError);
                            }
                            else if (userContainer.User.Id != selectedId)
                            {
                                // A user whose id differs from the selected item is new to the
                                // tree: it is added as a root item and selected, which fires the
                                // tree selection handler for it.
                                menuSearchTreeViewPanel.AddTreeViewItem(null, userContainer.User.Title, userContainer.User.Id, userContainer.User).IsSelected = true;
                            }
                            else if (SelectedTreeViewItem != null)
                            {
                                // For an existing item only the header is refreshed, in case the
                                // title changed.
                                SelectedTreeViewItem.Header = userContainer.User.Title;
                            }
                        }
                        
                        // Reached in the conflict case too, so the unsaved user stays on screen
                        // for editing; if the read-back returned null, the view gets null.
                        NavigateToUserView(userContainer);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Error saving user: {0}", ex);
                        messageService.Error(Resources.UserProfileAdminSaveUserTitle, Resources.UserProfileAdminSaveUserError);
                        NavigateToEmptyView();
                    }
                    break;
                case ProfileFieldContainer profileFieldContainer:
                    try
                    {
                        repository.AdminSave(profileFieldContainer);
                        // A profile without an organization unit is still saved; the user is only
                        // told about it.
                        if (!profileFieldContainer.Profile.OrganizationUnitId.HasValue)
                        {
                            messageService.Information(Resources.UserProfileAdminSaveProfileTitle, Resources.UserProfileAdminSaveProfileOUMissing);
                        }

                        SelectedObject = profileFieldContainer = repository.AdminGetProfile(profileFieldContainer.Profile.Id);

                        if (SelectedObject == null)
                        {
                            messageService.Error(Resources.UserProfileAdminSaveProfileTitle, Resources.UserProfileAdminSaveProfileError);
                            NavigateToEmptyView();
                        }
                        else
                        {
                            if (profileFieldContainer.Profile.Id != selectedId)
                            {
                                // A new profile is added under the user node.
                                // SelectedRootTreeViewItem resolves to that node whether the user
                                // or one of its profiles is selected.
                                SelectedRootTreeViewItem.IsExpanded = true;
                                menuSearchTreeViewPanel.AddTreeViewItem(SelectedRootTreeViewItem, profileFieldContainer.Profile.Title, profileFieldContainer.Profile.Id, profileFieldContainer.Profile).IsSelected = true;
                            }
                            else if (SelectedTreeViewItem != null)
                            {
                                SelectedTreeViewItem.Header = profileFieldContainer.Profile.Title;
                            }
                            NavigateToProfileView(profileFieldContainer);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Error saving profile: {0}", ex);
                        messageService.Error(Resources.UserProfileAdminSaveProfileTitle, Resources.UserProfileAdminSaveProfileError);
                        NavigateToEmptyView();
                    }
                    break;
                default:
                    throw new InvalidOperationException("Invalid type");
            }

            RaiseRibbonChanged();
        }

        /// <summary>
        /// Casts the tree's selected item, so every item in the tree is expected to be a
        /// TreeViewItem.
        /// </summary>
        private TreeViewItem SelectedTreeViewItem
        {
            get
            {
                return (TreeViewItem)this.menuSearchTreeViewPanel.treeView.SelectedItem;
            }
        }

        /// <summary>
        /// Walks up one level only: a selected profile node gives its user node, and a selected
        /// root node gives itself. With nothing selected it returns null.
        /// </summary>
        private TreeViewItem SelectedRootTreeViewItem
        {
            get
            {
                var selected = SelectedTreeViewItem;
                if (selected != null && selected.Parent is TreeViewItem)
                {
                    selected = (TreeViewItem)selected.Parent;
                }
                return selected;
            }
        }

        private bool CanAssignOrganizationUnit()
        {
            return this.SelectedObject is ProfileFieldContainer;
        }

        /// <summary>
        /// Opens the organization picker with the profile's current unit preselected, then applies
        /// the choice to the profile and enters edit mode. The direct cast depends on
        /// CanAssignOrganizationUnit having limited SelectedObject to profiles.
        /// </summary>
        private void AssignOrganizationUnit()
        {
            var organizationalToProfileViewModel = ServiceLocator.Current.GetInstance<AssignOrganizationToProfileDialogViewModel>();

            var profile = (ProfileFieldContainer)this.SelectedObject;

            if (profile != null)
            {
                organizationalToProfileViewModel.SelectedOrganization = organizationalToProfileViewModel.Organizations
                    .FirstOrDefault(x => x.Id == profile.Profile.OrganizationUnitId);
            }

            var dialogResult = dialogService.ShowDialog(organizationalToProfileViewModel);
            // A cancelled dialog or an empty selection leaves the profile unchanged.
            if (dialogResult == true && organizationalToProfileViewModel.SelectedOrganization != null)
            {
                // Units that the current user may not use are rejected with their path in the
                // message, and nothing is assigned.
                if (!organizationalToProfileViewModel.SelectedOrganization.UserCanUse)
                {
                    messageService.Error(Resources.WindowTitleOrganizationUnitAssignment, string.Format(Resources.AssignOrganizationUnitNotAllowed, organizationalToProfileViewModel.SelectedOrganization.Path));
                    return;
                }

                var id = organizationalToProfileViewModel.SelectedOrganization.Id;
                // Only the in-memory profile changes here; saving it needs a later Save.
                repository.UpdateProfileWithAssignedOrganizationData(id, profile);
                State = StateEnum.Edit;
                this.NavigateToProfileView(profile);
            }
        }

        /// <summary>
        /// Directory linking is offered only for on-premises connectivity and only when a user is
        /// selected.
        /// </summary>
        private bool CanAssignADUser()
        {
            return ConnectivityManager.IsOnPremises() && SelectedObject is UserContainer;
        }

        /// <summary>
        /// Links the selected user to a directory account chosen in the people picker and switches
        /// to edit mode. Only the first picked object is used.
        /// </summary>
        private void AssignAdUser()
        {
            var UserContainer = this.SelectedObject as UserContainer;
            if (UserContainer == null)
            {
                return;
            }

            var dialog = Core.Security.WindowsPeoplePickerBuilder.SingleUserPicker();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var objectCollection = dialog.SelectedObjects;
                if (objectCollection.Length < 1)
                {
                    return;
                }

                var directoryObject = objectCollection[0];
                string sidString;
                // Without a SID the account cannot be linked, so the offline warning is shown
                // instead.
                if (directoryObject.TryGetSid(out sidString))
                {
                    UserContainer.User.SID = sidString;
                    // The login name is the picked account's UPN and goes both to the record and
                    // to the shared user view model.
                    UserContainer.User.LoginName = userViewModel.LoginName = directoryObject.Upn;
                    // An existing title is kept; the directory display name fills it only when it
                    // is empty.
                    if (string.IsNullOrEmpty(UserContainer.User.Title))
                    {
                        UserContainer.User.Title = directoryObject.Name;
                    }
                    if (messageService.Question(Resources.UserProfileAdminLinkADTitle, Resources.UserProfileAdminLinkAD))
                    {
                        // A null user name and password with Secure authentication binds with the
                        // current Windows credentials.
                        using (var directoryEntry = new DirectoryEntry(directoryObject.Path, null, null, AuthenticationTypes.Secure))
                        {
                            this.SyncDirectoryPropertiesWithUser(directoryEntry, UserContainer);
                        }
                        this.NavigateToUserView(UserContainer);
                    }
                    // Edit mode is entered even if the user declines the sync, because SID and
                    // login name have already changed.
                    State = StateEnum.Edit;
                    return;
                }

                DirectoryObjectExtensions.ShowOfflineWarning(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Copies claim values from the server into the user's text fields; which field takes which
        /// claim comes from each field definition's ExternalReference.
        /// </summary>
        private void SyncDirectoryPropertiesWithUser(DirectoryEntry directoryEntry, UserContainer userContainer)
        {
            using (var proxy = Core.Repository.ServiceAdapter.WcfProxyFactory.CreateInstance<SettingWebServiceClient>())
            {
                var claimsUser = new List<Claim>();
                // The first sAMAccountName value is the account name sent to the claims service;
                // this read happens before the try, so a failure here reaches the caller.
                var userName = Convert.ToString(directoryEntry.Properties["sAMAccountName"][0]);
                try
                {
                    claimsUser = proxy.GetClaimsForUser(userName);

                    // Locked fields are skipped, and only fields of Text type with a non-empty
                    // external reference are considered.
                    foreach(var fieldContainer in userContainer.Fields.Where(x => !x.Field.Locked))
                    {
                        var field = fieldContainer.Field;
                        var definition = this.repository.FieldDefinitions.FirstOrDefault(t => t.Id == field.FieldDefinitionId);
                        if (definition != null && definition.FieldType == FieldTypeEnum.Text)
                        {
                            if (!string.IsNullOrEmpty(definition.ExternalReference))
                            {
                                var claim = claimsUser.FirstOrDefault(c => c.m_type == definition.ExternalReference);
                                // A field changes only when a matching claim exists, its value
                                // differs, and the field is in the default document language;
                                // other language variants keep their text.
                                if (claim != null && field.Text != claim.m_value && field.LCID == JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultDocumentLanguageLcid)
                                {
                                    field.Text = claim.m_value;
                                    // The changed field is flagged for saving so the next Save
                                    // writes it.
                                    field.Command = SyncCommandEnum.Save;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed claims lookup is only logged; fields already changed before the
                    // failure keep their new values.
                    Trace.TraceError("Error while retrieving Claims from User '" + userName + "'. Exception: " + e.ToMessageStack());
                }
            }
        }

        private bool CanDeleteProfile()
        {
            return this.State == StateEnum.None && SelectedObject is ProfileFieldContainer;
        }

        /// <summary>
        /// Deletes the selected profile after confirmation and moves the tree selection to the
        /// owning user node.
        /// </summary>
        private void DeleteProfile()
        {
            if (!(SelectedObject is ProfileFieldContainer))
            {
                return;
            }

            if (messageService.Question(Resources.ProfileControllerDeleteProfileQuestionTitle, Resources.ProfileControllerDeleteProfileQuestion))
            {
                this.repository.AdminDelete(SelectedObject as ProfileFieldContainer);
                // The parent is found through the still-selected profile node, the node is removed
                // from it, and then the parent is selected.
                this.SelectedRootTreeViewItem.Items.Remove(this.SelectedTreeViewItem);
                this.SelectedRootTreeViewItem.IsSelected = true;
                RaiseRibbonChanged();
            }
        }

        private bool CanCopyProfile()
        {
            return this.State == StateEnum.None && SelectedObject is ProfileFieldContainer;
        }

        /// <summary>
        /// Creates a copy of the selected profile in edit mode; it is stored only when Save runs.
        /// </summary>
        private void CopyProfile()
        {
            if (!(SelectedObject is ProfileFieldContainer))
            {
                return;
            }

            State = StateEnum.Edit;

            // Despite its name, the variable holds the copied profile container.
            ProfileFieldContainer userContainer = this.repository.Copy(SelectedObject as ProfileFieldContainer);
            SelectedObject = userContainer;

            this.NavigateToProfileView(userContainer);
        }

        private bool CanNewProfile()
        {
            return this.State == StateEnum.None && SelectedObject != null;
        }

        /// <summary>
        /// Starts a new profile for the selected user, or for the owner of the selected profile,
        /// found through its UserId.
        /// </summary>
        private void NewProfile()
        {
            if (SelectedObject == null)
            {
                return;
            }

            State = StateEnum.Edit;

            UserContainer userContainer = SelectedObject is UserContainer ? (UserContainer)SelectedObject : repository.AdminGetUser(((ProfileFieldContainer)SelectedObject).Profile.UserId);
            ProfileFieldContainer profileFieldContainer = repository.InitProfileFieldContainer(userContainer);

            SelectedObject = profileFieldContainer;
            NavigateToProfileView(profileFieldContainer);
        }

        private bool CanNewUser()
        {
            return State == StateEnum.None;
        }

        /// <summary>
        /// Starts an empty user in edit mode. Clearing the tree makes Save add the new user as a
        /// root item.
        /// </summary>
        private void NewUser()
        {
            UserContainer userContainer = this.repository.InitUserContainer();
            SelectedObject = userContainer;
            this.menuSearchTreeViewPanel.treeView.Items.Clear();

            this.NavigateToUserView(userContainer);
            State = StateEnum.Edit;
            RaiseRibbonChanged();
        }

        private bool CanCopyUser()
        {
            return this.State == StateEnum.None && SelectedObject is UserContainer;
        }

        /// <summary>
        /// Creates an edited copy of the selected user; the tree is kept, so Save compares the
        /// copy's id with the original's selected node.
        /// </summary>
        private void CopyUser()
        {
            if (!(SelectedObject is UserContainer))
            {
                return;
            }

            UserContainer userContainer = this.repository.Copy(SelectedObject as UserContainer);
            SelectedObject = userContainer;

            this.NavigateToUserView(userContainer);
            State = StateEnum.Edit;
            RaiseRibbonChanged();
        }

        private bool CanDeleteUser()
        {
            return this.State == StateEnum.None && SelectedObject is UserContainer;
        }

        /// <summary>
        /// Deletes the selected user after confirmation, empties the tree and shows the empty view.
        /// The ribbon refresh also runs when the user declines.
        /// </summary>
        private void DeleteUser()
        {
            if (!IsOnline())
            {
                messageService.Error(Resources.UserControllerDeleteUserQuestionTitle, Resources.UserProfleAdminFunctionOnlyOnlineAvailable);
                return;
            }

            UserContainer user = SelectedObject as UserContainer;
            if (user == null)
            {
                return;
            }

            if (messageService.Question(Resources.UserControllerDeleteUserQuestionTitle, string.Format(Resources.UserControllerDeleteUserQuestion,user.User.Title)))
            {
                this.repository.Delete(user);
                this.menuSearchTreeViewPanel.treeView.Items.Clear();
                SelectedObject = null;
                NavigateToEmptyView();
            }
            RaiseRibbonChanged();
        }

        private bool CanSetAsDefault()
        {
            return SelectedObject is ProfileFieldContainer;
        }

        /// <summary>
        /// Marks the selected profile as the default email profile and checks the ribbon toggle.
        /// RaiseChanged is called only when the profile was not already the default.
        /// </summary>
        private void SetAsDefault()
        {
            var profileContainer = SelectedObject as ProfileFieldContainer;
            if (profileContainer == null)
            {
                return;
            }

            if (!profileContainer.Profile.IsDefaultEmailProfile())
            {
                this.RaiseChanged();
            }

            profileContainer.Profile.SetDefault(ProfileDefault.Outlook);
            ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = true;
        }

        /// <summary>
        /// Builds the tree panel and its selection handling. It must run before any member that
        /// uses menuSearchTreeViewPanel.
        /// </summary>
        public NavigationExpanderItem GetUserProfileAdministrationMenuGroup()
        {
            menuSearchTreeViewPanel = new MenuSearchTreeViewPanel{ DataContext = this };
            menuSearchTreeViewPanel.PreviewSelection += navigationManager.PreviewSelection;
            // Selecting an item reloads the matching user or profile, leaves edit mode, adjusts
            // the ribbon groups and navigates to its view.
            menuSearchTreeViewPanel.treeView.SelectedItemChanged += (sender, args) =>
            {
                var tv = args.OriginalSource as TreeView;
                args.Handled = true;
                if (tv != null && tv.SelectedItem != null)
                {
                    // The handling is queued on the dispatcher at Send priority instead of running
                    // inside SelectedItemChanged, so the reload and navigation happen after the
                    // tree has finished changing its selection.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                    {
                        var selectedItem = ((TreeViewItem)tv.SelectedItem).DataContext;
                        selected = true;

                        // Users appear as UserAndProfiles when they come from Search and as User
                        // when Save adds them. The two checks below cover the profile forms in the
                        // same way: KeyValuePair from Search and Profile from Save.
                        if (selectedItem is UserAndProfiles || selectedItem is User)
                        {
                            var userId = selectedItem is UserAndProfiles ? ((UserAndProfiles)selectedItem).Id : ((User)selectedItem).Id;
                            UserContainer selectedUserContainer = this.repository.AdminGetUser(userId);

                            this.SelectedObject = selectedUserContainer;
                            State = StateEnum.None;

                            this.ribbonProfileGroupBox.Visibility = Visibility.Visible;
                            this.ribbonManagementGroupBox.Visibility = Visibility.Collapsed;
                            this.ribbonUserGroupBox.Visibility = Visibility.Collapsed;

                            BindRibbon();
                            RaiseRibbonChanged();

                            this.NavigateToUserView(selectedUserContainer);
                        }

                        if (selectedItem is KeyValuePair<Guid, string> || selectedItem is Profile)
                        {
                            // This id belongs to a profile and is used for the profile lookup.
                            var userId = selectedItem is KeyValuePair<Guid, string> ? ((KeyValuePair<Guid, string>)selectedItem).Key : ((Profile)selectedItem).Id;
                            ProfileFieldContainer selectedProfile = this.repository.AdminGetProfile(userId);
                            
                            this.SelectedObject = selectedProfile;
                            State = StateEnum.None;
                            
                            this.ribbonProfileGroupBox.Visibility = Visibility.Visible;
                            ribbonProfileGroupBox.DefaultEmailProfileButton.IsChecked = selectedProfile != null && selectedProfile.Profile.IsDefaultEmailProfile();

                            this.ribbonManagementGroupBox.Visibility = Visibility.Visible;
                            // A new share command is bound on each profile selection. The
                            // permission button stays hidden on this screen.
                            this.ribbonManagementGroupBox.ShareProfileButton.Command = new DelegateCommand(ShareProfile, CanShareProfile);
                            this.ribbonManagementGroupBox.PermissionButton.Visibility = Visibility.Collapsed;

                            this.ribbonUserGroupBox.Visibility = Visibility.Collapsed;

                            BindRibbon();

                            RaiseRibbonChanged();

                            this.NavigateToProfileView(selectedProfile);
                        }
                    }));
                }
            };

            return new NavigationExpanderItem
            {
                Header = Resources.MenuItemUserProfileAdministration,
                IsControlExpanded = false,
                Panel = menuSearchTreeViewPanel,
                Controller = this
            };
        }

        /// <summary>
        /// Resets the panel when the user leaves it: selection, tree and search text are cleared,
        /// and the property change updates the bound search box.
        /// </summary>
        public void Unselect()
        {
            this.selected = false;
            SelectedObject = null;
            this.menuSearchTreeViewPanel.treeView.Items.Clear();
            this.SearchText = string.Empty;
            this.RaisePropertyChanged(() => SearchText);

        }

        /// <summary>
        /// Runs each time the panel is activated. Only the first call after Unselect rebinds the
        /// ribbon and shows the empty view; later calls return early.
        /// </summary>
        public void SetSelectedStatus()
        {
            if (selected)
            {
                return;
            }

            selected = true;

            BindRibbon();
            var request = new NavigationUri<EmptyUserProfileAdministrationView, EmptyUserProfileAdministrationViewModel>(new EmptyUserProfileAdministrationViewModel());

            regionManager.RequestNavigate("MainContentRegion", request);

            ribbonFieldOptionsGroupBox.RaiseCanExecuteChanged();
        }

        private bool CanShareProfile()
        {
            return SelectedObject != null && repository.IsOnline;
        }

        /// <summary>
        /// Shows the permission dialog for the selected profile and, on OK, rebuilds its share list
        /// from the dialog rows.
        /// </summary>
        private void ShareProfile()
        {
            var fieldContainer = SelectedObject as ProfileFieldContainer;
            if (fieldContainer != null)
            {
                // A missing share list is created first so the loop below and the rebuild after
                // the dialog can use it.
                if (fieldContainer.Profile.ProfileShares == null)
                {
                    fieldContainer.Profile.ProfileShares = new List<ProfileShare>();
                }

                profilePermissionDialogViewModel.ProfileItems.Clear();
                profilePermissionDialogViewModel.Refresh();

                // Add owner
                var userContainer = repository.AdminGetUser(fieldContainer.Profile.UserId);
                // The owner row is fixed: it cannot be changed, it has empty ids, and it grants
                // author and both co-signer permissions but not on-behalf-of.
                var ownerProfileItem = new ProfileItem()
                {
                    Changable = false,
                    ImageSource = StaticResources.AccountTypeIconUserSmall,
                    ProfileShareId = Guid.Empty,
                    AccountId = Guid.Empty,
                    SID = userContainer.User.SID,
                    Text = userContainer.User.Title + (!string.IsNullOrEmpty(userContainer.User.LoginName) ? " (" + userContainer.User.LoginName + ")" : string.Empty),
                    UseSharedProfileAsAuthor = true,
                    UseSharedProfileAsCoSigner = true,
                    UseSharedProfileAsCoSignerCertified = true
               };
                profilePermissionDialogViewModel.ProfileItems.Add(ownerProfileItem);

                // Add shares.
                foreach (var profileShare in fieldContainer.Profile.ProfileShares)
                {
                    // Users, groups and other account types each get their own icon.
                    var profileItem = new ProfileItem()
                                          {
                                              Changable = true,
                                              ImageSource = profileShare.AccountType == AccountTypeEnum.User ? (StaticResources.AccountTypeIconUserSmall) : (profileShare.AccountType == AccountTypeEnum.Group ? StaticResources.AccountTypeIconUserGroupSmall : StaticResources.AccountTypeIconJalneTroUserGroupSmall),
                                              ProfileShareId = profileShare.Id,
                                              AccountId = profileShare.AccountId,
                                              AccountType = profileShare.AccountType,
                                              SID = profileShare.SID,
                                              Text = profileShare.Title + (!string.IsNullOrEmpty(profileShare.LoginName) ? " (" + profileShare.LoginName + ")" : string.Empty),
                                          };

                    // All permission flags start off, and only those in the share's Permissions
                    // list are switched on; a null list leaves all four off.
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

                profilePermissionDialogViewModel.ObjectName = fieldContainer.Profile.Title;

                if (profilePermissionDialogViewModel.ProfileItems.Count > 0)
                {
                    profilePermissionDialogViewModel.SelectedProfileItem = profilePermissionDialogViewModel.ProfileItems.FirstOrDefault();
                }

                var dialog = new ProfilePermissionDialog { DataContext = profilePermissionDialogViewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                profilePermissionDialogViewModel.Window = dialog;
                var result = dialog.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    // The old shares are copied before the list is cleared, so their titles and
                    // login names can be reused below.
                    var existingShares = fieldContainer.Profile.ProfileShares.ToList();
                    fieldContainer.Profile.ProfileShares.Clear();
                    foreach (var profileShare in profilePermissionDialogViewModel.ProfileItems)
                    {
                        // Rows that cannot be changed, which here means the owner row, are left
                        // out of the stored shares.
                        if (profileShare.Changable)
                        {
                            var shareToProfile = new ProfileShare();
                            // Rows added in the dialog carry empty ids and get new GUIDs for the
                            // share and the account.
                            shareToProfile.Id = profileShare.ProfileShareId == Guid.Empty ? Guid.NewGuid() : profileShare.ProfileShareId;
                            shareToProfile.AccountId = profileShare.AccountId == Guid.Empty ? Guid.NewGuid() : profileShare.AccountId;
                            shareToProfile.AccountType = profileShare.AccountType;
                            shareToProfile.ProfileId = fieldContainer.Profile.Id;

                            var text = profileShare.Text;
                            // Existing shares keep their stored title and login. Other rows split the
                            // display text at the last '(': "Ann (ann@x)" gives the title "Ann" and
                            // the login "ann@x".
                            var original = existingShares.FirstOrDefault(s => s.Id == profileShare.ProfileShareId);
                            // For "Ann (ann@x)", of length 11, idx is 4; the login is Substring(5,
                            // 11 - 4 - 2), which is "ann@x", without the brackets. Text ending in
                            // ")" with no "(" gives -1 and falls to the whole-text branch.
                            var idx = text.EndsWith(")") ? text.LastIndexOf('(') : -1;
                            if (original != null)
                            {
                                shareToProfile.Title = original.Title;
                                shareToProfile.LoginName = original.LoginName;
                            }
                            else if (idx > -1)
                            {
                                shareToProfile.Title = text.Substring(0, idx).Trim();
                                shareToProfile.LoginName = text.Substring(idx + 1, text.Length - idx - 2).Trim();
                            }
                            else
                            {
                                shareToProfile.Title = text;
                                shareToProfile.LoginName = string.Empty;
                            }

                            shareToProfile.SID = profileShare.SID;
                            shareToProfile.Permissions = new List<PermissionsEnum>();

                            if (profileShare.UseSharedProfileOnBehalfOf)
                            {
                                shareToProfile.Permissions.Add(PermissionsEnum.UseSharedProfileOnBehaveOf);
                            }

                            if (profileShare.UseSharedProfileAsAuthor)
                            {
                                shareToProfile.Permissions.Add(PermissionsEnum.UseSharedProfileAsAuthor);
                            }

                            if (profileShare.UseSharedProfileAsCoSignerCertified)
                            {
                                shareToProfile.Permissions.Add(PermissionsEnum.UseSharedProfileAsCoSignerCertified);
                            }

                            if (profileShare.UseSharedProfileAsCoSigner)
                            {
                                shareToProfile.Permissions.Add(PermissionsEnum.UseSharedProfileAsCoSigner);
                            }

                            // A share with no permission left is dropped, so clearing every
                            // checkbox for an account removes its share.
                            if (shareToProfile.Permissions.Count > 0)
                            {
                                fieldContainer.Profile.ProfileShares.Add(shareToProfile);
                            }
                        }
                    }

                    // The profile has changed in memory only, so edit mode enables Save and
                    // Cancel.
                    State = StateEnum.Edit; 
                }
            }
        }
    }
}
