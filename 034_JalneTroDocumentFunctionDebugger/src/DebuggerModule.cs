/*
 * A MEF-exported document function module that opens a modal debugger dialog for Word, Outlook
 * message and PowerPoint templates. Execute reads the command from the creation context and gets
 * the function arguments from the context's service container. DoWork then fills the dialog's view
 * model and shows it, and an unconfirmed dialog becomes a cancelled result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentFunction.Debugger.ViewModel;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentFunction.Debugger
{
	[
		ModuleExport(ModuleName, typeof(IFunctionModule)),
		Export(typeof(IFunctionModule))
	]
	public class DebuggerModule : BaseDocumentFunctionModule
	{
		public const string ModuleName = "Debugger";

		public override int FontAwesomeIcon => 0xf188;

		public override Guid Id => Guid.Parse("912a47d7-204e-41d5-b0a9-7e46cf6fc67d");

		public override string Name => ModuleName;

		public override string DisplayName => Resources.Resource.ModuleDisplayName;

		public override string Description => Resources.Resource.ModuleDescription;

		public override string Version => "1.0";

		public override Guid[] MetaTemplateIds => new Guid[]
		{
			WordTemplate.ID,
			WordLayoutTemplate.ID,
			WordCampaignTemplate.ID,
			WordLabelTemplate.ID,
			WordStyleTemplate.ID,
			WordAddressCoverTemplate.ID,
			WordVirtualTemplate.ID,
			OutlookMessageTemplate.ID,
			PowerPointTemplate.ID
		};

		/// <summary>
		/// The Command string must match the "DebuggerInvoke" case in Execute, or the button falls
		/// into the unhandled branch.
		/// </summary>
		public override IEnumerable<DocumentFunctionUserCommand> UserCommands => new List<DocumentFunctionUserCommand>
		{
			new DocumentFunctionUserCommand
			{
				Command = "DebuggerInvoke",
				Name = string.Format(Resources.Resource.UIRun,
					Resources.Resource.ModuleCommandDisplayName),
				Label = string.Format(Resources.Resource.UIRun,
					Resources.Resource.ModuleCommandDisplayName)
			}
		};

		/// <summary>
		/// The resource name is built from this class's namespace, so renaming the namespace also
		/// changes which embedded file is looked up.
		/// </summary>
		public override string DefaultConfiguration
			=> GetDefaultConfigurationFromResource($"{typeof(DebuggerModule).Namespace}.Configuration.defaultconfig.xml", true, null);

		public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
		{
			bool success = true;
			var commandToExecute = GetCommand(context);

			// A missing command only traces a warning, and the pipeline continues with OK.
			if (commandToExecute is null)
			{
				Trace.TraceWarning($"{Name}: Missing command");
				return ExecutionResult.OK();
			}

			// The cast to ServiceContainer is needed to fetch the arguments, whose WindowHandle
			// later becomes the dialog's owner.
			var arguments = ((ServiceContainer)context).GetService<IDocumentFunctionArgs>();

			switch (commandToExecute)
			{
				case "DebuggerInvoke":
					success = DoWork(content, arguments, GetCurrentConfiguration(configuration), false);
					break;

				// InitialData shows the same dialog but flags the document as still being a Word
				// template.
				case "InitialData":
					success = DoWork(content, arguments, GetCurrentConfiguration(configuration), true);
					break;

				// Unhandled commands leave success true, so they also return OK.
				default:
					Trace.WriteLine($"{Name}: Command '{commandToExecute}' not handled");
					break;
			}

			if (!success)
			{
				return ExecutionResult.Cancelled();
			}

			return ExecutionResult.OK();
		}

		private bool DoWork(TemplatePipeline.ContentContainer content, IDocumentFunctionArgs arguments, string configuration, bool isStillWordTemplate)
		{
			// Null content, or content whose IsNull() reports true, skips the dialog and counts as
			// success.
			if (content?.IsNull() ?? true)
			{
				return true;
			}

			var view = new View.Dialog();
			// The view model comes from the dialog's DataContext and is filled before showing, so
			// the bindings see every value.
			var viewModel = (DialogViewModel)view.DataContext;

			viewModel.DocumentFunctionArgs = arguments;
			viewModel.DocumentPart = content.GetCurrentTemplateData<ICustomXmlStore>(true).GetCustomXmlPart<JalneTroDocumentPart>();
			viewModel.Configuration = configuration;
			viewModel.DocumentIsStillWordTemplate = isStillWordTemplate;
			viewModel.DocumentContent = content;

			// Only an explicit true from the nullable dialog result counts as success, so closing
			// or cancelling the dialog makes Execute return Cancelled.
			return DialogHelper.ShowDialog(view, arguments.WindowHandle, true) == true;
		}
	}
}
