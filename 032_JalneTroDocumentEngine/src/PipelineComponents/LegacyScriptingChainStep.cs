/*
 * Runs the scripts of several document-function modules against the template's custom XML document
 * part in one pass, then stores the part back into the current template data. Execute loads the
 * custom XML store and the part, runs every module with its own configuration, and merges each
 * module's result under the module's name. CreateForChain builds the step from the chain's
 * DocumentFunctionStep entries.
 */
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
namespace JalneTro.DocumentEngine.PipelineComponents
{
    public class LegacyScriptingChainStep : CreationChainStep
    {
        public LegacyScriptingChainStep(IEnumerable<Tuple<IDocumentFunctionModule, string>> documentFunctions)
        {
            DocumentFunctions = documentFunctions;
        }

        public IEnumerable<Tuple<IDocumentFunctionModule, string>> DocumentFunctions { get; }

        public override Shared.NetStandard.Infrastructure.ExecutionResult Execute(CreationContext context,
            ContentContainer content)
        {
            var result = Shared.NetStandard.Infrastructure.ExecutionResult.OK();
            var argument = context.GetService<IDocumentFunctionArgs>();

            var currentTemplateContent = content.GetCurrentTemplateData<ICustomXmlStore>(true);
            var doc = currentTemplateContent.GetCustomXmlPart<JalneTroDocumentPart>();

            // Sections are created once before any module runs and content once after all of them,
            // so every module works on the same document part.
            doc.CreateSections();
            foreach (var docFuncEntry in DocumentFunctions)
            {
                // Only the first command of the arguments is handed to the scripts; with no
                // commands they get null. Item2 is the configuration belonging to that module.
                var res =
                    docFuncEntry.Item1.ExecuteScripts(doc, argument.Commands.Any() ? argument.Commands.First() : null,
                        docFuncEntry.Item2);
                result.Merge(res, docFuncEntry.Item1.Name);
            }
            doc.CreateContent();
            currentTemplateContent.UpdateOrCreateCustomXmlPart(doc);
            // save it so we have the correct content - but dont switch as we are done
            content.SetCurrentTemplateData(currentTemplateContent, null);

            return result;
        }

        public static LegacyScriptingChainStep CreateForChain(CreationChain chain)
        {
            // Steps whose DocumentFunction is not an IDocumentFunctionModule are skipped; the
            // remaining modules keep the order of chain.Steps.
            return new LegacyScriptingChainStep(chain.Steps.OfType<DocumentFunctionStep>().Where(dfs=>dfs.DocumentFunction is IDocumentFunctionModule).Select(dfs=>new Tuple<IDocumentFunctionModule, string>(dfs.DocumentFunction as IDocumentFunctionModule, dfs.Configuration)));
        }

        public override string ShortReadableIdentifier => ToString();
    }
}
