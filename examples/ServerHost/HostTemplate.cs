using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;

namespace JalneTro.Examples.ServerHost
{
    /// <summary>
    /// The one template of the host's in-memory repository: a Word template made of the .docx and the
    /// module configuration, published, in the languages the configuration names.
    /// </summary>
    public class HostTemplate : ITemplate
    {
        /// <summary>
        /// The configuration reads &lt;Template Id="..." Languages="1031 ..."&gt; with one
        /// &lt;Function Id="..."&gt; per attached document function, holding that module's
        /// configuration as its element; the functions run in the order given.
        /// </summary>
        public static HostTemplate Create(byte[] content, XElement configuration)
        {
            var id = Guid.Parse((string)configuration.Attribute("Id"));
            return new HostTemplate
            {
                Id = id,
                TemplateId = id,
                Content = content,
                SupportedLanguages = ((string)configuration.Attribute("Languages")).Split(' ').Select(int.Parse).ToArray(),
                TemplateDocumentFunctions = configuration.Elements("Function").Select((f, i) => new HostAttachedFunction
                {
                    Id = Guid.NewGuid(),
                    DocumentFunctionId = Guid.Parse((string)f.Attribute("Id")),
                    Configuration = f.Elements().SingleOrDefault()?.ToString(),
                    Sort = i,
                }).ToArray(),
            };
        }

        public byte[] Content { get; private set; }

        public Guid MetaTemplateId => WordTemplate.ID;

        public string Configuration => null;

        public Guid BaseTemplateId => Guid.Empty;

        public Guid TemplateId { get; private set; }

        public Guid Id { get; private set; }

        public DateTime? DocumentStaleDate => null;

        public string DocumentStaleInformation => null;

        public IEnumerable<IAttachedDocumentFunction> TemplateDocumentFunctions { get; private set; }

        public IEnumerable<ITemplateRelation> TemplateRelations => new ITemplateRelation[0];

        public IEnumerable<int> SupportedLanguages { get; private set; }

        public bool IsPublished => true;

        public bool IsDraft => false;
    }

    public class HostAttachedFunction : IAttachedDocumentFunction
    {
        public Guid Id { get; internal set; }

        public Guid DocumentFunctionId { get; internal set; }

        public string Configuration { get; internal set; }

        public int Sort { get; internal set; }

        public bool? IsActive => true;
    }

    /// <summary>
    /// The repositories the chain's legacy steps look up: only the settings (the default document
    /// language); the host keeps no snippets, profiles or global configurations.
    /// </summary>
    public class HostRepository : IDataRepositoryRegistration, ISettingsRepository
    {
        public static readonly HostRepository Instance = new HostRepository();

        public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => null;

        public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => null;

        public IProfileRepository<IProfile> ProfileRepository => null;

        public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => null;

        public ISettingsRepository SettingsRepository => this;

        public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => null;

        public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => null;

        public bool AreRepositoriesAvailable => false;

        public int DefaultDocumentLcid => 1031;
    }
}
