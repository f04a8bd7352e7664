/*
 * Two button layouts for a generic message: the standard message box or a chooser.
 */
namespace JalneTro.UI.Components.Shared.MessageBox
{
	public enum GenericMessageButtonLayout
	{
		MessageBox,
		Chooser
	}
}
