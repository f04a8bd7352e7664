/*
 * Holds the filter state behind the ribbon's template search and exposes it for binding:
 * application toggles, template-state toggles, search text, an administration view flag kept in
 * the repository proxy, and the profile list with its selection. Each toggle setter ignores
 * unchanged values and calls DoSearch, which runs the externally assigned SearchCommand and
 * refreshes FilterIcon. The GetAllowed methods turn the current toggles into the application,
 * state and visibility lists a search can use. The proxy constructor chains to the default one,
 * then keeps AdministrationViewEnabled in step with the user's rights after each repository
 * synchronisation.
 */
using Fluent;
using Microsoft.Practices.Prism.Commands;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Events;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media.Imaging;

namespace JalneTro.Ribbon
{
    public class RibbonViewGroupBox : RibbonGroupBox, IViewGroupBox
    {
        /// <summary>
        /// Both filter icons are loaded once for the type; FilterIcon picks between them on every
        /// read rather than storing a choice.
        /// </summary>
        private static readonly BitmapImage s_filterActiveImage = ImageUtilities.GetBitmapImageFromResource("JalneTro", "Resources/Ribbon/FilterActiveSmall.png");
        private static readonly BitmapImage s_filterInactiveImage = ImageUtilities.GetBitmapImageFromResource("JalneTro", "Resources/Ribbon/FilterInactiveSmall.png");
        /// <summary>
        /// Converted from the WPF bitmap resource to a System.Drawing image, for consumers that
        /// need that type.
        /// </summary>
        public static readonly Image DefaultProfileImage = ImageUtilities.ConvertBitmapImageToBitmap(ImageUtilities.GetBitmapImageFromResource("JalneTro", "Resources/Ribbon/ProfileNewActiveBigDefault.png"));
        
        /// <summary>
        /// Holds the administration mode: IsAdministrationView reads and writes TemplateAdminMode
        /// here, so that property and GetAllowedWindowsClientVisibilities need an instance built
        /// with the proxy constructor.
        /// </summary>
        private readonly IRepositoryProxy _repositoryProxy;
        private bool administrationViewEnabled;

        /// <summary>
        /// Each application toggle starts from its feature flag, so a disabled application begins
        /// hidden and, because NoFilterSet skips it, never counts as a filter.
        /// </summary>
        private bool showWordTemplates = WordTemplatesEnabled;
        private bool showExcelTemplates = ExcelTemplatesEnabled;
        private bool showPowerpointTemplates = PowerpointTemplatesEnabled;
        private bool showOutlookTemplates = OutlookTemplatesEnabled;

        /// <summary>
        /// All three template states start shown; IsAdministrationView resets them to this on every
        /// switch.
        /// </summary>
        private bool showTemplatesInProgress = true;
        private bool showTemplatesReadyForExamination = true;
        private bool showTemplatesReleased = true;
        private string searchText;
        private ICollection<ProfileItem> profiles;
        private System.Windows.Visibility ribbonMenuItemVisibility;
        private ProfileItem selectedProfile;

        /// <summary>
        /// No backing field: DoSearch raises its change so bindings re-read NoFilterSet after every
        /// toggle.
        /// </summary>
        public BitmapImage FilterIcon

        {

            get { return NoFilterSet ? s_filterInactiveImage : s_filterActiveImage; }

        }


        /// <summary>
        /// Each toggle below follows the same pattern: an equal value returns early, so DoSearch
        /// runs only on a real change.
        /// </summary>
        public bool ShowWordTemplates
        {
            get { return showWordTemplates; }
            set
            {
                if (showWordTemplates == value)
                    return;

                showWordTemplates = value;

                DoSearch();
            }
        }

        public bool ShowExcelTemplates
        {
            get { return showExcelTemplates; }
            set
            {
                if (showExcelTemplates == value)
                    return;

                showExcelTemplates = value;

                DoSearch();
            }
        }

        public bool ShowPowerpointTemplates
        {
            get { return showPowerpointTemplates; }
            set
            {
                if (showPowerpointTemplates == value)
                    return;

                showPowerpointTemplates = value;

                DoSearch();
            }
        }

        public bool ShowOutlookTemplates
        {
            get { return showOutlookTemplates; }
            set
            {
                if (showOutlookTemplates == value)
                    return;

                showOutlookTemplates = value;

                DoSearch();
            }
        }

