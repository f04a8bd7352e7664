using System;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// A relation of the main template to a sub template: a composition with its place (Sort) and
    /// optional condition, or additional content.
    /// </summary>
    public class TemplateRelationViewModel : ChangeViewModel
    {
        private string name;
        private int sort;
        private bool isActive;
        private string condition;
        private string conditionType;
        private string relationType;
        private TemplateRelationViewModelInsertOption insertOption;

        public TemplateRelationViewModel()
        {
        }

        public TemplateRelationViewModel(string name, Guid mainTemplateId, Guid subTemplateId, string relationType)
        {
            Name = name;
            MainTemplateId = mainTemplateId;
            SubTemplateId = subTemplateId;
            RelationType = relationType;
        }

        public string Name
        {
            get => name;
            set => RaisePropertyChanged(ref name, value);
        }

        public Guid MainTemplateId { get; set; }

        public Guid SubTemplateId { get; set; }

        /// <summary>
        /// "Composition" or "AdditionalContent".
        /// </summary>
        public string RelationType
        {
            get => relationType;
            set => RaisePropertyChanged(ref relationType, value);
        }

        public int Sort
        {
            get => sort;
            set => RaisePropertyChanged(ref sort, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => RaisePropertyChanged(ref isActive, value);
        }

        public TemplateRelationViewModelInsertOption InsertOption
        {
            get => insertOption;
            set => RaisePropertyChanged(ref insertOption, value);
        }

        /// <summary>
        /// A JavaScript condition; the sub template is inserted only where it holds.
        /// </summary>
        public string Condition
        {
            get => condition;
            set => RaisePropertyChanged(ref condition, value);
        }

        public string ConditionType
        {
            get => conditionType;
            set => RaisePropertyChanged(ref conditionType, value);
        }
    }
}
