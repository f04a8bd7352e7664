using System.Threading.Tasks;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using IMetaTemplate = JalneTro.DocumentEngine.Documents.IMetaTemplate;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// Opens created documents in their Office application. The client registers the implementation.
    /// </summary>
    public interface IDocumentHandler
    {
        /// <summary>
        /// Opens a file that already lies on disk.
        /// </summary>
        void Open(string filePath, bool forceWindowOnTop);

        /// <summary>
        /// Opens a document that exists only as data, created from the given template.
        /// </summary>
        ExecutionResult Open(TemplateIds templateId, bool isTemplate, SenderType sender, IMetaTemplate metaTemplate,
            IMetaTemplateConfiguration metaTemplateConfiguration, string documentName, byte[] documentData, bool isDesignMode,
            string documentContentType, bool forceSave, bool forceWindowOnTop, string documentExtension,
            JalneTroDocumentPart jalneTroDocumentPart);

        /// <summary>
        /// Opens the mock (sample) document of the template with the given id.
        /// </summary>
        Task OpenMock(string templateId);
    }
}