        public bool ShowTemplatesInProgress
        {
            get { return showTemplatesInProgress; }
            set
            {
                if (showTemplatesInProgress == value)
                    return;

                showTemplatesInProgress = value;

                DoSearch();
            }
        }

        public bool ShowTemplatesReadyForExamination
        {
            get { return showTemplatesReadyForExamination; }
            set
            {
                if (showTemplatesReadyForExamination == value)
                    return;

                showTemplatesReadyForExamination = value;

                DoSearch();
            }
        }

        public bool ShowTemplatesReleased
        {
            get { return showTemplatesReleased; }
            set
            {
                if (showTemplatesReleased == value)
                    return;

                showTemplatesReleased = value;

                DoSearch();
            }
        }

        public bool IsAdministrationView
        {
            get { return _repositoryProxy.TemplateAdminMode; }
            set
            {
                // Compared against the proxy's current mode, so assigning the same value triggers
                // no reset or search.
                if (IsAdministrationView == value)
                    return;

                // Writes the backing fields rather than the Show setters, because each setter
                // would run its own search; the four notifications are raised and then a single
                // DoSearch runs.
                showTemplatesInProgress = true;
                showTemplatesReadyForExamination = true;
                showTemplatesReleased = true;
                _repositoryProxy.TemplateAdminMode = value;

                RaisePropertyChanged(() => IsAdministrationView);
                RaisePropertyChanged(() => ShowTemplatesInProgress);
                RaisePropertyChanged(() => ShowTemplatesReadyForExamination);
                RaisePropertyChanged(() => ShowTemplatesReleased);

                DoSearch();
            }
        }

        /// <summary>
        /// Read on each access, not cached; the Show fields copy these values only at construction.
        /// </summary>
        public static bool WordTemplatesEnabled => FeaturesHelper.IsEnabled(Feature.Word);

        public static bool ExcelTemplatesEnabled => FeaturesHelper.IsEnabled(Feature.Excel);

        public static bool OutlookTemplatesEnabled => FeaturesHelper.IsEnabled(Feature.Outlook);

        public static bool PowerpointTemplatesEnabled => FeaturesHelper.IsEnabled(Feature.PowerPoint);

        public bool AdministrationViewEnabled
        {
            get { return administrationViewEnabled; }
            set
            {
                if (administrationViewEnabled == value)
                    return;

                administrationViewEnabled = value;
                RaisePropertyChanged(() => AdministrationViewEnabled);

                // Going through the IsAdministrationView setter means leaving admin mode also
                // re-shows all template states and runs a search; if the view was already off,
                // that setter returns early.
                if (!administrationViewEnabled)
                    IsAdministrationView = false; // reset view when not available
            }
        }

        /// <summary>
        ///     Gets wether any filter has been set on the results
        /// </summary>
        public bool NoFilterSet
        {
            get
            {
                // An application whose feature is disabled satisfies its term either way, so with
                // Excel disabled and ShowExcelTemplates false the result can still be true; any
                // non-empty SearchText or any hidden state makes it false.
                return (string.IsNullOrEmpty(SearchText))
                       && (!WordTemplatesEnabled || ShowWordTemplates)
                       && (!ExcelTemplatesEnabled || ShowExcelTemplates)
                       && (!OutlookTemplatesEnabled || ShowOutlookTemplates)
                       && (!PowerpointTemplatesEnabled || ShowPowerpointTemplates)
                       && ShowTemplatesInProgress
                       && ShowTemplatesReadyForExamination
                       && ShowTemplatesReleased;
            }
        }

        /// <summary>
        /// The button and the profile command exist before any proxy is assigned; picking a profile
        /// through the command goes through SelectedProfile, so SelectedProfileChanged fires.
        /// </summary>
        public RibbonViewGroupBox()
        {
            TemplateDetailsButton = new RibbonButtonControl
            {
                IsEnabled = true,
                Name = Resources.RibbonButtonTitleTemplateDetails,
                Tooltip = Resources.RibbonButtonTitleTemplateDetails,
            };            

            ProfileSelectionCommand = new DelegateCommand<ProfileItem>(item =>
            {
                SelectedProfile = item;
            });

        }        

        public RibbonViewGroupBox(IRepositoryProxy repositoryProxy) : this()
        {
            _repositoryProxy = repositoryProxy;
            AdministrationViewEnabled = repositoryProxy.CurrentUser.CanAdministrateTemplates(true);
            // After each synchronisation the user's rights are re-read; losing them switches the
            // admin view off via AdministrationViewEnabled, and the IsAdministrationView
            // notification makes bindings re-read the proxy's mode either way.
            repositoryProxy.SynchronizeFinishedEvent += (sender, args) =>
            {
                AdministrationViewEnabled = repositoryProxy.CurrentUser.CanAdministrateTemplates(true);
                RaisePropertyChanged("IsAdministrationView");
            };
        }

