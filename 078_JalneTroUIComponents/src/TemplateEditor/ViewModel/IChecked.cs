/*
 * Anything that exposes a checked state which can be read and set.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
	public interface IChecked
	{
		bool IsChecked { get; set; }
	}
}
