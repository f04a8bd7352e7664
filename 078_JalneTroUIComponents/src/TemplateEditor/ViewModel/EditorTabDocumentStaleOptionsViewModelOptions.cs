/*
 * Two-valued setting, Disabled or Enabled, for the stale-document options of an editor tab.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public enum EditorTabDocumentStaleOptionsViewModelOptions
    {
		Disabled,
        Enabled
    }
}