        public IEnumerable<IApplication> GetAllowedApplications()
        {
            // Built from the Show toggles, not the feature flags.
            var allowedApplications = new List<IApplication>();
            if (ShowWordTemplates)
                allowedApplications.Add(MicrosoftWord.Application);
            if (ShowExcelTemplates)
                allowedApplications.Add(MicrosoftExcel.Application);
            if (ShowOutlookTemplates)
                allowedApplications.Add(MicrosoftOutlook.Application);
            if (ShowPowerpointTemplates)
                allowedApplications.Add(MicrosoftPowerPoint.Application);
            // ExternalApplication is added unconditionally, so with all four toggles off the
            // result is just that one entry, never empty.
            allowedApplications.Add(ExternalApplication.Application);
            return allowedApplications;
        }

        public IEnumerable<TemplateState> GetAllowedTemplateStates()
        {
            // Unlike the application list, this can be empty when all three state toggles are off.
            var allowedTemplateStates = new List<TemplateState>();
            if (ShowTemplatesInProgress)
                allowedTemplateStates.Add(TemplateState.InProgress);
            if (ShowTemplatesReadyForExamination)
                allowedTemplateStates.Add(TemplateState.ReadyForExamination);
            if (ShowTemplatesReleased)
                allowedTemplateStates.Add(TemplateState.Released);
            return allowedTemplateStates;
        }

        public IEnumerable<WindowsClientVisibility> GetAllowedWindowsClientVisibilities()
        {
            // Outside admin view only Always-visible templates qualify; admin view adds Never and
            // ConnectPickerOnly.
            if (!IsAdministrationView)
                return new[] { WindowsClientVisibility.Always };
            return new[] { WindowsClientVisibility.Always, WindowsClientVisibility.Never, WindowsClientVisibility.ConnectPickerOnly };
        }

        public IRibbonButton TemplateDetailsButton { get; set; }

        private void DoSearch()
        {
            // SearchCommand is assigned from outside; until then a toggle change updates state and
            // the icon but searches nothing.
            SearchCommand?.Execute();
            RaisePropertyChanged(() => FilterIcon);
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (Equals(searchText, value))
                {
                    return;
                }
                // Unlike the toggles, a text change raises only this notification; it neither runs
                // SearchCommand nor refreshes FilterIcon, even though NoFilterSet depends on it.
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }
        public DelegateCommand SearchCommand { get; set; }

        public ICollection<ProfileItem> Profiles
        {
            // Each read builds a new list, non-foreign profiles first (false sorts before true),
            // then by Title; null while none have been set. Changes to the returned list do not
            // reach the stored collection.
            get { return profiles?.OrderBy(t => t.IsForeignProfile).ThenBy(t => t.Title).ToList(); }
            set
            {
                // Compared with the stored, unsorted collection, not with a sorted copy from the
                // getter.
                if (Equals(value, profiles))
                {
                    return;
                }
                profiles = value;
                RaisePropertyChanged(() => Profiles);
            }
        }

        public DelegateCommand<ProfileItem> ProfileSelectionCommand { get; set; }

        public ProfileItem SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                if (Equals(value, selectedProfile))
                {
                    return;
                }

                selectedProfile = value;
                // Listeners of SelectedProfileChanged run before the property notification and
                // already see the new value stored.
                SelectedProfileChanged?.Invoke(this, EventArgs.Empty);

                RaisePropertyChanged(() => SelectedProfile);
            }
        }

        public event EventHandler SelectedProfileChanged;

        public System.Windows.Visibility RibbonMenuItemVisibility
        {
            get { return ribbonMenuItemVisibility; }
            set
            {
                // No equality check: every assignment raises the notification, even with an
                // unchanged value.
                ribbonMenuItemVisibility = value;
                RaisePropertyChanged(() => RibbonMenuItemVisibility);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            // Expects a command set on the button to derive from Prism's DelegateCommandBase; the
            // cast lets bound controls re-query CanExecute. With no command, nothing happens.
            if (TemplateDetailsButton.Command != null)
                ((DelegateCommandBase)TemplateDetailsButton.Command).RaiseCanExecuteChanged();
        }
    }
}
