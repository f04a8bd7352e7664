/*
 * Reads, saves and checks the activity of document function records. The out type parameter lets a
 * repository of a derived record type be used as one of IDocumentFunctionData, which is why Save
 * takes the base interface.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.Shared.Repository
{
    public interface IDocumentFunctionRepository<out TDocumentFunctionType> where TDocumentFunctionType : IDocumentFunctionData
    {
        IEnumerable<TDocumentFunctionType> GetDocumentFunctions();

        void Save(IDocumentFunctionData documentFunction);

        bool IsDocumentFunctionActive(Guid documentFunctionId);
    }
}
