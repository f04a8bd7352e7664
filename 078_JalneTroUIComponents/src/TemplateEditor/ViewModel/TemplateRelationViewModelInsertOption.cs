/*
 * Whether a template relation is inserted always or only under a condition.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
	public enum TemplateRelationViewModelInsertOption
    {
        Always,
        WithCondition
    }
}
