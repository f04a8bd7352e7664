/*
 * Code-behind for one configuration tab that edits a theme group of a single Type, keeping an
 * organization-unit check tree in step with each theme's semicolon-separated unit list. Setting
 * ConfigurationViewModel subscribes to its changes and fills the lookup converter with every unit
 * in the tree; ViewModel lazily creates and registers the group the tab edits. Beginning an edit
 * of a theme's unit cell records that theme and checks its units in the tree. Tree changes then
 * rewrite that theme's unit list, and ending the edit clears the record so later tree changes no
 * longer touch it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.Shared.Helper;
using JalneTro.Themes.Resources;
using JalneTro.Themes.ViewModel;

namespace JalneTro.Themes.View
{
    public partial class ConfigurationTabItem
    {
        private ConfigurationViewModel _configurationViewModel;
        public ConfigurationViewModel ConfigurationViewModel
        {
            get => _configurationViewModel;
            set
            {
                // Unsubscribing the previous view model keeps its events from driving this tab
                // after it is replaced.
                if (_configurationViewModel != null)
                {
                    _configurationViewModel.PropertyChanged -= ConfigurationViewModel_PropertyChanged;
                }
                _configurationViewModel = value;
                if (_configurationViewModel != null)
                {
                    _configurationViewModel.PropertyChanged += ConfigurationViewModel_PropertyChanged;

                    // Without the converter resource no names are supplied; when it exists, its
                    // dictionary is rebuilt from the whole tree on each assignment.
                    if (TryFindResource("organizationUnitLookupConverter") is OrganizationUnitLookupConverter lookupConverter)
                    {
                        var organizationUnitDictionary = new SortedDictionary<Guid, string>();

                        if (_configurationViewModel != null)
                        {
                            AddAllOrganizationUnitsRecursive(organizationUnitDictionary,
                                _configurationViewModel.OrganizationUnitsRoot);
                        }

                        lookupConverter.OrganizationUnits = organizationUnitDictionary;
                    }
                }
            }
        }

        private void ConfigurationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only while a theme's unit cell is being edited, that is, while
            // EditingOUsOnTheme is set.
            if (e.PropertyName == nameof(ConfigurationViewModel.OrganizationUnitsRoot) && ConfigurationViewModel.EditingOUsOnTheme != null)
            {
                if (ConfigurationViewModel.OrganizationUnitsRoot.IsChecked)
                {
                    // is all checked
                    ConfigurationViewModel.EditingOUsOnTheme.OrganizationUnitId = Guid.Empty.ToString();
                }
                else
                {
                    // The selector offers no children for checked units, so a checked unit is
                    // taken alone rather than together with its descendants. The ids are joined
                    // with semicolons, the format FindApplicableThemeConfig splits.
                    IEnumerable<Guid> ous = ConfigurationViewModel.OrganizationUnitsRoot.OrganizationUnits
                        .SelectManyRecursive(c => c.IsChecked ? null : c.OrganizationUnits).Where(c => c.IsChecked).Select(c => c.Id);

                    ConfigurationViewModel.EditingOUsOnTheme.OrganizationUnitId = string.Join(";", ous);
                }
            }
        }

        /// <summary>
        /// Adds a unit and then all its descendants depth-first; Add throws if the same id appears
        /// twice in the tree.
        /// </summary>
        private void AddAllOrganizationUnitsRecursive(SortedDictionary<Guid, string> organizationUnitsDictionary, CheckBoxTreeViewItem organizationUnit)
        {
            organizationUnitsDictionary.Add(organizationUnit.Id, organizationUnit.Name);

            foreach (var organizationUnitChild in organizationUnit.OrganizationUnits)
            {
                AddAllOrganizationUnitsRecursive(organizationUnitsDictionary, organizationUnitChild);
            }
        }

        public JalneTro.Themes.ViewModel.Themes ViewModel
        {
            get
            {
                // When DataContext is not yet a theme group, a new active group of this tab's Type
                // is created and marked default only if the configuration had no groups. It is
                // wired to the default-mode handler and added, so ConfigurationViewModel must be
                // set before the first read.
                if (!(DataContext is JalneTro.Themes.ViewModel.Themes vm))
                {
                    vm = new JalneTro.Themes.ViewModel.Themes
                    {
                        Type = Type,
                        IsActive = true,
                        IsDefault = ConfigurationViewModel.Configuration.Themes.Count == 0
                    };
                    DataContext = vm;
                    vm.DefaultColorModeChanged += ConfigurationViewModel.DefaultColorModeChanged;
                    ConfigurationViewModel.Configuration.Themes.Add(vm);
                }
                return vm;
            }
            set => DataContext = value;
        }

        /// <summary>
        /// Must be set before ViewModel is first read, because a newly created group copies it.
        /// </summary>
        public string Type { get; set; }

        public ConfigurationTabItem()
        {
            InitializeComponent();
        }

        private void ButtonNewTheme_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddTheme();
        }

        private void ButtonDeleteTheme_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveTheme(ThemesGrid.SelectedItem as Theme);
        }

        private void ButtonNewImage_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddImage();
        }

        private void ButtonDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveImage(ImagesGrid.SelectedItem as JalneTro.Themes.ViewModel.Image);
        }

        private void ThemesGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The unit column is recognised by its localized header text.
            if (Convert.ToString(e.Column.Header) == JalneTro.Themes.Resources.Resources.HeaderOrganizationUnit)
            {
                if (e.Row.Item is Theme theme)
                {
                    // A null unit list means nothing is checked; an entry that is not a GUID makes
                    // new Guid throw.
                    HashSet<Guid> selectedIds = theme.OrganizationUnitId != null ? theme.OrganizationUnitId.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t => new Guid(t)).ToHashSet() : new HashSet<Guid>();

                    ConfigurationViewModel.EditingOUsOnTheme = theme;
                    SetCheckedOusRecursive(selectedIds, ConfigurationViewModel.OrganizationUnitsRoot);
                }
            }
        }

        private void ThemesGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (Convert.ToString(e.Column.Header) == JalneTro.Themes.Resources.Resources.HeaderOrganizationUnit)
            {
                if (e.Row.Item is Theme theme)
                {
                    // Clearing the edited theme stops later tree changes from rewriting its unit
                    // list.
                    ConfigurationViewModel.EditingOUsOnTheme = null;
                }
            }
        }

        /// <summary>
        /// A listed unit is checked and its descendants are left as they were; unlisted units are
        /// unchecked and their children searched further.
        /// </summary>
        private void SetCheckedOusRecursive(HashSet<Guid> checkedOrganizationUnitIds, CheckBoxTreeViewItem organizationUnit)
        {
            if (checkedOrganizationUnitIds.Contains(organizationUnit.Id))
            {
                organizationUnit.IsChecked = true;
                return;
            }
            organizationUnit.IsChecked = false;

            foreach (var organizationUnitChild in organizationUnit.OrganizationUnits)
            {
                SetCheckedOusRecursive(checkedOrganizationUnitIds, organizationUnitChild);
            }
        }
    }
}
