/*
 * Drives the form editor. It turns a FormsConfiguration into element view models (top-level
 * elements and groups holding children), keeps field ids unique across that tree, and builds
 * configurations back from it for saving or for a preview dialog. It also serves as the
 * drag-and-drop source and target, passing work to the library's default handlers except that a
 * group is never dropped onto a group. Selection is shared with GroupViewModel: selecting at top
 * level or inside one group resets the index held elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using JalneTro.Core.Repository;
using JalneTro.CoreDocumentFunctions.Forms.View;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.UI.Components.Infrastructure;
using BaseElement = JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.BaseElement;
using Group = JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Group;
using ExecutionResult = JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult<
    JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.FormsConfiguration>;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
    public class EditorMainViewModel : ChangeViewModel, IDropTarget, IDragSource
    {
        /// <summary>
        /// These stock handlers do the actual moving once the custom group check has passed.
        /// </summary>
        private readonly DefaultDropHandler _defaultDropHandler = new DefaultDropHandler();
        private readonly DefaultDragHandler _defaultDragHandler = new DefaultDragHandler();

        private int _selectedIndex;
        private bool _isDragging;
        private LanguageInfo _selectedPreviewUiLanguage;
        private LanguageInfo _selectedPreviewDocLanguage;
        /// <summary>
        /// This is the group that holds, or last held, a selected child; it is set back to -1 when
        /// the selection moves elsewhere.
        /// </summary>
        private GroupViewModel _lastOrCurrentGroupWithSelection;

        public EditorMainViewModel(FormsConfiguration configuration, IRepositoryProxy repositoryProxy, IEventAggregator eventAggregator, Dispatcher uiDispatcher)
        {
            this.UiDispatcher = uiDispatcher;
            // The translation service is created first because element view models read it from
            // this instance in their constructors, which is why CreateViewModelElements runs last.
            this.TranslationCompletionService = new TranslationCompletionService(repositoryProxy, eventAggregator);
            this.Elements = this.TrackCollection(new ItemObservableCollection<BaseElementViewModel>());
            this.AddElement = new UiCommand<Type>(this.AddElement_Execute);
            this.ShowPreview = new UiCommand<(Window owner, LanguageInfo initialLanguage)>(this.ShowPreview_Execute, this.ShowPreview_CanExecute);
            this.Save = new UiCommand<Window>(this.Save_Execute, this.Save_CanExecute);
            // Preview and Save are enabled only while the editor is valid, so both re-query
            // CanExecute on every IsValid change.
            this.React(nameof(this.IsValid), () =>
            {
                this.ShowPreview.RaiseCanExecuteChanged();
                this.Save.RaiseCanExecuteChanged();
            });
            // The preview document language is set only when a current one exists, because its
            // setter flags the value as selected.
            if (this.TranslationCompletionService.CurrentDocLang != null)
                this.SelectedPreviewDocLanguage = this.TranslationCompletionService.CurrentDocLang;
            this.CreateViewModelElements(configuration);
        }

        private void Save_Execute(Window obj) {
            obj.DialogResult = true;
            obj.Close();
        }
        internal string GetFreeId(string idPrefix)
        {
            // The suffix counts up from 1 to the first unused value across all fields, nested ones
            // included. With prefix Date and ids Date1 and Date3 taken, the result is Date2.
            var ids = this.GatherAllFieldIds();
            var counter = 1;
            while (ids.Contains(string.Format("{0}{1}", idPrefix, counter))) counter++;
            return string.Format("{0}{1}", idPrefix, counter);
        }

        internal void ValidateIds()
        {
            // Each field is rechecked against the full recursive field list, so a duplicate inside
            // a group also counts against a top-level field.
            var fields = this.Elements.SelectManyRecursive(b => (b as GroupViewModel)?.Children).OfType<BaseFieldViewModel>();
            foreach (var field in fields)
            {
                field.RecheckIdValidation(fields);
            }
        }

        /// <summary>
        /// The list includes the field itself, so one match is allowed. Two fields named Text1 give
        /// a count of 2, and both are reported as not unique.
        /// </summary>
        internal bool IsIdUnique(string id, IEnumerable<BaseFieldViewModel> fields)
            => fields.Count(f => f.Id == id) <= 1;

        private ISet<string> GatherAllFieldIds()
        {
            // Only fields carry ids; groups are walked into but are not collected themselves.
            return this.Elements.SelectManyRecursive(b => (b as GroupViewModel)?.Children).OfType<BaseFieldViewModel>().Select(f => f.Id).ToHashSet();
        }

        private void ShowPreview_Execute((Window owner, LanguageInfo initialLanguage) obj)
        {
            var (owner, initialLang) = obj;
            // The preview resolves translations for the chosen UI and document languages. It then
            // passes the result through the wizard page factory and shows it modally, centred on
            // the owner.
            this.SelectedPreviewUiLanguage = initialLang;
            var formsViewModel =
                FormsViewModel.CreateFromConfig(JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.FormsWizardPageFactory.FromConfig(this.CreateConfiguration(this.SelectedPreviewUiLanguage, this.SelectedPreviewDocLanguage)));
            new FormsDialog
            {
                DataContext = formsViewModel,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();
        }

        private void AddElement_Execute(Type type) {
            // Only element view model types are accepted; any other type throws
            // ArgumentOutOfRangeException.
            if (!typeof(BaseElementViewModel).IsAssignableFrom(type))
                throw new ArgumentOutOfRangeException(nameof(type));

            // The type needs a public constructor that takes this editor, such as the
            // single-argument constructors of DateViewModel and GroupViewModel. The new element is
            // appended at top level and selected.
            var elem = (BaseElementViewModel)Activator.CreateInstance(type, this);
            this.Elements.Add(elem);
            this.SelectedIndex = this.Elements.Count - 1;
        }
        /// <summary>
        /// The configuration to store: translations stay keys.
        /// </summary>
        public FormsConfiguration CreateConfiguration() => this.CreateConfiguration(null, null);

        /// <summary>
        /// Null languages keep translation keys, as the parameterless overload does.
        /// </summary>
        public FormsConfiguration CreateConfiguration(LanguageInfo uiLang, LanguageInfo docLang)
        {
            return new FormsConfiguration
            {
                ElementsAndGroups = new ElementsAndGroups
                {
                    Children = this.Elements.Select(s => s.ToConfig(uiLang, docLang)).ToArray()
                }
            };
        }

        private void CreateViewModelElements(FormsConfiguration value) {
            // The collection's events are suspended while it is cleared and refilled. A null
            // configuration, or one without elements, leaves the list empty.
            this.Elements.SuspendEvents = true;
            this.Elements.Clear();
            foreach (var element in value?.ElementsAndGroups?.Children ?? Array.Empty<BaseElementOrGroup>()) {
                this.Elements.Add(ViewModelFactory.GetViewModelFromElement(element, this));
            }
            this.Elements.SuspendEvents = false;
        }

        internal void Delete(BaseElementViewModel elementToRemove, Window owner) {
            // The top level is searched first, then the children of each top-level group, stopping
            // at the first group that held the element; deeper levels are not searched.
            if (!this.Elements.Remove(elementToRemove)) {
                foreach (var col in this.Elements.OfType<GroupViewModel>()) {
                    if (col.Children.Remove(elementToRemove)) {
                        break;
                    }
                }
            }
        }

        public void DragOver(IDropInfo dropInfo) {
            // A group dragged over an item whose data context is a group is refused; every other
            // case goes to the default handler.
            var source = dropInfo.Data is GroupViewModel;
            var target = (dropInfo.VisualTarget as FrameworkElement)?.DataContext is GroupViewModel;
            if (source && target) {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }
            this._defaultDropHandler.DragOver(dropInfo);
        }

        public void Drop(IDropInfo dropInfo) {
            var source = dropInfo.Data is GroupViewModel;
            var target = (dropInfo.VisualTarget as FrameworkElement)?.DataContext is GroupViewModel;
            // The same group-onto-group check is repeated here, so the drop itself is refused too.
            if (source && target) {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }

            this._defaultDropHandler.Drop(dropInfo);
        }

        public bool TryGetContent(string xml, out object content) {
            // On successful deserialization, the configuration replaces all current elements and
            // this editor is returned as the content. Otherwise the elements stay unchanged and
            // false is returned.
            var res = XmlHelper.Deserialize<JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.FormsConfiguration>(xml);
            if (res.GetResultType() == ExecutionResultType.OK) {
                this.CreateViewModelElements(res.Value);
                content = this;
                return true;
            }
            content = null;
            return false;
        }

        public void StartDrag(IDragInfo dragInfo) {
            // IsDragging is true from drag start until DragDropOperationFinished resets it.
            this.IsDragging = true;
            this._defaultDragHandler.StartDrag(dragInfo);
        }

        public bool CanStartDrag(IDragInfo dragInfo) => this._defaultDragHandler.CanStartDrag(dragInfo);

        public void Dropped(IDropInfo dropInfo) => this._defaultDragHandler.Dropped(dropInfo);

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) {
            this.IsDragging = false;
            this._defaultDragHandler.DragDropOperationFinished(operationResult, dragInfo);
        }

        public void DragCancelled() => this._defaultDragHandler.DragCancelled();

        public bool TryCatchOccurredException(Exception exception) => this._defaultDragHandler.TryCatchOccurredException(exception);
        public int SelectedIndex {
            // Selecting a top-level item clears the last group's selection, records the item as
            // the current group if it is one (otherwise null) and refreshes its Id binding.
            // Setting -1, as groups do, changes nothing else.
            get => this._selectedIndex; set { var hasChanged = this.RaisePropertyChanged(ref this._selectedIndex, value); if (hasChanged && value >= 0) {
                    if(this._lastOrCurrentGroupWithSelection != null)
                        this._lastOrCurrentGroupWithSelection.SelectedIndex = -1;
                    this.LastOrCurrentGroupWithSelection = this.Elements[this._selectedIndex] as GroupViewModel;
                    this.Elements[value].Refresh(nameof(BaseFieldViewModel.Id));
                }
            }
        }

        public GroupViewModel LastOrCurrentGroupWithSelection {
            get => this._lastOrCurrentGroupWithSelection;
            set {
                // The previous group loses its selection only when another group, or null, takes
                // its place.
                if (this._lastOrCurrentGroupWithSelection != null && this._lastOrCurrentGroupWithSelection != value) { 
                this._lastOrCurrentGroupWithSelection.SelectedIndex = -1;
                }
                this.RaisePropertyChanged(ref this._lastOrCurrentGroupWithSelection, value);
            }
        }

        public ItemObservableCollection<BaseElementViewModel> Elements { get; }
        public UiCommand<Type> AddElement { get; }
        public UiCommand<(Window owner, LanguageInfo initialLanguage)> ShowPreview { get; }
        public UiCommand<Window> Save { get; }
        public TranslationCompletionService TranslationCompletionService { get; }

        public LanguageInfo SelectedPreviewUiLanguage {
            get => this._selectedPreviewUiLanguage;
            set
            {
                // The old language is unflagged before the new one is flagged, so only one
                // language is marked at a time; the value must not be null.
                if (this._selectedPreviewUiLanguage != null)
                    this._selectedPreviewUiLanguage.IsSelected = false;

                value.IsSelected = true;
                this.RaisePropertyChanged(ref this._selectedPreviewUiLanguage, value);
            }
        }

        public LanguageInfo SelectedPreviewDocLanguage {
            get => this._selectedPreviewDocLanguage;
            set
            {
                // This uses the same single-selection flagging as the UI language.
                if (this._selectedPreviewDocLanguage != null)
                    this._selectedPreviewDocLanguage.IsSelected = false;

                value.IsSelected = true;
                this.RaisePropertyChanged(ref this._selectedPreviewDocLanguage, value);
            }
        }

        public bool IsDragging {
            get => this._isDragging;
            private set => this.RaisePropertyChanged(ref this._isDragging, value);
        }

        public Dispatcher UiDispatcher { get; }

        private bool ShowPreview_CanExecute((Window owner, LanguageInfo initialLanguage) obj) => this.IsValid;

        private bool Save_CanExecute(Window obj) => this.IsValid;
    }
}
