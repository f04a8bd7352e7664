/*
 * Drives the template browser on the document ribbon tab: it turns the repository's template
 * groups into navigator entries and shows the chosen group's templates in the main content region.
 * The constructor wires every ribbon button to a delegate command and subscribes to repository,
 * connectivity and list-selection events. Most command predicates read SelectedTemplateGroup and
 * the list view model's selection, so every change to either calls RaiseCanExecuteChanged to
 * refresh the buttons. RefreshMenuGroup builds the expander list from groups filtered by the
 * ribbon's profile, language and filter settings. Opening an expander runs ExpanderSelected, which
 * records the group, navigates the content region and saves the group id in the settings.
 * Favorites, copy/move, new template, group permissions and desktop shortcut actions go through
 * dialogs and repository calls, then reload the list or navigate to it again.
 */
using FontAwesome.WPF;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Controls.Commanding;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Events;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;
using JalneTro.Core.Settings;
using JalneTro.Document.ViewModels;
using JalneTro.Document.Views;
using JalneTro.Organization.ViewModels;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared;
using JalneTro.Shared.Events;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.TemplateEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace JalneTro.Document.Controllers
{
    /// <summary>
    /// Used for partition of docsheet
    /// </summary>
    [Export]
    public class TemplateGroupController : BaseDocumentController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF fills field imports after the importing constructor has run, so the constructor must
        /// not use this or the other imported fields; later code uses it to navigate
        /// "NavigatorRegion" and "MainContentRegion".
        /// </summary>
        [Import]
        public IRegionManager RegionManager;

        /// <summary>
        /// Shows the group editing dialog in EditGroup; a true result rebuilds the navigator.
        /// </summary>
        [Import]
        private EditGroupsDialogViewModel editGroupsDialogViewModel;

        [Import]
        private IMessageService messageService;

        [Import]
        private IDialogService dialogService;

        /// <summary>
        /// Taken from the service locator at the end of the constructor and used only to publish
        /// OpenEditorEvent.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        private readonly TemplateListViewModel templateListViewModel;

        /// <summary>
        /// Reloaded by each RefreshMenuGroup that gets past its language check; ExpanderSelected
        /// looks groups up here by id, and the copy/move dialog offers these groups as targets.
        /// </summary>
        private List<TemplateGroup> templateGroups;
        /// <summary>
        /// Projects the expanders to their items as a new list on each read, so changing the list
        /// itself does not change expanders.
        /// </summary>
        private List<NavigationExpanderItem> MenuGroup { get { return expanders.Select(x => x.Item1).ToList(); } }

        private TemplateGroup selectedTemplateGroup;

        /// <summary>
        /// Pairs each navigator item with a clickable flag, which is true when at least one
        /// template of that group passes the current filters; RefreshMenuGroup clears and refills
        /// it.
        /// </summary>
        private readonly List<Tuple<NavigationExpanderItem, bool>> expanders = new List<Tuple<NavigationExpanderItem, bool>>();

        [ImportingConstructor]
        public TemplateGroupController(TemplateListViewModel templateListViewModel, IRepositoryProxy repository, DocumentRibbonTabViewModel ribbonTab)
            : base(repository, ribbonTab)
        {
            this.templateListViewModel = templateListViewModel;
            // Lets the list view model start editing through the same path as the ribbon's edit
            // button.
            this.templateListViewModel.EditTemplate = () => EditTemplate();
            this.templateListViewModel.SelectedTemplateIndexChanged += this.OnTemplateListViewModelOnSelectedTemplateIndexChanged;
            this.templateListViewModel.SetViewGroupBox(RibbonViewGroupBox);

            this.templateListViewModel.FixWarningHeader.Executed += FixWarningHeader_Executed;

            // Unlike the synchronization handler below, this command also selects the default
            // profile and navigates the navigator region.
            ShowDocumentViewCommand = new DelegateCommand(() => UpdateUi(true));

            // Copy/move and delete pass true to IsEditableTemplateSelected and so also check the
            // user's rights on the template; the edit button uses CanEditTemplate, which skips
            // that check but requires a single selection.
            RibbonAdministrationGroupBox.EditGroupButton.Command = new DelegateCommand(EditGroup, CanEditGroup);
            RibbonAdministrationGroupBox.CopyMoveTemplateButton.Command = new DelegateCommand(CopyOrMoveTemplate, () => IsEditableTemplateSelected(true));
            RibbonAdministrationGroupBox.TemplateUpButton.Command = new DelegateCommand(templateListViewModel.TemplateUp, templateListViewModel.CanTemplateUp);
            RibbonAdministrationGroupBox.TemplateDownButton.Command = new DelegateCommand(templateListViewModel.TemplateDown, templateListViewModel.CanTemplateDown);
            RibbonAdministrationGroupBox.DistributeTemplates.Command = new DelegateCommand(templateListViewModel.DistributeTemplates, () => true);
            RibbonAdministrationGroupBox.DeleteTemplateButton.Command = new DelegateCommand(templateListViewModel.DeleteTemplate, () => IsEditableTemplateSelected(true));
            RibbonAdministrationGroupBox.NewTemplateButton.Command = new DelegateCommand(NewTemplate, CanNewTemplate);
            RibbonAdministrationGroupBox.EditTemplateButton.Command = new DelegateCommand(EditTemplate, CanEditTemplate);
            RibbonAdministrationGroupBox.GroupPermissionsButton.Command = new DelegateCommand(SetGroupPermissions, CanSetGroupPermissions);

            // Both favorites buttons use CanExecuteFavoriteActions, which picks add or delete from
            // the mix of favorite and non-favorite templates in the selection.
            RibbonTemplatesGroupBox.AddToFavoritesButton.Command = new DelegateCommand(AddToFavorites, CanAddToFavorites);
            RibbonTemplatesGroupBox.DeleteFromFavoritesButton.Command = new DelegateCommand(DeleteFromFavorites, CanDeleteFromFavorites);
            RibbonTemplatesGroupBox.NewDocumentButton.Command = new DelegateCommand(() => templateListViewModel.NewDocument(), templateListViewModel.CanNewDocument);
            RibbonTemplatesGroupBox.DesktopShortcutButton.Command = new DelegateCommand(DesktopShortcut, CanDesktopShortcut);

            // A profile change saves the new default profile id, reloads the list when the id
            // differs, and checks the profile's organization unit.
            RibbonViewGroupBox.SelectedProfileChanged += RibbonViewGroupBoxSelectedProfileChanged;
            RibbonViewGroupBox.SearchCommand = new DelegateCommand(SearchTemplates);
            RibbonViewGroupBox.TemplateDetailsButton.Command = new DelegateCommand(ShowDetailList);

            // Both handlers rebuild the navigator, but RefreshNavigation does nothing while the
            // ribbon tab is not selected.
            Repository.TemplateAdminModeUpdatedEvent += (sender, args) => this.RefreshNavigation();
            Repository.ProfileChangedEvent += (sender, args) => this.RefreshNavigation();

            // Administration buttons are re-evaluated whenever connectivity changes.
            ConnectivityManager.ConnectivityChanged += (sender, args) => this.RibbonAdministrationGroupBox.RaiseCanExecuteChanged();
            // Skipped on the first synchronization; later ones refresh the profile list without
            // navigating.
            Repository.SynchronizeFinishedEvent += (sender, args) => { if (!args.IsFirstTime) UpdateUi(false); };

            BindRibbon();
            this.templateListViewModel.RibbonTemplateGroupBox = RibbonTemplatesGroupBox;
            this.templateListViewModel.RibbonAdministrationGroupBox = RibbonAdministrationGroupBox;
            this.eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// Called when the list selection changes: the administration box's visibility can depend
        /// on the selected template, so it is computed again before both boxes refresh their
        /// commands.
        /// </summary>
        private void OnTemplateListViewModelOnSelectedTemplateIndexChanged(object sender, EventArgs args)
        {
            this.RibbonAdministrationGroupBox.Visibility = this.ShowAdministrationGroupBox() ? Visibility.Visible : Visibility.Collapsed;

            RibbonAdministrationGroupBox.RaiseCanExecuteChanged();
            RibbonTemplatesGroupBox.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns false with no user or outside template admin mode, true for users who pass
        /// CanAdministrateTemplates(true), and otherwise whether the user can modify the selected
        /// template; with no selection the null checks give false.
        /// </summary>
        private bool ShowAdministrationGroupBox()
        {
            var currentUser = Repository.CurrentUser;
            if (currentUser == null)
                return false;

            if (!Repository.TemplateAdminMode)
            {
                return false;
            }

            if (currentUser.CanAdministrateTemplates(true))
                return true;

            return this.templateListViewModel.SelectedTemplate?.Template?.CanUserModify(this.Repository.CurrentUser) ?? false;
        }

        private void ShowDetailList() => this.templateListViewModel.ShowDetails();

        /// <summary>
        /// The search command only reloads the template list through FillList.
        /// </summary>
        private void SearchTemplates()
        {
            this.templateListViewModel.FillList();
        }

        /// <summary>
        /// Only a real change of the selected profile id updates DefaultProfileId and reloads the
        /// list. For example, picking the profile that is already the default saves nothing and
        /// does not search.
        /// </summary>
        private void RibbonViewGroupBoxSelectedProfileChanged(object sender, EventArgs e)
        {
            var profileGroupBox = sender as RibbonViewGroupBox;

            if (profileGroupBox?.SelectedProfile != null)
            {
                if (Repository.DefaultProfileId != profileGroupBox.SelectedProfile.Id)
                {
                    Repository.DefaultProfileId = profileGroupBox.SelectedProfile.Id;
                    SearchTemplates();
                }

                // Profile images are loaded on first selection and cached on the item;
                // RibbonViewGroupBox.DefaultProfileImage is used when the repository returns null.
                if (profileGroupBox.SelectedProfile.Image == null)
                {
                    profileGroupBox.SelectedProfile.Image = Repository.GetProfileImage(profileGroupBox.SelectedProfile.Id) ?? RibbonViewGroupBox.DefaultProfileImage;
                }
            }

            // Runs even when the selection is unchanged or null, so the warning header is always
            // evaluated again.
            this.CheckProfileOE();
        }

        /// <summary>
        /// Checks on a thread-pool task whether the selected profile has an organization unit, and
        /// sets the list's warning header and fix-button texts when it has none. The task is
        /// started and not awaited, so this method returns before the header state is updated.
        /// </summary>
        private void CheckProfileOE()
        {
            var currentCulture = Thread.CurrentThread.CurrentUICulture;

            var task = new Task(() =>
            {
                // Thread-pool threads do not take the caller's UI culture, so it is copied to make
                // the Resources texts come out in the same language as on the calling thread.
                Thread.CurrentThread.CurrentUICulture = currentCulture;

                var profile = this.Repository.GetProfileContainer(this.RibbonViewGroupBox.SelectedProfile.Id);

                if (!profile.Profile.OrganizationUnitId.HasValue)
                {
                    this.templateListViewModel.ShowWarningHeader = true;
                    this.templateListViewModel.WarningHeaderText = Resources.NoOrganizationUnitWarning;
                    this.templateListViewModel.WarningFixButtonHeaderText = Resources.NoOrganizationUnitWarningFixButton;
                }
                else
                {
                    this.templateListViewModel.ShowWarningHeader = false;
                }
            });

            task.Start();
        }

        /// <summary>
        /// Opens the organization assignment dialog with the first organization preselected. On OK
        /// with a selection, an organization the user may not use produces an error naming its
        /// path; otherwise the organization is written to the selected profile's container and
        /// saved.
        /// </summary>
        private void FixWarningHeader_Executed(object sender, EventCommandExecutedArgs e)
        {
            var vm = ServiceLocator.Current.GetInstance<AssignOrganizationToProfileDialogViewModel>();

            vm.SelectedOrganization = vm.Organizations.FirstOrDefault();

            var activeDialogResult = this.dialogService.ShowDialog(vm);

            if (activeDialogResult == true && vm.SelectedOrganization != null)
            {
                if (!vm.SelectedOrganization.UserCanUse)
                {
                    this.messageService.Error(Resources.WindowTitleOrganizationUnitAssignment, String.Format(Resources.AssignOrganizationUnitNotAllowed, vm.SelectedOrganization.Path));
                }
                else
                {
                    var organizationId = vm.SelectedOrganization.Id;

                    var profileContainer = this.Repository.GetProfileContainer(this.RibbonViewGroupBox.SelectedProfile.Id);
                    this.Repository.UpdateProfileWithAssignedOrganizationData(organizationId, profileContainer);
                    this.Repository.Save(profileContainer);
                }

                // Checks again after either branch so that the header disappears once the profile
                // has an organization unit; a cancelled dialog skips this.
                this.CheckProfileOE();
            }
        }

        public DelegateCommand ShowDocumentViewCommand { get; private set; }

        /// <summary>
        /// The setter ignores values equal to the current one (static Equals also covers null) and
        /// otherwise refreshes the administration commands that depend on the group.
        /// </summary>
        private TemplateGroup SelectedTemplateGroup
        {
            get { return this.selectedTemplateGroup; }
            set
            {
                if (Equals(this.selectedTemplateGroup, value)) return;

                this.selectedTemplateGroup = value;

                this.RibbonAdministrationGroupBox.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Lists the current user's own profiles plus foreign profiles and flags the one matching
        /// DefaultProfileId as selected. With navigation it also selects that profile in the
        /// ribbon, which is null if the default is not among them, and shows the navigator.
        /// </summary>
        private void UpdateUi(bool withNavigation)
        {
            Trace.TraceInformation("UpdateUi for TemplateGroup");

            var profiles =
                    this.Repository.Profiles.Where(t => t.UserId == this.Repository.CurrentUserId || t.IsForeignProfile())
                        .Select(x =>
                            new ProfileItem()
                            {
                                Id = x.Id,
                                Title = x.Title,
                                IsForeignProfile = x.IsForeignProfile(),
                                CanUseAsAuthor = x.CanUseSharedProfileAsAuthor(),
                                User = x.UserName,
                                OrganisationUnit = x.OrganizationUnitName,
                                IsSelected = this.Repository.DefaultProfileId == x.Id
                            })
                        .ToList();

            this.RibbonViewGroupBox.Profiles = profiles;

            if (withNavigation)
            {
                this.RibbonViewGroupBox.SelectedProfile = profiles.FirstOrDefault(x => x.Id == this.Repository.DefaultProfileId);
                this.GetDocumentNavigationItem().Navigate.Invoke();
            }
        }

        /// <summary>
        /// The menu group is rebuilt right away, but navigation waits until Navigate is invoked.
        /// </summary>
        private NavigationItem GetDocumentNavigationItem()
        {
            this.RefreshMenuGroup();
            return new NavigationItem
            {
                Name = Resources.NavigationItemOrganization,
                Navigate = () =>
                    {
                        // MenuGroup is read when the lambda runs, so it reflects the expanders at
                        // that moment.
                        var navigationItem = new NavigationUri<NavigatorMenu, List<NavigationExpanderItem>>(MenuGroup);
                        this.RegionManager.RequestNavigate("NavigatorRegion", navigationItem);
                    }
            };
        }

        /// <summary>
        /// Does the same as GetDocumentNavigationItem().Navigate but only while this ribbon tab is
        /// selected.
        /// </summary>
        private void RefreshNavigation()
        {
            if (!RibbonTab.Selected) return;

            this.RefreshMenuGroup();
            var navigationItem = new NavigationUri<NavigatorMenu, List<NavigationExpanderItem>>(MenuGroup);
            this.RegionManager.RequestNavigate("NavigatorRegion", navigationItem);
        }

        /// <summary>
        /// Rebuilds the expanders from scratch. Without a selected document language it returns
        /// after clearing them, which leaves the navigator empty.
        /// </summary>
        private void RefreshMenuGroup()
        {
            this.expanders.Clear();

            // Keeps the favorites buttons in step with the list's HasFavoriteSelected changes.
            this.templateListViewModel.PropertyChanged += this.templateListViewModel_PropertyChanged;

            if (this.templateListViewModel == null || this.templateListViewModel.SelectedDocumentLanguage == null)
            {
                return;
            }

            // Groups are read again on each rebuild so that changes made in the group editing
            // dialog show up.
            this.templateGroups = this.Repository.GetTemplateGroups();

            // Published templates are fetched once and reused as the input of every per-group
            // filter in the loop.
            var publishedTemplates = this.Repository.GetPublishedTemplatesOrdered(null);

            foreach (var templateGroup in this.templateGroups)
            {
                // Filters by the document language's LCID, the default profile and the ribbon's
                // application, template state and client visibility filters; the out value is
                // discarded.
                var filteredTemplates = this.Repository.GetFilteredTemplatesByTemplateGroup(
                    templateGroup,
                    publishedTemplates,
                    ((CultureInfo)this.templateListViewModel.SelectedDocumentLanguage).LCID,
                    this.Repository.DefaultProfileId,
                    this.RibbonViewGroupBox.GetAllowedApplications(),
                    this.RibbonViewGroupBox.GetAllowedTemplateStates(),
                    this.RibbonViewGroupBox.GetAllowedWindowsClientVisibilities(),
                    out var _).Select(x => x.Template).ToArray();

                var show = false;

                // Favourites and recent groups always appear, every group appears in template
                // admin mode, and other groups appear only when they have matching templates.
                if (templateGroup.IsFavouritesGroup || templateGroup.IsRecentGroup)
                {
                    show = true;
                }
                else if (this.Repository.TemplateAdminMode)
                {
                    show = true;
                }
                else if (filteredTemplates.Any())
                {
                    show = true;
                }

                if (show)
                {
                    // A group that is shown but has no matching templates is not clickable. For
                    // example, in admin mode an empty group is listed but is chosen as the default
                    // only when no clickable group exists.
                    var isClickable = filteredTemplates.Length > 0;

                    expanders.Add(Tuple.Create(new NavigationExpanderItem
                    {
                        IsExpandable = false,
                        Id = templateGroup.Id,
                        Header = templateGroup.GetName()
                    }, isClickable));
                }
            }

            if (expanders.Count == 0)
            {
                return;
            }

            // Attaching the handlers before the expansion below means an IsControlExpanded
            // notification raised by it is handled by ExpanderSelected.
            foreach (var exp in this.expanders)
            {
                exp.Item1.PropertyChanged += ExpanderSelected;
            }

            // The saved group id is used only if it matches a clickable expander; otherwise the
            // first clickable one is used, then the first of all. For example, a saved group whose
            // templates are all filtered out falls back to the first clickable group.
            var selectedId = JalneTroSettingsProvider<JalneTroSettings>.Settings.SelectedTemplateGroupId;
            Tuple<NavigationExpanderItem, bool> expander = null;

            if (selectedId != Guid.Empty)
            {
                expander = this.expanders.FirstOrDefault(x => x.Item1.Id == selectedId && x.Item2);
            }

            if (expander == null)
            {
                expander = this.expanders.FirstOrDefault(x => x.Item2) ?? this.expanders.FirstOrDefault();
            }

            if (expander != null)
            {
                expander.Item1.IsControlExpanded = true;
            }
        }

        /// <summary>
        /// Only HasFavoriteSelected matters here, because CanExecuteFavoriteActions reads it.
        /// </summary>
        private void templateListViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TemplateListViewModel.HasFavoriteSelected))
            {
                this.RibbonTemplatesGroupBox.RaiseCanExecuteChanged();
            }
        }

        private void ExpanderSelected(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsControlExpanded")
            {
                // Only event for property IsControlExpanded has to be handled
                return;
            }

            var expander = (NavigationExpanderItem)sender;

            // Collapse notifications, including those raised when the other expanders are closed
            // below, stop here, so only the newly opened expander drives selection.
            if (!expander.IsControlExpanded)
            {
                return;
            }

            // Remember selected expander item
            this.SelectedTemplateGroup = this.templateGroups.Find(t => t.Id == expander.Id);
            // The favorites and new-document predicates depend on the group just set, so the
            // template box re-evaluates them.
            this.RibbonTemplatesGroupBox.RaiseCanExecuteChanged();

            // Collapse all other expanders
            this.MenuGroup.FindAll(exp => exp != expander && exp.IsControlExpanded)
                .ForEach(exp => { exp.IsControlExpanded = false; });

            // Shows the template and view boxes and decides the administration box's visibility
            // for the new group.
            this.SetRibbonGroupBoxesToListView();

            // Remove search string from ribbon to avoid confusion
            if (!string.IsNullOrEmpty(RibbonViewGroupBox.SearchText))
            {
                RibbonViewGroupBox.SearchText = string.Empty;
            }

            // If the id is not found among templateGroups, SelectedTemplateGroup is null and
            // navigation goes ahead with null.
            var navigationItem = new NavigationUri<TemplateListView, TemplateGroup>(this.SelectedTemplateGroup);
            this.RegionManager.RequestNavigate("MainContentRegion", navigationItem);

            // Settings are written only when the id changes, so opening the same group again does
            // not save the settings file.
            if (this.SelectedTemplateGroup != null && JalneTroSettingsProvider<JalneTroSettings>.Settings.SelectedTemplateGroupId != this.SelectedTemplateGroup.Id)
            {
                JalneTroSettingsProvider < JalneTroSettings >.Settings.SelectedTemplateGroupId = this.SelectedTemplateGroup.Id;
                JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
            }
        }

        /// <summary>
        /// User languages in Sort order, built as a new list on each read.
        /// </summary>
        public List<Language> Languages
        {
            get
            {
                return
                    Repository.Languages.Where(l => l.IsUserLanguage)
                        .OrderBy(t => t.Sort)
                        .ToList();
            }
        }

        private bool CanEditGroup() => this.Repository.CurrentUser.CanAdministrateTemplateGroups();

        /// <summary>
        /// The dialog is opened by its XAML path; only a true result rebuilds the navigator.
        /// </summary>
        private void EditGroup()
        {
            var result = this.editGroupsDialogViewModel.ShowDialog("\\Document\\Views\\EditGroupsDialog.xaml");

            if (result == true)
            {
                this.RefreshNavigation();
            }
        }

        #region Favorits

        private bool CanAddToFavorites() => this.CanExecuteFavoriteActions(true);

        /// <summary>
        /// Requires a selected group, a selected index and a non-empty list. A mixed selection
        /// enables both add and delete; only non-favorites enables add; only favorites enables
        /// delete. For example, selecting two templates of which one is a favorite enables both
        /// buttons.
        /// </summary>
        private bool CanExecuteFavoriteActions(bool isAddFunction)
        {
            if (this.SelectedTemplateGroup == null)
            {
                return false;
            }

            if (this.templateListViewModel.SelectedIndex == -1)
            {
                return false;
            }

            if (this.templateListViewModel.Templates == null || this.templateListViewModel.Templates.Count == 0)
            {
                return false;
            }

            if (templateListViewModel.HasFavoriteSelected && templateListViewModel.HasNoFavoriteSelected)
            {
                return true;
            }

            if (templateListViewModel.HasNoFavoriteSelected)
            {
                if (isAddFunction)
                {
                    return true;
                }
            }

            if (templateListViewModel.HasFavoriteSelected && !isAddFunction)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds only the selected templates that are not favorites yet, navigates the content
        /// region to the same group to reload it, and then restores the previous selection index.
        /// </summary>
        private void AddToFavorites()
        {
            var selectedIndex = this.templateListViewModel.SelectedIndex;

            foreach (var template in this.templateListViewModel.SelectedTemplates)
            {
                if (!this.Repository.IsFavorite(template.Template))
                {
                    this.Repository.AddToFavorites(template.Id);
                }
            }

            var navigationItem = new NavigationUri<TemplateListView, TemplateGroup>(this.SelectedTemplateGroup);
            this.RegionManager.RequestNavigate("MainContentRegion", navigationItem);

            this.templateListViewModel.SelectedIndex = selectedIndex;
        }

        private bool CanDeleteFromFavorites() => this.CanExecuteFavoriteActions(false);

        /// <summary>
        /// Removes only the selected templates that are favorites, then reloads the group through
        /// navigation.
        /// </summary>
        private void DeleteFromFavorites()
        {
            var selectedIndex = this.templateListViewModel.SelectedIndex;

            foreach (var template in this.templateListViewModel.SelectedTemplates)
            {
                if (this.Repository.IsFavorite(template.Template))
                {
                    this.Repository.RemoveFromFavorites(template.Id);
                }
            }

            var navigationItem = new NavigationUri<TemplateListView, TemplateGroup>(this.SelectedTemplateGroup);
            this.RegionManager.RequestNavigate("MainContentRegion", navigationItem);

            // The earlier index is restored only outside the favourites group; inside it the index
            // is left as the reloaded list sets it.
            if (!SelectedTemplateGroup.IsFavouritesGroup)
            {
                this.templateListViewModel.SelectedIndex = selectedIndex;
            }
        }

        #endregion Favorits

        #region Template Administration

        /// <summary>
        /// Editing needs admin mode and a selected template, without the permission check, and
        /// exactly one selected item.
        /// </summary>
        private bool CanEditTemplate()
        {
            return this.IsEditableTemplateSelected(false) && this.templateListViewModel.IsSingleSelect;
        }

        /// <summary>
        /// Outside template admin mode, or without a selected template, this is false. Without the
        /// permission check any selected template passes. With it, system admins pass; template
        /// admins pass when they can modify the template; other users pass only as campaign admins
        /// on the Outlook or Word campaign meta template, and only if they can modify it. For
        /// example, a campaign admin who is not a template admin gets true for a modifiable Word
        /// campaign template and false for any other template.
        /// </summary>
        private bool IsEditableTemplateSelected(bool withPermissionCheck)
        {
            if (!Repository.TemplateAdminMode)
            {
                return false;
            }

            if (this.templateListViewModel == null || this.templateListViewModel.SelectedTemplate == null
                || this.templateListViewModel.SelectedIndex == -1 || this.templateListViewModel.SelectedTemplate.Template == null)
            {
                return false;
            }

            if (withPermissionCheck)
            {
                var user = Repository.CurrentUser;
                var template = this.templateListViewModel.SelectedTemplate.Template;

                if (!user.IsSysAdmin())
                {
                    if (!user.IsTemplateAdmin() || !template.CanUserModify(user))
                    {
                        if(user.IsCampaignAdmin())
                        {
                            if (template.MetaTemplateId == JalneTro.DocumentEngine.Documents.Outlook.OutlookCampaignTemplate.ID || template.MetaTemplateId == JalneTro.DocumentEngine.Documents.Word.WordCampaignTemplate.ID)
                                return template.CanUserModify(this.Repository.CurrentUser);
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Publishes OpenEditorEvent with the selected template id and the main window rather than
        /// opening an editor here.
        /// </summary>
        private void EditTemplate()
        {
            if (this.templateListViewModel.SelectedTemplate == null)
                return;

            this.eventAggregator.GetEvent<OpenEditorEvent>().Publish(new OpenEditorEventArgs(this.templateListViewModel.SelectedTemplate.Id, System.Windows.Application.Current.MainWindow));
        }

        /// <summary>
        /// With one selected template the dialog shows its name and current group, and the name can
        /// be changed. With several, the name field is hidden and a label shows the count. Cancel,
        /// no action, or an empty target group ends without changes; otherwise each template is
        /// copied or moved and the list is reloaded.
        /// </summary>
        private void CopyOrMoveTemplate()
        {
            if (this.templateListViewModel.SelectedTemplate == null)
                return;

            if (this.templateListViewModel.SelectedTemplates.Count == 1)
            {
                var template = this.templateListViewModel.SelectedTemplate.Template;
                var original_template_name = template.GetName();

                var dlg = new MoveCopyTemplateDialog
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    CurrentUILanguageLCID = Repository.GetUILanguage().LCID,
                    TemplateName = original_template_name,
                    TemplateGroups = this.templateGroups,
                    LabelInfoVisibility = Visibility.Collapsed,
                    SelectedTemplateGroupId = template.TemplateGroup_Id,
                };

                var result = dlg.ShowDialog();

                if (result == false || dlg.Action == MoveCopyAction.Nothing || dlg.SelectedTemplateGroupId == Guid.Empty) return;

                // An unchanged name is passed as null, so the repository only gets a name when the
                // user edited it.
                var templateName = dlg.TemplateName == original_template_name ? null : dlg.TemplateName;
                this.Repository.CopyOrMoveTemplate(template.TemplateId, dlg.SelectedTemplateGroupId, templateName,
                    dlg.Action == MoveCopyAction.Copy);
            }
            else
            {
                var dlg = new MoveCopyTemplateDialog
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    Title = Resources.RibbonButtonTitleCopyMoveTemplateMultiSelect,
                    CurrentUILanguageLCID = Repository.GetUILanguage().LCID,
                    TemplateVisibilty = Visibility.Collapsed,
                    TemplateGroups = this.templateGroups,
                    LabelInfoContent = string.Format(Resources.CopyMoveTemplateMultiSelection, this.templateListViewModel.SelectedTemplates.Count),
                    TextBlockVisibilty = Visibility.Collapsed,
                    SelectedTemplateGroupId = this.templateListViewModel.SelectedTemplate.Template.TemplateGroup_Id,
                };

                var result = dlg.ShowDialog();

                if (result == false || dlg.Action == MoveCopyAction.Nothing || dlg.SelectedTemplateGroupId == Guid.Empty) return;

                // Each selected template is copied or moved on its own to the same target group,
                // without a new name.
                foreach (var template in this.templateListViewModel.SelectedTemplates.Select(x => x.Template))
                {
                    this.Repository.CopyOrMoveTemplate(template.TemplateId, dlg.SelectedTemplateGroupId, null,
                        dlg.Action == MoveCopyAction.Copy);
                }
            }

            this.templateListViewModel.FillList();
        }

        /// <summary>
        /// New templates cannot be created in the favourites or recent groups.
        /// </summary>
        private bool CanNewTemplate() => this.SelectedTemplateGroup != null && !this.SelectedTemplateGroup.IsFavouritesGroup && !this.SelectedTemplateGroup.IsRecentGroup;

        /// <summary>
        /// Guid.Empty from CreateNewTemplate means no template was created, so the list is reloaded
        /// only for a real id.
        /// </summary>
        private void NewTemplate()
        {
            var newTemplateId = TemplateEditorController.Instance.CreateNewTemplate(SelectedTemplateGroup.Id);

            if (Guid.Empty != newTemplateId)
            {
                this.templateListViewModel.FillList();
            }
        }
        #endregion Template Administration

        #region TemplateGroup Administration

        /// <summary>
        /// Merges the permissions of the group's published templates into one list and shows it in
        /// the modal permission dialog. On OK and a confirming answer, the edited list replaces the
        /// permissions of each template the user can modify (system admins get all of them), and
        /// each template is saved.
        /// </summary>
        private void SetGroupPermissions()
        {
            var templates = this.Repository.GetPublishedTemplatesOfGroupOrdered(this.SelectedTemplateGroup.Id, null);

            var permissionList = GetGroupPermissions(templates);

            var viewModel = new PermissionDlgViewModel { RepositoryProxy = Repository };
            WpfModalDialogHelper.ShowModal(() =>
            {
                viewModel.DialogTitle = string.Format(Resources.PermissionDialogPermissionForTemplate);
                ViewModelDataMapper.ConfigureViewModel(viewModel, permissionList, false, false);

                return new PermissionDlgView { DataContext = viewModel };
            }, Application.Current.MainWindow, result =>
            {
                if (result.HasValue && result.Value)
                {
                    if (!messageService.Question(Resources.MessageBoxTitleChangeGroupPermissions, string.Format(Resources.MessageBoxTextChangeGroupPermissions, this.SelectedTemplateGroup.GetName()))) return;

                    ViewModelDataMapper.SaveViewModel(viewModel, permissionList);
                    var user = this.Repository.CurrentUser;

                    foreach (var template in templates)
                    {
                        if (!user.IsSysAdmin() && !template.CanUserModify(this.Repository.CurrentUser))
                            continue;

                        // Clearing first makes the edited list the template's full permission set,
                        // not an addition to it.
                        template.Permissions.Clear();

                        // Each template gets its own TemplatePermission and SecurityAccount
                        // copies, so saved templates do not share objects; a null account stays
                        // null.
                        permissionList.ForEach(x => template.Permissions.Add(new TemplatePermission()
                        {
                            Account = x.Account != null
                                ? new SecurityAccount()
                                {
                                    AccountType = x.Account.AccountType,
                                    Id = x.Account.Id,
                                    LoginName = x.Account.LoginName,
                                    Name = x.Account.Name,
                                    SID = x.Account.SID
                                }
                                : null,
                            HasModifyPermission = x.HasModifyPermission,
                            HasUsingPermission = x.HasUsingPermission
                        }));

                        this.Repository.Save(template);
                    }
                }
            }, false);
        }

        /// <summary>
        /// Requires group administration rights, a real group that is neither favourites nor
        /// recent, and a non-empty template list.
        /// </summary>
        private bool CanSetGroupPermissions() => this.Repository.CurrentUser.CanAdministrateTemplateGroups() && this.SelectedTemplateGroup != null
                                                    && !this.SelectedTemplateGroup.IsFavouritesGroup && !this.SelectedTemplateGroup.IsRecentGroup
                                                    && this.templateListViewModel != null && this.templateListViewModel.Templates != null
                                                    && this.templateListViewModel.Templates.Count > 0;

        /// <summary>
        /// Joins permissions across templates per account, first by account id and then by SID, and
        /// ORs the flags. For example, template A granting account 1 use and template B granting it
        /// modify give one entry with both flags. Null accounts are skipped and a null template
        /// sequence gives an empty list.
        /// </summary>
        private List<TemplatePermission> GetGroupPermissions(IEnumerable<Template> templates)
        {
            if (templates == null)
                return new List<TemplatePermission>();

            var accountPermissions = new Dictionary<Guid, TemplatePermission>();

            foreach (var template in templates)
            {
                foreach (var permission in template.Permissions)
                {
                    if (permission.Account == null) continue;

                    if (accountPermissions.ContainsKey(permission.Account.Id))
                    {
                        accountPermissions[permission.Account.Id].HasModifyPermission = accountPermissions[permission.Account.Id].HasModifyPermission || permission.HasModifyPermission;
                        accountPermissions[permission.Account.Id].HasUsingPermission = accountPermissions[permission.Account.Id].HasUsingPermission || permission.HasUsingPermission;
                    }
                    else if ((permission.Account.SID != null) && accountPermissions.Values.Any(x => x.Account.SID == permission.Account.SID))
                    {
                        var tempPermission =
                           accountPermissions.Values.First(x => x.Account.SID == permission.Account.SID);
                        tempPermission.HasModifyPermission = tempPermission.HasModifyPermission || permission.HasModifyPermission;
                        tempPermission.HasUsingPermission = tempPermission.HasUsingPermission || permission.HasUsingPermission;
                    }
                    else
                    {
                        // The first permission seen for an account is stored as is, so later
                        // merges write their flags into that template's permission object.
                        accountPermissions.Add(permission.Account.Id, permission);
                    }
                }
            }
            return accountPermissions.Values.ToList();
        }

        #endregion TemplateGroup Administration

        /// <summary>
        /// Creates a .lnk on the desktop through the WSH COM shell, named after the template. Its
        /// name comes from GetNameByLcid with the UI language and default UI language LCIDs. Any
        /// exception is traced and reported as a failure message.
        /// </summary>
        private void DesktopShortcut()
        {
            if (this.templateListViewModel.SelectedTemplate == null)
                return;

            try
            {
                var wshShell = new IWshRuntimeLibrary.WshShell();

                string deskDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string name = this.templateListViewModel.SelectedTemplate.Template.GetNameByLcid(Repository.GetUILanguage().LCID, Repository.GetDefaultUiLanguage().LCID);
                string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                // Builds a character class of all invalid file-name characters, so that the
                // Replace below strips them. For example, "Offer A/B" becomes "Offer AB".
                var invalidCharRegex = new Regex($"[{Regex.Escape(invalidChars)}]");
                string fileName = invalidCharRegex.Replace(name, "");

                var shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(Path.Combine(deskDir, fileName + ".lnk"));
                // The target is a jalnetro: URI that carries the template id, not a file path, so
                // the shortcut opens a new document from that template.
                shortcut.TargetPath = "jalnetro:new=" + this.templateListViewModel.SelectedTemplate.Template.TemplateId.ToString();
                shortcut.Description = String.Format(Resources.ShortcutCreateDocument, name);
                // The icon is taken from the executing assembly's file.
                shortcut.IconLocation = Assembly.GetExecutingAssembly().Location;
                shortcut.Save();

                this.messageService.Information(Resources.SortcutCreateTitle, Resources.ShortcutCreated);
            }
            catch (Exception e)
            {
                Trace.TraceError("Could not create shortcut. Exception: {0}", e.ToMessageStack());
                this.messageService.Error(Resources.SortcutCreateTitle, Resources.ShortcutCreationFailed);
            }
        }

        /// <summary>
        /// A shortcut needs exactly one selected template.
        /// </summary>
        private bool CanDesktopShortcut() => this.templateListViewModel.SelectedTemplate != null && this.templateListViewModel.IsSingleSelect;

        /// <summary>
        /// Used when a group is opened: rebinds the ribbon, shows the template and view boxes, and
        /// applies the same visibility rule for the administration box as the selection handler.
        /// </summary>
        private void SetRibbonGroupBoxesToListView()
        {
            this.BindRibbon();
            this.RibbonTemplatesGroupBox.Visibility = Visibility.Visible;
            this.RibbonViewGroupBox.Visibility = Visibility.Visible;
            this.RibbonAdministrationGroupBox.Visibility = this.ShowAdministrationGroupBox() ? Visibility.Visible : Visibility.Collapsed;
        }

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// Runs after MEF has filled the imported fields; nothing here depends on them.
        /// </summary>
        public void OnImportsSatisfied() { }

        #endregion IPartImportsSatisfiedNotification Members
    }
}
