/*
 * Fetches IDocumentFunctionArgs and IDataRepositoryRegistration from the context. It passes them,
 * with the content and a fresh OK result, to SnippetsHelper.ReplaceBookmarks, then returns that
 * same result object.
 */
using System.Runtime.Remoting;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// Replaces the bookmarks of legacy content with the relevant snippets
    /// </summary>
    public class LegacyReplaceBookmarksStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            ExecutionResult execution = ExecutionResult.OK();
            var documentFunctionArgs = context.GetService<JalneTro.Shared.DocumentFunction.IDocumentFunctionArgs>();

            // The helper receives the result object itself, so whatever it adds to it becomes this
            // step's outcome.
            SnippetsHelper.ReplaceBookmarks(content, documentFunctionArgs, context.GetService<JalneTro.Shared.Repository.IDataRepositoryRegistration>(), execution);

            return execution;
        }
        
        public override string ShortReadableIdentifier => this.ToString();
    }
}
