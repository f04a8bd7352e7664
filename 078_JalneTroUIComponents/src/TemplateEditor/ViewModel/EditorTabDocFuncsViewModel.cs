/*
 * Manages the document functions of a template: the full list, a filtered list for the chooser's
 * search, the ordered list of assigned (active) functions, and the current selection among the
 * chooser, an active function or a global configuration. DocumentFunctions is the source.
 * ActiveDocumentFunctions is rebuilt from it, ordered by Sort, whenever the collection changes or
 * an item's IsAssignedToTemplate flips. The add and remove commands only toggle that flag and
 * refresh can-execute states, and the item-change handler performs the rebuild. The class also
 * supplies autocompletion entries for placeholder prefixes from the module register.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ICSharpCode.AvalonEdit.CodeCompletion;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Controls.XmlEditor;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class EditorTabDocFuncsViewModel : ChangeViewModel, IAutoCompletionHandler
    {
        private readonly IDocumentFunctionModuleRegister moduleRegister;
        private BaseViewModel selectedTab;
        private ObservableCollection<DocumentFunctionViewModel> activeDocumentFunctions;

        private ObservableCollection<GlobalProviderViewer.GlobalProviderConfigurationViewModel> _globalConfigurations;

        public EditorTabDocFuncsViewModel()
        {
            // Resolved through the service locator while the object is being built, so the
            // register must be available before construction.
            moduleRegister = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();

            Untrack(nameof(SelectedViewModel));
            Untrack(nameof(SelectedActiveViewModel));
            Untrack(nameof(SelectedGlobalConfig));

            // The chooser gets this instance, so its Filter setter calls back into
            // ReboundAllOrFilteredDocumentFunctions.
            ChooserViewModel = this.Track(new EditorTabDocFuncsChooserViewModel(this));

            // At this point the chooser is selected and the active list is still null; the chooser
            // is not a DocumentFunctionViewModel, so SelectedActiveViewModel returns null without
            // reading that list.
            SelectedViewModel = ChooserViewModel;

            DocumentFunctions = this.TrackCollection(new ItemObservableCollection<DocumentFunctionViewModel>());
            // Stays empty until the chooser's Filter is first set.
            FilteredOrAllDocumentFunctions = new ItemObservableCollection<DocumentFunctionViewModel>();
            ActiveDocumentFunctions = this.TrackCollection(new ObservableCollection<DocumentFunctionViewModel>());
            GlobalConfigurations = new ObservableCollection<GlobalProviderViewer.GlobalProviderConfigurationViewModel>();

            // DocumentFunctions was created just above and is empty, so this adds nothing; the
            // active list is filled later by the handlers below.
            ActiveDocumentFunctions.AddRange(DocumentFunctions.Where(x => x.IsAssignedToTemplate).ToList());

            // After an add, renumbers Sort on the matching DocumentFunctions entries by list
            // position, for example active [A, B, C] gives Sort 0, 1, 2. Single needs exactly one
            // DocumentFunctions entry per active Id.
            ActiveDocumentFunctions.CollectionChanged += (sender, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    int i = 0;
                    foreach (DocumentFunctionViewModel activeDf in ActiveDocumentFunctions)
                    {
                        DocumentFunctions.Single(x => x.Id == activeDf.Id).Sort = i;
                        i++;
                    }
                }
            };

            // Any structural change to the full list rebuilds the active list.
            DocumentFunctions.CollectionChanged += (sender, args) => InvalidateActiveDocumentFunctions();
            // Only changes to IsAssignedToTemplate rebuild the active list and refresh the item's
            // preview; changes to other properties are ignored here.
            DocumentFunctions.ItemPropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DocumentFunctionViewModel.IsAssignedToTemplate))
                {
                    InvalidateActiveDocumentFunctions();
                    ((DocumentFunctionViewModel)sender).RefreshPreviewImage();
                }
            };

            // Returns to the chooser and clears the search, which refills
            // FilteredOrAllDocumentFunctions with every function.
            SwitchToManagement = new DelegateCommand(() =>
            {
                SelectedViewModel = ChooserViewModel;
                ChooserViewModel.Filter = string.Empty;
            });

            // Clearing the flag fires ItemPropertyChanged, which rebuilds the active list. If the
            // removed function was selected, the selection falls back to the chooser. Only
            // assigned functions can be removed.
            RemoveDocumentFunction = new DelegateCommand<DocumentFunctionViewModel>(arg =>
            {
                arg.IsAssignedToTemplate = false;
                ManageDocumentFunction.RaiseCanExecuteChanged();
                RemoveDocumentFunction.RaiseCanExecuteChanged();
                AddDocumentFunction.RaiseCanExecuteChanged();

                if (SelectedViewModel == arg)
                {
                    SwitchToManagement.Execute();
                }
            }, model => model.IsAssignedToTemplate);

            // Sort is the count of assigned functions taken before the flag is set, so the new one
            // is placed last. Example: three assigned with Sort 0, 1, 2 gives the new one Sort 3,
            // and the rebuild triggered by setting the flag orders it after them.
            AddDocumentFunction = new DelegateCommand<DocumentFunctionViewModel>(arg =>
            {
                int newSort = DocumentFunctions.Count(x => x.IsAssignedToTemplate);
                arg.Sort = newSort;
                arg.IsAssignedToTemplate = true;
                ManageDocumentFunction.RaiseCanExecuteChanged();
                RemoveDocumentFunction.RaiseCanExecuteChanged();
                AddDocumentFunction.RaiseCanExecuteChanged();
            }, model => !model.IsAssignedToTemplate);

            // Selecting an assigned function shows its own view model in place of the chooser.
            ManageDocumentFunction = new DelegateCommand<DocumentFunctionViewModel>(arg =>
            {
                SelectedViewModel = arg;
            }, model => model.IsAssignedToTemplate);

            // A single action for a list item: open it if it is already assigned, otherwise assign
            // it.
            PrimaryActionForDocumentFunction = new DelegateCommand<DocumentFunctionViewModel>(arg =>
            {
                if (arg.IsAssignedToTemplate)
                {
                    ManageDocumentFunction.Execute(arg);
                }
                else
                {
                    AddDocumentFunction.Execute(arg);
                }
            }, model => true);
        }

        /// <summary>
        /// The selection is saved and then assigned again after the refill so that
        /// SelectedActiveViewModel and SelectedGlobalConfig are re-raised and re-check membership;
        /// if the selected function is no longer active, SelectedActiveViewModel now returns null.
        /// </summary>
        private void InvalidateActiveDocumentFunctions()
        {
            var currentDocFunc = SelectedViewModel;
            ActiveDocumentFunctions.Clear();
            ActiveDocumentFunctions.AddRange(DocumentFunctions.Where(x => x.IsAssignedToTemplate).OrderBy(x => x.Sort).ToList());
            SelectedViewModel = currentDocFunc;
        }

        /// <summary>
        /// Null, empty or whitespace text lists everything. Other text is matched
        /// case-insensitively as a substring of Name, Description or DisplayName, for example "sig"
        /// matches a Name of "Signature".
        /// </summary>
        public void ReboundAllOrFilteredDocumentFunctions(string filter)
        {
            FilteredOrAllDocumentFunctions.Clear();

            if (string.IsNullOrWhiteSpace(filter))
            {
                FilteredOrAllDocumentFunctions.AddRange(DocumentFunctions.ToList());
                return;
            }

            DocumentFunctions.ForEach(docFunc =>
            {
                if (
                    docFunc.Name.ToLowerInvariant().Contains(filter.ToLowerInvariant())
                    || docFunc.Description.ToLowerInvariant().Contains(filter.ToLowerInvariant())
                    || docFunc.DisplayName.ToLowerInvariant().Contains(filter.ToLowerInvariant()))
                    FilteredOrAllDocumentFunctions.Add(docFunc);
            });
        }

        public DelegateCommand SwitchToManagement { get; }

        public DelegateCommand<DocumentFunctionViewModel> RemoveDocumentFunction { get; set; }

        public DelegateCommand<DocumentFunctionViewModel> AddDocumentFunction { get; set; }

        public DelegateCommand<DocumentFunctionViewModel> ManageDocumentFunction { get; set; }

        public DelegateCommand<DocumentFunctionViewModel> PrimaryActionForDocumentFunction { get; set; }

        /// <summary>
        /// Returns null for empty input or an unknown ending. Input ending in "{[" offers
        /// configuration provider keywords, and input ending in "{D[" or "{U[" offers translation
        /// provider keywords. A null keyword list yields an empty list rather than null.
        /// </summary>
        public IEnumerable<ICompletionData> GetCompletionDataFor(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            if (input.EndsWith("{["))
            {
                List<ICompletionData> result = new List<ICompletionData>();
                if (moduleRegister.ConfigurationProviderKeywords != null)
                {
                    moduleRegister.ConfigurationProviderKeywords.ForEach(x => { result.Add(new PlaceholderCompletionData(x)); });
                }

                return result;
            }
            else if (input.EndsWith("{D[") || input.EndsWith("{U["))
            {
                List<ICompletionData> result = new List<ICompletionData>();
                if (moduleRegister.TranslationProviderKeywords != null)
                {
                    moduleRegister.TranslationProviderKeywords.ForEach(x => { result.Add(new PlaceholderCompletionData(x)); });
                }

                return result;
            }

            return null;
        }

        public Guid TemplateInternalId { get; set; }

        public EditorTabDocFuncsChooserViewModel ChooserViewModel { get; }

        public EditorTabPropertiesViewModel PropertiesViewModel { get; set; }

        public ItemObservableCollection<DocumentFunctionViewModel> DocumentFunctions { get; }

        public ItemObservableCollection<DocumentFunctionViewModel> FilteredOrAllDocumentFunctions { get; }

        public ObservableCollection<DocumentFunctionViewModel> ActiveDocumentFunctions
        {
            get
            {
                return activeDocumentFunctions;
            }
            set
            {
                RaisePropertyChanged(ref activeDocumentFunctions, value);
            }
        }

        public ObservableCollection<GlobalProviderViewer.GlobalProviderConfigurationViewModel> GlobalConfigurations
        {
            get
            {
                return _globalConfigurations;
            }
            set
            {
                RaisePropertyChanged(ref _globalConfigurations, value);
            }
        }

        /// <summary>
        /// Both selection views below are derived from this value, so each assignment re-raises
        /// them.
        /// </summary>
        public BaseViewModel SelectedViewModel
        {
            get
            {
                return selectedTab;
            }
            set
            {
                RaisePropertyChanged(ref selectedTab, value);
                RaisePropertyChanged(nameof(SelectedActiveViewModel));
                RaisePropertyChanged(nameof(SelectedGlobalConfig));
            }
        }

        /// <summary>
        /// Yields the selection only if it is a document function currently in the active list;
        /// setting it writes straight through to SelectedViewModel.
        /// </summary>
        public DocumentFunctionViewModel SelectedActiveViewModel
        {
            get
            {
                if (SelectedViewModel is DocumentFunctionViewModel documentFunctionViewModel && activeDocumentFunctions.Contains(documentFunctionViewModel))
                {
                    return documentFunctionViewModel;
                }

                return null;
            }
            set => SelectedViewModel = value;
        }

        /// <summary>
        /// Yields the selection only if it is a global configuration present in
        /// GlobalConfigurations; otherwise null.
        /// </summary>
        public GlobalProviderViewer.GlobalProviderConfigurationViewModel SelectedGlobalConfig
        {
            get
            {
                if (
                    SelectedViewModel is GlobalProviderViewer.GlobalProviderConfigurationViewModel globalConfigurationViewModel
                    && GlobalConfigurations.Contains(globalConfigurationViewModel))
                {
                    return globalConfigurationViewModel;
                }

                return null;
            }
            set => SelectedViewModel = value;
        }
    }
}
