/*
 * View model for editing one organization unit. Navigation hands it a container and a controller;
 * it then builds the parent path, validates the title and lays out the unit's custom fields in two
 * columns for the selected language. Assigning OrganizationUnitContainer or SelectedLanguage goes
 * through its own PropertyChanged handler, which rebuilds the field groups; a container change
 * also refreshes the other-version properties. Save and cancel are forwarded to ribbon buttons. A
 * third command switches to the unit's other date version once the navigation manager agrees, and
 * title edits report the change and set the controller's validity.
 */
using JalneTro.Core.Classes;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.Controller;
using JalneTro.Organization.ViewModels.Fields;
using JalneTro.Organization.Views;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using JalneTro.Shell;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace JalneTro.Organization.ViewModels
{
    [Export]
    public class OrganizationViewModel : OrganizationBaseViewModel, IConfirmNavigationRequest, INavigationAware
    {
        #region Fields

        /// <summary>
        /// Consulted before switching to another date version, and it can cancel the switch through
        /// the CancelEventArgs it receives.
        /// </summary>
        private readonly NavigationManager _navigationManager;

        /// <summary>
        /// Set by OnNavigatedTo. The title, date and version getters dereference it without a null
        /// check, so they must not be read before navigation has assigned it.
        /// </summary>
        private OrganizationUnitContainer _organizationUnitContainer;
        /// <summary>
        /// Parent part of the unit's path, up to and including the last slash; the Path getter
        /// appends the live title to it.
        /// </summary>
        private string _path;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public OrganizationViewModel(RepositoryProxy repository, NavigationManager navigationManager) : base(repository)
        {
            _navigationManager = navigationManager;
            // Forwards to the ribbon's organization-unit save button and does nothing when the
            // tab, group box, button or command is missing. Unlike cancel, it runs the command
            // without first asking CanExecute.
            SaveCommand = new DelegateCommand(() =>
            {
                if (RibbonTab?.OrganizationUnitGroupBox?.SaveButton?.Command != null)
                {
                    RibbonTab.OrganizationUnitGroupBox.SaveButton.Command.Execute();
                }
            });
            // Runs the ribbon cancel command only when it exists and reports that it can execute.
            CancelCommand = new DelegateCommand(() =>
            {
                if (RibbonTab?.OrganizationUnitGroupBox?.CancelButton?.Command != null && RibbonTab.OrganizationUnitGroupBox.CancelButton.Command.CanExecute())
                {
                    RibbonTab.OrganizationUnitGroupBox.CancelButton.Command.Execute();
                }
            });
            // Switches to the unit's other date version. The second lambda keeps the command
            // enabled only while HasOtherVersion is true.
            NavigateToOtherVersionCommand = new DelegateCommand(() =>
            {
                Guid id = OrganizationUnitContainer.OrganizationUnit.Id;
                DateTime validFrom;
                // OtherVersionValidFromDate is null when no other version exists, and in that case
                // the command returns without navigating.
                if (OtherVersionValidFromDate is DateTime validFromDate)
                {
                    validFrom = validFromDate;
                }
                else
                {
                    return;
                }
                var cancelNavigationArgs = new System.ComponentModel.CancelEventArgs();
                // Lets the navigation manager veto the switch by setting Cancel; the command then
                // stops before calling the controller.
                _navigationManager.PreviewSelection(this, cancelNavigationArgs);
                if (cancelNavigationArgs.Cancel)
                {
                    return;
                }
                OrganizationUnitsController.NavigateTo(id, validFrom, false);
            }, () => { return HasOtherVersion; });

            // Subscribes to its own notifications, so that container and language changes rebuild
            // the field UI through OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Runs after OnNavigatedTo has assigned both the container and the controller, because
        /// Validate writes Controller.IsValid.
        /// </summary>
        private void InitializeView()
        {
            InitializeLanguages();
            string tmpPath = OrganizationUnitContainer.OrganizationUnit.Path;
            // Keeps everything up to and including the last slash: a path of "/A/B/Unit" gives
            // "/A/B/". A path with no slash gives an empty string, because LastIndexOf returns -1
            // and the length becomes 0.
            Path = tmpPath.Substring(0, tmpPath.LastIndexOf('/') + 1);

            Validate();

            // Notifies the bindings whose getters read the newly assigned container.
            RaisePropertyChanged(() => OrganizationUnitFieldTitle);
            RaisePropertyChanged(() => OrganizationUnitFieldTitleEditable);
            RaisePropertyChanged(() => OrganizationUnitFieldTitleToolTip);
            RaisePropertyChanged(() => OrganizationUnitCreated);
            RaisePropertyChanged(() => OrganizationUnitModified);

            // The command's enabled state depends on HasOtherVersion of the new container, so it
            // is re-queried here.
            NavigateToOtherVersionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds both field columns from the container's field values in the selected language
        /// and from the repository's organization-unit field definitions. Column 0 feeds the left
        /// side and column 1 the right. It returns early until both a container and a language are
        /// set, since either change can trigger it.
        /// </summary>
        private void RefreshFieldUI()
        {
            if (OrganizationUnitContainer == null || SelectedLanguage == null)
            {
                return;
            }
            var stackPanelLeftFields = OrganizationUnitContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 0).ToList();
            var stackPanelRightFields = OrganizationUnitContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 1).ToList();

            // ToDictionary keys the definitions by Id and throws if two definitions share an Id.
            var fieldDefinitionsColumnLeft = (from x in Repository.FieldDefinitions
                                              where x.Column == 0 && x.PartOf == FieldPartOfEnum.OrganizationUnit
                                              select x).ToDictionary(x => x.Id, x => x);

            var fieldDefinitionsColumnRight = (from x in Repository.FieldDefinitions
                                               where x.Column == 1 && x.PartOf == FieldPartOfEnum.OrganizationUnit
                                               select x).ToDictionary(x => x.Id, x => x);

            // GetHbitmap creates an unmanaged GDI handle. FromHbitmap builds the Image from it,
            // after which the handle is released with DeleteObject.
            IntPtr hBitmap = Core.Resources.FieldDefinitionTypImage.GetHbitmap();
            var bitmap = System.Drawing.Image.FromHbitmap(hBitmap);
            DeleteObject(hBitmap);
            // RibbonTab is dereferenced without a null check here.
            IFieldOptionsGroupBox fieldOptions = RibbonTab.FieldOptionsGroupBox;

            // Both columns use the default language's LCID and the current UI culture's LCID, and
            // every field edit calls Controller.RaiseChanged.
            LeftGroups = FieldUIFactory.BuildGroupsForColumn(stackPanelLeftFields, fieldDefinitionsColumnLeft, DefaultLanguage.Culture.LCID, CultureInfo.CurrentUICulture.LCID, () => Controller.RaiseChanged(), FieldUIFactory.Context.ForOrganizations, bitmap, fieldOptions);
            RightGroups = FieldUIFactory.BuildGroupsForColumn(stackPanelRightFields, fieldDefinitionsColumnRight, DefaultLanguage.Culture.LCID, CultureInfo.CurrentUICulture.LCID, () => Controller.RaiseChanged(), FieldUIFactory.Context.ForOrganizations, bitmap, fieldOptions);

            // Raised by name because the private setters of the group lists do not notify on their
            // own.
            RaisePropertyChanged(nameof(LeftGroups));
            RaisePropertyChanged(nameof(RightGroups));
        }
        #endregion Constructors

        #region Properties

        public OrganizationUnitsController OrganizationUnitsController
        {
            get
            {
                // Null when the controller supplied by navigation is not an
                // OrganizationUnitsController.
                return Controller as OrganizationUnitsController;
            }
        }

        public OrganizationUnitContainer OrganizationUnitContainer
        {
            get
            {
                return _organizationUnitContainer;
            }
            set
            {
                // Skips an equal value, so OnPropertyChanged does not rebuild the field groups
                // needlessly.
                if (_organizationUnitContainer == value)
                {
                    return;
                }

                _organizationUnitContainer = value;
                RaisePropertyChanged(() => OrganizationUnitContainer);
            }
        }

        public DelegateCommand SaveCommand
        {
            get;
            set;
        }

        public DelegateCommand CancelCommand
        {
            get;
            set;
        }

        public string Path
        {
            get
            {
                // Combines the stored parent path with the current title, so a title edit changes
                // Path without touching _path.
                return $"{_path}{OrganizationUnitFieldTitle}";
            }

            set
            {
                // Expects only the parent part, because the getter adds the title.
                _path = value;
                RaisePropertyChanged(() => Path);
            }
        }

        public string OrganizationUnitFieldTitle
        {
            get
            {
                // Falls back to an empty string, so Path and Validate never receive null.
                return OrganizationUnitContainer.OrganizationUnit.Title ?? string.Empty;
            }

            set
            {
                // Writes straight into the unit, refreshes both the title and Path bindings,
                // reports the change to the controller and validates again.
                OrganizationUnitContainer.OrganizationUnit.Title = value;
                RaisePropertyChanged(() => OrganizationUnitFieldTitle);
                RaisePropertyChanged(() => Path);
                Controller.RaiseChanged();
                Validate();
            }
        }

        public bool OrganizationUnitFieldTitleEditable
        {
            get
            {
                // The title is editable only on the current date version.
                return OrganizationUnitContainer.IsCurrentDateVersion;
            }
        }

        public string OrganizationUnitFieldTitleToolTip
        {
            get
            {
                if (!OrganizationUnitFieldTitleEditable)
                {
                    // Explains why the title is locked; null means no tooltip is shown.
                    return Core.Resources.ToolTipEditOuTitleOnCurrentVersion;
                }
                return null;
            }
        }

        public string OrganizationUnitCreated
        {
            get
            {
                var created = OrganizationUnitContainer.OrganizationUnit.Created;

                if (!string.IsNullOrEmpty(created))
                {
                    // Ends with " - " so the modified text can follow it; when the created value
                    // is null or empty the result is empty.
                    return string.Format("{0} {1} - ", Core.Resources.TextBlockCreateTitle, created);
                }
                return string.Empty;
            }
        }

        public string OrganizationUnitModified
        {
            get
            {
                var modified = OrganizationUnitContainer.OrganizationUnit.Modified;

                if (!string.IsNullOrEmpty(modified))
                {
                    return string.Format(" {0} {1}", Core.Resources.TextBlockModifiedTitle, modified);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// More than one available date version means there is another one to switch to.
        /// </summary>
        public bool HasOtherVersion => OrganizationUnitContainer.AvailableDateVersions.Count > 1;

        /// <summary>
        /// Single assumes exactly one available version differs from the shown DateVersion. With
        /// versions A and B while A is shown, it returns B; two or more entries that differ from
        /// the shown one make Single throw.
        /// </summary>
        public DateTime? OtherVersionValidFromDate => !HasOtherVersion ? (DateTime?)null : OrganizationUnitContainer.AvailableDateVersions.Single(x => x != OrganizationUnitContainer.DateVersion);

        /// <summary>
        /// On a non-current version the hint names the shown version's date. On the current version
        /// it names the other version's date, which formats as empty when there is none.
        /// </summary>
        public string OtherVersionHintText => !OrganizationUnitContainer.IsCurrentDateVersion
            ? string.Format(Core.Resources.ScheduledChangesHintScheduled, OrganizationUnitContainer.DateVersion.ToShortDateString())
            : string.Format(Core.Resources.ScheduledChangesHintCurrent, OtherVersionValidFromDate?.ToShortDateString());

        public string OtherVersionButtonLabel => !OrganizationUnitContainer.IsCurrentDateVersion ? Core.Resources.ScheduledChangesGoToCurrentButton : Core.Resources.ScheduledChangesGoToScheduledButton;

        public DelegateCommand NavigateToOtherVersionCommand
        {
            get;
            set;
        }

        public List<FieldGroupViewModel> LeftGroups { get; private set; }

        public List<FieldGroupViewModel> RightGroups { get; private set; }

        #endregion Properties

        /// <summary>
        /// Accepts only a NavigationUri that carries the container and controller pair, and throws
        /// ArgumentException for any other URI. Assigning the container first triggers
        /// OnPropertyChanged, and therefore RefreshFieldUI, before Controller is replaced;
        /// InitializeView then runs with the new controller.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!(navigationContext.Uri is NavigationUri<OrganizationView, Tuple<OrganizationUnitContainer, IOrganizationController>> tmpUri))
            {
                throw new ArgumentException();
            }

            OrganizationUnitContainer = tmpUri.Context.Item1;
            Controller = tmpUri.Context.Item2;
            InitializeView();

            // Raised last, so subscribers see the unit fully initialized.
            if (NavigatedTo != null)
            {
                NavigatedTo(this, EventArgs.Empty);
            }
        }

        public event EventHandler NavigatedTo;

        /// <summary>
        /// Always true, so the region reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Never holds navigation back; leaving is confirmed immediately.
            continuationCallback(true);
        }

        #region Methods

        /// <summary>
        /// GDI call that releases the bitmap handle created in RefreshFieldUI.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// An empty or whitespace-only title stores an error message through the indexer and marks
        /// the controller invalid. Any other title clears that error and marks the controller
        /// valid.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrEmpty(OrganizationUnitFieldTitle) || string.IsNullOrWhiteSpace(OrganizationUnitFieldTitle))
            {
                this[nameof(OrganizationUnitFieldTitle)] = string.Format(Core.Resources.ValidationFieldRequired, Core.Resources.TextBlockCustomizableFieldHeader);
                Controller.IsValid = false;
            }
            else
            {
                ClearError(nameof(OrganizationUnitFieldTitle));
                Controller.IsValid = true;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // A new container changes every version-derived property as well as the set of
                // fields.
                case nameof(OrganizationUnitContainer):
                    RaisePropertyChanged(() => HasOtherVersion);
                    RaisePropertyChanged(() => OtherVersionValidFromDate);
                    RaisePropertyChanged(() => OtherVersionHintText);
                    RaisePropertyChanged(() => OtherVersionButtonLabel);
                    RefreshFieldUI();
                    break;
                case nameof(SelectedLanguage):
                    RefreshFieldUI();
                    break;
                default:
                    break;
            }
        }
        #endregion Methods
    }
}
