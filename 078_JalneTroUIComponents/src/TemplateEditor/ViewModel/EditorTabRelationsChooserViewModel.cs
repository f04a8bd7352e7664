using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// The list of the sub documents that can be related, shown while no relation is selected.
    /// </summary>
    public class EditorTabRelationsChooserViewModel : ChangeViewModel
    {
        public EditorTabRelationsChooserViewModel(EditorTabRelationsViewModel relations)
        {
            Relations = relations;
        }

        public EditorTabRelationsViewModel Relations { get; }
    }
}
