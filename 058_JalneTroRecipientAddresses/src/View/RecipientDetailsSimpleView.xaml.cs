/*
 * Shows or hides the fields of a recipient detail view according to an XML configuration taken
 * from the dialog view model, and appends read-only label and text box pairs for extended fields.
 * Each time the data context changes, the handler first removes the rows and controls it added on
 * the previous pass, tracked in two lists, then applies the configuration again. When there is no
 * configuration, or it names no fields, the default layout grid is shown and nothing else changes.
 * The ViewViewModel property reads and writes the data context, so assigning it triggers the
 * rebuild.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.Core.Settings;
using JalneTro.RecipientAddresses.ViewModel;
using System.Xml.Linq;

namespace JalneTro.RecipientAddresses.View
{
    /// <summary>
    /// Interaction logic for RecipientDetailsSimpleView.xaml
    /// </summary>
    public partial class RecipientDetailsSimpleView
    {
        /// <summary>
        /// Holds the controls added for extended fields on the last pass, so the next data context
        /// change removes exactly these and leaves the children declared in XAML in place.
        /// </summary>
        private readonly List<UIElement> _extendedFieldElements = new List<UIElement>();
        private readonly List<RowDefinition> _extendedFieldRows = new List<RowDefinition>();

        public RecipientDetailsSimpleView()
        {
            DataContextChanged += DataContextChangedHandler;

            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        private void DataContextChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the new context is null or not a RecipientDetailsViewModel, nothing is rebuilt
            // and the earlier dynamic rows stay.
            if (ViewViewModel == null) return;

            foreach (var element in _extendedFieldElements)
            {
                ExtendedFieldsGrid.Children.Remove(element);
            }
            _extendedFieldElements.Clear();
            foreach (var row in _extendedFieldRows)
            {
                ExtendedFieldsGrid.RowDefinitions.Remove(row);
            }
            _extendedFieldRows.Clear();

            var groups = DetailsSimpleView.Children.Cast<Grid>().Where(x=>x.Name != DefaultConfig.Name && x.Name != ExtendedFieldsGrid.Name);

            var config = ViewViewModel.RecipientDialogViewModel.RecipientDetailSimpleViewConfiguration;

            var visiblefields = new List<string>();
            if (config != null)
            {
                // Each configuration element contributes the value of its first attribute as a
                // visible field name.
                visiblefields = config.Elements().Select(x => x.FirstAttribute.Value).ToList();
            }

            if (config == null || visiblefields.Count == 0)
            {
                DefaultConfig.Visibility = Visibility.Visible;
                return;
            }

            foreach (var group in groups)
            {
                var hidden = 0;
                foreach (var control in group.Children)
                {
                    ((Control)control).Visibility = Visibility.Visible;
                    // A control's field name is its name up to the last underscore, so Street_Text
                    // gives Street; controls whose name contains GroupLabel always stay visible.
                    if (!visiblefields.Contains(((Control)control).Name.Substring(0, ((Control)control).Name.LastIndexOf('_'))) && !((Control) control).Name.Contains("GroupLabel"))
                    {
                        ((Control)control).Visibility = Visibility.Collapsed;
                        hidden++;
                    }
                }

                // With four children and three hidden, 4 - 3 = 1 remains, which is the group
                // label, so the group collapses.
                if (group.Children.Count - hidden != 1)
                {
                    group.Visibility = Visibility.Visible;
                }
                else
                {
                    group.Visibility = Visibility.Collapsed;
                }
            }

            // Dynamic rows are numbered from 1, which places them below row 0 of the grid.
            var i = 1;
            foreach (var extendedField in visiblefields.Where(x => x.Contains("ExtendedField")))
            {
                ExtendedFieldsGrid.Visibility = Visibility.Visible;
                // A field name such as ExtendedField_Size becomes the key Dynamic.Size and the
                // title Size.
                var key = extendedField.Replace("ExtendedField_", "Dynamic.");
                var title = key.Replace("Dynamic.", string.Empty);
                var value = ViewViewModel.ContactItem.ExtendentFields.Find(x => x.Key == key).Value;

                var lbl = new Label
                {
                    Content = title
                };
                lbl.SetValue(Grid.RowProperty, i);
                lbl.SetValue(Grid.ColumnProperty, 0);

                var txt = new TextBox
                {
                    Text = value
                };
                txt.SetValue(Grid.RowProperty, i);
                txt.SetValue(Grid.ColumnProperty, 1);
                txt.IsReadOnly = true;

                var row = new RowDefinition { Height = GridLength.Auto };
                ExtendedFieldsGrid.RowDefinitions.Add(row);
                _extendedFieldRows.Add(row);

                ExtendedFieldsGrid.Children.Add(lbl);
                ExtendedFieldsGrid.Children.Add(txt);
                _extendedFieldElements.Add(lbl);
                _extendedFieldElements.Add(txt);

                i++;
            }
        }

        /// <summary>
        /// Gets or sets the view view model.
        /// </summary>
        /// <value>The view view model.</value>
        [Import]
        public RecipientDetailsViewModel ViewViewModel
        {
            get => DataContext as RecipientDetailsViewModel;
            set => DataContext = value;
        }
    }
}
