/*
 * Fuses the Word results of several connect contexts into one document. GetData collects the
 * inputs, and the first input's container becomes the target: its body is cleared and every parsed
 * section is written back into it. An optional PageNumberStart parameter then sets the first page
 * number. After that, ids are updated, the package is saved and flushed, and the merged container
 * is combined with all contexts. The single-context Execute always returns an error.
 */
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;

using System;
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

using SenderType = JalneTro.Shared.Document.SenderType;

namespace JalneTro.DocumentEngine.Connect
{
	public class Merge : IConnectBatchCommand
	{
		public const string PageNumberStartParameterName = "PageNumberStart";

		public string Name => "Merge";
		public IList<SettingValue> Parameters { get; set; }

		public ExecutionResult<ConnectCommandContext> Execute(ConnectCommandContext[] context)
		{
			// -------------------
			// Only merges the wordprocessingdocuments together
			// Assumption: Input sorted by insert position
			// -------------------
			int pageNumberStart = 1;
			// If the key appears more than once, SingleOrDefault throws. A missing value or one
			// that is not an integer keeps the start at 1.
			var pageNumberStartParam = this.Parameters?.SingleOrDefault(x => x.Key == PageNumberStartParameterName);
			if (pageNumberStartParam != null &&
				int.TryParse(pageNumberStartParam.Value, out int parsedPageNumberStart))
			{
				pageNumberStart = parsedPageNumberStart;
			}
			ContentContainer container = null;
			var wordTemplates = this.GetData(context);
			// A single null content stops the merge with an error before the target document is
			// changed.
			if (wordTemplates.Any(x => x.content == null))
				return ExecutionResult<ConnectCommandContext>.Error(nameof(Merge) + ".Execute", "Content is not set on at least one element. Make sure all single Connect entries results in a valid document or template.");

			// With no inputs at all, container stays null and is passed as null to
			// MergeConnectContexts.
			if (wordTemplates.Any())
			{
				// Order matters here: the first input is also the merge target, and its body is
				// emptied only after all sections have been parsed, with their ids made unique
				// across the inputs.
				List<WordTemplateSection> mergeableTemplates = WordTemplateSection.ParseAndEnsureUniqunessOfIdsFrom(wordTemplates).ToList();

				container = wordTemplates.First().content;
				WordProcessingDocContainer wordContentContainer = container.GetCurrentTemplateData<WordProcessingDocContainer>();
				WordprocessingDocument wordDocument = wordContentContainer.Document;

				Document document = wordDocument.MainDocumentPart.Document;
				document.Body.RemoveAllChildren();

				//Merge #######################
				foreach (var mergeableTemplate in mergeableTemplates)
				{
					// The fourth argument is true only for the final list element, found by
					// reference comparison.
					TemplateHelper.WriteTemplateContent(wordDocument, mergeableTemplate, false, ReferenceEquals(mergeableTemplates.Last(), mergeableTemplate), false);
				}

				//Correct PageNumberStart and other section properties
				if (pageNumberStart != 1)
				{
					// Only the first SectionProperties in the body gets the start value. For
					// example, PageNumberStart=5 numbers that section's pages from 5. If the body
					// has no SectionProperties, a new one is added as its last child.
					var sectionProperties = document.Body.Descendants<SectionProperties>().ToList().FirstOrDefault();
					if (sectionProperties == null)
					{
						sectionProperties = new SectionProperties();
						document.Body.InsertAfter(sectionProperties, document.Body.ChildElements.Last());
					}

					// An existing PageNumberType has its Start overwritten; otherwise a new
					// element that carries only Start is appended.
					PageNumberType element = sectionProperties.Elements<PageNumberType>().FirstOrDefault();
					if (element != null)
						element.Start = pageNumberStart;
					else
						sectionProperties.Append(new List<OpenXmlElement> { new PageNumberType() { Start = pageNumberStart } });
				}

				WordProcessing.UpdateIds(wordDocument, 1u);

				wordDocument.MainDocumentPart.Document.Save();
				//Syncfusion only reflects the changes to the OpenXmlWordDocument after calling Save,
				//reflection the changes to the stream requires a call to Flush aswell
				wordDocument.Package.Flush();

				// Writes the modified document back, so the first input's container now holds the
				// merged result.
				container.SetCurrentTemplateData(wordContentContainer);
			}

			return ExecutionResult<ConnectCommandContext>.OK(ConnectCommander.MergeConnectContexts(container, context));
		}

		public ExecutionResult Execute(ConnectCommandContext context)
		{
			return ExecutionResult.Error(nameof(Merge), $"The merge connect command can only be used to fuse together multiple results.");
		}

		/// <summary>
		/// Builds the ordered input list. Word documents from non-empty InputFile parameters come
		/// first, each with Guid.Empty as its id. After them comes each context's data in the given
		/// order, with its template id or Guid.Empty when none is set. InputFile values that do not
		/// parse as Word data, or that parse with no data, are skipped without notice.
		/// </summary>
		private List<(Guid templateId, ContentContainer content)> GetData(IEnumerable<ConnectCommandContext> source)
		{
			List<(Guid templateId, ContentContainer content)> result = new List<(Guid templateId, ContentContainer content)>();
			if (Parameters != null)
			{
				// ---------
				// Realistically only one of this should be passed. But to be safe loop through all passed settingvalues.
				// ---------
				Parameters.Where(x => x.Key == "InputFile" && !string.IsNullOrEmpty(x.Value)).
						   ToList().ForEach(x =>
						   {
							   DocumentParser documentParser = new DocumentParser();
							   DocumentParser.Result parsedDocument = documentParser.Parse(x.Value);
							   if (parsedDocument.SenderType == SenderType.Word && parsedDocument.DocumentData != null)
							   {
								   result.Add((Guid.Empty, new ContentContainer(parsedDocument.DocumentData, "Word Template")));
							   }
						   });
			}
			// -------------------
			// Read all templates as ordered by the connect command context.
			// -------------------
			foreach (ConnectCommandContext connectData in source)
			{
				result.Add((connectData.TemplateId.TemplateId ?? Guid.Empty, connectData.Data));
			}
			return result;
		}
	}
}
