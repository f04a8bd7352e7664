/*
 * Backs a dialog where the user filters a list of signature profiles and builds an ordered list of
 * signers from it. Initialize loads the selectable profiles from the permitted profiles or the
 * repository, derives the organization-unit filter entries, runs a first search and seeds the
 * signer list from signer ids or from the container's profile. A PropertyChanged handler reruns
 * the search when the unit or released-only filter changes, and re-evaluates the add command when
 * the multi-selection changes. Commands add, remove and reorder signers, and SignatureProfileIds
 * returns the ids in list order. Searching and editing read collections that Initialize creates,
 * so it must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Controls.Prism;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.Views;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    /// MEF exports the type both by itself and as IDialogViewModel, and the NonShared policy gives
    /// each import a fresh instance, so dialog state is not shared between openings.
    /// </summary>
    [Export]
    [Export(typeof (IDialogViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SignatureProfileSearchDialogViewModel : NotificationObject, IDialogViewModel,
                                                         ISignatureProfileSearchDialogViewModel
    {
        #region Fields

        private readonly IRepositoryProxy repository;
        /// <summary>
        /// Every profile the dialog can offer, set once by Initialize; SearchProfiles filters it
        /// and never changes it.
        /// </summary>
        private List<SignatureProfileItemViewModel> availableProfiles;
        private List<Tuple<Guid, string>> organizationUnitItems;
        private Tuple<Guid, string> selectedOrganizationUnitItem;
        /// <summary>
        /// Filtered, title-sorted result of the last SearchProfiles run; each search replaces the
        /// whole list.
        /// </summary>
        private List<SignatureProfileItemViewModel> listItems;
        private SignatureProfileItemViewModel selectedListItem;
        /// <summary>
        /// Multi-selection from the profile list, set through ProfileListSelectionChangedCommand;
        /// AddToSignatureList adds these items.
        /// </summary>
        private IEnumerable<SignatureProfileItemViewModel> selectedListItems;
        /// <summary>
        /// Chosen signers in order; an item's position is what Priority records when it is added or
        /// moved.
        /// </summary>
        private ObservableCollection<SignatureProfileItemViewModel> signatureListItems;

        private SignatureProfileItemViewModel selectedSignatureListItem;
        private string searchText;
        private bool showOnlyReleasedSignatures;

        private DelegateCommand<SignatureProfileItemViewModel> sortUpSignatureCommand;
        private DelegateCommand<SignatureProfileItemViewModel> sortDownSignatureCommand;
        private DelegateCommand<SignatureProfileItemViewModel> removeSignatureCommand;
        private DelegateCommand<IList> profileListSelectionChangedCommand;

        #endregion Fields

        /// <summary>
        /// Select is deferred, so the ids are read when the caller enumerates them, from the
        /// collection held at the moment of this call.
        /// </summary>
        public IEnumerable<Guid> SignatureProfileIds
        {
            get
            {
                return SignatureListItems.Select(x => x.Id);
            }
        }

        public List<SignatureProfileItemViewModel> AvailableProfiles
        {
            get
            {
                return availableProfiles;
            }
            set
            {
                availableProfiles = value;
                RaisePropertyChanged(() => AvailableProfiles);
            }
        }

        public List<Tuple<Guid, string>> OrganizationUnitItems
        {
            get
            {
                return organizationUnitItems;
            }
            set
            {
                if (value != organizationUnitItems)
                {
                    organizationUnitItems = value;
                    RaisePropertyChanged(() => OrganizationUnitItems);
                }
            }
        }

        public Tuple<Guid, string> SelectedOrganizationUnitItem
        {
            get
            {
                return selectedOrganizationUnitItem;
            }
            set
            {
                if (value != selectedOrganizationUnitItem)
                {
                    selectedOrganizationUnitItem = value;
                    RaisePropertyChanged(() => SelectedOrganizationUnitItem);
                }
            }
        }

        public List<SignatureProfileItemViewModel> ListItems
        {
            get
            {
                return listItems;
            }
            set
            {
                if (value != listItems)
                {
                    listItems = value;
                    RaisePropertyChanged(() => ListItems);
                }
            }
        }

        /// <summary>
        /// CanAddToSignatureList needs a non-null single selection, so every change re-evaluates
        /// the add command.
        /// </summary>
        public SignatureProfileItemViewModel SelectedListItem
        {
            get
            {
                return selectedListItem;
            }
            set
            {
                if (value != selectedListItem)
                {
                    selectedListItem = value;
                    RaisePropertyChanged(() => SelectedListItem);
                    AddToSignatureListCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public IEnumerable<SignatureProfileItemViewModel> SelectedListItems
        {
            get
            {
                return selectedListItems;
            }
            set
            {
                // The change handler watches this property's name to refresh the add command.
                if (!value.Equals(selectedListItems))
                {
                    selectedListItems = value;
                    RaisePropertyChanged(() => SelectedListItems);
                }
            }
        }

        public ObservableCollection<SignatureProfileItemViewModel> SignatureListItems
        {
            get
            {
                return signatureListItems;
            }
            set
            {
                if (value != signatureListItems)
                {
                    signatureListItems = value;
                    RaisePropertyChanged(() => SignatureListItems);
                }
            }
        }

        public SignatureProfileItemViewModel SelectedSignatureListItem
        {
            get
            {
                return selectedSignatureListItem;
            }
            set
            {
                if (value != selectedSignatureListItem)
                {
                    selectedSignatureListItem = value;
                    RaisePropertyChanged(() => SelectedSignatureListItem);
                    // Up, down and remove all depend on the selected signer, so their enabled
                    // state is re-evaluated here.
                    RaiseSignatureCommandExecuteChanged();
                }
            }
        }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // The handler has no case for this property, so typing does not filter; the search
                // runs only through SearchCommand or a filter change.
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }
        public bool ShowOnlyReleasedSignatures
        {
            get
            {
                return showOnlyReleasedSignatures;
            }
            set
            {
                if (value != showOnlyReleasedSignatures)
                {
                    showOnlyReleasedSignatures = value;
                    RaisePropertyChanged(() => ShowOnlyReleasedSignatures);
                }
            }
        }

        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand AddToSignatureListCommand { get; set; }

        public DelegateCommand<SignatureProfileItemViewModel> SortUpSignatureCommand
        {
            get
            {
                // Created on first use. Enabled only with at least two signers and a selected
                // signer not already at the top; with three signers and the first one selected it
                // stays disabled. It checks SelectedSignatureListItem, not the command parameter.
                return sortUpSignatureCommand ??
                       (sortUpSignatureCommand =
                        new DelegateCommand<SignatureProfileItemViewModel>(
                            SortUpSignature,
                            b =>
                            SignatureListItems.Any() && SignatureListItems.Count > 1 && SelectedSignatureListItem != null &&
                            SignatureListItems.IndexOf(SelectedSignatureListItem) != 0));
            }
        }

        public DelegateCommand<SignatureProfileItemViewModel> SortDownSignatureCommand
        {
            get
            {
                // Mirror of the up rule: disabled when the selected signer is last, e.g. index 2
                // of three.
                return sortDownSignatureCommand ??
                       (sortDownSignatureCommand =
                        new DelegateCommand<SignatureProfileItemViewModel>(
                            SortDownSignature,
                            b =>
                            SignatureListItems.Any() && SignatureListItems.Count > 1 && SelectedSignatureListItem != null &&
                            SignatureListItems.IndexOf(SelectedSignatureListItem) != (SignatureListItems.Count - 1)));
            }
        }

        public DelegateCommand<SignatureProfileItemViewModel> RemoveSignatureCommand
        {
            get
            {
                // Enabled whenever a signer is selected; the action removes that selection
                // regardless of the parameter.
                return removeSignatureCommand ??
                       (removeSignatureCommand =
                        new DelegateCommand<SignatureProfileItemViewModel>(RemoveSignatureFromList, b => SelectedSignatureListItem != null));
            }
        }

        public DelegateCommand<IList> ProfileListSelectionChangedCommand
        {
            get
            {
                // The view passes the list's selected items as a non-generic IList.
                return profileListSelectionChangedCommand ??
                       (profileListSelectionChangedCommand = new DelegateCommand<IList>(ProfileListSelectionChanged));
            }
        }

        #region Constructor

        [ImportingConstructor]
        public SignatureProfileSearchDialogViewModel(IRepositoryProxy repository, IDialogService dialogService)
        {
            // Set before the handler is attached, so this assignment does not start a search while
            // AvailableProfiles is still null.
            ShowOnlyReleasedSignatures = true;
            this.repository = repository;
            PropertyChanged += SignatureProfileSearchDialogViewModelPropertyChanged;

            AddToSignatureListCommand = new DelegateCommand(AddToSignatureList, CanAddToSignatureList);
            SearchCommand = new DelegateCommand(SearchProfiles);

            // Registers the pairing of this view model with the dialog view in the dialog service.
            dialogService.RegisterView<SignatureProfileSearchDialog, SignatureProfileSearchDialogViewModel>();
        }

        #endregion Constructor

        public void Initialize(ProfileFieldContainer container, List<Guid> signers, List<PermittedProfile> permittedProfiles)
        {
            // A null permittedProfiles means all repository profiles; otherwise only the permitted
            // ones are wrapped.
            AvailableProfiles = permittedProfiles == null ? repository.Profiles.Select(x => new SignatureProfileItemViewModel(x)).ToList() : permittedProfiles.Select(x => new SignatureProfileItemViewModel(x)).ToList();

            // Guid.Empty as first entry means: show all
            OrganizationUnitItems = AvailableProfiles.Where(x => !String.IsNullOrEmpty(x.OrganisationUnitName))
                .GroupBy(p => new { p.OrganisationUnitName }).Select(g => Tuple.Create(g.First().OrganisationUnitId, g.First().OrganisationUnitName)).ToList();
            // The grouping above keys on unit name only, so units sharing a name collapse into one
            // entry carrying the first profile's id, and profiles with an empty unit name get no
            // entry.
            OrganizationUnitItems.Insert(0, Tuple.Create(Guid.Empty, string.Empty));

            SearchText = string.Empty;
            // With empty text, no unit chosen and released-only on, this fills ListItems with
            // every released-usable profile.
            SearchProfiles();

            // A new collection on each call, so signers from an earlier Initialize are dropped.
            SignatureListItems = new ObservableCollection<SignatureProfileItemViewModel>();
            if (signers != null)
            {
                foreach (var signer in signers)
                {
                    // Ids missing from AvailableProfiles are ignored and repeated ids are added
                    // once; order follows the signers list, and Priority is left as it is on this
                    // path.
                    var item = AvailableProfiles.FirstOrDefault(x => x.Id == signer && SignatureListItems.All(y => y.Id != signer));
                    if (item != null)
                    {
                        SignatureListItems.Add(item);
                    }
                }
            }
            else if (container != null)
            {
                // Used only when signers is null. The container's signers are taken by ascending
                // Priority and mapped to available profiles, and unmatched ones are dropped. The
                // Where runs lazily during the loop, so its duplicate check sees items added on
                // earlier passes.
                foreach (var signature in container.Profile.Signer.OrderBy(x => x.Priority)
                    .Select(x => AvailableProfiles.FirstOrDefault(y => y.Id == x.SignerId)).Where(x => x != null && SignatureListItems.All(y => y.Id != x.Id)))
                {
                    // Priority becomes the list position: the first added gets 0, the next 1.
                    signature.Priority = SignatureListItems.Count;
                    SignatureListItems.Add(signature);
                }
            }
            RaiseSignatureCommandExecuteChanged();
        }

        /// <summary>
        /// The case labels are property names as strings and must match the names raised by the
        /// setters.
        /// </summary>
        protected void SignatureProfileSearchDialogViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ShowOnlyReleasedSignatures":
                case "SelectedOrganizationUnitItem":
                    SearchProfiles();
                    break;
                case "SelectedListItems":
                    AddToSignatureListCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        private void SearchProfiles()
        {
            // AsQueryable over an in-memory list still runs the lambdas as ordinary LINQ to
            // objects; each active filter narrows the query further, so they combine with AND.
            var query = AvailableProfiles.AsQueryable();

            // A null selection or the Guid.Empty entry means no unit filter.
            if (SelectedOrganizationUnitItem != null && SelectedOrganizationUnitItem.Item1 != Guid.Empty)
            {
                query = query.Where(p => p.OrganisationUnitId == SelectedOrganizationUnitItem.Item1);
            }

            if (ShowOnlyReleasedSignatures)
            {
                query = query.Where(p => CanUseSharedProfile(p) || CanUseProfileImageOfSharedProfile(p));
            }

            if (!string.IsNullOrEmpty(SearchText))
            {
                // Both sides are lowercased, so "ab" matches the title "CAB"; the match is a
                // substring at any position.
                var searchTerm = SearchText.ToLower();
                query = query.Where(x => x.Title.ToLower().Contains(searchTerm));
            }

            // Replacing the list raises ListItems once, so the view rebinds to the new result.
            ListItems = query.OrderBy(x => x.Title).ToList();
        }

        private static bool CanUseSharedProfile(SignatureProfileItemViewModel item)
        {
            // An item with no Profile counts as a permitted profile and always passes the released
            // filter.
            if (item.Profile == null)
            {
                // is permitted profile
                return true;
            }
            return item.Profile.CanUseSharedProfile();
        }

        private static bool CanUseProfileImageOfSharedProfile(SignatureProfileItemViewModel item)
        {
            if (item.Profile == null)
            {
                // is permitted profile
                return true;
            }
            return item.Profile.CanUseProfileImageOfSharedProfile();
        }

        /// <summary>
        /// Needs a single selection but adds the multi-selection, skipping ids already present.
        /// With two signers and two new items selected, the new ones get Priority 2 and 3.
        /// </summary>
        public void AddToSignatureList()
        {
            if (SelectedListItem != null)
            {
                foreach (var signature in SelectedListItems.Where(t => SignatureListItems.All(u => t.Id != u.Id)))
                {
                    signature.Priority = SignatureListItems.Count;
                    SignatureListItems.Add(signature);
                }
            }
        }

        private static IEnumerable<SignatureProfileItemViewModel> FilterReleasedSignatures(IEnumerable<SignatureProfileItemViewModel> container)
        {
            // The null-conditional returns null for a null selection, which the caller treats as
            // nothing to add.
            return container?.Where(p => CanUseSharedProfile(p) || CanUseProfileImageOfSharedProfile(p));
        }

        /// <summary>
        /// True only when at least one selected item passes the released check and a single
        /// selection exists.
        /// </summary>
        public bool CanAddToSignatureList()
        {
            var itemsResult = FilterReleasedSignatures(SelectedListItems);

            if (itemsResult == null)
            {
                return false;
            }

            if (!itemsResult.ToList().Any())
            {
                return false;
            }

            if (SelectedListItem == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remaining signers keep their Priority values; only the selection is removed.
        /// </summary>
        public void RemoveSignatureFromList(SignatureProfileItemViewModel item)
        {
            if (SelectedSignatureListItem == null)
            {
                return;
            }
            SignatureListItems.Remove(SelectedSignatureListItem);
            RaiseSignatureCommandExecuteChanged();
        }

        private void ProfileListSelectionChanged(IList item)
        {
            // Cast wraps the view's list, so the sequence reflects that list when enumerated, not
            // a snapshot.
            SelectedListItems = item.Cast<SignatureProfileItemViewModel>();
        }

        private void SortUpSignature(SignatureProfileItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            var currentIndex = SignatureListItems.IndexOf(item);

            if (currentIndex <= 0)
            {
                return;
            }

            // The swap happens on a copy that then replaces the bound collection, so the view
            // receives one property change instead of item-level updates.
            var duplicate = new ObservableCollection<SignatureProfileItemViewModel>(SignatureListItems);

            // The assignment runs as the argument list is evaluated, giving old index then new
            // index: index 2 passes (2, 1).
            MoveItemInList(duplicate, currentIndex, currentIndex = currentIndex - 1);

            SignatureListItems = duplicate;
            // The replaced collection loses the view's selection, so the moved item is selected
            // again, which also re-evaluates the commands.
            SelectedSignatureListItem = item;
            RaiseSignatureCommandExecuteChanged();
        }

        private void SortDownSignature(SignatureProfileItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            var currentIndex = SignatureListItems.IndexOf(item);

            if (currentIndex == (SignatureListItems.Count - 1))
            {
                return;
            }

            var duplicate = new ObservableCollection<SignatureProfileItemViewModel>(SignatureListItems);

            // Same argument pattern as SortUpSignature: index 1 passes (1, 2).
            MoveItemInList(duplicate, currentIndex, currentIndex = currentIndex + 1);

            SignatureListItems = duplicate;
            SelectedSignatureListItem = item;
            RaiseSignatureCommandExecuteChanged();
        }

        /// <summary>
        /// Called after any change to the signer list or its selection, since all three can-execute
        /// rules read them.
        /// </summary>
        private void RaiseSignatureCommandExecuteChanged()
        {
            SortUpSignatureCommand.RaiseCanExecuteChanged();
            SortDownSignatureCommand.RaiseCanExecuteChanged();
            RemoveSignatureCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Swaps two entries and rewrites Priority to their new positions: [A,B,C] with (2, 1)
        /// becomes [A,C,B], C.Priority 1 and B.Priority 2.
        /// </summary>
        private static void MoveItemInList(IList<SignatureProfileItemViewModel> list, int oldIndex, int newIndex)
        {
            var temp = list[newIndex];
            list[newIndex] = list[oldIndex];
            list[oldIndex] = temp;

            list[newIndex].Priority = newIndex;
            list[oldIndex].Priority = oldIndex;
        }

        #region IDialogViewModel Members

        public void Dispose()
        {
        }

        /// <summary>
        /// Always true, so this view model never blocks the dialog from closing.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        #endregion
    }

}
