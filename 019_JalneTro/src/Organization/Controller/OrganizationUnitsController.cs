/*
 * Drives the organization-unit screen: it keeps the tree of units in the navigation panel, the
 * unit currently shown in the main content region, and the ribbon commands that create, edit,
 * delete, schedule and set permissions on units. A user action runs a ribbon or context-menu
 * command, which changes the repository and then reloads the container before the view is shown
 * again. State, the ribbon group boxes, BindRibbon and IsValid come from ControllerBase and set
 * which commands are enabled. Two pending fields hold a new unit or a new scheduled version until
 * Save or Cancel clears them. GetOrganizationsMenuGroup must run before Unselect, because it
 * creates the panel that Unselect uses.
 */
#region using
using FontAwesome.WPF;
using Fluent;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core.Classes;
using JalneTro.Core.Interfaces;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;
using JalneTro.Organization.ViewModels;
using JalneTro.Organization.Views;
using JalneTro.Shared.Helper.Extensions;
using JalneTro.Shell;
using JalneTro.Shell.ViewModels;
using JalneTro.Shell.Views;
using JalneTro.UI.Components.Shared.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
#endregion

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// Exported through MEF, so the container creates it and fills the [Import] fields after the
    /// importing constructor has run; the constructor therefore must not use _regionManager or
    /// _messageService.
    /// </summary>
    [Export]
    public class OrganizationUnitsController : ControllerBase, IConfirmNavigationRequest, INavigationAware, ISelectableController
    {
        /// <summary>
        /// Used for every navigation into the main content region, whether to the organization view
        /// or to the empty placeholder view.
        /// </summary>
        [Import]
        private IRegionManager _regionManager;

        /// <summary>
        /// Shows the rights error in SaveExecute and the yes/no question before a delete.
        /// </summary>
        [Import]
        private IMessageService _messageService;

        /// <summary>
        /// Shared with the rest of the shell; supplies the redirect flag, the ribbon and the
        /// PreviewSelection check that can veto leaving the current edit.
        /// </summary>
        private readonly NavigationManager _navigationManager;

        /// <summary>
        /// Created only in GetOrganizationsMenuGroup; Unselect dereferences it, so calling Unselect
        /// before that method would fail.
        /// </summary>
        private MenuTreeViewPanel _menuTreeViewPanel;
        /// <summary>
        /// Unsaved unit made by CreateSibling or CreateChild; set to null again by Save, Cancel and
        /// NavigateTo.
        /// </summary>
        private OrganizationUnitContainer _newOrganization;
        /// <summary>
        /// Unsaved scheduled version made by NewScheduled; Save prefers _newOrganization over this
        /// one when both are set.
        /// </summary>
        private OrganizationUnitContainer _newScheduledOrganization;

        private OrganizationUnitContainer _selectedOrganization;
        /// <summary>
        /// The unit shown in the main region; many CanExecute checks treat null as "nothing
        /// selected".
        /// </summary>
        public OrganizationUnitContainer SelectedOrganization
        {
            get
            {
                return _selectedOrganization;
            }
            set
            {
                // Returning early skips a PropertyChanged event when the same container is
                // assigned again.
                if (_selectedOrganization == value)
                {
                    return;
                }

                _selectedOrganization = value;
                RaisePropertyChanged(() => SelectedOrganization);
            }
        }
        /// <summary>
        /// Guid.Empty stands for "no selection"; Cancel relies on this to choose the empty view,
        /// and CreateChild passes it on as a parent id when nothing is selected.
        /// </summary>
        public Guid SelectedOrganizationId
        {
            get
            {
                // A null container gives Guid.Empty through the null-conditional and the
                // coalescing operator.
                return SelectedOrganization?.OrganizationUnit.Id ?? Guid.Empty;
            }
        }

        [ImportingConstructor]
        public OrganizationUnitsController(
            IRepositoryProxy repository,
            OrganizationRibbonTabViewModel ribbonTab,
            NavigationManager navigationManager)
            : base(repository, ribbonTab)
        {
            // The constructor clears the selection so the ribbon starts with no unit chosen.
            _navigationManager = navigationManager;
            SelectedOrganization = null;

            // The user and profile groups are hidden, so this controller shows only the
            // organization, management and scheduling groups.
            ribbonUserGroupBox.Visibility = Visibility.Collapsed;
            ribbonProfileGroupBox.Visibility = Visibility.Collapsed;

            // Each ribbon button gets a DelegateCommand pairing an action with its CanExecute
            // check; the context menu built later reuses these same commands.
            ribbonOrganizationGroupBox.SaveButton.Command = new DelegateCommand(Save, CanSave);
            ribbonOrganizationGroupBox.CancelButton.Command = new DelegateCommand(CancelDialog, CanCancel);
            ribbonOrganizationGroupBox.CreateSiblingButton.Command = new DelegateCommand(CreateSibling, CanCreateSibling);
            ribbonOrganizationGroupBox.CreateChildButton.Command = new DelegateCommand(CreateChild, CanCreateChild);
            ribbonOrganizationGroupBox.DeleteButton.Command = new DelegateCommand(Delete, CanDelete);

            ribbonManagementGroupBox.PermissionButton.Command = new DelegateCommand(AddPermission, CanAddPermission);
            ribbonManagementGroupBox.ShareProfileButton.Visibility = Visibility.Collapsed;
            ribbonManagementGroupBox.ManageSignatureProfileButton.Visibility = Visibility.Collapsed;

            ribbonSchedulingGroupBox.ScheduleButton.Command = new DelegateCommand(NewScheduled, CanNewScheduled);
            ribbonSchedulingGroupBox.ChangeDateButton.Command = new DelegateCommand(ChangeScheduledDate, CanChangeScheduledDate);
            ribbonSchedulingGroupBox.DiscardButton.Command = new DelegateCommand(DiscardScheduled, CanDiscardScheduled);

            ribbonUserAdministrationGroupBox.Visibility = Visibility.Collapsed;
            // Runs after all commands are set, so the ribbon is bound with its full command set.
            BindRibbon();
        }

        #region Button Action
        /// <summary>
        /// Entry point of the Save button; it may ask a question first and then hands the work to
        /// SaveExecute.
        /// </summary>
        private void Save()
        {
            // A pending new unit or scheduled version becomes the selection so that it is the one
            // saved; _newOrganization wins if both are set.
            if (_newOrganization != null || _newScheduledOrganization != null)
            {
                SelectedOrganization = _newOrganization ?? _newScheduledOrganization;
            }

            // More than one date version while the current one is being edited means a scheduled
            // version also exists, so the user is asked before the current version is saved.
            if (SelectedOrganization.AvailableDateVersions.Count > 1 && SelectedOrganization.IsCurrentDateVersion)
            {
                GenericMessageBox
                    .ShowDialog<bool?>(Application.Current.MainWindow,
                                JalneTro.Core.Resources.MessageSave,
                                JalneTro.Core.Resources.MessageSaveCurrentVersionOrganizationUnitWhileScheduledExistsQuestion,
                                FontAwesomeIcon.QuestionCircle)
                    .WithButton(JalneTro.Core.Resources.ButtonSave, true)
                    .WithButton(JalneTro.Core.Resources.ButtonDiscard, false)
                    .WithButton(JalneTro.Core.Resources.ButtonCancel, null, true, true)
                    .Show(
                        result =>
                        {
                            // Save runs SaveExecute, Discard runs Cancel and drops the edits, and
                            // the Cancel button returns null, which leaves the edit open.
                            if (result.HasValue)
                            {
                                if (result.Value)
                                {
                                    SaveExecute();
                                }
                                else
                                {
                                    Cancel();
                                }
                            }
                        });
            }
            else
            {
                SaveExecute();
            }
        }

        /// <summary>
        /// Saves the selection, reloads it from the repository, then updates the tree node and
        /// shows the unit again.
        /// </summary>
        private void SaveExecute()
        {
            // Users without the administration right get an error and nothing is saved; State
            // stays Edit.
            if (!repository.CurrentUser.CanAdministrateOrganizations())
            {
                _messageService.Error(JalneTro.Core.Resources.BackgroundUnsufficientRights_Title, JalneTro.Core.Resources.BackgroundUnsufficientRights);
                return;
            }

            repository.Save(SelectedOrganization);
            // SelectedOrganizationId is read before the assignment, so the reload uses the saved
            // unit's id and date version.
            SelectedOrganization = repository.GetOrganizationUnitContainer(SelectedOrganizationId, SelectedOrganization.DateVersion);

            // Leaving Edit state turns Save and Cancel off again and turns the create, delete and
            // scheduling commands back on.
            State = StateEnum.None;

            //Ordner wurde neu hinzugefügt
            if (_newOrganization != null)
            {
                //Navigationsliste neu Aufbauen
                MenuTreeViewItemViewModel menuTreeViewItem = new MenuTreeViewItemViewModel(GetOrganizationNavigationItem(SelectedOrganization.OrganizationUnit, repository.GetAllOrganizationUnits(false).ToLookup(x => x.ParentId))) { IsEnabled = true };

                // A unit with no parent is a new root and goes to the top level; FirstRootCreated
                // tells listeners that the root list changed.
                if (SelectedOrganization.OrganizationUnit.ParentId == null)
                {
                    NavigationTreeViewItems.Add(menuTreeViewItem);
                    FirstRootCreated(this, EventArgs.Empty);
                }
                else
                {
                    // Otherwise the new node goes under its parent's node; if the parent node is
                    // not found, the tree is left as it is.
                    MenuTreeViewItemViewModel parentTreeViewItemVM = GetTreeViewItem(NavigationTreeViewItems, SelectedOrganization.OrganizationUnit.ParentId.Value);

                    if (parentTreeViewItemVM != null)
                    {
                        parentTreeViewItemVM.Children.Add(menuTreeViewItem);
                    }
                }

                // Selects the new node so the tree highlight matches the saved unit.
                SetSelectedItem(NavigationTreeViewItems, SelectedOrganizationId);
            }
            else
            {
                //Ordnerinhalt wurde geändert
                MenuTreeViewItemViewModel menuTreeViewItem = GetTreeViewItem(NavigationTreeViewItems, SelectedOrganizationId);
                // An existing unit only needs its node title refreshed, since its place in the
                // tree does not change on save.
                if (menuTreeViewItem != null)
                    menuTreeViewItem.NavigationItem.Name = SelectedOrganization.OrganizationUnit.Title;
            }
            // Clearing both pending fields after the tree update means the next Save works on
            // SelectedOrganization alone.
            _newOrganization = null;
            _newScheduledOrganization = null;

            // The view receives both the container and this controller, so it can call back into
            // the controller.
            NavigationUri<OrganizationView, Tuple<OrganizationUnitContainer, IOrganizationController>> uri =
                new NavigationUri<OrganizationView, Tuple<OrganizationUnitContainer, IOrganizationController>>(new Tuple<OrganizationUnitContainer, IOrganizationController>(SelectedOrganization, this));

            _regionManager.RequestNavigate(RegionNames.MainContentRegion, uri);
        }

        /// <summary>
        /// Discard after a confirmation, or at once when the navigation manager flags a redirect.
        /// </summary>
        private void CancelDialog()
        {
            // A user cancel asks first; only the Discard button, which returns true, goes on to
            // Cancel.
            if (!_navigationManager.IsRedirect)
            {
                GenericMessageBox.ShowDialog<bool?>(Application.Current.MainWindow,
                                JalneTro.Core.Resources.ButtonDiscardChangesTitle,
                                JalneTro.Core.Resources.ButtonDiscardChangesText,
                                FontAwesomeIcon.None)
                    .WithButton(JalneTro.Core.Resources.ButtonDiscard, true)
                    .WithButton(JalneTro.Core.Resources.ButtonCancel, false, true)
                    .Show(
                        result =>
                        {
                            if (result.HasValue && result.Value)
                            {
                                Cancel();
                            }
                        });
            }
            else
            {
                Cancel();
                // The flag is reset so that the next cancel asks for confirmation again.
                _navigationManager.IsRedirect = false;
            }
        }

        /// <summary>
        /// Drops all pending edits and shows the stored state of the selection again.
        /// </summary>
        private void Cancel()
        {
            State = StateEnum.None;
            _newOrganization = null;
            _newScheduledOrganization = null;

            // A user without administration rights is sent to the first ribbon tab and the main
            // region is left unchanged.
            if (!repository.CurrentUser.CanAdministrateOrganizations())
            {
                _navigationManager.Ribbon.SelectedTabIndex = 0;
                return;
            }

            // Nothing selected, for example while a first unit was being created, means there is
            // nothing to reload, so the empty view is shown.
            if (SelectedOrganizationId == Guid.Empty)
            {
                var uri = new NavigationUri<EmptyOrganizationView, string>(string.Empty);
                _regionManager.RequestNavigate(RegionNames.MainContentRegion, uri);
            }
            else
            {
                // Reloads without a date version, discarding any edits held in the in-memory
                // container.
                SelectedOrganization = repository.GetOrganizationUnitContainer(SelectedOrganizationId);
                NavigateToContainer(SelectedOrganization);
            }
        }

        /// <summary>
        /// Starts a new unit under the same parent as the selection.
        /// </summary>
        private void CreateSibling()
        {
            State = StateEnum.Edit;

            //Wenn das definierte Parent Element null ist, dann wird das Root Element als Parent Element gesetzt (Datenbank Erzwingung)

            Guid parentId = (SelectedOrganization?.OrganizationUnit?.ParentId).GetValueOrDefault();

            _newOrganization = repository.InitOrganizationUnitContainer(parentId);
            NavigateToContainer(_newOrganization);
        }

        /// <summary>
        /// Creating is blocked while an edit is open, so only one pending new unit exists at a
        /// time.
        /// </summary>
        private bool CanCreateSibling()
        {
            return State == StateEnum.None;
        }

        /// <summary>
        /// Starts a new unit under the selection; with nothing selected, the parent id is
        /// Guid.Empty.
        /// </summary>
        private void CreateChild()
        {
            State = StateEnum.Edit;

            Guid parentId = SelectedOrganizationId;

            _newOrganization = repository.InitOrganizationUnitContainer(parentId);
            NavigateToContainer(_newOrganization);
        }

        private bool CanCreateChild()
        {

            // With no selection and no units at all, there is no parent to use, so a child cannot
            // be created; a root can still be made with CreateSibling.
            if (SelectedOrganization == null && repository.GetAllOrganizationUnits(false).Count == 0)
            {
                return false;
            }

            return State == StateEnum.None;
        }

        /// <summary>
        /// Deletes the selection after a yes/no question, then moves the selection to the parent.
        /// </summary>
        private void Delete()
        {
            if (_messageService.Question(
                    JalneTro.Core.Resources.OrganizationControllerDeleteOrgQuestionTitle,
                    JalneTro.Core.Resources.OrganizationControllerDeleteOrgQuestion))
            {
                // The parent id is read before the delete so it is still available after the
                // repository removes the unit.
                Guid? parentId = SelectedOrganization.OrganizationUnit.ParentId;

                repository.Delete(SelectedOrganization);

                MenuTreeViewItemViewModel deletedTreeViewItemVM = GetTreeViewItem(NavigationTreeViewItems, SelectedOrganizationId);

                if (parentId != null)
                {
                    MenuTreeViewItemViewModel parentTreeViewItemVM = GetTreeViewItem(NavigationTreeViewItems, parentId.Value);
                    // The parent is selected before the deleted node is removed, so the highlight
                    // moves to the parent rather than vanishing.
                    SetSelectedItem(NavigationTreeViewItems, parentId.Value);

                    parentTreeViewItemVM.Children.Remove(deletedTreeViewItemVM);

                    SelectedOrganization = repository.GetOrganizationUnitContainer(parentId.Value);
                }
                else
                {
                    // A deleted root is removed from the top level and FirstRootCreated is raised
                    // because the root list changed.
                    NavigationTreeViewItems.Remove(deletedTreeViewItemVM);
                    FirstRootCreated(this, EventArgs.Empty);
                }

                // Child counts changed, so the organization buttons check their CanExecute again.
                ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Delete is allowed only for a selected leaf outside Edit state; a unit with children must
        /// be emptied first.
        /// </summary>
        private bool CanDelete()
        {
            if (State == StateEnum.Edit || SelectedOrganization == null)
            {
                return false;
            }

            return SelectedOrganization.OrganizationUnit.ChildIds.Count == 0;
        }

        private bool CanCancel()
        {
            return State == StateEnum.Edit;
        }

        /// <summary>
        /// Public so that other code can ask whether saving is possible; it needs an open edit and
        /// a valid form.
        /// </summary>
        public bool CanSave()
        {
            return State == StateEnum.Edit && IsValid;
        }

        /// <summary>
        /// Opens the permission dialog for the pending new unit or the selection and writes the
        /// chosen accounts back into its permission list.
        /// </summary>
        private void AddPermission()
        {
            OrganizationUnitContainer organization = _newOrganization ?? SelectedOrganization;

            if (organization == null)
            {
                return;
            }

            // Creates the list when it is missing so that the permissions dialog and the
            // write-back below share one list instance.
            if (organization.OrganizationUnit.Permissions == null)
            {
                organization.OrganizationUnit.Permissions = new List<OrganizationUnitPermission>();
            }
            List<OrganizationUnitPermission> permissions = organization.OrganizationUnit.Permissions;

            PermissionDlgViewModel permissionDlg = new PermissionDlgViewModel { RepositoryProxy = repository };

            permissionDlg.DialogTitle = string.Format(JalneTro.Core.Resources.PermissionDialogPermissionForOU + " " + organization.OrganizationUnit.Title);

            // The only right offered is Create, shown as use of the unit, and it is checked and
            // locked for every account.
            List<PermissionItemConfig> definedPermissions = new List<PermissionItemConfig>
            {
                new PermissionItemConfig {Permission = Permission.Create, Title = JalneTro.Core.Resources.PermissionDialogUseOrganizationUnit, InitChecked = true, InitLocked = true},
            };

            permissionDlg.DefinePermissions(definedPermissions);
            permissionDlg.OrganizationUnitsVisible = Visibility.Hidden;
            permissionDlg.Accounts.Clear();
            // Each stored permission is copied into a fresh Account with Create checked and
            // locked, so the dialog edits copies and not the stored entries.
            permissions.ForEach(x =>
            {
                Account account = new Account()
                {
                    Id = x.Account.Id,
                    AccountType = x.Account.AccountType,
                    LoginName = x.Account.LoginName,
                    Name = x.Account.Name,
                    SID = x.Account.SID
                };

                account.Permissions.Add(new PermissionItem { Permission = Permission.Create, IsChecked = true, IsLocked = true });

                permissionDlg.Accounts.Add(account);
            });

            permissionDlg.SelectedAccount = permissionDlg.Accounts.FirstOrDefault();

            bool? result = new PermissionDlgView
            {
                DataContext = permissionDlg,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();

            // Only OK writes back; closing or cancelling leaves the list as it was.
            if (result.HasValue && result.Value)
            {
                // The list is rebuilt from the dialog: an account with any checked permission is
                // kept, and each entry stores only the account.
                permissions.Clear();
                permissionDlg
                    .Accounts
                    .Where(x => x.Permissions.Any(p => p.IsChecked))
                    .ToList()
                    .ForEach(x =>
                                {
                                    OrganizationUnitPermission add = new OrganizationUnitPermission
                                    {
                                        Account = new SecurityAccount { Id = x.Id, AccountType = x.AccountType, LoginName = x.LoginName, Name = x.Name, SID = x.SID }
                                    };
                                    permissions.Add(add);
                                });

                // A permission change is an unsaved edit, so Save and Cancel become available.
                State = StateEnum.Edit;
            }
        }

        private bool CanAddPermission()
        {
            return SelectedOrganization != null;
        }

        /// <summary>
        /// Asks for a future date and creates a scheduled version of the selection for that date,
        /// opened in Edit state.
        /// </summary>
        private void NewScheduled()
        {
            GenericMessageBox
                .ShowDialog<bool>(Application.Current.MainWindow,
                            JalneTro.Core.Resources.ScheduleChangesSelectDateDialogTitle,
                            JalneTro.Core.Resources.ScheduleChangesSelectDateDialogText,
                            FontAwesomeIcon.Calendar,
                            null,
                            null)
                .WithDateInput("date",
                                JalneTro.Core.Resources.ScheduleChangesSelectDateDialogDateLabel,
                                DateTime.Now.FirstOfNextMonth(),
                                null,
                                val => val.Date > DateTime.Now.Date ? null : JalneTro.Core.Resources.ScheduleChangesSelectDateDialogSelectFuture)
                .WithButton(JalneTro.Core.Resources.ButtonOK, true, true, false, FontAwesomeIcon.Check)
                .WithButton(JalneTro.Core.Resources.ButtonCancel, false, false, true, FontAwesomeIcon.Times)
                .DefaultResult(false)
                .Show(
                    (result, options) =>
                    {
                        if (result)
                        {
                            State = StateEnum.Edit;

                            var effectiveDate = options.GetOption<DateTime>("date");
                            // The new version is held as pending until Save or Cancel; the
                            // selection stays on the current version.
                            _newScheduledOrganization = repository.CreateScheduledVersion(SelectedOrganization, effectiveDate);

                            NavigateToContainer(_newScheduledOrganization);
                        }
                    });
        }

        /// <summary>
        /// At most one version may exist, so a second scheduled version cannot be created while one
        /// is pending.
        /// </summary>
        private bool CanNewScheduled()
        {
            return
                State == StateEnum.None &&
                SelectedOrganization != null &&
                SelectedOrganization.AvailableDateVersions.Count <= 1;
        }

        /// <summary>
        /// Moves an existing scheduled version to a new future date, saving it at once without Edit
        /// state.
        /// </summary>
        private void ChangeScheduledDate()
        {
            GenericMessageBox
                .ShowDialog<bool>(Application.Current.MainWindow,
                            JalneTro.Core.Resources.ScheduleChangesSelectDateDialogTitle,
                            JalneTro.Core.Resources.ScheduleChangesSelectDateDialogTextExisting,
                            FontAwesomeIcon.Calendar,
                            null,
                            null)
                .WithDateInput("date",
                                JalneTro.Core.Resources.ScheduleChangesSelectDateDialogDateLabel,
                                SelectedOrganization.DateVersion,
                                null,
                                val => val.Date > DateTime.Now.Date ? null : JalneTro.Core.Resources.ScheduleChangesSelectDateDialogSelectFuture)
                .WithButton(JalneTro.Core.Resources.ButtonOK, true, true, false, FontAwesomeIcon.Check)
                .WithButton(JalneTro.Core.Resources.ButtonCancel, false, false, true, FontAwesomeIcon.Times)
                .DefaultResult(false)
                .Show(
                    (result, options) =>
                    {
                        if (result)
                        {
                            var effectiveDate = options.GetOption<DateTime>("date");
                            repository.ChangeScheduledDate(SelectedOrganization, effectiveDate);
                            repository.Save(SelectedOrganization);

                            // force is true so NavigateTo reloads even if the id is unchanged, now
                            // showing the version for the new date.
                            NavigateTo(SelectedOrganizationId, effectiveDate, true);
                        }
                    });
        }

        /// <summary>
        /// Only a non-current version, which is a scheduled one, can have its date changed.
        /// </summary>
        private bool CanChangeScheduledDate()
        {
            return
                State == StateEnum.None &&
                SelectedOrganization != null &&
                !SelectedOrganization.IsCurrentDateVersion;
        }

        /// <summary>
        /// Deletes the shown scheduled version after confirmation, then reloads the unit.
        /// </summary>
        private void DiscardScheduled()
        {
            GenericMessageBox
                .ShowDialog<bool>(Application.Current.MainWindow,
                    JalneTro.Core.Resources.ConfirmDeletingScheduledChangesQuestionTitle,
                    string.Format(JalneTro.Core.Resources.ConfirmDeletingScheduledChangesQuestionText, SelectedOrganization.DateVersion.ToShortDateString()), 
                    FontAwesomeIcon.Trash)
                .WithButton(JalneTro.Core.Resources.ButtonDelete, true, true)
                .WithButton(JalneTro.Core.Resources.ButtonCancel, false, false, true)
                .DefaultResult(false)
                .Show(
                    (result, options) =>
                    {
                        if (result)
                        {
                            repository.DeleteScheduledVersion(SelectedOrganization);

                            // A null date with force reloads the same id and shows its default
                            // version in place of the deleted one.
                            NavigateTo(SelectedOrganizationId, null, true);
                        }
                    });
        }

        private bool CanDiscardScheduled()
        {
            return
                State == StateEnum.None &&
                SelectedOrganization != null &&
                !SelectedOrganization.IsCurrentDateVersion;
        }
        #endregion

        #region Organization Navigation
        /// <summary>
        /// Raised when a root is added or removed; invoked directly, without a null check.
        /// </summary>
        public event EventHandler FirstRootCreated;

        /// <summary>
        /// Depth-first search through nodes and their children; returns the first node with the id,
        /// or null when none matches.
        /// </summary>
        private MenuTreeViewItemViewModel GetTreeViewItem(IEnumerable<MenuTreeViewItemViewModel> collection, Guid id)
        {
            foreach (MenuTreeViewItemViewModel entry in collection)
            {
                if (entry.Id == id)
                {
                    return entry;
                }

                MenuTreeViewItemViewModel childResult = GetTreeViewItem(entry.Children, id);
                if (childResult != null)
                    return childResult;
            }

            return null;
        }

        /// <summary>
        /// Same depth-first walk as GetTreeViewItem, but selects the first match and reports
        /// whether one was found.
        /// </summary>
        public bool SetSelectedItem(ICollection<MenuTreeViewItemViewModel> collection, Guid id)
        {
            foreach (MenuTreeViewItemViewModel entry in collection)
            {
                if (entry.Id == id)
                {
                    entry.Select();
                    return true;
                }

                if (SetSelectedItem(entry.Children, id))
                {
                    return true;
                }
            }

            return false;
        }

        private Collection<MenuTreeViewItemViewModel> organizationTree;

        public Collection<MenuTreeViewItemViewModel> NavigationTreeViewItems
        {
            get
            {
                return organizationTree;
            }
            private set
            {
                organizationTree = value;
                RaisePropertyChanged(() => NavigationTreeViewItems);
            }
        }

        /// <summary>
        /// Builds a navigation item and, recursively, items for all its descendants, with children
        /// sorted by title.
        /// </summary>
        private NavigationItem GetOrganizationNavigationItem(OrganizationUnit organization, ILookup<Guid?, OrganizationUnit> ouUnitsByParentId)
        {
            // Copied into a local so that the Navigate lambda captures this unit's id.
            Guid id = organization.Id;

            return new NavigationItem()
            {
                Name = organization.Title,
                Id = id,
                IsEnabled = true,
                Navigate = () => NavigateTo(id),
                SubNavigationItems = ouUnitsByParentId[id].OrderBy(x => x.Title).Select(x => GetOrganizationNavigationItem(x, ouUnitsByParentId)).ToList()
            };
        }

        /// <summary>
        /// Loads and shows a unit; the tree's Navigate lambdas call this with only an id.
        /// </summary>
        public void NavigateTo(Guid id, DateTime? dateOfVersion = null, bool force = false)
        {
            // Selecting the unit already shown does nothing, unless a date is given or force is
            // set, as the scheduling commands do.
            if (SelectedOrganizationId == id && dateOfVersion == null && !force)
            {
                return;
            }

            // Only the pending new unit is dropped here; _newScheduledOrganization is left as it
            // is.
            _newOrganization = null;
            SelectedOrganization = repository.GetOrganizationUnitContainer(id, dateOfVersion);

            State = StateEnum.None;
            BindRibbon();

            // The selection changed, so all three command groups check their CanExecute again.
            ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
            ribbonManagementGroupBox.RaiseCanExecuteChanged();
            ribbonSchedulingGroupBox.RaiseCanExecuteChanged();

            NavigateToContainer(SelectedOrganization);
        }

        /// <summary>
        /// Shows a container in the main region, together with this controller as the view's
        /// callback target.
        /// </summary>
        private void NavigateToContainer(OrganizationUnitContainer organizationToNavigateTo)
        {
            NavigationUri<OrganizationView, Tuple<OrganizationUnitContainer, IOrganizationController>> uri =
                new NavigationUri<OrganizationView, Tuple<OrganizationUnitContainer, IOrganizationController>>(new Tuple<OrganizationUnitContainer, IOrganizationController>(organizationToNavigateTo, this));

            _regionManager.RequestNavigate(RegionNames.MainContentRegion, uri);
        }

        /// <summary>
        /// Rebuilds the whole tree from the repository and expands the top levels while they stay
        /// small.
        /// </summary>
        private void RefreshOrganizationTree()
        {
            if (NavigationTreeViewItems != null)
            {
                NavigationTreeViewItems.Clear();
            }
            // A new collection is assigned so that PropertyChanged fires and bound controls pick
            // up the rebuilt tree.
            NavigationTreeViewItems = new Collection<MenuTreeViewItemViewModel>();

            var ouUnitsByParentId = repository.GetAllOrganizationUnits(false).ToLookup(x => x.ParentId);

            // Units with a null ParentId form the top level, ordered by title.
            foreach (OrganizationUnit organizationUnitData in ouUnitsByParentId[null].OrderBy(x => x.Title))
            {
                MenuTreeViewItemViewModel menuTreeViewItem = new MenuTreeViewItemViewModel(GetOrganizationNavigationItem(organizationUnitData, ouUnitsByParentId)) { IsEnabled = true };

                NavigationTreeViewItems.Add(menuTreeViewItem);
            }

            //LazyExpandingNavigation
            int maxEntriesUntilExpand = 20;

            // Expands level by level until about 20 visible nodes; e.g. 5 roots with 4, 6 and 8
            // children: 5+4=9 and 9+6=15 expand, 15+8=23 exceeds 20, so the count is set to 20 and
            // expansion stops.
            var initalRoomItems = NavigationTreeViewItems.ToArray();
            int treeItemCount = initalRoomItems.Length;
            while (initalRoomItems.Length > 0 && treeItemCount < maxEntriesUntilExpand)
            {
                foreach (var treeItem in initalRoomItems)
                {
                    if (treeItem.Children.Count + treeItemCount > maxEntriesUntilExpand)
                    {
                        // Setting the count to the limit also ends the outer while loop, so no
                        // deeper level is expanded.
                        treeItemCount = maxEntriesUntilExpand;
                        break;
                    }

                    treeItemCount += treeItem.Children.Count;
                    treeItem.IsExpanded = true;
                }
                // The next pass looks at all children of this level, including nodes under parents
                // that were not expanded.
                initalRoomItems = initalRoomItems.SelectMany(x => x.Children).ToArray();
            }
        }

        #endregion

        #region Navigation Setup
        /// <summary>
        /// Creates the panel, tree and context menu for the organization section of the navigation
        /// and returns its expander.
        /// </summary>
        public NavigationExpanderItem GetOrganizationsMenuGroup()
        {
            _menuTreeViewPanel = new MenuTreeViewPanel() { DataContext = this };
            // The panel asks the navigation manager before a selection changes, so pending edits
            // can block leaving the unit.
            _menuTreeViewPanel.PreviewSelection += _navigationManager.PreviewSelection;

            RefreshOrganizationTree();

            NavigationExpanderItem organizationUnitMenu = new NavigationExpanderItem
            {
                Header = JalneTro.Core.Resources.OrganizationUnitControllerOrganizationName,
                IsControlExpanded = false,
                Panel = _menuTreeViewPanel,
                ExpandCommand = new DelegateCommand(ExpandOrganizationTreeView)
            };
            organizationUnitMenu.Controller = this;

            CreateOrganizationContextMenu(organizationUnitMenu);

            return organizationUnitMenu;
        }

        /// <summary>
        /// Builds the tree's context menu from the ribbon buttons so both run the same commands.
        /// </summary>
        private void CreateOrganizationContextMenu(NavigationExpanderItem organizationUnitMenu)
        {
            Fluent.ContextMenu contextMenu = new Fluent.ContextMenu();

            Separator separator = new Separator();

            // Command is shared, so enabling follows CanExecute; IsEnabled and Visibility are
            // copied once here and do not track later changes.
            Fluent.MenuItem siblingMenuItem = new Fluent.MenuItem()
            {
                Header = ribbonOrganizationGroupBox.CreateSiblingButton.Name,
                Command = ribbonOrganizationGroupBox.CreateSiblingButton.Command,
                IsEnabled = ribbonOrganizationGroupBox.CreateSiblingButton.IsEnabled,
                Visibility = ribbonOrganizationGroupBox.CreateSiblingButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/OrganizationCreateSiblingActiveSmall.png", UriKind.Relative))
                }
            };

            Fluent.MenuItem deleteMenuItem = new Fluent.MenuItem()
            {
                Header = ribbonOrganizationGroupBox.DeleteButton.Name,
                Command = ribbonOrganizationGroupBox.DeleteButton.Command,
                IsEnabled = ribbonOrganizationGroupBox.DeleteButton.IsEnabled,
                Visibility = ribbonOrganizationGroupBox.DeleteButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/DeleteActiveSmall.png", UriKind.Relative))
                }
            };
            Fluent.MenuItem childMenuItem = new Fluent.MenuItem()
            {
                Header = ribbonOrganizationGroupBox.CreateChildButton.Name,
                Command = ribbonOrganizationGroupBox.CreateChildButton.Command,
                IsEnabled = ribbonOrganizationGroupBox.CreateChildButton.IsEnabled,
                Visibility = ribbonOrganizationGroupBox.CreateChildButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/OrganizationCreateChildActiveSmall.png", UriKind.Relative))
                }
            };

            Fluent.MenuItem permissionMenuItem = new Fluent.MenuItem()
            {
                Header = ribbonManagementGroupBox.PermissionButton.Name,
                Command = ribbonManagementGroupBox.PermissionButton.Command,
                IsEnabled = ribbonManagementGroupBox.PermissionButton.IsEnabled,
                Visibility = ribbonManagementGroupBox.PermissionButton.Visibility,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("../../Resources/Ribbon/PermissionActiveSmall.png", UriKind.Relative))
                }
            };

            contextMenu.Items.Add(siblingMenuItem);
            contextMenu.Items.Add(childMenuItem);
            contextMenu.Items.Add(deleteMenuItem);
            contextMenu.Items.Add(separator);
            contextMenu.Items.Add(permissionMenuItem);

            // The menu belongs to the whole panel, not to single tree items.
            organizationUnitMenu.Panel.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Runs when the section is expanded; it leaves any edit only if the navigation manager
        /// does not cancel.
        /// </summary>
        private void ExpandOrganizationTreeView()
        {
            CancelEventArgs cancelEventArg = new CancelEventArgs();
            // The same preview check as a tree selection; a handler that sets Cancel keeps the
            // current edit open.
            _navigationManager.PreviewSelection(this, cancelEventArg);

            if (cancelEventArg.Cancel)
            {
                return;
            }

            // Resets the state and the ribbon so that this controller's buttons fit the section
            // just opened.
            State = StateEnum.None;
            BindRibbon();

            ribbonOrganizationGroupBox.RaiseCanExecuteChanged();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// This controller is always reused as the navigation target.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Navigation away is never held up here; pending edits are guarded by PreviewSelection.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(true);
        }
        #endregion
        #region ISelectableController

        /// <summary>
        /// Selects the first top-level node, or shows the empty view when there are no units.
        /// </summary>
        public void SelectFirstRoot()
        {
            if (NavigationTreeViewItems.Count > 0)
            {
                // Selecting goes through MenuTreeViewItemViewModel.Select, the same call
                // SetSelectedItem uses for any node.
                SetSelectedItem(NavigationTreeViewItems, NavigationTreeViewItems[0].Id);
            }
            else
            {
                var uri = new NavigationUri<EmptyOrganizationView, string>(string.Empty);
                _regionManager.RequestNavigate(RegionNames.MainContentRegion, uri);
            }
        }

        /// <summary>
        /// Clears both the model selection and the panel highlight.
        /// </summary>
        public void Unselect()
        {
            SelectedOrganization = null;
            _menuTreeViewPanel.Unselect();
        }

        /// <summary>
        /// Selection status is restored by selecting the first root, not the last unit shown.
        /// </summary>
        public void SetSelectedStatus()
        {
            SelectFirstRoot();
        }

        #endregion ISelectableController
    }
}
