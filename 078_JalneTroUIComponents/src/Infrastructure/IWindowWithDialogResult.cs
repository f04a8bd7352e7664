/*
 * Lets a dialog result be read and set through an interface instead of a concrete window.
 */
namespace JalneTro.UI.Components.Infrastructure
{
    public interface IWindowWithDialogResult
    {
        bool? DialogResult { get; set; }
    }
}
