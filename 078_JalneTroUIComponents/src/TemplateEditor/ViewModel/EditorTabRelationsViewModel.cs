/*
 * Manages the relations of a main template to its subtemplates. InitSubTemplateViewModel loads the
 * published Word subdocuments that can be picked and the stored relations of MainTemplate, split
 * into ordered composition relations (Relations) and additional-content relations
 * (StaticRelations). MainTemplate must be set before InitSubTemplateViewModel runs, and that
 * method must run before the add and remove commands are used, since it creates both collections.
 * Selecting a relation in either list switches SelectedViewModel from the chooser to the
 * subtemplate editor for that relation, and removing the shown relation or running
 * DisplayAvailableSubDocuments switches back. Composition order is kept as Sort values relative to
 * MainRelation, which sits at Sort 0.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    using JalneTro.Core.Repository;
    using JalneTro.Core.JalneTroService;
    using JalneTro.Shared;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.NetStandard.Collections;
    using JalneTro.Shared.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using JalneTro.DocumentEngine.Documents;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;
    using JalneTro.UI.Components.Infrastructure;

    public class EditorTabRelationsViewModel : ChangeViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved once from the service locator in the constructor, and then used by
        /// InitSubTemplateViewModel to read subdocuments, stored relations and published templates.
        /// </summary>
        public readonly IRepositoryProxy repository;
        /// <summary>
        /// The caller must assign this before InitSubTemplateViewModel runs, and its Id becomes the
        /// MainTemplateId of every relation built in this class.
        /// </summary>
        public SimpleTemplateViewModel MainTemplate;
        /// <summary>
        /// Backing fields of the two list selections; because each setter clears the other
        /// selection, at most one of them is non-null.
        /// </summary>
        private TemplateRelationViewModel selectedRelation;
        private TemplateRelationViewModel selectedStaticRelation;
        #endregion

        #region Members

        /// <summary>
        /// InitSubTemplateViewModel replaces this whole collection, ordered by FullName. It is also
        /// where the template shown for a selected subrelation is looked up.
        /// </summary>
        public ObservableCollection<SimpleTemplateViewModel> AvailableSubDocuments { get; set; }
        public ObservableCollection<TemplateRelationViewModel> Relations { get; set; }
        public ObservableCollection<TemplateRelationViewModel> StaticRelations { get; set; }
                     
        public EditorTabRelationsChooserViewModel ChooserViewModel { get; }

        public ICommand DisplayAvailableSubDocuments { get; set; }
        public ICommand AddRelation { get; set; }
        public ICommand RemoveRelation { get; set; }
        public ICommand AddStaticRelation { get; set; }
        public ICommand RemoveStaticRelation { get; set; }
        #endregion

        #region Ctor

        public EditorTabRelationsViewModel()
        {
            Untrack("SelectedViewModel");
            Untrack("SelectedRelation");
            Untrack("SelectedStaticRelation");

            repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();

            AddRelation = new RelayCommand(AddRelationAction, param => true);
            RemoveRelation = new RelayCommand(RemoveRelationAction, param => true);
            // The command is disabled when the parameter is a template whose TemplateId already
            // appears as a SubTemplateId in StaticRelations, and any other parameter, including
            // null, leaves it enabled. StaticRelations is only created by
            // InitSubTemplateViewModel, so this check relies on that having run.
            AddStaticRelation = new RelayCommand(AddStaticRelationAction, param => {
                var template = param as SimpleTemplateViewModel;
                if (template != null && StaticRelations.Any(x => x.SubTemplateId == template.TemplateId))
                    return false;

                return true;
            });
            RemoveStaticRelation = new RelayCommand(RemoveStaticRelatioAction, param => true);

            // Both child view models are built once and reused, and the chooser stays shown until
            // a relation is selected.
            ChooserViewModel = new EditorTabRelationsChooserViewModel(this);
            SubTemplateViewModel = new EditorTabRelationsSubTemplateViewModel(this);
            SelectedViewModel = ChooserViewModel;
        }

        #endregion

        #region Init

        public void InitSubTemplateViewModel()
        {
            // MainRelation stands for the main template itself within the composition order, so
            // its main and sub ids are both MainTemplate.Id.
            MainRelation = new TemplateRelationViewModel(MainTemplate.Name, MainTemplate.Id, MainTemplate.Id, "Composition");            

            // Only published Word subdocuments are offered, and each one is mapped through
            // MetaTemplateDirectory before the list is ordered by FullName.
            var allpublishedSubTemplates = repository.GetSubDocuments(SenderType.Word);
            var availablesubtemplates = new List<SimpleTemplateViewModel>();
            foreach (var item in allpublishedSubTemplates)
            {
                var subTemplateViewModel = SimpleTemplateViewModel.MapFrom(item, MetaTemplateDirectory.Instance);
                availablesubtemplates.Add(subTemplateViewModel);
            }

            availablesubtemplates = availablesubtemplates.OrderBy(x => x.FullName).ToList();
            AvailableSubDocuments = new ObservableCollection<SimpleTemplateViewModel>(availablesubtemplates);

            // Each call creates fresh collections that replace any earlier contents, so the
            // CollectionChanged handler attached below is bound only to the new Relations.
            Relations = TrackCollection(new ItemObservableCollection<TemplateRelationViewModel>());
            StaticRelations = TrackCollection(new ItemObservableCollection<TemplateRelationViewModel>());

            var mainRelations = repository.GetAttachedTemplateRelations(MainTemplate.Id);
            // Stored relations with any other RelationType are not loaded.
            var relationsComposition = mainRelations.Where(x => x.RelationType == "Composition").ToList();
            var relationsAdditionalContent = mainRelations.Where(x => x.RelationType == "AdditionalContent").ToList();

            var tmpComositionRelations = new List<TemplateRelationViewModel>();

            foreach (var storedRelation in relationsComposition)
            {
                // The display name comes from the published version of the target template.
                var relation = new TemplateRelationViewModel((repository.GetTemplate(TemplateIds.Published(storedRelation.TargetTemplateId), JalneTro.Shared.Document.Pipeline.CreationMode.Published) as Template).GetName(), MainTemplate.Id, storedRelation.TargetTemplateId, "Composition");

                relation.IsActive = storedRelation.IsActive;
                relation.Condition = storedRelation.Condition;
                // A non-blank condition switches the insert option to WithCondition; otherwise the
                // option keeps the view model's default.
                if (!string.IsNullOrWhiteSpace(relation.Condition))
                    relation.InsertOption = TemplateRelationViewModelInsertOption.WithCondition;
                relation.ConditionType = storedRelation.ConditionType;
                relation.Sort = storedRelation.Sort;
                relation.RelationType = storedRelation.RelationType;
                tmpComositionRelations.Add(relation);
            }

            DisplayAvailableSubDocuments = new RelayCommand(DisplayAvailableSubDocumentsAction, param => true);

            // Relations is still empty at this point, so the main relation is always appended with
            // Sort 0, which places it among the stored relations. For example, stored Sorts of -2,
            // -1 and 1 give the order -2, -1, main, 1.
            if (Relations.Count(x => x.MainTemplateId == MainTemplate.Id) == 0)
            {
                MainRelation.Sort = 0;
                tmpComositionRelations.Add(MainRelation);
            }

            // The handler below is attached only after this step, so the initial load keeps the
            // stored Sort values unchanged.
            Relations.AddRange(tmpComositionRelations.OrderBy(x => x.Sort));

            // Keep Sort relative to the main relation when a relation is added or removed

            Relations.CollectionChanged += (sender, args) =>
            {
                // Relation, that should have Sort == 0
                var mainRelationIdx = Relations.IndexOf(MainRelation);

                // Every composition relation gets its index minus the main index as its Sort,
                // since both branches of the conditional yield that same difference. For example,
                // the order A, B, main, C gives mainIdx 2 and the Sorts -2, -1, 0, 1.
                MainRelation.Sort = 0;
                foreach (var relation in Relations)
                {
                    if (relation.RelationType == "Composition")
                    {
                        var relationIndex = Relations.IndexOf(relation);
                        relation.Sort = relationIndex > mainRelationIdx ? Math.Abs(relationIndex - mainRelationIdx) : relationIndex - mainRelationIdx;
                    }
                }
            };

            var tmpStaticRelations = new List<TemplateRelationViewModel>();
            foreach (var storedRelation in relationsAdditionalContent)
            {
                // Additional-content relations are built field by field and are never renumbered
                // when the list changes, so their order comes only from the stored Sort.
                var relation = new TemplateRelationViewModel();
                relation.SubTemplateId = storedRelation.TargetTemplateId;
                relation.RelationType = "AdditionalContent";
                relation.Sort = storedRelation.Sort;
                relation.MainTemplateId = MainTemplate.Id;
                relation.IsActive = storedRelation.IsActive;

                var subTemplate = repository.GetTemplate(TemplateIds.Published(storedRelation.TargetTemplateId), JalneTro.Shared.Document.Pipeline.CreationMode.Published) as Template;
                relation.Name = subTemplate.GetName();

                tmpStaticRelations.Add(relation);
            }

            StaticRelations.AddRange(tmpStaticRelations.OrderBy(x => x.Sort).ToList());
        }
        #endregion
        public void UpdateMain(SimpleTemplateViewModel template)
        {
            // Nothing happens until InitSubTemplateViewModel has created MainRelation. After that,
            // the new name is copied to both objects so the main entry in Relations shows it too.
            if (MainTemplate == null || MainRelation == null)
                return;

            MainTemplate.Name = template.Name;
            MainRelation.Name = template.Name;
        }

        #region Composition

        /// <summary>
        /// Selected item in Relations collection
        /// </summary>
        public TemplateRelationViewModel SelectedRelation
        {
            get { return selectedRelation; }
            set
            {
                // Choosing a composition relation opens its details and clears the static
                // selection. That inner set to null does not come back here, because a null value
                // skips this block.
                RaisePropertyChanged(ref selectedRelation, value);
                if (value != null)
                {
                    DisplaySubTemplateAction(value);
                    SelectedStaticRelation = null;
                }
            }
        }

        /// <summary>
        /// Selected item in StaticRelations collection
        /// </summary>
        public TemplateRelationViewModel SelectedStaticRelation
        {
            get { return selectedStaticRelation; }
            set
            {
                // This mirrors SelectedRelation: a non-null choice here clears SelectedRelation.
                RaisePropertyChanged(ref selectedStaticRelation, value);
                if (value != null)
                {
                    DisplaySubTemplateAction(value);
                    SelectedRelation = null;
                }
            }
        }

        private void DisplayAvailableSubDocumentsAction(object param)
        {
            // The panel returns to the chooser, and setting SelectedRelation to null does not
            // reopen the details.
            SelectedViewModel = ChooserViewModel;
            SelectedRelation = null;
        }

        /// <summary>
        /// Created once in the constructor and reused for every relation that is displayed.
        /// </summary>
        public EditorTabRelationsSubTemplateViewModel SubTemplateViewModel;

        /// <summary>
        /// Display props of an existing relation
        /// </summary>
        private void DisplaySubTemplateAction(TemplateRelationViewModel targetRelation)
        {
            if (targetRelation == null)
                return;

            SelectedViewModel = SubTemplateViewModel;

            // Sort 0 marks the main relation, which displays MainTemplate itself. After any
            // renumbering, MainRelation is the only composition relation that holds Sort 0.
            if (targetRelation.Sort == 0 && targetRelation.RelationType == "Composition")
            {
                SubTemplateViewModel.TemplateToDisplay = MainTemplate;
                SubTemplateViewModel.RelationToEdit = targetRelation;
                return;
            }

            // For any other relation, the template is looked up by SubTemplateId among the
            // available subdocuments. If it is not found there, TemplateToDisplay becomes null
            // while RelationToEdit is still set.
            SubTemplateViewModel.TemplateToDisplay = AvailableSubDocuments.FirstOrDefault(x => x.TemplateId == targetRelation.SubTemplateId);
            SubTemplateViewModel.RelationToEdit = targetRelation;
        }

        private void AddRelationAction(object parameter)
        {
            if (parameter == null)
                return;

            var template = parameter as SimpleTemplateViewModel;
            if (template != null)
            {
                // New relations go to the end of the list, so the CollectionChanged handler gives
                // them a positive Sort: with the order A, main, appending X gives index 2 minus 1,
                // which is Sort 1. No duplicate check is made, so the same template can be added
                // twice.
                Relations.Add(new TemplateRelationViewModel(template.Name, MainTemplate.Id, template.TemplateId, "Composition") { IsActive = true });
            }
        }

        /// <summary>
        /// Set by InitSubTemplateViewModel and kept in Relations as the anchor for the Sort
        /// numbering.
        /// </summary>
        public TemplateRelationViewModel MainRelation;

        private void RemoveRelationAction(object param)
        {
            if (param == null)
                return;

            if (param is TemplateRelationViewModel relation)
            {
                // The main relation is refused here, which keeps the Sort anchor in the list;
                // removing any other relation triggers renumbering through CollectionChanged.
                if ((relation != MainRelation) == false)
                    return;

                Relations.Remove(relation);

                // If the removed relation is the one being edited, the panel falls back to the
                // chooser instead of showing a relation that is no longer in the list.
                if (SelectedViewModel is EditorTabRelationsSubTemplateViewModel subTemplate && subTemplate.RelationToEdit != null && ReferenceEquals(subTemplate.RelationToEdit, relation))
                {
                    DisplayAvailableSubDocuments.Execute(null);
                }
            }
        }
        #endregion

        #region AdditionalContent

        private void AddStaticRelationAction(object parameter)
        {
            if (parameter == null)
                return;

            var template = parameter as SimpleTemplateViewModel;
            if (template != null)
            {               
                // A relation is added only when no existing static relation has a SubTemplateId
                // equal to template.Id, and each new entry is active with Sort 0.
                if(!StaticRelations.Where(x => x.SubTemplateId == template.Id).Any())
                    StaticRelations.Add(new TemplateRelationViewModel(template.Name, MainTemplate.Id, template.TemplateId, "AdditionalContent") { IsActive = true, Sort = 0 });
            }
        }

        private void RemoveStaticRelatioAction(object param)
        {
            if (param == null)
                return;

            if (param is TemplateRelationViewModel relation)
            {
                // Unlike composition relations, any static relation can be removed, and the
                // remaining ones keep their Sort values.
                StaticRelations.Remove(relation);

                if (SelectedViewModel is EditorTabRelationsSubTemplateViewModel subTemplate && subTemplate.RelationToEdit != null && ReferenceEquals(subTemplate.RelationToEdit, relation))
                {
                    DisplayAvailableSubDocuments.Execute(null);
                }
            }
        }
        #endregion

        #region SelectedViewModel

        private BaseViewModel selectedViewModel;

        /// <summary>
        /// Holds the child view model on display, which this class sets to either ChooserViewModel
        /// or SubTemplateViewModel.
        /// </summary>
        public BaseViewModel SelectedViewModel
        {
            get { return selectedViewModel; }
            set { RaisePropertyChanged(ref selectedViewModel, value); }
        }
        public DelegateCommand<SimpleTemplateViewModel> OpenRelation { get; set; }

        #endregion
    }
}
