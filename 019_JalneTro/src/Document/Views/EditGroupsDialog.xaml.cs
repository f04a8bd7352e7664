/*
 * Hosts a grid for editing groups whose names are stored per language. The imported view model is
 * the window's DataContext. The Add button asks the view model to append a group, then puts the
 * grid straight into edit mode on that group's first column. GroupItem is the row object: it keeps
 * one name per culture LCID and exposes only the name for its current Language, so changing
 * Language re-raises Name and the bound cell shows the other translation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.Controls.Helper;
using JalneTro.Core.Settings;
using JalneTro.Document.ViewModels;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.Document.Views
{
    /// <summary>
    /// Interaktionslogik für EditGroupsDialog.xaml
    /// </summary>
    public partial class EditGroupsDialog : Window
    {
        public EditGroupsDialog()
        {
            InitializeComponent();

            // Stores the active skin's accent colour under the AccentColor key so the XAML can
            // look it up.
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        public int DefaultLcid { get; set; }

        [Import]
        public EditGroupsDialogViewModel ViewModel
        {
            get => DataContext as EditGroupsDialogViewModel;
            set => DataContext = value;
        }


        private void AddGroupOnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.AddGroup();

            // Der neue Eintrag ist immer unten angehängt
            var group = ViewModel.Groups.OrderBy(x => x.Sort).LastOrDefault();
            // Ordering by Sort and taking the last item picks the highest Sort value. The result
            // is null only if Groups is empty, and then nothing is edited.
            if (group != null)
            {
                // CurrentCell has to be set before BeginEdit, because BeginEdit starts editing the
                // grid's current cell.
                var newCell = new DataGridCellInfo(group, dataGrid.Columns[0]);
                dataGrid.CurrentCell = newCell;
                dataGrid.ScrollIntoView(group);
                dataGrid.BeginEdit();
            }
        }

        public class GroupItem : NotificationObject
        {
            private bool selected;
            private int sort;
            public Dictionary<int, string> Names = new Dictionary<int, string>();

            public Action NameChangedEvent;
            private LanguageItem _language;
            private List<LanguageItem> _languages;

            public Guid Id { get; set; }

            public bool Removable { get; set; }


            public bool Selected
            {
                get => selected;
                set
                {
                    // Unchanged values return early, so no redundant PropertyChanged is raised.
                    if (value.Equals(selected))
                        return;

                    selected = value;
                    RaisePropertyChanged(() => Selected);
                }
            }

            public string Name
            {
                // Language must be set before Name is used, because the key comes from its Culture
                // cast to CultureInfo. A missing translation yields an empty string: with Names
                // {1031: "Gruppe"}, reading under an en-US language (1033) gives "".
                get => !Names.ContainsKey(((CultureInfo)Language.Culture).LCID) ? string.Empty : Names[((CultureInfo)Language.Culture).LCID];
                set
                {
                    Names[((CultureInfo)Language.Culture).LCID] = value;

                    // The callback fires on every assignment, even when the text is unchanged, and
                    // it runs before bindings are notified.
                    NameChangedEvent?.Invoke();

                    RaisePropertyChanged(() => Name);
                }
            }

            public LanguageItem Language
            {
                get => _language;
                set
                {
                    if (Equals(value, _language)) return;
                    _language = value;
                    // Name depends on Language, so Name is raised as well, and the bound text
                    // switches to the new language's entry.
                    RaisePropertyChanged(() => Name);
                    RaisePropertyChanged(() => Language);
                }
            }

            public List<LanguageItem> Languages
            {
                get => _languages;
                set
                {
                    if (Equals(value, _languages)) return;
                    _languages = value;
                    RaisePropertyChanged(() => Languages);
                }
            }

            public int Sort
            {
                get => sort;
                set
                {
                    if (value == sort)
                        return;

                    sort = value;
                    RaisePropertyChanged(() => Sort);
                }
            }
        }
    }
}
