/*
 * Lets an administrator see and change which users and groups belong to each role, then send those
 * changes to the setting web service. The navigation panel lists each RoleEnum value that is not
 * marked obsolete. Selecting a role sets selectedRole, rebinds the ribbon, loads that role's
 * members into SecurityAccounts and navigates the main region. The add and remove commands change
 * that collection and record pending changes in addedAccounts and removedAccounts, matched by SID,
 * and they set IsModified, which enables Save and Cancel. Save sends the removals and then the
 * additions before requesting a repository sync, and Cancel reloads the role from the server.
 */
namespace JalneTro.Setting.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.DirectoryServices;
    using System.DirectoryServices.AccountManagement;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows;

    using JalneTro.Core;
    using JalneTro.Core.Classes;
    using JalneTro.Core.DialogService;
    using JalneTro.Core.Helper;
    using JalneTro.Core.Interfaces;
    using JalneTro.Core.Network;
    using JalneTro.Core.JalneTroService;
    using JalneTro.Core.Repository;
    using JalneTro.Core.Repository.Events;
    using JalneTro.Core.Repository.ServiceAdapter;
    using JalneTro.Core.Security;
    using JalneTro.Core.Security.ViewModels;
    using JalneTro.Core.Security.Views;
    using JalneTro.Core.WaitDialog;
    using JalneTro.Organization.Controller;
    using JalneTro.Ribbon;
    using JalneTro.Setting.Controller.Localization;
    using JalneTro.Setting.ViewModels;
    using JalneTro.Setting.Views;
    using JalneTro.Shared.Enum;
    using JalneTro.Shell;
    using JalneTro.Shell.Views;

    using CubicOrange.Windows.Forms.ActiveDirectory;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// Exported through MEF so its imports are filled in. It also supplies the navigation menu
    /// group, acts as the ribbon command target and answers Prism navigation requests for the
    /// authorization view.
    /// </summary>
    [Export]
    public class AuthorizationController : ControllerBase, ISelectableController, IConfirmNavigationRequest, INavigationAware
    {
        [Import]
        public IRegionManager RegionManager;

        /// <summary>
        /// Only its PreviewSelection handler is used, attached to the navigator panel so that it
        /// sees each selection before the panel acts on it.
        /// </summary>
        [Import]
        private NavigationManager navigationManager;

        /// <summary>
        /// Set from the importing constructor. Its IsOnline flag gates every editing command, and
        /// it runs the sync that follows a save.
        /// </summary>
        private IRepositoryProxy repository;
        
        [Import]
        private IMessageService messageService;
        
        [Import]
        private IDialogService dialogService;

        /// <summary>
        /// The role whose members are shown. Save writes to this role and Cancel reloads it, so it
        /// has to be set before either one runs.
        /// </summary>
        private RoleEnum selectedRole;

        /// <summary>
        /// Accounts added since the last load or save. LoadSecurityAccountsByRole creates this
        /// list, so it stays null until a role has been loaded.
        /// </summary>
        private List<UserGroupItem> addedAccounts;

        /// <summary>
        /// Accounts removed since the last load or save. Like addedAccounts, it is created by
        /// LoadSecurityAccountsByRole and matched by SID.
        /// </summary>
        private List<UserGroupItem> removedAccounts;

        private NavigationExpanderItem authorizationMenu;

        /// <summary>
        /// Created in GetAuthorizationMenuGroup. ExpandMenu, Unselect and SetSelectedStatus
        /// dereference it, so that method must run first.
        /// </summary>
        private MenuListViewPanel navigatorPanel;

        private bool isModified;

        /// <summary>
        /// The list bound to the view. Loading clears and refills this one instance rather than
        /// replacing it, so existing bindings keep working.
        /// </summary>
        private ObservableCollection<UserGroupItem> securityAccounts = new ObservableCollection<UserGroupItem>();

        // Property Memebers
        private UserGroupItem selectedSecurityAccount;
        
        private string panelTitel;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AuthorizationController"/> class.
        /// </summary>
        [ImportingConstructor]
        public AuthorizationController(
            SettingRibbonTabViewModel ribbonTab,
            IRepositoryProxy proxy) : base(ribbonTab)
        {
            // The repository has to be assigned before UpdateRibbon, because the command
            // predicates created there read it.
            this.repository = proxy;

            UpdateRibbon();
            // Pushes this controller's group boxes into the shared ribbon tab.
            // NavigatorPanelOnItemSelected and SetSelectedStatus call it again when this
            // controller becomes active.
            BindRibbon();
        }

        /// <summary>
        /// Wires the Save, Cancel, add and remove commands and sets which group boxes are visible.
        /// Each CanExecute predicate is re-evaluated whenever IsModified or SelectedSecurityAccount
        /// raises CanExecuteChanged.
        /// </summary>
        private void UpdateRibbon()
        {
            this.ribbonEditCustomizableFieldsGroupBox.Visibility = Visibility.Visible;
            this.ribbonEditCustomizableFieldsGroupBox.SaveButton.Command = new DelegateCommand(this.Save, this.CanSave);
            this.ribbonEditCustomizableFieldsGroupBox.CancelButton.Command = new DelegateCommand(this.Cancel, this.CanCancel);

            this.ribbonFieldDefinitionGroupBox.Visibility = Visibility.Collapsed;

            this.ribbonGlobalSecurityGroupBox.Visibility = Visibility.Visible;
            // Picking Windows accounts needs the repository to be online and an on-premises
            // connection. Adding application accounts needs only the online check.
            this.ribbonGlobalSecurityGroupBox.AddWindowsSecurityGroupCommand = new DelegateCommand(() => this.AddWindowsSecurityGroup(), () => this.repository.IsOnline && ConnectivityManager.IsOnPremises());
            this.ribbonGlobalSecurityGroupBox.AddJalneTroSecurityGroupCommand = new DelegateCommand(() => this.AddJalneTroGroup(), () => this.repository.IsOnline);
            this.ribbonGlobalSecurityGroupBox.AddOnlineSecurityAccountButton.Command = this.ribbonGlobalSecurityGroupBox.AddJalneTroSecurityGroupCommand;
            // Exactly one add button is visible and enabled. On premises it is the split button,
            // which runs the Windows picker; otherwise it is the online button, which runs the
            // application picker.
            this.ribbonGlobalSecurityGroupBox.AddSecurityGroupSplitButton.Visibility = ConnectivityManager.IsOnPremises() ? Visibility.Visible : Visibility.Collapsed;
            this.ribbonGlobalSecurityGroupBox.AddSecurityGroupSplitButton.IsEnabled = ConnectivityManager.IsOnPremises();
            this.ribbonGlobalSecurityGroupBox.AddOnlineSecurityAccountButton.Visibility = !ConnectivityManager.IsOnPremises() ? Visibility.Visible : Visibility.Collapsed;
            this.ribbonGlobalSecurityGroupBox.AddOnlineSecurityAccountButton.IsEnabled = !ConnectivityManager.IsOnPremises();
            if (ConnectivityManager.IsOnPremises())
            {
                this.ribbonGlobalSecurityGroupBox.AddSecurityGroupSplitButton.Command = this.ribbonGlobalSecurityGroupBox.AddWindowsSecurityGroupCommand;
            }
            else
            {
                this.ribbonGlobalSecurityGroupBox.AddSecurityGroupSplitButton.Command = this.ribbonGlobalSecurityGroupBox.AddJalneTroSecurityGroupCommand;
            }

            this.ribbonGlobalSecurityGroupBox.RemoveSecurityGroupButton.Command = new DelegateCommand(() => this.RemoveSecurityGroup(), () => this.CanRemoveSecurityGroup());
        }

        /// <summary>
        /// Opens the application people picker and adds each non-null selection through AddAccount.
        /// If the dialog is cancelled, the message and availability flags are still recomputed.
        /// </summary>
        private void AddJalneTroGroup()
        {
            var viewModel = new JalneTroPeoplePickerViewModel(() => this.repository.IsOnline, true, true, JalneTroPeoplePickerViewModel.SearchViaOrganizationWebServiceClient);
            var view = new JalneTroPeoplePicker { DataContext = viewModel };
            var ownerWindow = WindowHandleHelper.GetActiveWpfWindow();

            if (DialogHelper.ShowDialog(view, ownerWindow, true) == true)
            {
                foreach (var result in viewModel.SelectedResults)
                {
                    if (result != null)
                    {
                        // The icon defaults to the application-group icon and changes to the user
                        // icon only for User accounts.
                        var icon = Core.StaticResources.AccountTypeIconJalneTroUserGroupSmall;
                        if (result.AccountType == AccountTypeEnum.User)
                        {
                            icon = Core.StaticResources.AccountTypeIconUserSmall;
                        }

                        // The picker supplies no separate login name, so Name fills both Text and
                        // LoginName, and the picker's Id becomes AccountId.
                        this.AddAccount(new UserGroupItem { AccountId = result.Id, AccountType = result.AccountType, SID = result.SID, Text = result.Name, LoginName = result.Name, ImageSource = icon });
                    }
                }
            }

            this.Message = this.securityAccounts.Count == 0 ? Resources.MessageNoAccountsForRole : null;

            this.RaisePropertyChanged(() => this.Message);
            this.RaisePropertyChanged(() => this.MessageAvailable);
            this.RaisePropertyChanged(() => this.AccountsAvailable);
        }

        /// <summary>
        /// Setting this raises CanExecuteChanged on both group boxes, so Save, Cancel and Remove
        /// enable or disable at once.
        /// </summary>
        private bool IsModified
        {
            get
            {
                return this.isModified;
            }

            set
            {
                this.isModified = value;
                this.ribbonGlobalSecurityGroupBox.RaiseCanExecuteChanged();
                this.ribbonEditCustomizableFieldsGroupBox.RaiseCanExecuteChanged();
            }
        }

        private bool CanCancel()
        {
            return this.IsModified;
        }

        private void Cancel()
        {
            // Reloading from the server throws away both pending lists and clears IsModified.
            this.LoadSecurityAccountsByRole(this.selectedRole);
        }

        private bool CanSave()
        {
            return this.IsModified && this.repository.IsOnline;
        }

        /// <summary>
        /// Removals are sent before additions. Say an SID sits in both lists, after being added,
        /// removed and added again: the service gets the removal first and the addition last.
        /// </summary>
        private void Save()
        {
            if (!this.repository.IsOnline)
            {
                this.messageService.Error(Resources.AuthorizationControllerMsgErrorOfflineCaption, Resources.AuthorizationControllerMsgErrorOffline);
                return;
            }

            // The wait dialog stays up until both the service calls and the triggered sync have
            // finished, or until the catch or finally block stops it.
            WaitDialogController.Start(Resources.WaitDialogMessageSynchronizeData, WindowHandleHelper.GetActiveWpfWindow(), false);

            try
            {
                using (var settingService = WcfProxyFactory.CreateInstance<SettingWebServiceClient>())
                {
                    if (this.removedAccounts.Count > 0)
                    {
                        this.removedAccounts.ForEach(x =>
                        {
                            // For a Group entry, the current domain's member SIDs go along with
                            // the account. This queries the directory once for each group.
                            settingService.RemoveRoleMember(
                                this.selectedRole,
                                new SecurityAccount { SID = x.SID, Id = x.AccountId, AccountType = x.AccountType, LoginName = x.LoginName, Name = x.Text },
                                this.GetMembersOfGroup(x));
                        });
                    }

                    if (this.addedAccounts.Count > 0)
                    {
                        this.addedAccounts.ForEach(x =>
                        {
                            settingService.AddRoleMember(
                                this.selectedRole,
                                new SecurityAccount { SID = x.SID, Id = x.AccountId, AccountType = x.AccountType, LoginName = x.LoginName, Name = x.Text },
                                this.GetMembersOfGroup(x));
                        });
                    }

                    // The lists are cleared only after every service call has returned. If any
                    // call throws, the catch block runs instead, so the lists stay intact and
                    // IsModified stays true, and the user can save again.
                    this.removedAccounts.Clear();
                    this.addedAccounts.Clear();
                    this.IsModified = false;
                    // The handler is attached before TrySync so that a sync which finishes during
                    // the call can still stop the wait dialog.
                    this.repository.SynchronizeFinishedEvent += this.RepositoryOnSynchronizeFinishedEvent;
                    if (!this.repository.TrySync(true, false))
                    {
                        this.repository.SynchronizeFinishedEvent -= this.RepositoryOnSynchronizeFinishedEvent;
                    }
                    else
                    {
                        Trace.TraceInformation("After saving accounts: Sync could not be invoked because another sync is currently ongoing. The changes have not been synced right now.");
                    }
                }
            }
            catch (Exception x)
            {
                Trace.TraceError("Error saving accounts: {0}", x.ToString());
                WaitDialogController.Stop(true, true);
                this.messageService.Error(Resources.ServerErrorTitle, Resources.ServerErrorText);
            }
            finally
            {
                // Detaching the handler on every exit path keeps repeated saves from stacking
                // subscriptions.
                this.repository.SynchronizeFinishedEvent -= this.RepositoryOnSynchronizeFinishedEvent;
                WaitDialogController.Stop(true, true);
            }
        }

        /// <summary>
        /// Detaches itself so that it handles one sync completion per save, then stops the wait
        /// dialog.
        /// </summary>
        private void RepositoryOnSynchronizeFinishedEvent(object sender, EventArgs eventArgs)
        {
            this.repository.SynchronizeFinishedEvent -= this.RepositoryOnSynchronizeFinishedEvent;
            WaitDialogController.Stop(true, true);
        }

        /// <summary>
        /// Only Group entries are expanded into member SIDs. User entries, and any other account
        /// type, send an empty string.
        /// </summary>
        private string GetMembersOfGroup(UserGroupItem item)
        {
            if (item.AccountType == AccountTypeEnum.Group)
            {
                return this.GetMembersOfGroup(item.SID);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks the group up by SID in the domain of the current context and returns the SIDs of
        /// its recursive members, joined with ";". For a group whose members resolve to SIDs sidA
        /// and sidB, the result is "sidA;sidB". An SID that cannot be found gives an empty string.
        /// Directory exceptions propagate to Save's catch block.
        /// </summary>
        private string GetMembersOfGroup(string sid)
        {
            using (var context = new PrincipalContext(ContextType.Domain))
            {
                var group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, sid);
                if (group == null)
                {
                    return string.Empty;
                }

                var sids = group.GetMembers(true).Select(x => x.Sid);
                return string.Join(";", sids);
            }
        }

        /// <summary>
        /// The setter replaces the whole collection and notifies. The methods in this class change
        /// the existing instance instead.
        /// </summary>
        public ObservableCollection<UserGroupItem> SecurityAccounts
        {
            get { return this.securityAccounts; }

            set
            {
                this.securityAccounts = value;
                this.RaisePropertyChanged(() => this.SecurityAccounts);
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged on the security group box so that Remove follows the selection.
        /// </summary>
        public UserGroupItem SelectedSecurityAccount
        {
            get
            {
                return this.selectedSecurityAccount;
            }

            set
            {
                this.selectedSecurityAccount = value;
                this.RaisePropertyChanged(() => this.SelectedSecurityAccount);

                this.ribbonGlobalSecurityGroupBox.RaiseCanExecuteChanged();
            }
        }

        private bool CanRemoveSecurityGroup()
        {
            return this.SelectedSecurityAccount != null && this.repository.IsOnline;
        }

        /// <summary>
        /// CanRemoveSecurityGroup makes sure a selection exists before this runs. The account is
        /// recorded in removedAccounts only once per SID, then taken out of the visible list.
        /// </summary>
        private void RemoveSecurityGroup()
        {
            if (this.removedAccounts.FirstOrDefault(x => x.SID == this.SelectedSecurityAccount.SID) == null)
            {
                this.removedAccounts.Add(this.selectedSecurityAccount);
            }

            this.securityAccounts.Remove(this.selectedSecurityAccount);

            this.Message = this.securityAccounts.Count == 0 ? Resources.MessageNoAccountsForRole : null;

            this.RaisePropertyChanged(() => this.SecurityAccounts);
            this.RaisePropertyChanged(() => this.Message);
            this.RaisePropertyChanged(() => this.MessageAvailable);
            this.RaisePropertyChanged(() => this.AccountsAvailable);

            // Clearing the selection disables Remove until the user picks another account.
            this.SelectedSecurityAccount = null;
            this.IsModified = true;
        }

        /// <summary>
        /// Opens the Windows user and group picker. Each selection is turned into a UserGroupItem
        /// keyed by its domain SID.
        /// </summary>
        private void AddWindowsSecurityGroup()
        {
            var dialog = WindowsPeoplePickerBuilder.MultiUserAndGroupPicker();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (var selectedObject in dialog.SelectedObjects)
                {
                    var win32entry = new DirectoryEntry(selectedObject.Path);

                    // objectSid is stored as binary, and SecurityIdentifier turns it into the
                    // string form ("S-1-5-...") that is used for SID matching in this class.
                    var sid = new SecurityIdentifier((byte[])win32entry.Properties["objectSid"][0], 0).Value;

                    // A schema class of "user" maps to User. Any other class, such as "group", is
                    // treated as Group, so Save will try to expand its members.
                    var icon = selectedObject.SchemaClassName == "user" ? Core.StaticResources.AccountTypeIconUserSmall : Core.StaticResources.AccountTypeIconUserGroupSmall;
                    var type = selectedObject.SchemaClassName == "user" ? AccountTypeEnum.User : AccountTypeEnum.Group;
                    // Directory accounts have no service Id, so AccountId is Guid.Empty, and the
                    // UPN becomes the login name.
                    this.AddAccount(new UserGroupItem { AccountId = Guid.Empty, AccountType = type, SID = sid, Text = selectedObject.Name, LoginName = selectedObject.Upn, ImageSource = icon });
                }
            }

            this.Message = this.securityAccounts.Count == 0 ? Resources.MessageNoAccountsForRole : null;

            this.RaisePropertyChanged(() => this.Message);
            this.RaisePropertyChanged(() => this.MessageAvailable);
            this.RaisePropertyChanged(() => this.AccountsAvailable);
        }

        /// <summary>
        /// Adding an account cancels any pending removal with the same SID, records the addition
        /// once and shows the account once. For example, if account S is removed and then picked
        /// again, S leaves removedAccounts, goes into addedAccounts and reappears in the list. A
        /// null argument changes nothing.
        /// </summary>
        private void AddAccount(UserGroupItem newAccount)
        {
            if (newAccount == null)
            {
                return;
            }

            var item = this.removedAccounts.FirstOrDefault(x => x.SID == newAccount.SID);
            this.removedAccounts.Remove(item);

            item = this.addedAccounts.FirstOrDefault(x => x.SID == newAccount.SID);
            if (item == null)
            {
                this.addedAccounts.Add(newAccount);
            }

            item = this.SecurityAccounts.FirstOrDefault(x => x.SID == newAccount.SID);
            if (item == null)
            {
                this.SecurityAccounts.Add(newAccount);
            }

            this.IsModified = true;
        }

        /// <summary>
        /// Resets all edit state and then fills the list from the service. This is the only place
        /// where the pending lists are created.
        /// </summary>
        private void LoadSecurityAccountsByRole(RoleEnum role)
        {
            this.securityAccounts.Clear();

            this.addedAccounts = new List<UserGroupItem>();
            this.removedAccounts = new List<UserGroupItem>();
            this.IsModified = false;
            this.Message = null;

            // When Connect fails, the list stays empty and the offline message is shown instead of
            // the no-accounts message.
            if (ConnectivityManager.Connect())
            {
                try
                {
                    using (var service = WcfProxyFactory.CreateInstance<SettingWebServiceClient>())
                    {
                        var accounts = service.GetRoleMembers(role);
                        this.securityAccounts.Clear();
                        // Icons follow the account type: User gets the user icon, Group gets the
                        // group icon, and any other type gets the application-group icon.
                        accounts
                            .Select(x => new UserGroupItem
                            {
                                AccountId = x.Id,
                                AccountType = x.AccountType,
                                SID = x.SID,
                                Text = x.Name,
                                LoginName = x.LoginName,
                                ImageSource = x.AccountType == AccountTypeEnum.User ? Core.StaticResources.AccountTypeIconUserSmall : x.AccountType == AccountTypeEnum.Group ? Core.StaticResources.AccountTypeIconUserGroupSmall : Core.StaticResources.AccountTypeIconJalneTroUserGroupSmall
                            })
                            .ToList()
                            .ForEach(x =>
                            {
                                this.securityAccounts.Add(x);
                            });
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged. The list is left empty, so the no-accounts message
                    // follows.
                    Trace.TraceError("Exception loading accounts: {0}", ex.ToString());
                }

                if (this.securityAccounts.Count == 0)
                {
                    this.Message = Resources.MessageNoAccountsForRole;
                }
            }
            else
            {
                this.Message = Resources.MessageNoEditInOfflineMode;
            }

            // Message has a private setter with no notification, so these raises are what update
            // the view.
            this.RaisePropertyChanged(() => this.Message);
            this.RaisePropertyChanged(() => this.MessageAvailable);
            this.RaisePropertyChanged(() => this.AccountsAvailable);
        }

        /// <summary>
        /// FullTitle is built from this value, so its change is raised here too.
        /// </summary>
        public string PanelTitel
        {
            get
            {
                return this.panelTitel;
            }

            set
            {
                this.panelTitel = value;
                this.RaisePropertyChanged(() => this.PanelTitel);
                this.RaisePropertyChanged(() => this.FullTitle);
            }
        }

        public string Title
        {
            get { return Resources.TitleSettingsAuthorization; }
        }

        /// <summary>
        /// Joins the fixed section title and the role title with ": ". While PanelTitel is null,
        /// the result ends with ": ".
        /// </summary>
        public string FullTitle
        {
            get { return string.Format("{0}: {1}", this.Title, this.PanelTitel); }
        }

        /// <summary>
        /// The null check matters because the public SecurityAccounts setter accepts null.
        /// </summary>
        public bool AccountsAvailable
        {
            get { return this.SecurityAccounts != null && this.SecurityAccounts.Count > 0; }
        }

        public string Message { get; private set; }

        public bool MessageAvailable
        {
            get { return !string.IsNullOrEmpty(this.Message); }
        }

        /// <summary>
        /// Builds the navigator panel and its expander. The role items are filled in later, each
        /// time the expander opens.
        /// </summary>
        public NavigationExpanderItem GetAuthorizationMenuGroup()
        {
            this.navigatorPanel = new MenuListViewPanel { DataContext = this };
            this.navigatorPanel.PreviewSelection += this.navigationManager.PreviewSelection;
            this.navigatorPanel.ItemSelected += this.NavigatorPanelOnItemSelected;

            this.authorizationMenu = new NavigationExpanderItem
            {
                Header = Resources.NavigationItemAuthorization,
                IsControlExpanded = false,
                Panel = this.navigatorPanel,
                Controller = this
            };
            this.authorizationMenu.PropertyChanged += this.AuthorizationMenuOnPropertyChanged;

            return this.authorizationMenu;
        }

        /// <summary>
        /// Only acts when IsControlExpanded changes to true. Collapsing the expander or changing
        /// other properties has no effect.
        /// </summary>
        private void AuthorizationMenuOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "IsControlExpanded")
            {
                return;
            }

            if (!((NavigationExpanderItem)sender).IsControlExpanded)
            {
                return;
            }

            this.ExpandMenu();
        }

        /// <summary>
        /// Rebuilds the role list on every expansion.
        /// </summary>
        private void ExpandMenu()
        {
            this.navigatorPanel.ClearItems();
            var currentUser = this.repository.CurrentUser;

            var obsoleteEnumMembers = new List<RoleEnum>();
            var type = typeof(RoleEnum);
            // The static fields of the enum are its members. The compiler-generated instance field
            // carries no ObsoleteAttribute, so it is never read here.
            var members = type.GetFields();

            foreach (var memberInfo in members)
            {
                var customAttributes = memberInfo.GetCustomAttributes(true);
                foreach (var customAttribute in customAttributes)
                {
                    var obsoleteAttribute = customAttribute as ObsoleteAttribute;
                    if (obsoleteAttribute != null)
                    {
                        // The argument to GetValue is ignored for static fields, so passing the
                        // Type object still returns the enum member.
                        obsoleteEnumMembers.Add((RoleEnum)memberInfo.GetValue(type));
                    }
                }
            }

            // GetRoleDisplayText throws for any role it does not map. A new RoleEnum member that
            // is not obsolete would make this loop throw, unless a case is added there.
            foreach (var role in Enum.GetValues(typeof(RoleEnum)))
            {
                if (!obsoleteEnumMembers.Contains((RoleEnum)role))
                {
                    var items = this.GetRoleDisplayText((RoleEnum)role);
                    // The role value is stored with the item, and NavigatorPanelOnItemSelected
                    // casts its sender back to RoleEnum.
                    this.navigatorPanel.AddListBoxViewItem(items, role);
                }
            }
        }

        private void NavigatorPanelOnItemSelected(object sender, RoutedEventArgs routedEventArgs)
        {
            // selectedRole is set first because the title lookup and the reload both read it.
            this.selectedRole = (RoleEnum)sender;
            this.BindRibbon();
            this.PanelTitel = this.GetRoleDisplayText(this.selectedRole);
            this.LoadSecurityAccountsByRole(this.selectedRole);

            var navUri = new NavigationUri<AuthorizationView, RoleEnum>(this.selectedRole);
            this.RegionManager.RequestNavigate("MainContentRegion", navUri);
        }

        private string GetRoleDisplayText(RoleEnum role)
        {
            switch (role)
            {
                case RoleEnum.Developer:
                    return Resource.Developer;
                case RoleEnum.SysAdmin:
                    return Resource.SysAdmin;
                case RoleEnum.OrganisationAdmin:
                    return Resource.OrganisationAdmin;
                case RoleEnum.UserAdmin:
                    return Resource.UserAdmin;
                case RoleEnum.TemplateAdmin:
                    return Resource.TemplateAdmin;
                case RoleEnum.CampaignAdmin:
                    return Resource.CampaignAdmin;
                case RoleEnum.SnippetAdmin:
                    return Resource.SnippetAdmin;
                case RoleEnum.User:
                    return Resource.User;
                default:
                    throw new InvalidOperationException(string.Format("Unknown value for enum '{0}': '{1}'", "RoleEnum", role));
            }
        }

        public void Unselect()
        {
            this.navigatorPanel.ClearItems();
            this.navigatorPanel.Unselect();
        }

        /// <summary>
        /// Rebinds the ribbon to this controller. When SelectFirstItem returns true, the method
        /// stops there. Otherwise it navigates straight to the OrganisationAdmin view without
        /// loading any accounts.
        /// </summary>
        public void SetSelectedStatus()
        {
            this.BindRibbon();
            if (this.navigatorPanel.SelectFirstItem())
            {
                return;
            }

            var navUri = new NavigationUri<AuthorizationView, RoleEnum>(RoleEnum.OrganisationAdmin);
            this.RegionManager.RequestNavigate("MainContentRegion", navUri);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Keeps all the Pages with the same type and parameters loaded and doesn't raise navigation events.
        /// </summary>
        /// <param name="navigationContext">An object containing navigation parameters.</param>
        /// <returns>True, always.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Unused.
        /// </summary>
        /// <param name="navigationContext">Not used.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Requests navigation to be confirmed.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The callback that must be called to continue navigation.</param>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Passes true at once, so navigation away is never held back here.
            continuationCallback.Invoke(true);
        }
    }
}
