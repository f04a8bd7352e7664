/*
 * Lets the user pick a target template group and choose whether to move or copy into it. The
 * caller fills TemplateGroups first, may preselect a group through SelectedTemplateGroupId, shows
 * the dialog, and afterwards reads Action and SelectedTemplateGroupId. Move and Copy stay disabled
 * until a group is selected. Each of the two buttons records its Action and closes the dialog by
 * setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.Document.ViewModels;

namespace JalneTro.Document.Views
{
    /// <summary>
    /// Interaction logic for MoveCopyTemplateDialog.xaml
    /// </summary>
    public partial class MoveCopyTemplateDialog
    {
        private List<KeyValuePair<Guid, string>> list;

        public MoveCopyTemplateDialog()
        {
            InitializeComponent();

            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();

            // Nothing is selected yet, so neither action is possible; dataList_SelectionChanged
            // enables the buttons.
            buttonCopy.IsEnabled = false;
            buttonMove.IsEnabled = false;

            // Runs once the list has loaded: it brings a preselected group into view and focuses
            // its row, so keyboard navigation starts there.
            dataList.Loaded += (sender, args) =>
            {
                // Wichtig: der SelectedIndex wird je nach Scrollbereich verändert, daher muss hier das 
                // selektierte Element zwischengespeichert werden

                object tmpItem = dataList.SelectedItem;
                dataList.ScrollIntoView(tmpItem);

                // A container exists only if the item was realized after scrolling. If there is
                // none, focus is not moved.
                if (dataList.ItemContainerGenerator.ContainerFromItem(tmpItem) is ListBoxItem lbi) lbi.Focus();
            };
        }

        public MoveCopyAction Action { get; set; }

        private void buttonMove_Click(object sender, RoutedEventArgs e)
        {
            Action = MoveCopyAction.Move;
            DialogResult = true;
        }

        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            Action = MoveCopyAction.Copy;
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Action = MoveCopyAction.Nothing;
            DialogResult = false;
        }

        public string TemplateName
        {
            get => textBoxName.Text;
            set => textBoxName.Text = value;
        }

        public Visibility TextBlockVisibilty
        {
            get => textBlockName.Visibility;
            set => textBlockName.Visibility = value;
        }

        public Visibility TemplateVisibilty
        {
            get => textBoxName.Visibility;
            set => textBoxName.Visibility = value;
        }

        public string LabelInfoContent
        {
            get => labelInfo.Text;
            set => labelInfo.Text = value;
        }

        public Visibility LabelInfoVisibility
        {
            get => labelInfo.Visibility;
            set => labelInfo.Visibility = value;
        }

        public int CurrentUILanguageLCID { get; set; }

        public List<TemplateGroup> TemplateGroups
        {
            set
            {
                list = new List<KeyValuePair<Guid, string>>();

                // Recent and favourites groups are not offered as targets. Every other group
                // becomes an Id/name pair in the list.
                value.FindAll(t => !t.IsRecentGroup && !t.IsFavouritesGroup)
                    .ForEach(t => { list.Add(new KeyValuePair<Guid, string>(t.Id, t.GetName())); });

                // The selection is cleared before the new source is bound, so no earlier group
                // stays selected.
                dataList.SelectedIndex = -1;
                dataList.ItemsSource = list;
            }
        }

        public Guid SelectedTemplateGroupId
        {
            // Guid.Empty means no selection; otherwise the Id is read from the selected pair.
            get => dataList.SelectedIndex == -1
                ? Guid.Empty
                : ((KeyValuePair<Guid, string>) dataList.SelectedItem).Key;
            set
            {
                if (dataList.ItemsSource == null || list == null) return;

                var item = list.FirstOrDefault(x => x.Key == value);
                // An Id that is not in the list yields the default pair (empty Guid, null name),
                // so unknown Ids leave the selection unchanged. The same happens if this is set
                // before TemplateGroups.
                if (item.Equals(default(KeyValuePair<Guid, string>))) return;

                dataList.SelectedItem = item;
                dataList.UpdateLayout();
            }
        }

        private void dataList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both buttons share one condition: they are enabled exactly when a non-empty group Id
            // is selected.
            buttonCopy.IsEnabled = buttonMove.IsEnabled = SelectedTemplateGroupId != Guid.Empty;
        }
    }
}
