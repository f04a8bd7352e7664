using Microsoft.Practices.Prism.Events;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Wpf;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Resources;
using System.Collections.Generic;
using FontAwesome.WPF;
using MorseCode.ITask;
using JalneTro.Core;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.UI.Components.TemplateEditor.Events;
using Microsoft.Win32;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// Editor window state: holds one view model per tab and exposes the window commands, which are
    /// assigned from outside after construction and may still be null when change reactions fire.
    /// </summary>
    public class EditorWindowViewModel : ChangeViewModel
    {
        private List<TemplatePermission> permissions;
        private int selectedTabIndex;

        /// <summary>
        /// Diese Property überwacht ob der Benutzer das Recht besitzt das Template zu bearbeite/ändern
        /// </summary>
        private bool _isEditOrChangePermitted = true;

        /// <summary>
        /// Diese Property überwacht ob das Template alle Testfälle konfiguriert hat
        /// </summary>
        private bool _testCasesConfigured = true;


        #region Constructor

        public EditorWindowViewModel()
        {
            // Tabs wrapped in Track feed the Changed and IsValid state; Dependencies and
            // Versioning are not tracked, so edits there never enable Save or Cancel.
            Template = Track(new EditorTabPropertiesViewModel());
            DocumentFunctionConfiguration = Track(new EditorTabDocFuncsViewModel());
            // The document functions tab reads template properties through this link, so it must
            // be set before that tab is used.
            DocumentFunctionConfiguration.PropertiesViewModel = Template;
            Dependencies = new EditorTabDependenciesViewModel();
            Versioning = new EditorTabVersioningViewModel();
            Relations = Track(new EditorTabRelationsViewModel());
            DocumentStaleOptions = Track(new EditorTabDocumentStaleOptionsViewModel());

            // Tab switches and permission updates are pure view state and must not mark the
            // template as changed.
            Untrack("SelectedTabIndex");
            Untrack("IsEditOrChangePermitted");

            Untrack("Saving"); //Needs to be outside the react statements below as we do not want to enable buttons etc. when we set this property.

            //React on property Changed
            React("Changed", () => CancelCommand?.RaiseCanExecuteChanged());
            // Commands are null-conditional because they are assigned after the constructor runs,
            // so early Changed notifications would otherwise throw.
            React("Changed", () => SaveCommand?.RaiseCanExecuteChanged());
            //React on property IsValid
            React("IsValid", () => SaveCommand?.RaiseCanExecuteChanged());

            //Needs to be here otherwise the command is null in EditorTabDocFuncsViewModel
            QuickJumpToDocumentFunction = new DelegateCommand<DocumentFunctionViewModel>(
                                                (arg) =>
                                                {
                                                    // Index 1 has to match the position of the document
                                                    // functions tab in the window; reordering tabs
                                                    // breaks the jump.
                                                    SelectedTabIndex = 1;
                                                    DocumentFunctionConfiguration.ManageDocumentFunction.Execute(arg);
                                                },
                                                (model) => true
                                            );

        }

        #endregion Constructor

        #region Properties

        public EditorTabPropertiesViewModel Template { get; }
        public EditorTabDocFuncsViewModel DocumentFunctionConfiguration { get; }
        public EditorTabRelationsViewModel Relations { get; }
        public EditorTabDocumentStaleOptionsViewModel DocumentStaleOptions { get; }
        public EditorTabDependenciesViewModel Dependencies { get; }
        public EditorTabVersioningViewModel Versioning { get; }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set { RaisePropertyChanged(ref selectedTabIndex, value, "SelectedTabIndex"); }
        }

        public DelegateCommand<DocumentFunctionViewModel> QuickJumpToDocumentFunction { get; set; }

        public List<TemplatePermission> Permissions
        {
            get { return permissions; }
            set { RaisePropertyChanged(ref permissions, value, "Permissions"); }
        }

        public DelegateCommand<object> CancelCommand { get; set; }

        public DelegateCommand<object> SaveCommand { get; set; }

        public DelegateCommand<object> CloseCommand { get; set; }

        public DelegateCommand<object> OpenMainWindowCommand { get; set; }

        public DelegateCommand<object> AuthorizationCommand { get; set; }

        public DelegateCommand<EditorTabDependenciesViewModel.Dependency> EditTemplateCommand { get; set; }

        public DelegateCommand<EditorTabDependenciesViewModel.Dependency> TestCommand { get; set; }

        public DelegateCommand<object> CreateTestCaseCommand { get; set; }

        public DelegateCommand<object> ExecuteTestCaseCommand { get; set; }

        public DelegateCommand<object> Import3rdPartyCommand { get; set; }

        public DelegateCommand<object> LoadPreviewImageCommand { get; set; }

        public DelegateCommand<object> CreateBranchCommand { get; set; }

        public DelegateCommand<object> PublishCommand { get; set; }

        public DelegateCommand<object> DraftCommand { get; set; }

        public SubscriptionToken TemplateUpdateSubscriptionToken { get; set; }

        public DelegateCommand<object> ExportRawCommand { get; set; }

        public DelegateCommand<object> ExportPreviewCommand { get; set; }

        public SubscriptionToken OpenDialogSubscriptionToken { get; internal set; }

        public SubscriptionToken TagUpdateSubscriptionToken { get; set; }

        /// <summary>
        /// Diese Property überwacht ob der Benutzer das Recht besitzt das Template zu bearbeite/ändern
        /// </summary>
        public bool IsEditOrChangePermitted
        {
            get => _isEditOrChangePermitted;
            set => RaisePropertyChanged(ref _isEditOrChangePermitted, value, nameof(IsEditOrChangePermitted));
        }

        /// <summary>
        /// Diese Property überwacht ob das Template alle Testfälle konfiguriert hat
        /// </summary>
        public bool TestCasesConfigured
        {
            get => _testCasesConfigured;
            set => RaisePropertyChanged(ref _testCasesConfigured, value, nameof(TestCasesConfigured));
        }

        /// <summary>
        /// Plain auto property without change notification, so bindings do not see updates;
        /// together with the Untrack above, setting it never marks the template as changed.
        /// </summary>
        public bool Saving { get; set; }

        /// <summary>
        /// Set once the template was saved or its changes were dropped.
        /// </summary>
        public bool Saved { get; set; }

        /// <summary>
        /// The edited version is one no other version was branched from.
        /// </summary>
        public bool CurrentVersion => Versioning.SelectedBranch?.Item.CurrentVersion == true;

        /// <summary>
        /// Mock documents can be created from templates of this kind.
        /// </summary>
        public bool IsTestPermitted => Template.MetaTemplate?.CanBeTested == true;

        public bool IsBackgroundChangeQuestionVisible { get; internal set; }
        #endregion Properties
    }
}
