/*
 * Edits one person of the contact held by a RecipientDetailsViewModel, either the main or the
 * additional person as fixed at construction. It keeps that Person, the salutation selections and
 * the generated address block in step with the bound fields. Each setter that changes a value
 * raises PropertyChanged, and this object handles that event itself. The handler copies the value
 * into the Person, refreshes the address type and dependent flags on the details view model,
 * optionally rebuilds the letter salutation names, and regenerates the address block. First name
 * changes also restart a short timer whose tick picks gender-based default salutations, and
 * Dispose detaches the handler.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Server.RecipientAddresses;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Utilities;

namespace JalneTro.RecipientAddresses.ViewModel
{
    public class PersonContact : NotificationObject, IDisposable
    {

        private readonly RecipientDetailsViewModel _details;
        /// <summary>
        /// Debounces gender detection: it is restarted on every accepted first name change and
        /// ticks once, 200 ms after the last one.
        /// </summary>
        private readonly DispatcherTimer _genderTimer;
        private string _title;
        private string _firstName;
        private string _lastName;
        private string _secondName;
        private string _initials;
        private string _job;
        private string _function;
        private readonly PersonType _personType;
        /// <summary>
        /// Null until FemaleMaleIsConfigured is first read; after that the evaluated result is
        /// cached for the lifetime of this object.
        /// </summary>
        private bool? _femaleMaleIsConfigured;

        /// <summary>
        /// Required for the WPF Designer
        /// </summary>
        public PersonContact()
        {
            // The object listens to its own notifications, so assigning through a setter is what
            // drives writes into the underlying Person.
            PropertyChanged += PersonContactPropertyChanged;
            _genderTimer =
                new DispatcherTimer
                {
                    Interval = new TimeSpan(0, 0, 0, 0, 200)
                };
            // The timer stops at the start of the tick, so it runs once per restart; the tick uses
            // _details, which only the two-argument constructor sets.
            _genderTimer.Tick += (sender, args) =>
            {
                _genderTimer.Stop();
                SetDefaultTitleAndGreeting();
                _details.UpdateAddressBlockWithGenerated();
            };
        }


        /// <summary>
        /// Chains to the parameterless constructor for the handler and the timer, then fixes which
        /// person this object edits.
        /// </summary>
        public PersonContact(RecipientDetailsViewModel d, PersonType personType) : this()
        {
            _details = d;
            _personType = personType;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // An equal value raises nothing, so reassigning the same text does not run the
                // handler again; the other setters below follow the same rule.
                if (value != _title)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (value != _firstName)
                {
                    _firstName = value;
                    RaisePropertyChanged(() => FirstName);
                }
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (value != _lastName)
                {
                    _lastName = value;
                    RaisePropertyChanged(() => LastName);
                }
            }
        }

        public string SecondName
        {
            get { return _secondName; }
            set
            {
                if (value != _secondName)
                {
                    _secondName = value;
                    RaisePropertyChanged(() => SecondName);
                }
            }
        }

        public string Initials
        {
            get { return _initials; }
            set
            {
                if (value != _initials)
                {
                    _initials = value;
                    RaisePropertyChanged(() => Initials);
                }
            }
        }

        public string Job
        {
            get { return _job; }
            set
            {
                if (value != _job)
                {
                    _job = value;
                    RaisePropertyChanged(() => Job);
                }
            }
        }

        public string Function
        {
            get { return _function; }
            set
            {
                if (value != _function)
                {
                    _function = value;
                    RaisePropertyChanged(() => Function);
                }
            }
        }

        /// <summary>
        /// Any person type other than MainPerson selects the additional person's view model and
        /// Person.
        /// </summary>
        private RecipientDetailsViewModelPerson CurrentPersonDetailsViewModel =>
            _personType == PersonType.MainPerson ? _details.PersonMain : _details.PersonAdditional;

        private Person CurrentPerson =>
            _personType == PersonType.MainPerson ? _details.ContactItem.Person : _details.ContactItem.AdditionalPerson;

        private bool FemaleMaleIsConfigured
        {
            get
            {
                // The check uses the salutation lists as they are at first access; later changes
                // to them do not evaluate the flag again.
                if (!_femaleMaleIsConfigured.HasValue)
                {
                    _femaleMaleIsConfigured = RecipientAddressesModule.EvaluateFemaleMaleIsConfigured(
                        CurrentPersonDetailsViewModel.LetterSalutations,
                        CurrentPersonDetailsViewModel.Salutations);
                }
                return _femaleMaleIsConfigured.Value;
            }
        }

        public void Dispose()
        {
            PropertyChanged -= PersonContactPropertyChanged;
        }

        private void PersonContactPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Without a contact nothing is copied or regenerated, although the property itself has
            // already changed.
            if (_details.ContactItem == null) return;

            // Cases match property names as strings, so a renamed property needs its case renamed
            // here as well.
            switch (e.PropertyName)
            {
                case "Title":
                    CurrentPerson.Title = Title;
                    SetAddressType();
                    ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty();
                    if (_personType == PersonType.AdditionalPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.AddressBlockContainsAdditionalPerson);
                    }
                    break;
                case "FirstName":
                    // The Person is written and the timer restarted only when the name differs
                    // from the stored one or no salutation is set yet, so re-entering the same
                    // name keeps an existing salutation choice.
                    if (CurrentPerson.FirstName != FirstName || CurrentPerson.Salutation == null)
                    {
                        CurrentPerson.FirstName = FirstName;
                        SetAddressType();
                        // Stop then Start restarts the full 200 ms interval, so typing "Anna"
                        // quickly produces a single tick after the last letter.
                        _genderTimer.Stop();
                        _genderTimer.Start();
                    }
                    ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty();
                    if (_personType == PersonType.AdditionalPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.AddressBlockContainsAdditionalPerson);
                    }
                    break;
                case "LastName":
                    CurrentPerson.LastName = LastName;
                    SetAddressType();
                    ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty();
                    // For the main person the last name affects PersonAvailable; for the
                    // additional person it affects whether the address block contains that person.
                    if (_personType == PersonType.MainPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.PersonAvailable);
                    }
                    if (_personType == PersonType.AdditionalPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.AddressBlockContainsAdditionalPerson);
                    }
                    break;
                case "SecondName":
                    CurrentPerson.SecondName = SecondName;
                    _details.RaisePropertyChangedPublic(() => _details.SecondNameAvailable);
                    if (_personType == PersonType.AdditionalPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.AddressBlockContainsAdditionalPerson);
                    }
                    break;
                case "Initials":
                    CurrentPerson.Initials = Initials;
                    break;
                case "Job":
                    CurrentPerson.Profession = Job;
                    ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty();
                    break;
                case "Function":
                    CurrentPerson.Position = Function;
                    ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty();
                    if (_personType == PersonType.MainPerson)
                    {
                        _details.RaisePropertyChangedPublic(() => _details.FunctionAvailable);
                    }
                    break;
            }

            // These steps run for every property name, including names not matched above.
            if (_details.UpdateLetterSalutationsOnChangeEnabled)
            {
                UpdateLetterSalutations();
            }

            _details.UpdateAddressBlockWithGenerated();
        }



        private void ResetSalutationAndLetterSalutationIfCertainPropertiesAreEmpty()
        {
            var fieldValues = LetterSalutationsProvider.GetLettersalutationRelevantPropertiesContent(CurrentPerson);

            // When every salutation-relevant field is empty, both selections fall back to the
            // entry marked IsDefault, or to null when none is marked.
            if (fieldValues.All(x => string.IsNullOrEmpty(x)))
            {
                CurrentPersonDetailsViewModel.SelectedSalutation = CurrentPersonDetailsViewModel.Salutations.FirstOrDefault(x => x.IsDefault);
                CurrentPersonDetailsViewModel.SelectedLetterSalutation =
                    CurrentPersonDetailsViewModel.LetterSalutations.FirstOrDefault(x => x.IsDefault);
            }
        }

        private void SetDefaultTitleAndGreeting()
        {
            // Without loaded salutations the gender defaults are skipped, though the tick still
            // regenerates the address block afterwards.
            if (CurrentPersonDetailsViewModel.Salutations == null) return;
            string countryCode = _details.GetCountryCode();

            // Gender is resolved from the first name and the country code; each of the three
            // results replaces its selection only when it is not null, so an unresolved part keeps
            // the current choice.
            var (salutation, letterSalutation, greeting) = GenderUtil.GetSalutationsAndGreetingByGender(
                GenderUtil.ResolveGender(FirstName, countryCode),
                CurrentPersonDetailsViewModel.Salutations, CurrentPersonDetailsViewModel.LetterSalutations,
                CurrentPersonDetailsViewModel.GreetingFormulas, FemaleMaleIsConfigured, false);

            if (salutation != null)
            {
                CurrentPersonDetailsViewModel.SelectedSalutation = salutation;
            }

            if (letterSalutation != null)
            {
                CurrentPersonDetailsViewModel.SelectedLetterSalutation = letterSalutation;
            }

            if (greeting != null)
            {
                CurrentPersonDetailsViewModel.SelectedGreetingFormula = greeting;
            }
        }

        private void SetAddressType()
        {
            CurrentPersonDetailsViewModel.ViewModel.SetAddressType();
        }

        public void UpdateLetterSalutations()
        {
            // The name is captured before UpdateNames rebuilds the list, so the same entry can be
            // selected again afterwards by its DisplayName.
            var selectedDisplayName = CurrentPersonDetailsViewModel?.SelectedLetterSalutation?.DisplayName;
            CurrentPersonDetailsViewModel.LetterSalutationsProvider.UpdateNames(CurrentPerson, RecipientAddressesModule.GetCountryCode(_details.ContactItem));

            if (selectedDisplayName != null)
            {
                // The match is an exact, case-sensitive comparison; when no entry keeps that name,
                // the selection becomes null and Salutation stays as it was.
                CurrentPersonDetailsViewModel.SelectedLetterSalutation =
                    CurrentPersonDetailsViewModel.LetterSalutations.FirstOrDefault(x =>
                        x.DisplayName.Equals(selectedDisplayName));

                var parsedDisplayName = CurrentPersonDetailsViewModel?.SelectedLetterSalutation?.ParsedDisplayName;
                if (parsedDisplayName != null)
                {
                    // For the additional person, a parsed name equal to the provider default's
                    // DisplayName is stored as null instead of being written as an explicit
                    // salutation.
                    if (_personType == PersonType.AdditionalPerson &&
                        parsedDisplayName.Equals(CurrentPersonDetailsViewModel.LetterSalutationsProvider.GetDefault.DisplayName))
                    {
                        CurrentPerson.Salutation = null;
                    }
                    else
                    {
                        CurrentPerson.Salutation = parsedDisplayName;
                    }
                }
            }
        }

    }
}
