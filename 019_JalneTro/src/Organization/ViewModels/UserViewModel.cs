/*
 * View model for editing one user. Navigation supplies a user container and a controller; it then
 * validates the title, copies the login name and lays out the user's custom fields in two columns
 * for the selected language. Save and cancel go to the profile group box's buttons while the
 * administration group box is visible, and to the user group box's buttons otherwise. An approval
 * header and an approval flag reflect whether the user's data is approved; CanSetUserApproved is
 * true only under the profile-administration controller. Field groups are rebuilt only when
 * SelectedLanguage changes.
 */
using JalneTro.Core.Classes;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.Controller;
using JalneTro.Organization.ViewModels.Fields;
using JalneTro.Organization.Views;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace JalneTro.Organization.ViewModels
{
    [Export]
    public class UserViewModel : OrganizationBaseViewModel, IConfirmNavigationRequest, INavigationAware
    {
        #region Fields

        /// <summary>
        /// Backing field for LoginName, which InitializeView fills from the user.
        /// </summary>
        private string _loginName;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public UserViewModel(RepositoryProxy repository) : base(repository)
        {
            // Picks the ribbon group by whether the administration group box is visible: the
            // profile save button when it is, the user save button otherwise. In either case the
            // command runs only if it exists and can execute.
            SaveCommand = new DelegateCommand(() =>
            {
                if (RibbonTab != null)
                {
                    if (RibbonTab.AdministrationGroupBox != null && RibbonTab.AdministrationGroupBox.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (RibbonTab.ProfileGroupBox?.SaveButton?.Command != null && RibbonTab.ProfileGroupBox.SaveButton.Command.CanExecute())
                        {
                            RibbonTab.ProfileGroupBox.SaveButton.Command.Execute();
                        }
                    }
                    else
                    {
                        if (RibbonTab.UserGroupBox?.SaveButton?.Command != null && RibbonTab.UserGroupBox.SaveButton.Command.CanExecute())
                        {
                            RibbonTab.UserGroupBox.SaveButton.Command.Execute();
                        }
                    }
                }
            });
            // Same routing as save, applied to the cancel buttons.
            CancelCommand = new DelegateCommand(() =>
            {
                if (RibbonTab != null)
                {
                    if (RibbonTab.AdministrationGroupBox != null && RibbonTab.AdministrationGroupBox.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (RibbonTab.ProfileGroupBox?.CancelButton?.Command != null && RibbonTab.ProfileGroupBox.CancelButton.Command.CanExecute())
                        {
                            RibbonTab.ProfileGroupBox.CancelButton.Command.Execute();
                        }
                    }
                    else
                    {
                        if (RibbonTab.UserGroupBox?.CancelButton?.Command != null && RibbonTab.UserGroupBox.CancelButton.Command.CanExecute())
                        {
                            RibbonTab.UserGroupBox.CancelButton.Command.Execute();
                        }
                    }
                }
            });
            // Only language changes react here. UserContainer raises no notification, so assigning
            // a new container alone does not rebuild the fields.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Validate runs first and writes Controller.IsValid, so OnNavigatedTo must already have
        /// set the controller.
        /// </summary>
        protected void InitializeView()
        {
            InitializeLanguages();
            Validate();

            // Empty when the container or its user is missing.
            LoginName = UserContainer != null && UserContainer.User != null ? UserContainer.User.LoginName : string.Empty;

            RaisePropertyChanged(() => UserFieldTitle);
            RaisePropertyChanged(() => HeaderVisible);
            RaisePropertyChanged(() => CanSetUserApproved);
            RaisePropertyChanged(() => ApproveUserData);
            RaisePropertyChanged(() => UserCreated);
            RaisePropertyChanged(() => UserModified);
        }

        /// <summary>
        /// Works like the organization version, but keeps only the field definitions that belong to
        /// users. It returns early until both the container and a language are set.
        /// </summary>
        private void RefreshFieldUI()
        {
            if (UserContainer == null || SelectedLanguage == null)
            {
                return;
            }

            // Column 0 fills the left side and column 1 the right, limited to fields in the
            // selected language.
            var stackPanelLeftFields = UserContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 0).ToList();
            var stackPanelRightFields = UserContainer.Fields.Where(x => x.Field.LCID == SelectedLanguage.Culture.LCID && x.Field.Column == 1).ToList();

            // ToDictionary keys the definitions by Id and throws if two definitions share an Id.
            var fieldDefinitionsColumnLeft = (from x in Repository.FieldDefinitions
                                              where x.Column == 0 && x.PartOf == FieldPartOfEnum.User
                                              select x).ToDictionary(x => x.Id, x => x);

            var fieldDefinitionsColumnRight = (from x in Repository.FieldDefinitions
                                               where x.Column == 1 && x.PartOf == FieldPartOfEnum.User
                                               select x).ToDictionary(x => x.Id, x => x);

            // The unmanaged handle from GetHbitmap is released with DeleteObject once FromHbitmap
            // has built the Image.
            var hBitmap = Core.Resources.FieldDefinitionTypImage.GetHbitmap();
            var bitmap = System.Drawing.Image.FromHbitmap(hBitmap);
            DeleteObject(hBitmap);
            // RibbonTab is dereferenced without a null check here.
            IFieldOptionsGroupBox fieldOptions = RibbonTab.FieldOptionsGroupBox;

            // Every field edit reports the change through Controller.RaiseChanged.
            LeftGroups = FieldUIFactory.BuildGroupsForColumn(stackPanelLeftFields, fieldDefinitionsColumnLeft, DefaultLanguage.Culture.LCID, CultureInfo.CurrentUICulture.LCID, () => Controller.RaiseChanged(), FieldUIFactory.Context.ForUsers, bitmap, fieldOptions);
            RightGroups = FieldUIFactory.BuildGroupsForColumn(stackPanelRightFields, fieldDefinitionsColumnRight, DefaultLanguage.Culture.LCID, CultureInfo.CurrentUICulture.LCID, () => Controller.RaiseChanged(), FieldUIFactory.Context.ForUsers, bitmap, fieldOptions);

            // Raised by name because the private setters do not notify.
            RaisePropertyChanged(nameof(LeftGroups));
            RaisePropertyChanged(nameof(RightGroups));
        }
        #endregion Constructors

        #region Properties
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

        public List<FieldGroupViewModel> LeftGroups { get; private set; }

        public List<FieldGroupViewModel> RightGroups { get; private set; }

        /// <summary>
        /// Plain auto-property: assigning it notifies no binding, so InitializeView raises the
        /// dependent properties explicitly.
        /// </summary>
        public UserContainer UserContainer { get; set; }

        public string LoginName
        {
            get
            {
                return _loginName;
            }

            set
            {
                _loginName = value;
                RaisePropertyChanged(() => LoginName);
            }
        }

        public bool HeaderVisible
        {
            get
            {
                // Visible only outside profile administration, and only for an existing user whose
                // data is not yet approved.
                return !(Controller is UserProfileAdministrationController) && UserContainer != null && UserContainer.User != null && !UserContainer.User.IsUserApproved;
            }
        }

        public string HeaderText
        {
            get
            {
                return Core.Resources.HeaderTextCheckUserData;
            }
        }

        public bool ApproveUserData
        {
            get
            {
                // The inverse of IsUserApproved: true means the user's data still awaits approval.
                return UserContainer != null && UserContainer.User != null && !UserContainer.User.IsUserApproved;
            }
            set
            {
                // Writes only when the flag would actually change. Setting true on an approved
                // user (IsUserApproved true) flips it to false and reports a change; setting true
                // on an unapproved user does nothing.
                if (UserContainer != null && UserContainer.User != null && UserContainer.User.IsUserApproved == value)
                {
                    UserContainer.User.IsUserApproved = !value;
                    Controller.RaiseChanged();
                }
            }
        }

        public bool CanSetUserApproved
        {
            get
            {
                // True only when the current controller is a UserProfileAdministrationController.
                if (Controller is UserProfileAdministrationController)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Marks the user approved, hides the header and reports the change. Nothing happens when
        /// the container or its user is missing.
        /// </summary>
        public void CloseHeaderBar(bool save = false)
        {
            if (UserContainer == null || UserContainer.User == null)
            {
                return;
            }

            UserContainer.User.IsUserApproved = true;
            RaisePropertyChanged(() => HeaderVisible);
            Controller.RaiseChanged();

            // Saving casts Controller to UserController, so save = true needs that controller
            // type; any other type throws InvalidCastException.
            if (save)
            {
                ((UserController)Controller).Save();
            }
        }

        public string UserFieldTitle
        {
            get
            {
                // Falls back to an empty string, so Validate never receives null.
                return (UserContainer != null && UserContainer.User != null && UserContainer.User.Title != null) ? UserContainer.User.Title : string.Empty;
            }
            set
            {
                // Ignores the edit when there is no user to write it to.
                if (UserContainer == null || UserContainer.User == null)
                {
                    return;
                }
                UserContainer.User.Title = value;
                RaisePropertyChanged(() => UserFieldTitle);
                Controller.RaiseChanged();
                Validate();
            }
        }

        public string UserCreated
        {
            get
            {
                // Without a user the value is empty, and so is the result.
                var created = (UserContainer != null && UserContainer.User != null) ? UserContainer.User.Created : "";

                if (!string.IsNullOrEmpty(created))
                {
                    // Ends with " - " so the modified text can follow it.
                    return string.Format("{0} {1} - ", Core.Resources.TextBlockCreateTitle, created);
                }
                return string.Empty;
            }
        }

        public string UserModified
        {
            get
            {
                var modified = (UserContainer != null && UserContainer.User != null) ? UserContainer.User.Modified : "";

                if (!string.IsNullOrEmpty(modified))
                {
                    return string.Format(" {0} {1}", Core.Resources.TextBlockModifiedTitle, modified);
                }
                return string.Empty;
            }
        }

        #endregion Properties

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Never holds navigation back; leaving is confirmed immediately.
            continuationCallback(true);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so the region reuses this instance for every navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Accepts only a NavigationUri that carries the user container and controller pair,
            // and throws ArgumentException for any other URI.
            if (!(navigationContext.Uri is NavigationUri<UserView, Tuple<UserContainer, IOrganizationController>> tmpUri))
            {
                throw new ArgumentException();
            }

            // Setting UserContainer notifies nothing, so InitializeView raises the dependent
            // properties. The field groups are built only when SelectedLanguage changes.
            UserContainer = tmpUri.Context.Item1;
            Controller = tmpUri.Context.Item2;
            InitializeView();

            // Raised last, so subscribers see the user fully initialized.
            if (Init != null)
            {
                Init(this, EventArgs.Empty);
            }
        }

        public event EventHandler Init;

        #region Methodes

        /// <summary>
        /// GDI call that releases the bitmap handle created in RefreshFieldUI.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// An empty or whitespace-only title stores an error through the indexer and marks the
        /// controller invalid. Any other title clears the error and marks the controller valid.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrEmpty(UserFieldTitle) || string.IsNullOrWhiteSpace(UserFieldTitle))
            {
                this[nameof(UserFieldTitle)] = string.Format(Core.Resources.ValidationFieldRequired, Core.Resources.TextBlockCustomizableFieldHeader);
                Controller.IsValid = false;
            }
            else
            {
                ClearError(nameof(UserFieldTitle));
                Controller.IsValid = true;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a language change rebuilds the fields; every other property is ignored.
            switch (args.PropertyName)
            {
                case nameof(SelectedLanguage):
                    RefreshFieldUI();
                    break;
                default:
                    break;
            }
        }
        #endregion Methodes
    }
}
