/*
 * Backs a settings dialog, holding language, category, type and table lists plus numbering, style,
 * date and file-location settings, each raising change notification. The lists are wrapped in
 * ListViewModel<T>. It records pending deletions, additions and replacements against an underlying
 * collection and shows their combined result through ActualList. It writes them into the
 * collection only when Perform is called. Types is observed so that AllTypesWithDefaultElement is
 * re-announced when its list changes. The helper methods build dialog view models for picking a
 * language or entering a category or type, seeded with the values already in use.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.Core.DialogService;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class SettingsWindowViewModel : NotificationObject, IDialogViewModel
    {
        private CultureInfo defaultLanguage;
        private CultureInfo uiLanguage;
        private ListViewModel<CultureInfo> languages;
        private ListViewModel<string> categories;
        private ListViewModel<EvidenceType> types;
        private ListViewModel<TableViewModel> tables;
        private bool groupEvidence;
        private StampSettingsWindowViewModel stampViewModel;

        private string evidenceFileRepository;
        private string stampedFilesRepository;
        private string outputNaming;
        private string dateFormat;
        /// <summary>
        /// Starts as true, unlike the other flags, which start as false.
        /// </summary>
        private bool autoPlaceEvidenceFiles = true;
        private IEnumerable<string> allParagraphStyles;
        private IEnumerable<string> allCharacterStyles;
        private string evidenceBaseStyle;
        private string evidenceIntroStyle;
        private string evidenceNumberStyle;
        private string evidenceTextStyle;
        private bool numberPerType;
        private SortMethod sortMethod;
        private int startNumber;
        private EvidenceType offerOfEvidenceFormatSelectedType;
        private EvidenceType defaultEvidenceType;
        private InsertionBehaviour insertionBehaviour;
        private bool isJalneTroDFMode;
        private bool isExternalFileSourcesOnly;
        private string datePrefix;

        public CultureInfo DefaultLanguage
        {
            get { return defaultLanguage; }
            set
            {
                defaultLanguage = value;
                RaisePropertyChanged(() => DefaultLanguage);
            }
        }

        public CultureInfo UILanguage
        {
            get { return uiLanguage; }
            set
            {
                uiLanguage = value;
                RaisePropertyChanged(() => UILanguage);
            }

        }

        public ListViewModel<CultureInfo> Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        public ListViewModel<string> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        public ListViewModel<EvidenceType> Types
        {
            get { return types; }
            set
            {
                // The old list's handler is detached first, so a replaced list no longer drives
                // notifications here. The new value must be non-null, because the handler is
                // attached to it unconditionally.
                if (types != null)
                {
                    types.PropertyChanged -= types_PropertyChanged;
                }
                types = value;
                types.PropertyChanged += types_PropertyChanged;
                RaisePropertyChanged(() => Types);
            }
        }

        void types_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ListViewModel raises "ActualList" from AddItem, RemoveItem and ReplaceItem. Each
            // such edit to the types therefore refreshes the combined list with the default
            // element.
            if (e.PropertyName == "ActualList")
            {
                RaisePropertyChanged(() => AllTypesWithDefaultElement);
            }
        }

        public ListViewModel<TableViewModel> Tables
        {
            get { return tables; }
            set
            {
                tables = value;
                RaisePropertyChanged(() => Tables);
            }
        }

        public string OutputNaming
        {
            get { return outputNaming; }
            set
            {
                outputNaming = value;
                RaisePropertyChanged(() => OutputNaming);
            }
        }

        public string EvidenceFileRepository
        {
            get { return evidenceFileRepository; }
            set
            {
                evidenceFileRepository = value;
                RaisePropertyChanged(() => EvidenceFileRepository);
            }
        }

        public bool IsExternalFileSourcesOnly
        {
            get { return isExternalFileSourcesOnly; }
            set
            {
                isExternalFileSourcesOnly = value;
                RaisePropertyChanged(() => IsExternalFileSourcesOnly);
            }
        }

        public IEnumerable<string> AllParagraphStyles
        {
            get { return allParagraphStyles; }
            set
            {
                allParagraphStyles = value;
                RaisePropertyChanged(() => AllParagraphStyles);
            }
        }

        public IEnumerable<string> AllCharacterStyles
        {
            get { return allCharacterStyles; }
            set
            {
                allCharacterStyles = value;
                RaisePropertyChanged(() => AllCharacterStyles);
            }
        }

        public IEnumerable<EvidenceType> AllTypesWithDefaultElement
        {
            get
            {
                // A new list is built on each read: the default type first, then the types'
                // pending view, sorted if that list has a key selector. Types must already be set.
                var intermediateList = new LinkedList<EvidenceType>(types.ActualList);
                intermediateList.AddFirst(defaultEvidenceType);
                return intermediateList;
            }
        }

        public EvidenceType DefaultEvidenceType
        {
            get { return defaultEvidenceType; }
            set
            {
                defaultEvidenceType = value;
                RaisePropertyChanged(() => DefaultEvidenceType);
            }
        }

        public EvidenceType OfferOfEvidenceFormatSelectedType
        {
            get { return offerOfEvidenceFormatSelectedType; }
            set
            {
                offerOfEvidenceFormatSelectedType = value;
                RaisePropertyChanged(() => OfferOfEvidenceFormatSelectedType);
            }
        }

        internal ChooseLanguageViewModel GetChooseLanguageViewModel()
        {
            // Uses the pending view, so languages added but not yet applied by Perform already
            // count as used.
            return new ChooseLanguageViewModel { UsedLanguages = Languages.ActualList };
        }

        public EnterSimpleStringViewModel GetEnterCategoryViewModel()
        {
            return new EnterSimpleStringViewModel
                       {
                           AlreadyUsedMessage = Resources.CategoryIsAlreadyUsed,
                           UsedExpressions = categories.ActualList.ToList(),
                           WindowTitle = Resources.AddCategory
                       };
        }

        public EnterSimpleStringViewModel GetEnterTypeViewModel()
        {
            return new EnterSimpleStringViewModel
                       {
                           AlreadyUsedMessage = Resources.TypeIsAlreadyUsed,
                           UsedExpressions = types.ActualList.Select(e => e.Name).ToList(),
                           WindowTitle = Resources.AddType
                       };
        }

        public string DateFormat
        {
            get { return dateFormat; }
            set
            {
                dateFormat = value;
                RaisePropertyChanged(() => DateFormat);
                // DatePreview is computed from the format, so it is announced with it.
                RaisePropertyChanged(() => DatePreview);
            }
        }

        public bool GroupEvidence
        {
            get { return groupEvidence; }
            set
            {
                groupEvidence = value;
                RaisePropertyChanged(() => GroupEvidence);
            }
        }

        public StampSettingsWindowViewModel StampWindowViewModel
        {
            get { return stampViewModel; }
            set
            {
                stampViewModel = value;
                RaisePropertyChanged(() => StampWindowViewModel);
            }
        }

        public string EvidenceBaseStyle
        {
            get { return evidenceBaseStyle; }
            set
            {
                evidenceBaseStyle = value;
                RaisePropertyChanged(() => EvidenceBaseStyle);
            }
        }

        public string EvidenceIntroStyle
        {
            get { return evidenceIntroStyle; }
            set
            {
                evidenceIntroStyle = value;
                RaisePropertyChanged(() => EvidenceIntroStyle);
            }
        }

        public string EvidenceNumberStyle
        {
            get { return evidenceNumberStyle; }
            set
            {
                evidenceNumberStyle = value;
                RaisePropertyChanged(() => EvidenceNumberStyle);
            }
        }

        public string EvidenceTextStyle
        {
            get { return evidenceTextStyle; }
            set
            {
                evidenceTextStyle = value;
                RaisePropertyChanged(() => EvidenceTextStyle);
            }
        }

        internal void AddNewTable()
        {
        }

        public bool NumberPerType
        {
            get { return numberPerType; }
            set
            {
                numberPerType = value;
                RaisePropertyChanged(() => NumberPerType);
            }
        }

        public SortMethod SortMethod
        {
            get { return sortMethod; }
            set
            {
                sortMethod = value;
                RaisePropertyChanged(() => SortMethod);
            }
        }

        public string DatePreview
        {
            get
            {
                // Formats the current time with the invariant culture. For example, "dd.MM.yyyy"
                // gives day, month and four-digit year separated by dots. A null or empty format
                // falls back to the general "G" pattern.
                return DateTime.Now.ToString(dateFormat, CultureInfo.InvariantCulture);
            }
        }

        public string StampedFilesRepository
        {
            get { return stampedFilesRepository; }
            set
            {
                stampedFilesRepository = value;
                RaisePropertyChanged(() => StampedFilesRepository);
            }
        }

        public bool AutoPlaceEvidenceFiles
        {
            get { return autoPlaceEvidenceFiles; }
            set
            {
                autoPlaceEvidenceFiles = value;
                RaisePropertyChanged(() => AutoPlaceEvidenceFiles);
            }
        }

        public int StartNumber
        {
            get { return startNumber; }
            set
            {
                startNumber = value;
                RaisePropertyChanged(() => StartNumber);
            }
        }

        public InsertionBehaviour InsertionBehaviour
        {
            get { return insertionBehaviour; }
            set
            {
                insertionBehaviour = value; 
                RaisePropertyChanged(() => InsertionBehaviour);
            }
        }

        /// <summary>
        /// Closing is never vetoed, and Close does nothing. Pending list edits are neither applied
        /// nor discarded by closing.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        public bool IsJalneTroDFMode
        {
            get { return isJalneTroDFMode; }
            set
            {
                isJalneTroDFMode = value;
                RaisePropertyChanged(() => IsJalneTroDFMode);
                // IsAddInMode is the negation of the same field, so its binding must be refreshed
                // too.
                RaisePropertyChanged(() => IsAddInMode);
            }
        }

        /// <summary>
        /// This is the inverse view of IsJalneTroDFMode over the same field, so the two always stay
        /// opposite, and both notifications are raised from either setter.
        /// </summary>
        public bool IsAddInMode
        {
            get { return !isJalneTroDFMode; }
            set
            {
                isJalneTroDFMode = !value;
                RaisePropertyChanged(() => IsJalneTroDFMode);
                RaisePropertyChanged(() => IsAddInMode);
            }
        }

        public string DatePrefix
        {
            get { return datePrefix; }
            set
            {
                datePrefix = value;
                RaisePropertyChanged(()=>DatePrefix);
            }
        }

        /// <summary>
        /// Tracks edits to an observable collection without touching it. Deletions, additions and
        /// replacements are recorded, ActualList shows the result, and Perform writes them into
        /// mainCollection. Items are used as dictionary keys, so they must be non-null and have
        /// stable equality.
        /// </summary>
        public class ListViewModel<T> : NotificationObject
        {
            /// <summary>
            /// safeDelete is read by index alongside mainCollection, so it needs an entry for each
            /// of its positions. keySelector may be null, in which case ActualList keeps the
            /// natural order.
            /// </summary>
            public ListViewModel(ObservableCollection<T> mainCollection, List<bool> safeDelete, Func<T, string> keySelector)
            {
                this.mainCollection = mainCollection;
                this.safeDelete = safeDelete;
                this.keySelector = keySelector;
            }

            /// <summary>
            /// deletedItems holds only items that exist in mainCollection. addedItems holds only
            /// items that do not.
            /// </summary>
            private readonly List<T> deletedItems = new List<T>();
            private readonly List<T> addedItems = new List<T>();
            /// <summary>
            /// The two maps mirror each other: each old-to-new pair also appears reversed. This
            /// lets RemoveItem and ReplaceItem find a pair from either side.
            /// </summary>
            private readonly Dictionary<T, T> replacedItemsOldToNew = new Dictionary<T, T>();
            private readonly Dictionary<T, T> replacedItemsNewToOld = new Dictionary<T, T>();
            private ObservableCollection<T> mainCollection;
            private List<bool> safeDelete;
            private T selectedItem;
            private Func<T, string> keySelector;

            public void RemoveItem(T item)
            {
                // Removing an item that was only added pending does not record a deletion. It just
                // drops the item from addedItems below.
                if (mainCollection.Contains(item))
                {
                    if (!deletedItems.Contains(item))
                    {
                        deletedItems.Add(item);
                    }
                }
                // If the item is on either side of a replacement, the pair is dropped from both
                // maps. So after ReplaceItem(A, B), RemoveItem(B) leaves A in ActualList, while
                // RemoveItem(A) records A as deleted and B disappears with the pair.
                if (replacedItemsNewToOld.ContainsKey(item) || replacedItemsOldToNew.ContainsKey(item))
                {
                    T tempOld, tempNew;
                    if (replacedItemsNewToOld.ContainsKey(item))
                    {
                        tempNew = item;
                        tempOld = replacedItemsNewToOld[item];
                    }
                    else
                    {
                        tempOld = item;
                        tempNew = replacedItemsOldToNew[item];
                    }
                    replacedItemsNewToOld.Remove(tempNew);
                    replacedItemsOldToNew.Remove(tempOld);
                }
                addedItems.Remove(item);
                RaisePropertyChanged(() => ActualList);
            }

            public void AddItem(T item)
            {
                // Re-adding an item whose deletion is pending cancels that deletion. An item
                // already in mainCollection or already pending is not recorded again. The
                // selection then moves to the item.
                deletedItems.Remove(item);
                if (!mainCollection.Contains(item))
                {
                    if (!addedItems.Contains(item))
                    {
                        addedItems.Add(item);
                    }
                }
                RaisePropertyChanged(() => ActualList);
                SelectedItem = item;
            }

            public IEnumerable<T> ActualList
            {
                get
                {
                    // The steps are: copy, drop deletions, append additions, drop replaced
                    // originals, append their replacements. For example, main [A, B, C] with B
                    // deleted, D added and C replaced by E gives [A, D, E] before sorting.
                    var intermediateList = mainCollection.ToList();
                    intermediateList.RemoveAll(deletedItems.Contains);
                    intermediateList.AddRange(addedItems);
                    intermediateList.RemoveAll(replacedItemsOldToNew.ContainsKey);
                    intermediateList.AddRange(replacedItemsOldToNew.Values);

                    if (keySelector != null)
                    {
                        // OrderBy is stable, so items with equal keys keep the order built above.
                        return intermediateList.OrderBy(keySelector);
                    }

                    return intermediateList;
                }
            }

            public T SelectedItem
            {
                get { return selectedItem; }
                set
                {
                    selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);
                    RaisePropertyChanged(() => HasSelectedItem);
                    RaisePropertyChanged(() => IsSafeToDelete);
                }
            }

            public bool HasSelectedItem
            {
                get { return selectedItem != null; }
            }

            public bool IsSafeToDelete
            {
                get
                {
                    // Looks up the selected item's position in mainCollection and returns the flag
                    // at the same index. Items not in mainCollection, such as pending additions or
                    // replacements, count as safe to delete.
                    int index = mainCollection.IndexOf(SelectedItem);
                    if (index > -1)
                    {
                        return safeDelete[index];
                    }
                    return true;
                }
            }

            /// <summary>
            /// DeletedItems and ReplacedItems return the live internal collections, not copies.
            /// </summary>
            public List<T> DeletedItems
            {
                get { return deletedItems; }
            }

            public Dictionary<T, T> ReplacedItems
            {
                get { return replacedItemsOldToNew; }
            }

            /// <summary>
            /// Applies deletions, then additions, then replacements. For each replacement the new
            /// item is appended before the old one is removed, so replacements end up at the end of
            /// mainCollection. The pending records are not cleared here.
            /// </summary>
            public void Perform()
            {
                deletedItems.ForEach(delegate(T t) { mainCollection.Remove(t); });
                addedItems.ForEach(delegate(T t) { mainCollection.Add(t); });
                foreach (KeyValuePair<T, T> replacements in replacedItemsOldToNew)
                {
                    mainCollection.Add(replacements.Value);
                    mainCollection.Remove(replacements.Key);
                }
            }

            /// <summary>
            /// There are three cases. If the original was already replaced, the pair is retargeted
            /// to newItem. If oldItem is itself a replacement, the chain collapses to the original,
            /// so ReplaceItem(A, B) then ReplaceItem(B, C) leaves just A to C. Otherwise a new pair
            /// is recorded. newItem must not already be a replacement, since Dictionary.Add throws
            /// on a duplicate key.
            /// </summary>
            public void ReplaceItem(T oldItem, T newItem)
            {
                // Wenn Element bereits ersetzt wurde, zunächst zurücknehmen
                if (replacedItemsOldToNew.ContainsKey(oldItem))
                {
                    replacedItemsNewToOld.Remove(replacedItemsOldToNew[oldItem]);
                    replacedItemsNewToOld.Add(newItem, oldItem);
                    replacedItemsOldToNew[oldItem] = newItem;
                }
                else if (replacedItemsNewToOld.ContainsKey(oldItem))
                {
                    var tempOldItem = replacedItemsNewToOld[oldItem];
                    replacedItemsNewToOld.Remove(oldItem);
                    replacedItemsNewToOld.Add(newItem, tempOldItem);
                    replacedItemsOldToNew[tempOldItem] = newItem;
                }
                else
                {
                    replacedItemsOldToNew.Add(oldItem, newItem);
                    replacedItemsNewToOld.Add(newItem, oldItem);
                }
                RaisePropertyChanged(() => ActualList);
                SelectedItem = newItem;
            }
        }
    }
}
