/*
 * Code-behind for a dialog where the user picks contacts from a search result list and adds them
 * as recipients of type An, Cc or Bcc. It leaves storage, limits and duplicate checks to the
 * RecipientDialogViewModel held in DataContext. Layout and keyboard shortcuts are set up once the
 * window has loaded. Changes to the recipient list and to the search selection both lead to
 * UpdateAddressTypingButtons, which sets which add buttons are shown and enabled. Row checkboxes
 * mirror ListView selection by walking up the visual tree to their row, and Ok saves through the
 * view model before closing.
 */
namespace JalneTro.RecipientAddresses.View
{
  using System;
  using System.Collections.Specialized;
  using System.ComponentModel.Composition;
  using System.Diagnostics;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;

  using JalneTro.Controls.Prism;
  using JalneTro.Core.Settings;
  using JalneTro.RecipientAddresses.ViewModel;
  using JalneTro.Shared.Contact;

  /// <summary>
  /// Select contacts from the address book.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public partial class RecipientDialog
  {
    public RecipientDialog()
    {
      this.InitializeComponent();

      ((INotifyCollectionChanged)this.ListRecipient.Items).CollectionChanged += this.OnCollectionChanged;
      this.Loaded += this.OnLoaded;

      // Stored in the window's resources so that XAML lookups of this key resolve to the active
      // skin's colour.
      this.Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();

      // Both commands are created here but only bound to keys in OnLoaded.
      this.AddNewContactCommand = new DelegateCommand(this.AddNewContact);
      this.AddSearchResultContactCommand = new DelegateCommand(this.AddSearchResultContact);
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      // ViewModel is null when DataContext is unset or of another type, and then the layout
      // changes and key bindings are skipped.
      if (this.ViewModel != null)
      {
        // Compact mode hides the detail tab, stretches the contacts tab over both columns from
        // column 0 and widens Name to 400. Full detail mode instead drops the initials column and
        // sets Name to 210.
        if (!this.ViewModel.FullDetailMode)
        {
          this.TabContactDetail.Visibility = Visibility.Collapsed;
          Grid.SetColumn(this.TabContacts, 0);
          Grid.SetColumnSpan(this.TabContacts, 2);
          this.GridViewColumnName.Width = 400;
        }
        else
        {
          this.GridRecipientList.Columns.Remove(this.GridViewColumnInitals);
          this.GridViewColumnName.Width = 210;
        }

        // Ctrl+N works anywhere in the window, while Return adds contacts as An recipients only
        // when the search list has focus.
        this.InputBindings.Add(new KeyBinding(this.AddNewContactCommand, Key.N, ModifierKeys.Control));
        this.ListSearchResult.InputBindings.Add(new KeyBinding(this.AddSearchResultContactCommand, Key.Return, ModifierKeys.None));
      }

      // Setting Topmost to true and then back to its old value brings the window to the front once
      // without leaving it permanently topmost.
      bool topmostBefore = this.Topmost;
      this.Topmost = true;
      this.Topmost = topmostBefore;
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      // Example: 3 recipients with a limit of 10 formats the count message with 3 and 10. A limit
      // of 0 or less means no message, and an empty list shows the no-data text.
      if (this.ListRecipient.Items.Count > 0)
      {
        if (this.ViewModel.MaxContactItems > 0)
        {
          this.ViewModel.RecipientListMessage = string.Format(JalneTro.RecipientAddresses.Resources.RecipientListNumberOfContacts, this.ListRecipient.Items.Count, this.ViewModel.MaxContactItems);
        }
        else
        {
          this.ViewModel.RecipientListMessage = string.Empty;
        }
      }
      else
      {
        this.ViewModel.RecipientListMessage = JalneTro.RecipientAddresses.Resources.RecipientListNoData;
      }

      this.UpdateAddressTypingButtons();
    }

    private RecipientDialogViewModel ViewModel => this.DataContext as RecipientDialogViewModel;

    public DelegateCommand AddSearchResultContactCommand { get; set; }


    private void AddSearchResultContact()
    {
      // Only the double-click and Return paths show this warning. The To, Cc and Bcc buttons call
      // AddSelectedItems directly and rely on their enabled state instead.
      if (!this.ViewModel.AddRecipientAllowed)
      {
        MessageBox.Show(JalneTro.RecipientAddresses.Resources.MessageBoxTextMaxRecipients, JalneTro.RecipientAddresses.Resources.MessageBoxTitleMaxRecipients, MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      this.AddSelectedItems(AddressingTypeEnum.An);
    }

    private void AddSelectedItems(AddressingTypeEnum type)
    {
      // AddRecipient returns null for a contact it did not add. The last non-null result, in
      // selection order, is scrolled into view. If nothing was added, the list scrolls to its last
      // item.
      ContactListItem lastAddedContactListItem = null;
      foreach (ContactListItem selectedContact in this.ListSearchResult.SelectedItems)
      {
        var addedContactListItem = this.ViewModel.AddRecipient(selectedContact, type);

        if (addedContactListItem != null)
        {
          lastAddedContactListItem = addedContactListItem;
        }
      }

      if (lastAddedContactListItem != null)
      {
        this.ListRecipient.ScrollIntoView(lastAddedContactListItem);
      }
      else if (this.ListRecipient.Items.Count > 0)
      {
        this.ListRecipient.ScrollIntoView(this.ListRecipient.Items[this.ListRecipient.Items.Count - 1]);
      }

      this.UpdateAddressTypingButtons();
    }

    private void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
      this.AddSearchResultContact();
    }

    private void OnMouseDoubleClickEditHandler(object sender, MouseButtonEventArgs e)
    {
      // A fresh RoutedEventArgs is passed because EditButtonClick does not read its arguments.
      if (this.ListRecipient.SelectedItem != null)
      {
        this.EditButtonClick(sender, new RoutedEventArgs());
      }
    }

    private void RecipientCc_Click(object sender, RoutedEventArgs e)
    {
      this.AddSelectedItems(AddressingTypeEnum.Cc);
    }

    private void RecipientTo_Click(object sender, RoutedEventArgs e)
    {
      this.AddSelectedItems(AddressingTypeEnum.An);
    }

    private void RecipientBcc_Click(object sender, RoutedEventArgs e)
    {
      this.AddSelectedItems(AddressingTypeEnum.Bcc);
    }

    private void ListSearchResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Keeps each contact's Selected property in step with the ListView selection, clearing
      // removed items before marking added ones.
      foreach (ContactListItem contact in e.RemovedItems)
      {
        contact.Selected = false;
      }

      foreach (ContactListItem contact in e.AddedItems)
      {
        contact.Selected = true;
      }

      this.UpdateAddressTypingButtons();
    }

    /// <summary>
    /// All three buttons are disabled when the view model rejects the current selection count.
    /// Otherwise they are enabled only if at least one selected contact is not already a recipient.
    /// Note that the visibility part runs first, whatever the selection.
    /// </summary>
    private void UpdateAddressTypingButtons()
    {
      // In multi-letter mode only To is shown; otherwise all three buttons are visible.
      if (this.ViewModel.IsMultiLetter)
      {
        this.BccButton.Visibility = Visibility.Collapsed;
        this.CcButton.Visibility = Visibility.Collapsed;
        this.ToButton.Visibility = Visibility.Visible;
      }
      else
      {
        this.BccButton.Visibility = Visibility.Visible;
        this.CcButton.Visibility = Visibility.Visible;
        this.ToButton.Visibility = Visibility.Visible;
      }

      if (!this.ViewModel.AddRecipientsAllowed(this.ListSearchResult.SelectedItems.Count))
      {
        this.BccButton.IsEnabled = false;
        this.CcButton.IsEnabled = false;
        this.ToButton.IsEnabled = false;
        return;
      }

      // A snapshot of the recipients lets FilterListContains test each selected contact. With
      // nothing selected the loop does not run, so all buttons end up disabled.
      var recipientItems = this.ListRecipient.Items.OfType<ContactListItem>().ToList();
      foreach (ContactListItem contact in this.ListSearchResult.SelectedItems)
      {
        // if something can be added - enable all and stop
        if (!this.ViewModel.FilterListContains(recipientItems, contact))
        {
          // Cc and Bcc stay disabled in multi-letter mode even though they are already hidden.
          this.BccButton.IsEnabled = !this.ViewModel.IsMultiLetter;
          this.CcButton.IsEnabled = !this.ViewModel.IsMultiLetter;
          this.ToButton.IsEnabled = true;
          return;
        }
      }

      this.BccButton.IsEnabled = false;
      this.CcButton.IsEnabled = false;
      this.ToButton.IsEnabled = false;
    }

    /// <summary>
    /// This the anonymous event handled for the checkbox "Checked" event.
    /// </summary>
    /// <param name="sender">event source</param>
    /// <param name="e">event info</param>
    private void SearchResultSelectionCheckbox_Checked(object sender, RoutedEventArgs e)
    {
      // The checkbox sits inside a row template, so the row is found by walking up the tree. Rows
      // whose content is not a ContactListItem are ignored.
      var item = GetParentListViewItem(sender as DependencyObject);
      if ((item == null) || !(item.Content is ContactListItem))
      {
        return;
      }

      // The Contains check avoids a double add. Changing SelectedItems raises SelectionChanged,
      // which updates the Selected flags and buttons.
      if (!this.ListSearchResult.SelectedItems.Contains(item.Content))
      {
        this.ListSearchResult.SelectedItems.Add(item.Content);
        item.IsSelected = true;
      }
    }

    /// <inheritdoc cref="SearchResultSelectionCheckbox_Checked"/>
    private void SearchResultSelectionCheckbox_Unchecked(object sender, RoutedEventArgs e)
    {
      var item = GetParentListViewItem(sender as DependencyObject);
      if ((item == null) || !(item.Content is ContactListItem))
      {
        return;
      }

      // The removal is mirrored only if the item is still selected, which keeps checkbox and
      // selection from fighting each other.
      if (this.ListSearchResult.SelectedItems.Contains(item.Content))
      {
        this.ListSearchResult.SelectedItems.Remove(item.Content);
        item.IsSelected = false;
      }
    }

    /// <summary>
    /// Find the parent list view item (or pointing to null) of the sender.
    /// </summary>
    /// <param name="sender">the sender to search for results</param>
    /// <returns>(the parent list view item) or null</returns>
    private static ListViewItem GetParentListViewItem(DependencyObject sender)
    {
      if (sender == null)
      {
        return null;
      }

      // The walk starts at the sender's parent, so the sender itself never matches. It yields null
      // once it reaches the tree root without finding a ListViewItem.
      var currentParent = sender;
      do
      {
        currentParent = VisualTreeHelper.GetParent(currentParent);
      }
      while ((currentParent != null) && !(currentParent is ListViewItem));

      return currentParent as ListViewItem;
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
      // save contact list
      try
      {
        // A save exception is only traced. DialogResult is set to true in every case, which closes
        // the dialog.
        this.ViewModel.SaveRecipientContactList();
      }
      catch (Exception err)
      {
        Trace.TraceError("Error saving recipients in outlook: {0}", err);
      }

      this.DialogResult = true;
    }

    private void EditButtonClick(object sender, RoutedEventArgs e)
    {
      this.OpenRecipientDetailsDialog();
    }

    private void AddNewButtonClick(object sender, RoutedEventArgs e)
    {
      this.AddNewContact(false);
    }

    public DelegateCommand AddNewContactCommand { get; set; }

    /// <summary>
    /// Parameterless overload for the DelegateCommand created in the constructor. It always behaves
    /// as a non-clipboard add.
    /// </summary>
    private void AddNewContact()
    {
      this.AddNewContact(false);
    }

    private void AddNewContact(bool fromClipboard)
    {
      // The clipboard flag goes to both calls, and ClearDetails runs before the details dialog
      // opens.
      this.ViewModel.ClearDetails(fromClipboard);
      this.OpenRecipientDetailsDialog(fromClipboard);
    }

    private void PreviewTextbox_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      var uiElement = sender as UIElement;
      // IsMouseDirectlyOver limits this to releases over the element itself rather than over an
      // element inside it.
      if (uiElement != null && uiElement.IsMouseDirectlyOver)
      {
        this.OpenRecipientDetailsDialog();
      }
    }

    private void PreviewTextbox_OnKeyDown(object sender, KeyEventArgs e)
    {
      // Space is the keyboard counterpart of the mouse release handler above.
      if ((sender is UIElement) && (e.Key == System.Windows.Input.Key.Space))
      {
        this.OpenRecipientDetailsDialog();
      }
    }

    private void OpenRecipientDetailsDialog(bool fromClipboard = false)
    {
      // The view model receives this window along with the flag and opens the details dialog.
      this.ViewModel.OpenRecipientDetailsDialog(this, fromClipboard);
    }

    private void BtnPaste_OnClick(object sender, RoutedEventArgs e)
    {
      // Does the same as AddNewContact(true): clear the details with the clipboard flag set, then
      // open the details dialog.
      this.ViewModel.ClearDetails(true);
      this.OpenRecipientDetailsDialog(true);
    }
  }
}
