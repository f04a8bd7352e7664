/*
 * Document function arguments for server runs, adding a read-only data source id.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
    public interface IServerFunctionArgs : IDocumentFunctionArgs, ICxmlPartStorage
    {
        Guid DatasourceId { get;  }
    }
}
