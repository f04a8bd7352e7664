/*
 * Binds custom XML already inside the document bytes and reports failure through a result.
 */
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Documents
{
    public interface IWantToBindExistingCustomXml
    {
        ExecutionResult<byte[]> BindToBindingMarkup(byte[] data);
    }
}
