using System;

using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.Connect
{
    /// <summary>
    /// Current context in the jalnetro connect command chain. Transports call and create results of each command.
    /// </summary>
    public class ConnectCommandContext : KeyValueStore
    {
        public ContentContainer Data { get; set; }

        public string DocumentExtension { get; set; }

        public bool BindingIsDone { get; set; }

        public string FullPath { get; set; }

        public string DocumentLocation { get; set; }

        public bool ForceWindowOnTop { get; set; }

        public int DocumentLanguage { get; set; }

        public string DocumentName { get; set; }

        public SenderType Sender { get; set; }

        public bool IsTemplate { get; set; }

        public string ConnectInputFilePath { get; set; }

        public TemplateIds TemplateId { get; set; }

        public bool ForceSave { get; set; }

        public bool IsDesignMode { get; set; }

        public Guid MetaTemplate { get; set; }

        public IMetaTemplateConfiguration MetaTemplateConfiguration { get; set; }

        public bool CreateConnectorResult { get; set; }

        public bool CreateConnectorResultOnError { get; set; }

        public ExecutionResult DocumentCreationResult { get; set; }

        public ExecutionResult ConnectCommandResult { get; set; }

        public bool TreatWarningsAsErrors { get; set; }

        /// <summary>
        /// Grabs a combined result from DocumentCreationResult and ConnectCommandResult. It would be nice to have an
        /// overall result from the connect command chain and the pipeline.
        /// </summary>
        public ExecutionResultType OverallResult
        {
            // Both results must be set before reading this, otherwise it throws; with
            // TreatWarningsAsErrors, warnings in either result count as errors in the combined
            // type.
            get { return DocumentCreationResult.GetResultType(TreatWarningsAsErrors).Combine(ConnectCommandResult.GetResultType(TreatWarningsAsErrors)); }
        }

        /// <summary>
        /// Index of the batch entry this context run for. Used to handle errors correctly.
        /// </summary>
        public int? EntryIndex { get; set; }
    }
}
