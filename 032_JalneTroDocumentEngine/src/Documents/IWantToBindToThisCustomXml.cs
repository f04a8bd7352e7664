/*
 * Binds a given document part's custom XML into the document bytes and returns the new bytes
 * directly, with no result wrapper.
 */
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Documents
{
    public interface IWantToBindToThisCustomXml
    {
        byte[] BindToBindingMarkup(JalneTro.Shared.Document.JalneTroDocumentPart documentPart, byte[] data);
    }
}
