/*
 * Edits one profile: its title, its custom fields split into a left and a right column, and the
 * ordered list of profiles attached as signers. Prism navigation supplies the
 * ProfileFieldContainer and the organization controller in OnNavigatedTo, which raises Init and
 * then runs InitializeView. InitializeView fills the display properties, validates the title and
 * wires the ribbon's signature button to AddSignatureProfile. RefreshFieldUI rebuilds the field
 * columns when the selected language changes or when the user or organization-unit toggle is
 * switched on. Edits are written straight into the container's profile and reported through
 * Controller.RaiseChanged, while Save and Cancel are forwarded to the ribbon's profile group box
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core.Classes;
using JalneTro.Core.DialogService;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.Controller;
using JalneTro.Organization.ViewModels.Fields;
using JalneTro.Organization.Views;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;

namespace JalneTro.Organization.ViewModels
{
    [Export]
    public class ProfileViewModel : OrganizationBaseViewModel, IConfirmNavigationRequest
    {
        #region Field

        /// <summary>
        /// Raised from OnNavigatedTo after the container and controller are set but before
        /// InitializeView runs, so handlers see the new profile but not the rebuilt display state.
        /// </summary>
        public event EventHandler Init;
        /// <summary>
        /// Selects which field definitions RefreshFieldUI uses. It changes only when IsUserSelected
        /// or IsOrganizationUnitSelected is switched to true.
        /// </summary>
        private FieldPartOfEnum _partOf;
        [Import] private IDialogService _dialogService;

        private bool _isUserSelected;
        private bool _isOrganizationUnitSelected;
        private string _organizationUnitText;
        private string _userName;
        private ObservableCollection<string> _namesOfAttachedSignatures;

        #endregion

        #region Commands

        public DelegateCommand SaveCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        #endregion

        #region PublicMembers

        public List<FieldGroupViewModel> LeftGroups { get; private set; }
        public List<FieldGroupViewModel> RightGroups { get; private set; }

        #endregion

        #region Constructor

        [ImportingConstructor]
        public ProfileViewModel(IRepositoryProxy repository) : base(repository)
        {
            // Executes the ribbon's save command without checking CanExecute, and does nothing if
            // any link in the ribbon chain is null.
            SaveCommand = new DelegateCommand(() =>
            {
                if (RibbonTab?.ProfileGroupBox?.SaveButton?.Command != null)
                    RibbonTab.ProfileGroupBox.SaveButton.Command.Execute();
            });
            // Unlike save, cancel is forwarded only when the ribbon command's CanExecute returns
            // true.
            CancelCommand = new DelegateCommand(() =>
            {
                if (RibbonTab?.ProfileGroupBox?.CancelButton?.Command != null && RibbonTab.ProfileGroupBox.CancelButton.Command.CanExecute())
                    RibbonTab.ProfileGroupBox.CancelButton.Command.Execute();
            });
            // Subscribes to its own notifications so that a change of SelectedLanguage rebuilds
            // the field columns.
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Private Methods

        private void InitializeView()
        {
            InitializeLanguages();

            // The collection must exist before LoadNamesOfAttachedSignatures clears and refills
            // it. Creating a new instance on each navigation also replaces the list the view was
            // bound to.
            NamesOfAttachedSignatures = new ObservableCollection<string>();

            // Runs before the title notifications, so the view reads the title together with its
            // current error state. An empty or whitespace title marks the controller invalid at
            // once.
            Validate();
            RaisePropertyChanged(() => ProfileFieldTitle);
            RaisePropertyChanged(() => ProfileCreated);
            RaisePropertyChanged(() => ProfileModified);
            // These lines fall back to empty text when there is no container, but
            // LoadNamesOfAttachedSignatures below needs ProfileFieldContainer to be set.
            UserName = ProfileFieldContainer != null ? ProfileFieldContainer.Profile.UserName : "";
            OrganizationUnitText = ProfileFieldContainer != null ? ProfileFieldContainer.Profile.OrganizationUnitName : "";
            LoadNamesOfAttachedSignatures();

            // Assigns a new command to the shared ribbon management box on every navigation, so
            // the button acts on the profile shown most recently.
            RibbonTab.Adapter.GetGroupBoxViewModel<IManagementGroupBox>().ManageSignatureProfileButton.Command =
                new DelegateCommand(AddSignatureProfile, CanAddSignatureProfile);
        }

        /// <summary>
        /// Rebuilds the display names in signer priority order. For example, with signers at
        /// priorities 2 and 0, the title of the priority-0 signer is listed first.
        /// </summary>
        private void LoadNamesOfAttachedSignatures()
        {
            NamesOfAttachedSignatures.Clear();
            foreach (var signer in ProfileFieldContainer.Profile.Signer.OrderBy(x => x.Priority))
            {
                ProfileFieldContainer profile;
                // A profile listed as its own signer uses the in-memory container, so an unsaved
                // title edit shows in the list.
                if (signer.SignerId == ProfileFieldContainer.Profile.Id)
                {
                    profile = ProfileFieldContainer;
                }
                else
                {
                    // Other signers are fetched from the repository. The admin call is used only
                    // when IsAdminMode is exactly true; false or null takes the regular call.
                    if (Controller.IsAdminMode == true)
                    {
                        profile = Repository.AdminGetProfile(signer.SignerId);
                    }
                    else
                    {
                        profile = Repository.GetProfileContainer(signer.SignerId);
                    }

                }

                NamesOfAttachedSignatures.Add(profile.Profile.Title);
            }
        }

        /// <summary>
        /// Opens the signature search dialog and merges its result into Profile.Signer in three
        /// passes: add selected profiles not yet present, remove signers no longer selected while
        /// renumbering the rest, then copy the dialog's order into Priority. Example: signers A(0)
        /// and B(1), and the dialog returns only B. Pass two removes A and renumbers B to 0, pass
        /// three finds B already at 0, and because a removal happened the names are reloaded and a
        /// change is raised.
        /// </summary>
        private void AddSignatureProfile()
        {
            ProfileFieldContainer profileFieldContainer = ProfileFieldContainer;
            List<PermittedProfile> permittedProfiles = null;
            // Permitted profiles are looked up only in admin mode; otherwise the dialog receives
            // null.
            if (Controller.IsAdminMode == true)
            {
                permittedProfiles = Repository.AdminGetPermittedProfiles(profileFieldContainer.Profile.UserId);
            }

            SignatureProfileSearchDialogViewModel dialogVm =
                new SignatureProfileSearchDialogViewModel(Repository, _dialogService);
            dialogVm.Initialize(profileFieldContainer, null, permittedProfiles);
            bool? dialogResult = _dialogService.ShowDialog(dialogVm);

            // A cancelled dialog or an empty selection leaves the signers untouched, so this path
            // never clears every signer.
            if (dialogResult.HasValue && dialogResult.Value && dialogVm.SignatureListItems.Any())
            {
                bool added = false;

                // Each selected item is resolved to its full profile container, and the stored
                // SignerId is that profile's own Id.
                foreach (var item in dialogVm.SignatureListItems.Select(s =>
                             Controller.IsAdminMode == true ? Repository.AdminGetProfile(s.Id) : Repository.GetProfileContainer(s.Id)))
                {
                    // Already attached signers are skipped, so reselecting one adds nothing. Each
                    // new entry gets a fresh Guid as its Id.
                    if (profileFieldContainer.Profile.Signer.FirstOrDefault(x => x.SignerId == item.Profile.Id) == null)
                    {
                        profileFieldContainer.Profile.Signer.Add(new Signature
                            {Id = Guid.NewGuid(), SignerId = item.Profile.Id});
                        added = true;
                    }
                }

                // ToList takes a snapshot first, because the loop body removes entries from the
                // same Signer list that is being filtered.
                foreach (var signatureItem in profileFieldContainer.Profile.Signer
                             .Where(signatureItem => dialogVm.SignatureListItems.All(t => signatureItem.SignerId != t.Id))
                             .ToList())
                {
                    Signature item = profileFieldContainer.Profile.Signer.FirstOrDefault(x => x.SignerId == signatureItem.SignerId);
                    if (item == null)
                        return;

                    profileFieldContainer.Profile.Signer.RemoveAll(t => t.SignerId == item.SignerId);

                    // After a removal, the remaining signers are renumbered 0, 1, 2 and so on in
                    // their previous priority order, closing the gap.
                    int i = 0;
                    foreach (Signature signatureItemViewModel in profileFieldContainer.Profile.Signer
                                 .OrderBy(x => x.Priority).ToList())
                    {
                        signatureItemViewModel.Priority = i;
                        profileFieldContainer.Profile.Signer.Find(t => t.SignerId == signatureItemViewModel.SignerId)
                            .Priority = i;
                        i++;
                    }

                    added = true;
                }

                // The dialog's order wins: each selected id gets its position j as its priority.
                // Only a real change to a priority counts as a modification.
                int j = 0;
                foreach (Guid id in dialogVm.SignatureListItems.OrderBy(x => x.Priority).Select(x => x.Id))
                {
                    Signature originalItem = profileFieldContainer.Profile.Signer.Find(x => x.SignerId == id);
                    if (originalItem != null && originalItem.Priority != j)
                    {
                        added = true;
                        originalItem.Priority = j;
                    }

                    j++;
                }

                // The names are reloaded and the controller is told of a change only if some pass
                // altered Signer.
                if (added)
                {
                    LoadNamesOfAttachedSignatures();
                    Controller.RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Always returns true, so the ribbon button is always enabled.
        /// </summary>
        private bool CanAddSignatureProfile()
        {
            return true;
        }

        /// <summary>
        /// Win32 GDI call that RefreshFieldUI uses to release the bitmap handle created by
        /// GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        public bool IsUserSelected
        {
            get { return _isUserSelected; }
            set
            {
                // Switching to true records the user scope, rebuilds the fields and notifies.
                // Switching to false only stores the value, with no rebuild and no notification.
                if(_isUserSelected == value) return;
                _isUserSelected = value;
                
                if(!_isUserSelected) return;
                _partOf = FieldPartOfEnum.User;
                RefreshFieldUI();
                RaisePropertyChanged(() => IsUserSelected);
            }
        }

        public bool IsOrganizationUnitSelected
        {
            get { return _isOrganizationUnitSelected; }
            set
            {
                // Same pattern as IsUserSelected, applied to the organization-unit scope.
                if(_isOrganizationUnitSelected == value) return;
                _isOrganizationUnitSelected = value;
                
                if(!_isOrganizationUnitSelected ) return;
                _partOf = FieldPartOfEnum.OrganizationUnit;
                RefreshFieldUI();
                RaisePropertyChanged(() => IsOrganizationUnitSelected);
            }
        }

        public ProfileFieldContainer ProfileFieldContainer { get; set; }

        public string OrganizationUnitText
        {
            get { return _organizationUnitText; }
            set
            {
                // There is no equality check, so every assignment notifies, even when the value is
                // unchanged.
                _organizationUnitText = value;
                RaisePropertyChanged(() => OrganizationUnitText);
            }
        }

        public string ProfileHeader => Core.Resources.TextBoxProfileHeader;

        public string UserTitle => Core.Resources.TextBlockUserTitle;

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Reads and writes go straight to Profile.Title, and a null title reads as empty. Setting
        /// it marks the controller changed and revalidates, so ProfileFieldContainer must be set
        /// before the view binds.
        /// </summary>
        public string ProfileFieldTitle
        {
            get => ProfileFieldContainer.Profile.Title ?? string.Empty;
            set
            {
                ProfileFieldContainer.Profile.Title = value;
                RaisePropertyChanged(() => ProfileFieldTitle);
                Controller.RaiseChanged();
                Validate();
            }
        }

        public string ProfileCreated
        {
            get
            {
                var created = ProfileFieldContainer.Profile.Created;
                // Returns empty when Created is null or empty. Otherwise it returns the resource
                // label, the created text and a trailing " - " so it can sit before
                // ProfileModified.
                return !string.IsNullOrEmpty(created) ? $"{Core.Resources.TextBlockCreateTitle} {created} - " : string.Empty;
            }
        }

        public string ProfileModified
        {
            get
            {
                var modified = ProfileFieldContainer.Profile.Modified;
                // The leading space pairs with ProfileCreated's trailing separator when both are
                // shown side by side.
                return !string.IsNullOrEmpty(modified) ? $" {Core.Resources.TextBlockModifiedTitle} {modified}" : string.Empty;
            }
        }


        /// <summary>
        /// Stores the error text under the ProfileFieldTitle key through the base indexer and
        /// mirrors the outcome into Controller.IsValid. A whitespace-only title counts as missing.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrEmpty(ProfileFieldTitle) || string.IsNullOrWhiteSpace(ProfileFieldTitle))
            {
                this["ProfileFieldTitle"] = string.Format(Core.Resources.ValidationFieldRequired,
                    Core.Resources.TextBlockCustomizableFieldHeader);
                Controller.IsValid = false;
            }
            else
            {
                ClearError("ProfileFieldTitle");
                Controller.IsValid = true;
            }
        }

        private void RefreshFieldUI()
        {
            // Both a language and a profile are required. Before navigation or before a language
            // is set, the columns stay as they were.
            if (SelectedLanguage == null || ProfileFieldContainer == null)
            {
                return;
            }

            // Only fields in the selected language's LCID are shown. Column 0 goes to the left
            // list, column 1 to the right list, and fields with any other column value appear in
            // neither.
            var leftColumn = ProfileFieldContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 0).ToList();
            var rightColumn = ProfileFieldContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 1).ToList();
            // Definitions are limited to the active scope and keyed by Id. ToDictionary throws if
            // two definitions in the same column share an Id.
            var leftDefinitions = Repository.FieldDefinitions.Where(x => x.Column == 0 && x.PartOf == _partOf).ToDictionary(x => x.Id);
            var rightDefinitions = Repository.FieldDefinitions.Where(x => x.Column == 1 && x.PartOf == _partOf).ToDictionary(x => x.Id);

            // GetHbitmap creates an unmanaged GDI bitmap, and FromHbitmap builds a managed Image
            // from it. The handle is then released with DeleteObject so that each rebuild does not
            // leave a GDI object behind.
            var hBitmap = Core.Resources.FieldDefinitionTypImage.GetHbitmap();
            var globe = System.Drawing.Image.FromHbitmap(hBitmap);
            DeleteObject(hBitmap);
            var fieldOptionsGroupBox = RibbonTab.FieldOptionsGroupBox;
            //Funktion for rebuild Language uiFields;
            LeftGroups = FieldUIFactory.BuildGroupsForColumn(
                leftColumn,
                leftDefinitions,
                DefaultLanguage.Culture.LCID,
                CultureInfo.CurrentUICulture.LCID,
                () => Controller.RaiseChanged(),
                FieldUIFactory.Context.ForProfiles,
                globe,
                fieldOptionsGroupBox);

            // Both columns share the same image, the same ribbon field-options box and the same
            // change callback.
            RightGroups = FieldUIFactory.BuildGroupsForColumn(
                rightColumn,
                rightDefinitions,
                DefaultLanguage.Culture.LCID,
                CultureInfo.CurrentUICulture.LCID,
                () => Controller.RaiseChanged(),
                FieldUIFactory.Context.ForProfiles,
                globe,
                fieldOptionsGroupBox);
            
            // The group properties have private setters that do not notify, so the view is told
            // here, after both lists have been replaced.
            RaisePropertyChanged(("LeftGroups"));
            RaisePropertyChanged(("RightGroups"));
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only SelectedLanguage triggers a rebuild; all other property names are ignored.
            switch (args.PropertyName)
            {
                case nameof(SelectedLanguage):
                    RefreshFieldUI();
                    break;
            }
        }

        #region NamesOfAttachedSignatures

        public ObservableCollection<string> NamesOfAttachedSignatures
        {
            get { return _namesOfAttachedSignatures; }
            set
            {
                _namesOfAttachedSignatures = value;
                RaisePropertyChanged(() => NamesOfAttachedSignatures);
            }
        }

        #endregion

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation away is never blocked, even when there are unsaved changes.
            continuationCallback.Invoke(true);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The navigation URI must carry the container and the controller as a tuple. They are
            // stored before Init and InitializeView run, because both depend on them.
            var uri = navigationContext.Uri as NavigationUri<ProfileView, Tuple<ProfileFieldContainer, IOrganizationController>>;
            ProfileFieldContainer = uri.Context.Item1;
            Controller = uri.Context.Item2;
            Init?.Invoke(this, EventArgs.Empty);
            InitializeView();
        }
    }
}
