/*
 * Backs a dialog that places contacts onto the cells of a label sheet. It holds a list of contact
 * entries and a grid of numbered sheet labels sized by the chosen template. Choosing a template
 * stores it in the shared settings, renders previews for every contact and grows or trims the
 * grid. The selection methods track one sheet label and one or more contact entries, and the add,
 * clear and detach methods copy contacts onto the sheet labels. Salutation and shipping choices
 * are written to the selected contacts and re-render their previews. SaveLabels writes each
 * contact's zero-based sheet positions back to that contact and records used or locked label
 * numbers in the settings, and the grid-building code reads those numbers to lock empty cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.DialogService;
using JalneTro.LabelData.View;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Core.Settings;
using ContactItem = JalneTro.Shared.Contact.ContactItem;

namespace JalneTro.LabelData.ViewModel
{
    /// <summary>
    /// MEF exports this type with a non-shared creation policy, so each import receives its own
    /// instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LabelDlgViewModel : NotificationObject, IDialogViewModel
    {
        private readonly bool isDesignMode;
        /// <summary>
        /// Contact entries shown in the list, each wrapping one ContactItem; SelectLabel treats a
        /// label with Number 0 as one of these entries.
        /// </summary>
        private ObservableCollection<LabelViewModel> contactListItems;
        /// <summary>
        /// Two grid extents whose product is the number of sheet labels that RefreshLabels keeps in
        /// Labels.
        /// </summary>
        private Tuple<int, int> dimensions;
        private LabelViewModel selectedLabel;
        private LabelTemplateItem selectedLabelTemplate;
        private CustomContentSection profileSection;
        private string selectedSalutation;
        private string selectedShippingMethod;
        /// <summary>
        /// Selected contact entries in selection order; the first one serves as
        /// SelectedContactListItem and as the anchor for range selection.
        /// </summary>
        private readonly List<LabelViewModel> selectedContactListItems = new List<LabelViewModel>();

        /// <summary>
        /// Show or hide the template selection field
        /// </summary>
        public bool ShowTemplateSelection { get; set; }

        public ObservableCollection<LabelViewModel> ContactListItems
        {
            get { return contactListItems; }

            protected set
            {
                if (value == contactListItems)
                    return;

                contactListItems = value;
                RaisePropertyChanged(() => ContactListItems);
            }
        }

        private LabelViewModel SelectedContactListItem
        {
            get { return selectedContactListItems.FirstOrDefault(); }
            // Setting replaces the whole multi-selection with the single value, recomputes the
            // displayed salutation and shipping method, and raises every availability flag that
            // depends on the selection. Selected flags on earlier entries are not cleared here;
            // SelectLabel clears them before calling this.
            set
            {
                selectedContactListItems.Clear();
                selectedContactListItems.Add(value);

                ResetShippingMethod();
                ResetSalutation();

                RaisePropertyChanged(() => SelectedContactListItem);
                RaisePropertyChanged(() => AddAllContactsAvailable);
                RaisePropertyChanged(() => AddOneContactToAllAvailable);
                RaisePropertyChanged(() => AddContactAvailable);
                RaisePropertyChanged(() => IsSingleContactListItemSelected);
            }
        }

        public bool IsSingleContactListItemSelected
        {
            get { return selectedContactListItems.Count == 1; }
        }

        private bool AreContactListItemsSelected
        {
            get { return selectedContactListItems.Count > 0; }
        }

        private ObservableCollection<Salutation> Salutations { get; set; }
        public ObservableCollection<string> SalutationTexts { get; private set; }

        /// <summary>
        /// Kept parallel to ShippingMethodTexts: the constructor adds each Transmission and its
        /// display text in the same order.
        /// </summary>
        protected ObservableCollection<Transmission> ShippingMethods { private get; set; }
        public ObservableCollection<string> ShippingMethodTexts { get; private set; }

        protected Tuple<int, int> Dimensions
        {
            private get { return dimensions; }
            set
            {
                // Tuples compare by value, so assigning an equal size from another template raises
                // no notification; a null on either side falls through to the assignment.
                if (value != null && value.Equals(dimensions) || dimensions != null && dimensions.Equals(value))
                    return;

                dimensions = value;
                RaisePropertyChanged(() => Dimensions);
            }
        }

        public List<LabelViewModel> Labels { get; private set; }

        /// <summary>
        /// The sheet label currently selected; AddContact starts filling from this label.
        /// </summary>
        private LabelViewModel SelectedLabel
        {
            get { return selectedLabel; }
            set
            {
                if (selectedLabel == value)
                    return;

                selectedLabel = value;
                RaisePropertyChanged(() => SelectedLabel);
                RaisePropertyChanged(() => AddContactAvailable);
                RaisePropertyChanged(() => AddOneContactToAllAvailable);
                RaisePropertyChanged(() => AddAllContactsAvailable);
            }
        }

        public List<LabelTemplateItem> LabelTemplates { get; protected set; }

        public LabelTemplateItem SelectedLabelTemplate
        {
            get { return selectedLabelTemplate; }
            set
            {
                if (value == selectedLabelTemplate)
                    return;

                selectedLabelTemplate = value;

                if (selectedLabelTemplate != null)
                {
                    // The template id is stored and saved at once, and the constructor preselects
                    // the stored id when it matches a template.
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabelTemplate = selectedLabelTemplate.Id;
                    JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();

                    Dimensions = selectedLabelTemplate.Dimensions;
                }

                // Previews for every contact entry are rendered with the new template
                // configuration before the grid is resized.
                LabelDataModule.InitializeLabelPreviews(
                    ContactListItems.Select(
                        x => x.Contact),
                        SelectedLabelTemplate.Configuration,
                        Lcid,
                        profileSection,
                        isDesignMode);

                // Grows or trims the sheet to the new Dimensions; labels that remain keep their
                // contacts and lock state.
                RefreshLabels();
                RaisePropertyChanged(() => SelectedLabelTemplate);
            }
        }

        public bool GenerateDocument { get; private set; }

        private int Lcid { get; set; }

        public bool AddContactAvailable
        {
            get { return SelectedContactListItem != null && SelectedLabel != null && !SelectedLabel.IsLocked; }
        }

        public bool AddAllContactsAvailable
        {
            // Returns true regardless of the selection state.
            get { return true; }
        }

        public bool AddOneContactToAllAvailable
        {
            // Copying one contact to every label requires exactly one selected entry, the same
            // test as IsSingleContactListItemSelected.
            get { return selectedContactListItems.Count == 1; }
        }

        public string SelectedSalutation
        {
            get { return selectedSalutation; }
            set
            {
                // UpdateSalutation writes the choice to the contact. ResetSalutation assigns the
                // backing field directly instead, so displaying a value never writes it back to a
                // contact.
                UpdateSalutation(value);
                RaisePropertyChanged(() => SelectedSalutation);
            }
        }

        public string SelectedShippingMethod
        {
            get { return selectedShippingMethod; }
            set
            {
                // UpdateShippingMethod writes to the contacts. ResetShippingMethod sets the
                // backing field directly, so showing a value does not change any contact.
                UpdateShippingMethod(value);
                RaisePropertyChanged(() => SelectedShippingMethod);
            }
        }

        /// <summary>
        /// Leaves ContactListItems, Labels and the option lists unset.
        /// </summary>
        protected LabelDlgViewModel()
        {

        }

        public LabelDlgViewModel(
            IDialogService dialogService,
            List<ContactItem> contactItems,
            List<LabelTemplateItem> labelTemplates,
            int lcid,
            XElement salutationsConfig,
            XElement shippingMethodsConfig,
            CustomContentSection profileSection,
            bool showTemplateSelection = false,
            bool isDesignMode = false)
        {
            // Registers LabelDlgView with the dialog service as the view for this view model type.
            dialogService.RegisterView<LabelDlgView, LabelDlgViewModel>();

            // Must come before the template is chosen, because the SelectedLabelTemplate setter
            // reads ContactListItems to render previews and RefreshLabels attaches contacts from
            // it.
            ContactListItems = CreateContactListItems(contactItems);

            // Lcid and the profile section are assigned before the template is chosen, because the
            // template setter passes both to the preview renderer.
            Lcid = lcid;
            this.profileSection = profileSection;

            LabelTemplates = labelTemplates;
            // Prefers the template saved as last used and falls back to the first one. With an
            // empty list the setter receives null, which equals the current null, so it returns
            // without building any labels.
            SelectedLabelTemplate = LabelTemplates.FirstOrDefault(x => x.Id == JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabelTemplate) ??
                                    LabelTemplates.FirstOrDefault();

            ShowTemplateSelection = showTemplateSelection;

            GenerateDocument = false;

            this.isDesignMode = isDesignMode;

            // Chooses the resource file when no configuration element is given; for example, LCID
            // 1033 yields "en".
            var languageCode = CultureInfo.GetCultureInfo(Lcid).TwoLetterISOLanguageName;

            // A supplied configuration element takes precedence over the resource file for the
            // language.
            Salutations = new ObservableCollection<Salutation>(salutationsConfig == null
                ? CreateResources.Get<Salutation>(CreateResources.FileName.Salutation, languageCode)
                : CreateResources.Get<Salutation>(salutationsConfig)
            );

            SalutationTexts = new ObservableCollection<string>();
            Salutations.ToList().ForEach(x => SalutationTexts.Add(x.DisplayName));

            ShippingMethods = new ObservableCollection<Transmission>();
            ShippingMethodTexts = new ObservableCollection<string>();

            (shippingMethodsConfig == null ?
                CreateResources.Get<ShippingMethod>(CreateResources.FileName.ShippingMethod, languageCode) :
                CreateResources.Get<ShippingMethod>(shippingMethodsConfig)).
            ToList().
            ForEach(x =>
                    {
                        // Each shipping method becomes a Transmission that carries its
                        // distribution type, display text and preselection flag.
                        ShippingMethods.Add(new Transmission
                                            {
                                                TypeOfDistribution = x.TypeOfDistribution,
                                                TypeOfDistributionAddressText = x.DisplayName,
                                                IsPreselected = x.IsPreselected
                                            });
                        ShippingMethodTexts.Add(x.DisplayName);
                    }
            );

            // Without a template the size is zero by zero. With one, the tuple equals the one the
            // template setter already assigned, so no second notification is raised.
            Dimensions = SelectedLabelTemplate == null
                ? new Tuple<int, int>(0, 0)
                : SelectedLabelTemplate.Dimensions;
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        public void SelectLabel(LabelViewModel label, bool selectContactFromList = true)
        {
            if (label == null)
                return;

            // Number 0 marks a contact list entry: all previously selected entries are deselected
            // and this entry becomes the only selection.
            if (label.Number == 0)
            {
                if (SelectedContactListItem != null)
                    selectedContactListItems.ForEach(x => x.Selected = false);

                SelectedContactListItem = label;
            }
            else
            {
                // Only one sheet label is selected at a time, so the previous one is deselected
                // first.
                if (SelectedLabel != null)
                    SelectedLabel.Selected = false;

                SelectedLabel = label;

                // Selecting a sheet label that holds a contact also selects that contact's list
                // entry through a recursive call. If no entry matches, FirstOrDefault yields null
                // and the call returns at the null check.
                if (selectContactFromList && label.Contact != null)
                {
                    if (SelectedContactListItem == null || SelectedContactListItem.Contact != label.Contact)
                        SelectLabel(ContactListItems.FirstOrDefault((x => x.Contact == label.Contact)));
                }
            }

            label.Selected = true;
        }

        /// <summary>
        /// Adds one source entry to the multi-selection. Non-source labels and entries already
        /// selected are ignored, and the displayed salutation and shipping method are recomputed
        /// for the larger set.
        /// </summary>
        public void AddSelectedContactListItem(LabelViewModel label)
        {
            if (!label.IsSourceLabel || selectedContactListItems.Contains(label))
                return;

            selectedContactListItems.Add(label);
            label.Selected = true;

            ResetShippingMethod();
            ResetSalutation();

            RaisePropertyChanged(() => IsSingleContactListItemSelected);
            RaisePropertyChanged(() => AddOneContactToAllAvailable);
            RaisePropertyChanged(() => AddContactAvailable);
            RaisePropertyChanged(() => AddAllContactsAvailable);
        }

        public void AddSelectedContactListItems(LabelViewModel label)
        {
            if (!label.IsSourceLabel)
                return;

            // Range selection from the anchor, which is the first selected entry, to the clicked
            // entry. Example: anchor at index 2 and click at index 5 adds 3 to 5; a click at index
            // 0 adds 0 to 1. The anchor itself is already selected in both cases.
            var endIndex = ContactListItems.IndexOf(label);
            if (endIndex < 0)
                return;

            var startIndex = -1;
            if (SelectedContactListItem != null)
                startIndex = ContactListItems.IndexOf(SelectedContactListItem);

            // Without an anchor in the list, this falls back to a plain single selection.
            if (startIndex < 0)
            {
                SelectLabel(label);
                return;
            }

            var from = startIndex < endIndex ? startIndex + 1 : endIndex;
            var to = startIndex < endIndex ? endIndex : startIndex - 1;

            for (var index = from; index <= to; index++)
                AddSelectedContactListItem(ContactListItems[index]);
        }

        public void AddContact(bool selectNextLabel = true)
        {
            // Places the selected contacts on consecutive unlocked sheet labels, starting at
            // SelectedLabel.
            if (SelectedContactListItem == null || SelectedLabel == null || SelectedLabel.IsLocked)
                return;

            var selectedIndex = Labels.IndexOf(SelectedLabel);
            if (selectedIndex < 0)
                return;

            foreach (var selectedContactListItem in selectedContactListItems)
            {
                // Stops when the sheet runs out; the remaining selected contacts are not placed.
                if (selectedIndex >= Labels.Count)
                    break;

                Labels[selectedIndex].Contact = selectedContactListItem.Contact;
                // Skips locked labels. Example: start at index 1 with index 2 locked and two
                // contacts. The first contact goes to index 1, the second to index 3, and index 4
                // becomes the next selection.
                do
                {
                    selectedIndex++;
                }
                while (selectedIndex < Labels.Count && Labels[selectedIndex].IsLocked);
            }

            // Selects the label after the last filled one, passing false so that its contact entry
            // is not reselected.
            if (selectNextLabel && selectedIndex >= 0 && selectedIndex < Labels.Count)
                SelectLabel(Labels[selectedIndex], false);

            // List entries refresh their text and attached state, since the placements have
            // changed.
            RefreshContactItems();
        }

        public void DetachContact()
        {
            if (SelectedLabel == null || SelectedLabel.Contact == null)
                return;

            // Looked up before the contact is cleared, because afterwards the match on
            // SelectedLabel.Contact would fail.
            var attachedContactItem = ContactListItems.FirstOrDefault(x => x.Contact == SelectedLabel.Contact);
            SelectedLabel.Contact = null;

            if (attachedContactItem != null)
                attachedContactItem.NotifyAttachedPropertyChanged();
        }

        public void AddAllContacts()
        {
            if (ContactListItems == null || Labels == null)
                return;

            var contactListItems = ContactListItems;
            var contactCount = contactListItems.Count;
            if (contactCount == 0)
                return;

            // Contacts go to unlocked labels in list order. Locked labels keep what they hold, and
            // unlocked labels beyond the contact count are emptied. Example: 3 contacts and 5
            // labels with label 2 locked: labels 1, 3 and 4 receive the three contacts and label 5
            // is emptied.
            var contactIndex = 0;
            foreach (var label in Labels)
            {
                if (label.IsLocked)
                    continue;

                if (contactIndex < contactCount)
                {
                    label.Contact = contactListItems[contactIndex].Contact;
                    contactIndex++;
                }
                else
                    label.Contact = null;
            }

            RefreshContactItems();
        }

        public void AddOneContactToAll()
        {
            if (ContactListItems == null || Labels == null || SelectedContactListItem == null)
                return;

            // Copies the anchor contact onto every unlocked label, overwriting what those labels
            // held.
            foreach (var label in Labels)
            {
                if (!label.IsLocked)
                    label.Contact = SelectedContactListItem.Contact;
            }

            RefreshContactItems();
        }

        public void ClearLabels()
        {
            // Unlike AddAllContacts, this also empties locked labels.
            foreach (var label in Labels)
                label.Contact = null;

            RefreshContactItems();
        }

        public void UnlockLabels()
        {
            foreach (var label in Labels)
            {
                label.IsLocked = false;
                // The lock change notification is raised explicitly for each label after the flag
                // is cleared.
                label.NotifyLockedPropertyChanged();
            }
        }

        public void SaveLabels(bool updateLastUsedLabelsSettings = false)
        {
            if (Labels == null)
                return;

            // Each contact's stored positions are rebuilt from scratch: they are cleared first,
            // then each sheet label adds its zero-based index to its contact. For example, label 3
            // holding contact A leaves 2 in A.Labels.
            ResetContacts();
            Labels.ForEach(UpdateContact);

            // Locked labels always count as used. Labels holding contacts count too when the
            // caller asks for it, or when template selection is hidden outside design mode.
            UpdateLastUsedLabelsSettings(updateLastUsedLabelsSettings || !ShowTemplateSelection && !isDesignMode);
        }

        public void CreateLabelDocument()
        {
            if (Labels == null)
                return;

            // Saves with contact-holding labels counted as used, then sets the GenerateDocument
            // flag that the property exposes.
            SaveLabels(true);
            GenerateDocument = true;
        }

        private void UpdateShippingMethod(string newShippingMethod)
        {
            // The display text identifies the method. Picking the default entry stores null on the
            // contacts rather than the default Transmission.
            var selectedMethod = ShippingMethods.FirstOrDefault(x => x.TypeOfDistributionAddressText.Equals(newShippingMethod));
            if (selectedMethod != null && selectedMethod.IsDefault)
                selectedMethod = null;

            // Applies the choice to every selected entry that has a contact and re-renders each
            // preview.
            foreach (var selectedContactListItem in selectedContactListItems)
            {
                if (selectedContactListItem.Contact == null)
                    continue;

                selectedContactListItem.Contact.Transmission = selectedMethod;
                UpdateLabelPreviews(selectedContactListItem);
            }
        }

        private void ResetShippingMethod()
        {
            // Computes the text to display without writing to any contact. One selected entry
            // shows its own method or the default. Several entries show the first entry's method
            // only if all of them share it, otherwise the default. With no selection nothing is
            // shown.
            var defaultMethod = ShippingMethods.FirstOrDefault(x => x.IsDefault);
            var defaultMethodText = defaultMethod == null ? null : defaultMethod.TypeOfDistributionAddressText;
            var selectedMethodText = SelectedContactListItem != null && SelectedContactListItem.Contact != null && SelectedContactListItem.Contact.Transmission != null ? SelectedContactListItem.Contact.Transmission.TypeOfDistributionAddressText : null;

            if (IsSingleContactListItemSelected)
                selectedShippingMethod = selectedMethodText ?? defaultMethodText;
            else if (AreContactListItemsSelected)
            {
                var sameSelectedMethod = selectedMethodText != null && selectedContactListItems.All(x =>
                    x.Contact.Transmission != null &&
                    x.Contact.Transmission.TypeOfDistributionAddressText != null &&
                    x.Contact.Transmission.TypeOfDistributionAddressText.Equals(selectedMethodText));

                selectedShippingMethod = sameSelectedMethod ? selectedMethodText : defaultMethodText;
            }
            else
                selectedShippingMethod = null;

            // Raised here because the backing field was assigned directly rather than through the
            // setter.
            RaisePropertyChanged(() => SelectedShippingMethod);
        }

        private void UpdateSalutation(string newSalutation)
        {
            // Unlike the shipping method, the salutation is written only to the person of the
            // first selected entry.
            var selectedSalutation = Salutations.FirstOrDefault(x => x.DisplayName.Equals(newSalutation));
            // Choosing the default salutation clears the stored short salutation instead of
            // storing the default text.
            if (selectedSalutation != null && selectedSalutation.IsDefault)
                selectedSalutation = null;

            if (SelectedContactListItem.Contact == null || SelectedContactListItem.Contact.Person == null)
                return;

            SelectedContactListItem.Contact.Person.SalutationShort = selectedSalutation == null ? null : selectedSalutation.DisplayName;
            UpdateLabelPreviews(SelectedContactListItem);
        }

        private void ResetSalutation()
        {
            // Same display rules as ResetShippingMethod, applied to the person's short salutation.
            var defaultSalutation = Salutations.FirstOrDefault(x => x.IsDefault);
            var defaultSalutationText = defaultSalutation == null ? null : defaultSalutation.DisplayName;
            var selectedSalutationText = SelectedContactListItem != null && SelectedContactListItem.Contact != null && SelectedContactListItem.Contact.Person != null && SelectedContactListItem.Contact.Person.SalutationShort != null ? SelectedContactListItem.Contact.Person.SalutationShort : null;

            if (IsSingleContactListItemSelected)
                selectedSalutation = selectedSalutationText ?? defaultSalutationText;
            else if (AreContactListItemsSelected)
            {
                var sameSelectedSalutation = selectedSalutationText != null && selectedContactListItems.All(x =>
                    x.Contact.Person != null &&
                    x.Contact.Person.SalutationShort != null &&
                    x.Contact.Person.SalutationShort.Equals(selectedSalutationText));

                selectedSalutation = sameSelectedSalutation ? selectedSalutationText : defaultSalutationText;
            }
            else
                selectedSalutation = null;

            RaisePropertyChanged(() => SelectedSalutation);
        }

        /// <summary>
        /// If all labels are locked or (when adding new contacts) have attached contacts, clear LastUsedLabels in the settings.
        /// Else set LastUsedLabels to all labels which are locked or (when adding new contacts) have attached contacts.
        /// </summary>
        private void UpdateLastUsedLabelsSettings(bool addNewContacts)
        {
            if (Labels == null)
                return;

            // Label numbers are stored one-based. Example: four labels with label 2 locked, label
            // 3 holding a contact and addNewContacts true give [2, 3]. If all four qualified, an
            // empty list is stored instead.
            if (Labels.All(x => (addNewContacts && x.Contact != null) || x.IsLocked))
                JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabels = new List<int>();
            else
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabels = new List<int>(
                    Labels.Where(label => (addNewContacts && label.Contact != null) || label.IsLocked).Select(label => label.Number));
            }

            JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
        }

        private ObservableCollection<LabelViewModel> CreateContactListItems(List<ContactItem> contactItems)
        {
            // A null input leaves ContactListItems null, and RefreshContactItems, AddAllContacts
            // and AddOneContactToAll check for that.
            if (contactItems == null)
                return null;

            var result = new ObservableCollection<LabelViewModel>();

            contactItems.ForEach(x =>
                {
                    var labelViewModel = new LabelViewModel(this) { Contact = x };
                    // The subscription lets a salutation or shipping change raised by an entry
                    // re-render that entry's preview.
                    labelViewModel.PropertyChanged += LabelOnPropertyChanged;

                    result.Add(labelViewModel);
                }
            );

            return result;
        }

        private void LabelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var label = sender as LabelViewModel;
            if (label == null)
                return;

            // Only these two property names trigger a preview re-render; all other changes are
            // ignored.
            if (propertyChangedEventArgs.PropertyName.Equals("SelectedSalutation")
                || propertyChangedEventArgs.PropertyName.Equals("SelectedShippingMethod"))
                UpdateLabelPreviews(label);
        }

        private void UpdateLabelPreviews(LabelViewModel label)
        {
            if (label == null || label.Contact == null || SelectedLabelTemplate == null || Labels == null)
                return;

            // Renders only this contact with the current template, then refreshes the list entry
            // and every sheet label that shows the same contact.
            LabelDataModule.InitializeLabelPreviews(
                new List<ContactItem> { label.Contact },
                SelectedLabelTemplate.Configuration,
                Lcid,
                profileSection,
                isDesignMode
            );

            label.UpdateText();
            Labels.FindAll(x => x.Contact == label.Contact).ForEach(x => x.UpdateText());
        }

        private void ResetLabels()
        {
            // Rebuilds the grid from nothing. Each label is recreated, takes its contact from the
            // stored positions, and is locked when it is empty and listed in LastUsedLabels.
            if (Dimensions == null)
                return;

            if (Labels == null)
                Labels = new List<LabelViewModel>();

            var lastUsedLabels = JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabels;

            Labels.Clear();
            for (var index = 0; index < (Dimensions.Item1 * Dimensions.Item2); index++)
            {
                var labelViewModel = new LabelViewModel(index + 1, this);
                Labels.Add(labelViewModel);

                AttachContactItem(labelViewModel);
                labelViewModel.IsLocked = labelViewModel.Contact == null && lastUsedLabels.Contains(index + 1);
            }
        }

        private void RefreshLabels()
        {
            if (Dimensions == null)
                return;

            if (Labels == null)
                Labels = new List<LabelViewModel>();

            var lastUsedLabels = JalneTroSettingsProvider<JalneTroSettings>.Settings.LastUsedLabels;

            // The selection is cleared because the selected label may be among those removed.
            SelectedLabel = null;
            // New labels are numbered from the current count plus one. Example: growing from 4 to
            // 6 labels adds numbers 5 and 6. Each takes its contact from the stored positions and
            // is locked if it is empty and listed as last used.
            if (Labels.Count < Dimensions.Item1 * Dimensions.Item2)
            {
                //new labels
                for (var index = Labels.Count; index < Dimensions.Item1 * Dimensions.Item2; index++)
                {
                    var labelViewModel = new LabelViewModel(index + 1, this);
                    Labels.Add(labelViewModel);

                    AttachContactItem(labelViewModel);
                    labelViewModel.IsLocked = labelViewModel.Contact == null && lastUsedLabels.Contains(index + 1);
                }
            }
            else
            {
                //remove unused labels
                Labels.FindAll(x => Labels.IndexOf(x) >= Dimensions.Item1 * Dimensions.Item2).ForEach(x =>
                        x.Contact = null
                );
                // Labels past the new size had their contacts detached just above and are removed
                // here; for example, going from 6 to 4 labels drops labels 5 and 6.
                Labels.RemoveRange(Dimensions.Item1 * Dimensions.Item2, Labels.Count - Dimensions.Item1 * Dimensions.Item2);
            }

            RefreshContactItems();
        }

        /// <summary>
        /// The text and attached state of list entries depend on the sheet labels, so the entries
        /// are refreshed after any placement change.
        /// </summary>
        private void RefreshContactItems()
        {
            if (ContactListItems == null)
                return;

            foreach (var labelViewModel in ContactListItems)
            {
                labelViewModel.UpdateText();
                labelViewModel.NotifyAttachedPropertyChanged();
            }
        }

        /// <summary>
        /// Attach a selected contact from the left side label list (x/y labels) to the given label (starting with number 1)
        /// </summary>
        private void AttachContactItem(LabelViewModel labelViewModel)
        {
            // Contact.Labels holds zero-based positions, hence Number - 1. The first contact that
            // claims this position is the one used.
            foreach (var contactListItem in ContactListItems)
            {
                if (contactListItem.Contact.Labels.Contains(labelViewModel.Number - 1))
                {
                    //If a label is locked and there is a contact attached, delete the attachment from the contact
                    if (labelViewModel.IsLocked)
                    {
                        contactListItem.Contact.Labels.Remove(labelViewModel.Number - 1);
                        break;
                    }

                    labelViewModel.Contact = contactListItem.Contact;
                    break;
                }
            }
        }

        private void ResetContacts()
        {
            foreach (var contactListItem in ContactListItems)
            {
                // Clears the stored positions so that SaveLabels can rebuild them from the current
                // sheet.
                contactListItem.Contact.Labels.Clear();
            }
        }

        private void UpdateContact(LabelViewModel label)
        {
            if (label == null || label.Contact == null)
                return;

            // Adds the zero-based position only once, even when the same contact sits on several
            // labels or is saved again.
            if (!label.Contact.Labels.Contains(label.Number - 1))
                label.Contact.Labels.Add(label.Number - 1);
        }
    }
}
