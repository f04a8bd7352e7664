using System;
using System.Collections.Generic;
using JalneTro.DocumentEngine.Documents;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// Name and kind (meta template) of a new template in a template group.
    /// </summary>
    public class CreatorWindowViewModel : BaseViewModel
    {
        private string name;
        private IMetaTemplate selectedMetaTemplate;

        public CreatorWindowViewModel()
        {
            Validate(name, NameError, nameof(Name));
        }

        public List<IMetaTemplate> AvailableMetaTemplates { get; set; }

        public IMetaTemplate SelectedMetaTemplate
        {
            get => selectedMetaTemplate;
            set => RaisePropertyChanged(ref selectedMetaTemplate, value, nameof(SelectedMetaTemplate), v => v == null ? Resource.NewTemplateViewModel_DataError_Type : null);
        }

        public string Name
        {
            get => name;
            set => RaisePropertyChanged(ref name, value, nameof(Name), NameError);
        }

        public Guid TemplateGroupId { get; set; }

        public string TemplateGroup { get; set; }

        private static string NameError(string value) => string.IsNullOrWhiteSpace(value) ? Resource.NewTemplateViewModel_DataError_Name : null;
    }
}
