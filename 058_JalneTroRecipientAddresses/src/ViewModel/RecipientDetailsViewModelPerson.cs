/*
 * Holds the salutation, letter salutation and greeting formula chosen for one person of the
 * parent's contact item, and writes each choice onto that person before asking the parent
 * RecipientDetailsViewModel to regenerate the address block. Choices come in either through the
 * Set methods, which load or extend the provider lists and select a matching entry, or through the
 * property setters. Every change raises PropertyChanged, which this class handles itself in
 * OnPropertyChanged; the handler is attached in the constructor and removed in Dispose. Picking a
 * salutation or letter salutation also selects the entry with the same qualification in the other
 * list, guarded by the parent's UpdateSalutations flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTro.Controls;
using JalneTro.Core.DialogService;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Contact;

namespace JalneTro.RecipientAddresses.ViewModel
{
    public class RecipientDetailsViewModelPerson : BaseModel, IDisposable, IDialogViewModel
    {
        readonly PersonType _personType;

        /// <summary>
        /// Not assigned in this class; LetterSalutations and SetLetterSalutation both dereference
        /// it, so the owner must set it before either is used.
        /// </summary>
        internal LetterSalutationsProvider LetterSalutationsProvider;

        public PersonContact PersonContact { get; set; }

        /// <summary>
        /// The default PersonType value maps to ContactItem.Person and any other value to
        /// ContactItem.AdditionalPerson; null when the parent has no contact item.
        /// </summary>
        public Person PersonOfContactItem
        {
            get
            {
                return _personType == default(PersonType)
                    ? ViewModel.ContactItem?.Person
                    : ViewModel.ContactItem?.AdditionalPerson;
            }
        }

        public ObservableCollection<Salutation> Salutations { get; set; }

        private Salutation _selectedSalutation;
        public Salutation SelectedSalutation
        {
            get => _selectedSalutation;
            set
            {
                // Skipping unchanged values keeps PropertyChanged from firing, so
                // OnPropertyChanged does not rewrite the person or regenerate the address block
                // for a no-op assignment.
                if (value == _selectedSalutation)
                    return;

                _selectedSalutation = value;
                RaisePropertyChanged(() => SelectedSalutation);
            }
        }

        /// <summary>
        /// Each read calls the provider's Get again rather than caching a list in this class.
        /// </summary>
        public ObservableCollection<Salutation> LetterSalutations => LetterSalutationsProvider.Get();

        private Salutation _selectedLetterSalutation;
        public Salutation SelectedLetterSalutation
        {
            get => _selectedLetterSalutation;
            set
            {
                if (value == _selectedLetterSalutation)
                    return;

                _selectedLetterSalutation = value;
                RaisePropertyChanged(() => SelectedLetterSalutation);
            }
        }


        public ObservableCollection<GreetingFormula> GreetingFormulas { get; private set; }

        private GreetingFormula _selectedGreetingFormula;
        public GreetingFormula SelectedGreetingFormula
        {
            get => _selectedGreetingFormula;
            set
            {
                if (value == _selectedGreetingFormula)
                    return;

                _selectedGreetingFormula = value;
                RaisePropertyChanged(() => SelectedGreetingFormula);
            }
        }

        internal RecipientDetailsViewModel ViewModel;

        public RecipientDetailsViewModelPerson(RecipientDetailsViewModel viewModel, PersonType personType)
        {
            ViewModel = viewModel;

            _personType = personType;

            PersonContact = new PersonContact(viewModel, personType);

            // The class listens to its own event, so every selection change, including ones made
            // inside the handler, goes through OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;
        }

        public void Dispose()
        {
            PropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// Finds the letter salutation whose qualification Id equals the selected salutation's;
        /// ordering puts entries with a default qualification first, so if two entries share Id 3
        /// and one is default, that one wins. With no match the selection becomes null, which the
        /// handler then replaces with the IsDefault entry.
        /// </summary>
        private void UpdateLetterSalutation()
        {
            if (!ViewModel.UpdateSalutations)
                return;

            if (SelectedSalutation?.Qualification == null)
                return;

            // Setting SelectedLetterSalutation raises PropertyChanged, whose handler calls
            // UpdateSalutation; clearing the flag first makes that call return early, so the two
            // lists do not keep syncing each other.
            ViewModel.UpdateSalutations = false;

            SelectedLetterSalutation = LetterSalutations
                .OrderBy(x => x.Qualification?.IsDefault == true ? 0 : 1)
                .FirstOrDefault(e => e.Qualification != null && e.Qualification.Id == SelectedSalutation.Qualification.Id);

            ViewModel.UpdateSalutations = true;
        }

        /// <summary>
        /// Mirror of UpdateLetterSalutation: picks the salutation whose qualification Id matches
        /// the selected letter salutation's, preferring default qualifications.
        /// </summary>
        private void UpdateSalutation()
        {
            if (!ViewModel.UpdateSalutations)
                return;

            if (SelectedLetterSalutation?.Qualification == null)
                return;

            ViewModel.UpdateSalutations = false;

            SelectedSalutation = Salutations
                .OrderBy(x => x.Qualification?.IsDefault == true ? 0 : 1)
                .FirstOrDefault(e => e.Qualification != null && e.Qualification.Id == SelectedLetterSalutation.Qualification.Id);
            
            ViewModel.UpdateSalutations = true;
        }

        #region Set from Outside

        /// <summary>
        /// Reloads the list, then selects the provider default for null, the entry with the same
        /// DisplayName if one exists, or otherwise adds the given salutation to the provider and
        /// selects that instance.
        /// </summary>
        internal void SetSalutation(Salutation salutation)
        {
            Salutations = ViewModel.SalutationsProvider.Get();

            if (salutation == null)
            {
                SelectedSalutation = ViewModel.SalutationsProvider.GetDefault;
                return;
            }

            var sal = Salutations.FirstOrDefault(e => e.DisplayName == salutation.DisplayName);

            if (sal == null)
            {
                ViewModel.SalutationsProvider.Add(salutation);
                sal = salutation;
            }

            SelectedSalutation = sal;
        }

        internal void SetLetterSalutation(Salutation salutation)
        {
            if (salutation == null)
            {
                SelectedLetterSalutation = LetterSalutationsProvider.GetDefault;
                return;
            }

            // Letter salutations are matched on ParsedDisplayName rather than DisplayName, unlike
            // the other two lists.
            var sal = LetterSalutations.FirstOrDefault(e => e.ParsedDisplayName == salutation.ParsedDisplayName);

            if (sal == null)
            {
                LetterSalutationsProvider.Add(salutation);
                sal = salutation;
            }

            SelectedLetterSalutation = sal;
        }

        /// <summary>
        /// Same pattern as SetSalutation, applied to greeting formulas matched by DisplayName.
        /// </summary>
        internal void SetGreetingFormula(GreetingFormula greetingFormula)
        {
            GreetingFormulas = ViewModel.GreetingFormulaProvider.Get();

            if (greetingFormula == null)
            {
                SelectedGreetingFormula = ViewModel.GreetingFormulaProvider.GetDefault;
                return;
            }

            var formula = GreetingFormulas.FirstOrDefault(e => e.DisplayName == greetingFormula.DisplayName);

            if (formula == null)
            {
                ViewModel.GreetingFormulaProvider.Add(greetingFormula);
                formula = greetingFormula;
            }

            SelectedGreetingFormula = formula;
        }

        #endregion

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Without a person for this type nothing is written back, so selections made before
            // the contact item exists do not touch it.
            if (PersonOfContactItem == null)
                return;

            switch (e.PropertyName)
            {
                case nameof(SelectedSalutation):
                    if (SelectedSalutation == null)
                    {
                        // Assigning the default re-raises PropertyChanged and re-enters this
                        // handler with the new value; the return stops the current pass. If no
                        // entry is IsDefault the value stays null and the setter's equality check
                        // ends the recursion.
                        SelectedSalutation = Salutations.FirstOrDefault(s => s.IsDefault);
                        return;
                    }

                    ViewModel.RaisePropertyChangedPublic(() => ViewModel.SalutationAvailable);

                    // A selection the provider treats as default clears the stored short
                    // salutation and skips syncing the letter salutation.
                    if (ViewModel.SalutationsProvider.FilterDefault(SelectedSalutation))
                    {
                        PersonOfContactItem.SalutationShort = null;
                        ViewModel.UpdateAddressBlockWithGenerated();
                        return;
                    }

                    if (SelectedSalutation != null)
                    {
                        PersonOfContactItem.SalutationShort = SelectedSalutation.DisplayName;
                        UpdateLetterSalutation();
                    }

                    ViewModel.UpdateAddressBlockWithGenerated();
                    break;
                case nameof(SelectedLetterSalutation):
                    if (SelectedLetterSalutation == null)
                    {
                        SelectedLetterSalutation = LetterSalutations.FirstOrDefault(s => s.IsDefault);
                        return;
                    }

                    if (LetterSalutationsProvider.FilterDefault(SelectedLetterSalutation))
                    {
                        PersonOfContactItem.Salutation = null;
                        ViewModel.UpdateAddressBlockWithGenerated();
                        return;
                    }


                    // The person stores the parsed form of the letter salutation, and the
                    // salutation list is then synced to its qualification.
                    PersonOfContactItem.Salutation = SelectedLetterSalutation.ParsedDisplayName;
                    UpdateSalutation();
                    ViewModel.UpdateAddressBlockWithGenerated();

                    break;
                case nameof(SelectedGreetingFormula):
                    if (SelectedGreetingFormula == null)
                    {
                        SelectedGreetingFormula = GreetingFormulas.FirstOrDefault(s => s.IsDefault);
                        return;
                    }

                    // A default greeting formula clears the stored greeting, so the generated
                    // address block falls back to having none.
                    if (ViewModel.GreetingFormulaProvider.FilterDefault(SelectedGreetingFormula))
                    {
                        PersonOfContactItem.Greeting = null;
                        ViewModel.UpdateAddressBlockWithGenerated();
                        return;
                    }

                    if (SelectedGreetingFormula != null)
                    {
                        PersonOfContactItem.Greeting = SelectedGreetingFormula.DisplayName;
                        ViewModel.UpdateAddressBlockWithGenerated();
                    }
                    break;
            }
        }

        /// <summary>
        /// The dialog never blocks closing, and Close has nothing to release.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {

        }

    }
}
