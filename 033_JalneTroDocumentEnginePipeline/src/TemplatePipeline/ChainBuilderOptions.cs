namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    /// <summary>
    /// Allows to configure various options for the process that creates the CreationChain.
    /// </summary>
    public class ChainBuilderOptions
    {
        /// <summary>
        /// Configures whether DocumentFunction are supposed to be added to the chain.
        /// </summary>
        /// <remarks>
        /// This property defaults to true.
        /// </remarks>
        public bool AddDocumentFunctions { get; set; } = true;

        /// <summary>
        /// Configures whether we continue CreationChain generation, if there are missing documentFunctions found in the template.
        /// </summary>
        /// <remarks>
        /// This property defaults to false.
        /// </remarks>
        public bool IgnoreMissingDocumentFunctions { get; set; }

        /// <summary>
        /// Allows to configure whether sub-documents should be attached.
        /// </summary>
        /// <remarks>
        /// This property defaults to true.
        /// </remarks>
        public bool AttachSubdocuments { get; set; } = true;

        /// <summary>
        /// Provides the default options used for building chains.
        /// </summary>
        public static ChainBuilderOptions Default => new ChainBuilderOptions();
    }
}
