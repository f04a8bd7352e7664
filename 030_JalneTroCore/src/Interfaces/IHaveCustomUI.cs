using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.Events;
using JalneTro.Core.Repository;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// A document function module with its own editor for its configuration, offered in the
    /// template editor beside the XML text.
    /// </summary>
    public interface IHaveCustomUI
    {
        /// <summary>
        /// Whether the editor can show this configuration.
        /// </summary>
        bool CanShowEditor(string xml);

        /// <summary>
        /// The editor window for the configuration and its view model.
        /// </summary>
        (Window Window, object ViewModel) GetEditor(string xml, IRepositoryProxy repositoryProxy, IEventAggregator eventAggregator);

        /// <summary>
        /// The configuration the editor's view model holds.
        /// </summary>
        string GetXml(object viewModel);

        /// <summary>
        /// A picture of what the configuration shows in the document.
        /// </summary>
        ImageSource RenderPreview(string xml);
    }
}
