/*
 * Holds the bindable settings of one table: its ID, title, texts before and after it, style names,
 * an entry pattern, and a list of checkable type filters. Each type filter, a nested view model,
 * owns a checkable category list and keeps at least one category checked whenever that list is not
 * empty. It does this by listening to the list's CollectionChanged and to every item's
 * PropertyChanged, moving these subscriptions along as the list or its items are replaced.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class TableViewModel : NotificationObject
    {
        /// <summary>
        /// Starts as an empty collection so bindings have a list before any assignment; the setter
        /// swaps the whole collection and notifies.
        /// </summary>
        private ObservableCollection<CheckedItemViewModel<TypeCategoryFilterViewModel>> listCriterias = new ObservableCollection<CheckedItemViewModel<TypeCategoryFilterViewModel>>();

        public TableViewModel()
        {
        }

        public ObservableCollection<CheckedItemViewModel<TypeCategoryFilterViewModel>> ListCriterias
        {
            get { return listCriterias; }
            set
            {
                listCriterias = value;
                RaisePropertyChanged(() => ListCriterias);
            }
        }

        private string title;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private string preTableText;
        public string PreTableText
        {
            get
            {
                return preTableText;
            }
            set
            {
                preTableText = value;
                RaisePropertyChanged(() => PreTableText);
            }
        }

        private string postTableText;
        public string PostTableText
        {
            get
            {
                return postTableText;
            }
            set
            {
                postTableText = value;
                RaisePropertyChanged(() => PostTableText);
            }
        }

        private string titleStyle;
        public string TitleStyle
        {
            get
            {
                return titleStyle;
            }
            set
            {
                titleStyle = value;
                RaisePropertyChanged(() => TitleStyle);
            }
        }

        private string preTableTextStyle;
        public string PreTableTextStyle
        {
            get
            {
                return preTableTextStyle;
            }
            set
            {
                preTableTextStyle = value;
                RaisePropertyChanged(() => PreTableTextStyle);
            }
        }

        private string postTableTextStyle;
        public string PostTableTextStyle
        {
            get
            {
                return postTableTextStyle;
            }
            set
            {
                postTableTextStyle = value;
                RaisePropertyChanged(() => PostTableTextStyle);
            }
        }

        private string tableStyle;
        public string TableStyle
        {
            get
            {
                return tableStyle;
            }
            set
            {
                tableStyle = value;
                RaisePropertyChanged(() => TableStyle);
            }
        }

        private Guid id;
        private string tableEntryPattern;

        public string TableEntryPattern
        {
            get
            {
                return tableEntryPattern;
            }
            set
            {
                tableEntryPattern = value;
                RaisePropertyChanged(() => TableEntryPattern);
            }
        }


        public Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
            }
        }

        /// <summary>
        /// Pairs a type name with its checkable categories and enforces the at-least-one-checked
        /// rule on them.
        /// </summary>
        public class TypeCategoryFilterViewModel : NotificationObject
        {
            private string type;

            private ObservableCollection<CheckedItemViewModel<string>> categories;

            public TypeCategoryFilterViewModel()
            {
                // Assigned through the property, not the field, so the empty list gets its
                // CollectionChanged handler.
                Categories = new ObservableCollection<CheckedItemViewModel<string>>();
            }

            public string Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                    RaisePropertyChanged(() => Type);
                }
            }

            public ObservableCollection<CheckedItemViewModel<string>> Categories
            {
                get { return categories; }
                set
                {
                    // The old items and the old list are unhooked before the swap so they stop
                    // calling into this object, and the new ones are hooked after it. Assigning a
                    // list does not by itself apply the at-least-one-checked rule; the rule first
                    // runs on the next item or list change.
                    if (categories != null)
                    {
                        foreach (var item in categories)
                        {
                            item.PropertyChanged -= item_PropertyChanged;
                        }
                        categories.CollectionChanged -=
                            categories_CollectionChanged;
                    }

                    categories = value;

                    if (categories != null)
                    {
                        foreach (var item in categories)
                        {
                            item.PropertyChanged += item_PropertyChanged;
                        }
                        categories.CollectionChanged +=
                            categories_CollectionChanged;
                    }
                    RaisePropertyChanged(() => Categories);
                }
            }

            /// <summary>
            /// Moves the item subscriptions along with adds and removes; OldItems and NewItems are
            /// null for actions that carry none, hence the checks.
            /// </summary>
            private void categories_CollectionChanged(object sender,
                                                      NotifyCollectionChangedEventArgs e)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        ((CheckedItemViewModel<string>)item).PropertyChanged -=
                            item_PropertyChanged;
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        ((CheckedItemViewModel<string>)item).PropertyChanged +=
                            item_PropertyChanged;
                    }
                }
                // Runs the rule after every list change. Example: A is checked and B is not;
                // removing A leaves no checked item, so B, now first, gets checked.
                item_PropertyChanged(null, null);
            }

            /// <summary>
            /// Reacts to any property change of any item, not only IsChecked: if the list is
            /// non-empty and none is checked, it checks the first item. Example: only B is checked
            /// and the user unchecks it, so A, the first, becomes checked. If setting IsChecked
            /// raises PropertyChanged, the re-entry finds a checked item and stops. Sender and
            /// arguments are not read, which is why the call above can pass null.
            /// </summary>
            private void item_PropertyChanged(object sender,
                                              PropertyChangedEventArgs e)
            {
                if (categories.Count > 0 && !categories.Any((CheckedItemViewModel<string> cat) => 
                {
                     return cat.IsChecked; 
                }))
                {
                    categories.First().IsChecked = true;
                }
            }
        }
    }
}
