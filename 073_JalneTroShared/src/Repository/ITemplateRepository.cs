/*
 * Read access to templates, their relations, their blobs and the meta-template policy. A template
 * is looked up by a TemplateIds value together with a CreationMode.
 */
namespace JalneTro.Shared.Repository
{
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Enum;
    using System;
    using System.Collections.Generic;
    using Document.Pipeline;

    public interface ITemplateRepository<out TTemplateTypeOut, out TTemplateRelationType>
        where TTemplateTypeOut : ITemplate
        where TTemplateRelationType : ITemplateRelation
    {
        /// <summary>
        /// TemplateExists takes the same TemplateIds and CreationMode pair, so callers can check
        /// for a template before fetching it.
        /// </summary>
        TTemplateTypeOut GetTemplate(TemplateIds templateId, CreationMode mode);

        /// <summary>
        /// Takes a plain Guid rather than TemplateIds, together with the kind of blob wanted.
        /// </summary>
        Byte[] GetTemplateData(Guid internalTemplateId, BlobTypeEnum blobType);

        String GetMetaTemplatePolicy();

        IEnumerable<TTemplateTypeOut> GetAllAvailableTemplates();

        IEnumerable<TTemplateRelationType> GetAllRelations();

        Boolean TemplateExists(TemplateIds templateId, CreationMode mode);
    }
}
