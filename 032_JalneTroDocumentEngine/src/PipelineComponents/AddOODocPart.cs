/*
 * Adds a JalneTroDocumentPart to the current template's custom XML store. If
 * PreExistingDocumentPart is null, it builds a new part from the IDocumentFunctionArgs and
 * OOTemplateTree services in the context; otherwise it inserts the given part unchanged. In both
 * cases the store is then written back as the current template data, so later steps can read the
 * part from it. If no store is present, nothing changes and the step still returns OK.
 */
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    public class AddOODocPart : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            // take the DOCX part as container for our part
            var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>(throwOnConversionError: true);

            // A null store skips all work; a store that cannot be converted makes
            // GetCurrentTemplateData throw instead, because throwOnConversionError is true.
            if (customXmlStore != null)
            {
                var documentFunctionArgs = context.GetService<IDocumentFunctionArgs>();

                // Set this property before Execute to insert a persisted part; leaving it null
                // makes the step create a fresh one.
                if (PreExistingDocumentPart == null)
                {
                    // create a new document part
                    var part = new JalneTroDocumentPart();

                    part.Id = Guid.NewGuid();

                    // The "DesignData" command selects EditTemplate; any other command list gives
                    // NewDocument, the only mode in which LegacyExcelBinderStep binds.
                    part.BindingMode = documentFunctionArgs.Commands.Contains("DesignData")
                    ? JalneTroDocumentModeEnum.EditTemplate
                    : JalneTroDocumentModeEnum.NewDocument;


                    part.Name = documentFunctionArgs.FileName;

                    part.LCID = documentFunctionArgs.DocumentLanguageId;
                    part.MetaTemplateId = documentFunctionArgs.MetaTemplateId;
                    // Without a profile the part gets Guid.Empty rather than failing.
                    part.ProfileId = documentFunctionArgs.Profile?.ProfileId ?? Guid.Empty;

                    part.ColorMode = DocumentColorMode.Color;

                    // Both template ids are read from the tree's root, so an OOTemplateTree
                    // service must be registered in the context before this step runs.
                    part.TemplateTree = context.GetService<OOTemplateTree>();
                    part.InternalTemplateId = part.TemplateTree.Root.internalTId;
                    part.TemplateId = part.TemplateTree.Root.tId;

                    part.Created = DateTime.UtcNow;
                    part.CreateContent();

                    customXmlStore.UpdateOrCreateCustomXmlPart<JalneTroDocumentPart>(part);
                }
                else // use existing PesistedDocumentpart that only needs to be spliced into the doc
                {
                    var part = PreExistingDocumentPart;
                    customXmlStore.UpdateOrCreateCustomXmlPart<JalneTroDocumentPart>(part);
                }

                // Writing the store back is what lets later readers, such as the JavaScript
                // condition evaluator, find the part.
                content.SetCurrentTemplateData(customXmlStore, null);
            }

            return ExecutionResult.OK();

        }

        public JalneTroDocumentPart PreExistingDocumentPart { get; set; }

        public override string ShortReadableIdentifier => this.ToString();
    }
}
