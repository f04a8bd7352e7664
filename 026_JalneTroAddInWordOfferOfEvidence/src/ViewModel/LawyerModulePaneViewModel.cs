/*
 * Drives an evidence list pane split into category tabs. The outer view model owns the shared
 * filter state: free text, checked languages and checked types. Whenever any of these changes,
 * PassFilters hands the same values to every tab in Tabs and makes each tab re-filter. Each tab
 * keeps its full evidence list, derives a visible list by matching category, language, type and
 * text, then re-sorts it by the chosen column. Tabs read back into the parent for the default
 * numbering and the type-name lookup used while filtering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class LawyerModulePaneViewModel : NotificationObject
    {
        private ObservableCollection<CategoryTabViewModel> tabs = new ObservableCollection<CategoryTabViewModel>();
        private string textFilter = "";
        private CategoryTabViewModel currentTab;

        private ImageSource searchImage = SingletonProvider.SearchIcon;
        private ObservableCollection<CheckedItemViewModel<CultureInfo>> languageFilter;
        private ObservableCollection<CheckedItemViewModel<string>> typeFilter;
        private ObservableCollection<Table> tables;
        /// <summary>
        /// Maps an evidence's type name to its EvidenceType. Filter looks up every evidence's type
        /// here, so a missing name sends a tab to its unfiltered fallback.
        /// </summary>
        private Dictionary<string, EvidenceType> nameToTypeLookup;
        private bool defaultNumberVisibility;
        private NumberingType defaultNumbering;
        private Appearance appearance = new Appearance();
        private Controller controller;
        private IEnumerable<FileSource> availableFileSources;

        public LawyerModulePaneViewModel(Controller controller)
        {
            this.controller = controller;
            // The initial current tab is created with this as parent but is not added to Tabs.
            currentTab = new CategoryTabViewModel(this);
        }

        public ObservableCollection<CategoryTabViewModel> Tabs
        {
            get => tabs;
            set
            {
                tabs = value;
                RaisePropertyChanged(() => Tabs);
            }
        }

        public Appearance Appearance => appearance;

        public CategoryTabViewModel CurrentTab
        {
            get { return currentTab; }
            set
            {
                currentTab = value;
                RaisePropertyChanged(() => CurrentTab);
            }
        }

        public ObservableCollection<CheckedItemViewModel<CultureInfo>> LanguageFilter
        {
            get => languageFilter;
            set
            {
                // Swapping the list moves both handlers: the collection handler for added or
                // removed entries and the per-item handler for check changes. After that, the old
                // list no longer drives filtering.
                if (languageFilter != null)
                {
                    RemoveChangedEvent(languageFilter);
                    languageFilter.CollectionChanged -= notObjCollection_CollectionChanged;
                }

                languageFilter = value;
                if (languageFilter != null)
                {
                    AddChangedEvent(languageFilter);
                    languageFilter.CollectionChanged += notObjCollection_CollectionChanged;
                }

                // Tabs receive the list reference, not a copy, so every tab filters against the
                // same entries.
                PassFilters();

                RaisePropertyChanged(() => LanguageFilter);
            }
        }

        /// <summary>
        /// Moves item subscriptions to follow added and removed entries. It then reruns the check
        /// handler with null arguments, which that handler ignores, so the checked-state rules and
        /// re-filtering also apply after any add or remove.
        /// </summary>
        private void notObjCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RemoveChangedEvent(e.OldItems);
            AddChangedEvent(e.NewItems);
            notObj_PropertyChanged(null, null);
        }

        /// <summary>
        /// Only entries deriving from NotificationObject are hooked; other entries are skipped. A
        /// null input, as with e.OldItems for an add, does nothing.
        /// </summary>
        private void AddChangedEvent(IEnumerable enumerable)
        {
            if (enumerable == null)
                return;

            foreach (object entry in enumerable)
            {
                if (entry is NotificationObject notification)
                {
                    notification.PropertyChanged += notObj_PropertyChanged;
                }
            }
        }

        private void RemoveChangedEvent(IEnumerable enumerable)
        {
            if (enumerable == null)
                return;

            foreach (object entry in enumerable)
            {
                if (entry is NotificationObject notification)
                {
                    notification.PropertyChanged -= notObj_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Keeps at least one type and one language checked. If the last one is unchecked, the
        /// first entry is rechecked and this pass stops before refreshing texts or filters. The
        /// handler reads both lists, so both must be assigned, and the unchecked one must be
        /// non-empty, before any item raises a change.
        /// </summary>
        private void notObj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!typeFilter.Any(c => c.IsChecked))
            {
                typeFilter[0].IsChecked = true;
                return;
            }

            if (!languageFilter.Any(c => c.IsChecked))
            {
                languageFilter[0].IsChecked = true;
                return;
            }

            // The summary texts are computed from the lists, so they are re-raised after each
            // check change.
            RaisePropertyChanged(() => TypeFilterText);
            RaisePropertyChanged(() => LanguageFilterText);

            PassFilters();
        }

        public ObservableCollection<CheckedItemViewModel<string>> TypeFilter
        {
            get => typeFilter;
            set
            {
                if (typeFilter != null)
                {
                    RemoveChangedEvent(typeFilter);
                    typeFilter.CollectionChanged -= notObjCollection_CollectionChanged;
                }

                typeFilter = value;
                if (typeFilter != null)
                {
                    AddChangedEvent(typeFilter);
                    typeFilter.CollectionChanged += notObjCollection_CollectionChanged;
                }

                PassFilters();

                RaisePropertyChanged(() => TypeFilter);
            }
        }

        public string TextFilter
        {
            get => textFilter;
            set
            {
                textFilter = value;
                // An empty or null text shows the search icon; any other text shows the clear
                // icon.
                if (string.IsNullOrEmpty(textFilter))
                {
                    SearchImage = SingletonProvider.SearchIcon;
                }
                else
                {
                    SearchImage = SingletonProvider.ClearIcon;    
                }
                // The field is already updated at this point, so the tabs receive the new text.
                PassFilters();
                RaisePropertyChanged(() => TextFilter);

            }
        }

        public ImageSource SearchImage
        {
            get => searchImage;
            set
            {
                searchImage = value;
                RaisePropertyChanged(() => SearchImage);
            }
        }

        /// <summary>
        /// Pushes the current text and the shared filter lists into each tab, then has the tab
        /// rebuild its visible list. With no tabs, nothing happens.
        /// </summary>
        private void PassFilters()
        {
            foreach (var tab in Tabs)
            {
                tab.TextFilter = textFilter;
                tab.LanguageFilter = languageFilter;
                tab.TypeFilter = typeFilter;
                tab.Filter();
            }
        }

        /// <summary>
        /// Rechecking items can already trigger filtering through the item handler; the final
        /// PassFilters runs regardless. Raising CurrentTab makes bindings reread the tab.
        /// </summary>
        internal void ClearFilters()
        {
            TextFilter = "";

            foreach (var type in TypeFilter)
                type.IsChecked = true;

            foreach (var lang in LanguageFilter)
                lang.IsChecked = true;

            PassFilters();

            RaisePropertyChanged(() => CurrentTab);
        }

        public string TypeFilterText
        {
            get
            {
                // Returns the all-types text when every entry is checked, e.g. 3 of 3. With 2 of 3
                // checked, it joins the string forms of the two checked entries with semicolons.
                var checkedItems = typeFilter.Where(c => c.IsChecked);

                if (typeFilter.Count == checkedItems.Count())
                    return Resources.AllTypesFilterText;

                return string.Join(";", checkedItems);
            }
        }

        public string LanguageFilterText
        {
            get
            {
                // Follows the same rule as TypeFilterText, applied to languages.
                var checkedItems = languageFilter.Where(c => c.IsChecked);
                if (languageFilter.Count == checkedItems.Count())
                    return Resources.AllLanguagesFilterText;

                return string.Join(";", checkedItems);
            }
        }

        public ObservableCollection<Table> Tables
        {
            get => tables;
            set
            {
                tables = value;
                RaisePropertyChanged(() => Tables);
            }
        }

        public void Refresh()
        {
            // Forwards to the current tab, which re-raises its selection-dependent properties.
            // Does nothing when there is no current tab.
            currentTab?.Refresh();
        }

        public Dictionary<string, EvidenceType> NameToTypeLookup
        {
            get => nameToTypeLookup;
            set
            {
                nameToTypeLookup = value;
                RaisePropertyChanged(() => NameToTypeLookup);
            }
        }

        public NumberingType DefaultNumbering
        {
            get => defaultNumbering; 
            set
            {
                defaultNumbering = value;
                RaisePropertyChanged(() => DefaultNumbering);
            }
        }

        public bool DefaultNumberVisibility
        {
            get => defaultNumberVisibility; 
            set
            {
                defaultNumberVisibility = value;
                RaisePropertyChanged(() => DefaultNumberVisibility);
            }
        }

        public IEnumerable<FileSource> AvailableFileSources
        {
            get=>availableFileSources;
            set
            {
                availableFileSources = value;
                RaisePropertyChanged(() => AvailableFileSources);
                // HasAvailableFileSources is derived from this list, so it is raised together with
                // it.
                RaisePropertyChanged(()=>HasAvailableFileSources);
            }
        }

        public bool HasAvailableFileSources => AvailableFileSources.Any();

        /// <summary>
        /// Holds one category's view of the evidence. AllEvidence is the source, and FilteredView
        /// is the derived list, which is rebuilt rather than edited on every filter or sort. The
        /// filter lists come from the parent and are shared by reference.
        /// </summary>
        public class CategoryTabViewModel : NotificationObject
        {
            private string category = "";
            private ObservableCollection<Evidence> filteredView = new ObservableCollection<Evidence>();
            private ObservableCollection<Evidence> allEvidence = new ObservableCollection<Evidence>();
            private AdvancedEvidenceFilter filter = new AdvancedEvidenceFilter();
            private ObservableCollection<CheckedItemViewModel<CultureInfo>> languageFilter;
            private ObservableCollection<CheckedItemViewModel<string>> typeFilter;
            private ListSortDirection currentSortDirection;
            private bool searching;
            /// <summary>
            /// Sorting starts by number, and an unknown header falls back to number.
            /// </summary>
            private string currentSortedColumnHeader = Resources.Number;
            private Evidence selectedEvidence;
            private LawyerModulePaneViewModel parent;

            public CategoryTabViewModel(LawyerModulePaneViewModel parent)
            {

                // The field initializer bypasses the FilteredView setter, so the first collection
                // is hooked here.
                filteredView.CollectionChanged += filteredView_CollectionChanged;
                this.parent = parent;
            }

            private void filteredView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // NoItems and Searching depend on the view's count, so any change re-raises them.
                RaisePropertyChanged("NoItems", "Searching");
            }

            public string Category
            {
                get => category;
                set
                {
                    category = value;
                    RaisePropertyChanged(() => Category);
                }
            }

            public ObservableCollection<CheckedItemViewModel<CultureInfo>> LanguageFilter
            {
                get => languageFilter;
                set
                {
                    languageFilter = value;
                    RaisePropertyChanged(() => LanguageFilter);
                }
            }

            public ObservableCollection<CheckedItemViewModel<string>> TypeFilter
            {
                get => typeFilter;
                set
                {
                    typeFilter = value;
                    RaisePropertyChanged(() => TypeFilter);
                }
            }

            public string TextFilter
            {
                // The text filter is kept only inside AdvancedEvidenceFilter, as its
                // FilterExpression.
                get => filter.FilterExpression;
                set
                {
                    filter.FilterExpression = value;
                    RaisePropertyChanged(() => TextFilter);
                }
            }

            public ObservableCollection<Evidence> AllEvidence
            {
                get => allEvidence;
                set
                {
                    // The change handler moves with the collection, so adding or removing evidence
                    // re-filters this tab.
                    if (allEvidence != null)
                    {
                        allEvidence.CollectionChanged -= allEvidence_CollectionChanged;
                    }

                    allEvidence = value;
                    if (allEvidence != null)
                    {
                        allEvidence.CollectionChanged += allEvidence_CollectionChanged;
                    }
                    RaisePropertyChanged(() => AllEvidence);
                    Filter();
                }
            }

            private void allEvidence_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                Filter();
            }

            public ObservableCollection<Evidence> FilteredView
            {
                get => filteredView;
                set
                {
                    if (filteredView != null)
                    {
                        filteredView.CollectionChanged -= filteredView_CollectionChanged;
                    }

                    // Sort assigns each new collection through here, so the handler moves to every
                    // new instance.
                    filteredView = value;
                    if (filteredView != null)
                    {
                        filteredView.CollectionChanged += filteredView_CollectionChanged;
                    }

                    RaisePropertyChanged("FilteredView");
                    RaisePropertyChanged("NoItems", "Searching");
                }
            }

            /// <summary>
            /// With an empty view, exactly one of NoItems and Searching is Visible, depending on
            /// searching. With any items, both are Collapsed.
            /// </summary>
            public Visibility NoItems
            {
                get
                {
                    if (FilteredView.Count == 0 && !searching)
                        return Visibility.Visible;

                    return Visibility.Collapsed;
                }
            }

            public Visibility Searching
            {
                get
                {
                    if (FilteredView.Count == 0 && searching)
                        return Visibility.Visible;

                    return Visibility.Collapsed;
                }
            }

            public Evidence SelectedEvidence
            {
                get => selectedEvidence;
                set
                {
                    selectedEvidence = value;
                    // Re-raises the selection and both derived flags so bindings on them update.
                    Refresh();
                }
            }

            /// <summary>
            /// Toggles the direction: Ascending becomes Descending, and anything else becomes
            /// Ascending. The field defaults to Ascending, so the first call sorts descending.
            /// </summary>
            public void Sort(string header)
            {
                Sort(header, ListSortDirection.Ascending == currentSortDirection
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending);
            }

            public void Sort(string header, ListSortDirection direction)
            {
                currentSortDirection = direction;
                currentSortedColumnHeader = header;
                Sort();
            }

            private void Sort()
            {
                // Number is both the default key and the default tie-break for every column except
                // Number itself.
                Func<Evidence, IComparable> comparer = e => e.Number;
                Func<Evidence, IComparable> thenComparer = e => e.Number;

                if (currentSortedColumnHeader == Resources.Number)
                {
                    comparer = e => e.Number;
                    // Ties on number are ordered by the first occurrence's StartIndex. Evidence
                    // with no occurrences gets -1 and so comes first when ascending.
                    thenComparer = e => e.Occurrences.Count > 0 ? e.Occurrences[0].StartIndex : -1;
                }
                else if (currentSortedColumnHeader == Resources.Text)
                {
                    comparer = e => e.Text.Text;
                }
                else if (currentSortedColumnHeader == Resources.Type)
                {
                    comparer = e => e.Type;
                }
                else if (currentSortedColumnHeader == Resources.Date)
                {
                    // Missing dates count as DateTime.MinValue, which places them before all dated
                    // evidence in ascending order.
                    comparer = e => e.Date.HasValue ? e.Date.Value : DateTime.MinValue;
                }
                else if (currentSortedColumnHeader == Resources.Notes)
                {
                    // Sorts by whether notes are empty. False orders before true, so evidence with
                    // notes comes first when ascending.
                    comparer = e => string.IsNullOrEmpty(e.Notes);
                }
                else
                {
                    // An unrecognized header is logged and replaced by Number, but the tie-break
                    // stays Number instead of occurrence position.
                    SingletonProvider.Logger.Warn("CategoryTabViewModel Sort with unkown header");
                    currentSortedColumnHeader = Resources.Number;
                    comparer = e => e.Number;
                }


                if (currentSortDirection == ListSortDirection.Ascending)
                {
                    // A new sorted collection is built and assigned through FilteredView, which
                    // raises the view and empty-state notifications.
                    FilteredView = new ObservableCollection<Evidence>(filteredView.OrderBy(comparer).ThenBy(thenComparer));
                }
                else
                {
                    FilteredView =
                        new ObservableCollection<Evidence>(
                            filteredView.OrderByDescending(comparer).ThenByDescending(thenComparer));
                }
            }

            internal void Filter()
            {
                try
                {
                    // The ObservableCollection constructor enumerates the query immediately. A
                    // type name missing from nameToTypeLookup therefore throws here, inside the
                    // try.
                    filteredView = new ObservableCollection<Evidence>(allEvidence.Where(e =>
                        IsVisible(e, parent.defaultNumbering, parent.nameToTypeLookup[e.Type])));
                    Sort();
                }
                catch
                {
                    // On any failure, the tab shows all its evidence without the category or other
                    // checks, unsorted, and Sort is skipped.
                    filteredView = new ObservableCollection<Evidence>(allEvidence);
                }
            }

            private bool IsVisible(Evidence e, NumberingType defaultNumbering, EvidenceType type)
            {
                // Evidence shows only if its category matches, its language LCID is among the
                // checked languages, its type name is among the checked types and the text filter
                // accepts it. A null language or type list hides everything.
                return e.Category == category &&
                       languageFilter != null && languageFilter.Any(c => c.IsChecked && c.Item.LCID == e.Text.Language.LCID) &&
                       typeFilter != null && typeFilter.Any(t => t.IsChecked && t.Item == e.Type) &&
                       filter.IsVisible(e, defaultNumbering, type);
            }

            public bool HasEvidenceSelected => SelectedEvidence != null;
            /// <summary>
            /// True only when the selection has a file with a source; null at any step gives false.
            /// </summary>
            public bool HasEvidenceWithFileSelected => SelectedEvidence != null 
                                                       && SelectedEvidence.File != null 
                                                       && SelectedEvidence.File.Source != null;

            public void Refresh()
            {
                RaisePropertyChanged(()=>SelectedEvidence);
                RaisePropertyChanged(()=>HasEvidenceSelected);
                RaisePropertyChanged(()=>HasEvidenceWithFileSelected);
            }
        }
    }
}
