/*
 * Read-only view of a template: its ids, a configuration string, staleness details, and a
 * publication state split into published and draft flags. It also lists the attached document
 * functions, the relations to other templates and the supported language ids.
 */
namespace JalneTro.Shared.Repository {
    
    using System;
    using System.Collections.Generic;
    using JalneTro.Shared.DocumentFunction;

    public interface ITemplate {
        Guid MetaTemplateId { get; }

        String Configuration { get; }

        Guid BaseTemplateId { get; }

        Guid TemplateId { get; }

        Guid Id { get; }

        DateTime? DocumentStaleDate { get;}

        string DocumentStaleInformation { get;}

        IEnumerable<IAttachedDocumentFunction> TemplateDocumentFunctions { get; }

        IEnumerable<ITemplateRelation> TemplateRelations { get; }

        /// <summary>
        /// Language ids given as integers, in the same form as the LCID values elsewhere.
        /// </summary>
        IEnumerable<int> SupportedLanguages { get; }

        Boolean IsPublished { get; }

        Boolean IsDraft { get; }
    }
}
