/*
 * Builds a connect wizard description for a template. The template's pipeline tree and creation
 * chain are created without processing any data. Each document function step that is a module able
 * to supply wizard UI contributes its pages. Pages are tagged with the id of the module that
 * produced them, and errors it reports or throws are collected per step and added to the wizard.
 * ConvertToConnectFunctions turns answered pages into a string of Function elements keyed by that
 * same id.
 */
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using Profile = JalneTro.Shared.DocumentFunction.Profile;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalneTro.DocumentEngine.Connect.Wizard
{
	public static class ConnectWizardFactory
	{
		public static JalneTro.Shared.Connect.Wizard.ConnectWizard CreateWizard(this JalneTroPipelineHelper pipeline, TemplateIds templateId, CreationMode mode, Profile profile, int docLcid, int uiLcid, JalneTro.Security.Cryptography.KeyContainer keyContainer, ConnectWizardTargetPlatform platform, PipelineVersion pipelineVersion)
		{
			var result = new Shared.Connect.Wizard.ConnectWizard(templateId, mode, profile.ProfileId, profile.OrganizationId, docLcid, uiLcid, platform);

			var tree = pipeline.CreateTreeFromTemplate(templateId, mode, pipelineVersion);
			result.MetaTemplateId = tree.Root.MetaTemplateId;
			//Only create steps - do no actual processing
			CreationChain chain = pipeline.CreateChain(tree, profile, docLcid, uiLcid,
				initialData: null, pipelineVersion: pipelineVersion);

			List<ConnectWizardError> errorCollector = new List<ConnectWizardError>();
			// Steps are visited in chain order, so pages appear in the order of their document
			// functions in the chain.
			foreach (var directDocumentFunction in chain.Steps.OfType<DocumentFunctionStep>())
			{
				// The collector is shared across steps, so it is cleared first to keep one
				// function's errors out of the next.
				errorCollector.Clear();
				var df = directDocumentFunction.DocumentFunction;
				string dfId = df.Id;
				try
				{
					if (df is IDocumentFunctionModule module &&
						module.TryGetWizardUI(directDocumentFunction.Configuration, profile, uiLcid, platform, keyContainer, errorCollector, out var generatedPages))
					{
						//Mark the pages with the id of the DF that created them
						foreach (var pageToAdd in generatedPages)
						{
							pageToAdd.DocumentFunction = ((IFunctionModule)module).Id.ToString();
							result.Pages.Add(pageToAdd);
						}
						// Errors get the function id only when TryGetWizardUI returned true;
						// errors collected on a false return are still added at the end of the
						// step, without that id.
						errorCollector.ForEach(x => { x.DocumentFunction = dfId; });
					}
				}
				catch (Exception ex)
				{
					//Error in custom code - still causes the wizard to not work.
					errorCollector.Add(ConnectWizardError.Error(dfId, "TryGetWizardUI_Exception", "The document function with id " + dfId + " caused an exception: " + ex.Message, ConnectWizardError.GetExceptionInfo(ex)));
				}
				result.Errors.AddRange(errorCollector);

			}
			return result;
		}

		/// <summary>
		/// Page ids and data are put in as they are, with no escaping. For example, page "abc" with
		/// data "&lt;x/&gt;" gives &lt;Function id="abc"&gt;&lt;x/&gt;&lt;/Function&gt;.
		/// </summary>
		public static string ConvertToConnectFunctions(this List<(JalneTro.Shared.Connect.Wizard.ConnectWizardPage page, string result)> result)
		{
			var connectFunctions = new StringBuilder();
			foreach(var (page, data) in result)
			{
                string df = "<Function id=\"" + page.DocumentFunction + "\">" + data + "</Function>";

                connectFunctions.Append(df);
			}
			return connectFunctions.ToString();
		}
	}
}
