/*
 * Common abstract base for the element view models shown in a forms dialog.
 */
namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    public abstract class BaseElementViewModel : UI.Components.Infrastructure.BaseViewModel
    {
    }
}
