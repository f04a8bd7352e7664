/*
 * Runs the Forms document function on the client. Execute dispatches the pipeline command. For
 * data commands, ShowDialog deserializes and validates the XML configuration, merges connect
 * arguments, shows a FormsDialog bound to a FormsViewModel, copies the entered values back into
 * the configuration fields and writes them to the document part. For ChangeDocumentParameter,
 * values already stored in the document's custom XML part are loaded into the fields first, so the
 * dialog opens with them. The IHaveCustomUI members let an editor host check, open, serialize and
 * preview the same configuration XML.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Controls.Helper;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels;
using JalneTro.CoreDocumentFunctions.Forms.View;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using ExecutionResult = JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using Resources = JalneTro.Server.CoreDocumentFunctions.Forms.Resources.Resources;

namespace JalneTro.CoreDocumentFunctions.Forms
{
    [ModuleExport("Forms", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class FormsModule : Server.CoreDocumentFunctions.Forms.FormsModule, IHaveCustomUI
    {
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            var command = GetCommand(context);

            // A missing command is only traced and still reports OK, so the pipeline continues.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }

            ExecutionResult viewExecutionResult = null;

            switch (command)
            {
                // These three commands open the dialog with the configured or connect-supplied
                // values; ChangeDocumentParameter starts from the values already saved in the
                // document.
                case "ConnectUpdate":
                case "InitialData":
                case "SilentInitialData":
                    viewExecutionResult = ShowDialog(context, content, configuration);
                    break;
                case "ChangeDocumentParameter":
                    viewExecutionResult = ShowDialog(context, content, configuration, useValuesFromDocumentPart: true);
                    break;
                case "DesignData":
                    viewExecutionResult = OnDesignDataCommand(context, content, configuration);
                    break;

                // Unknown commands leave viewExecutionResult null, which MergeIfNotNull skips, so
                // the result is a plain OK.
                default:
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }

            return ExecutionResult.OK().MergeIfNotNull(viewExecutionResult);
        }

        private ExecutionResult ShowDialog(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration, bool useValuesFromDocumentPart = false)
        {
            var result = DeserializeConfigurationValidate(configuration);

            if (result.GetResultType() == ExecutionResultType.Error)
            {
                return result; // Configuration invalid, must be fixed in Editor
            }

            var formsConfiguration = result.Value;

            // Connect results are merged into the same result, so warnings from validation and
            // connect travel with whatever ShowDialog returns.
            result.Merge(LoadConnectArguments(context, formsConfiguration));
            if (result.GetResultType() == ExecutionResultType.Error)
            {
                return result; // An error happened during the connect execution
            }

            if (useValuesFromDocumentPart)
            {
                PutValuesFromDocumentPartIntoFormsConfiguration(formsConfiguration, content);
            }

            FormsViewModel viewModel = FormsViewModel.CreateFromConfig(FormsWizardPageFactory.FromConfig(formsConfiguration));

            var args = context.GetService<IDocumentFunctionArgs>();

            var dlg = new FormsDialog {DataContext = viewModel};

            // DialogHelper receives the host window handle from the function args; anything but a
            // true dialog result falls through to Cancelled.
            if (DialogHelper.ShowDialog(dlg, args.WindowHandle) == true)
            {
                // The dialog can close with invalid input; the view model's combined error text
                // becomes the error detail.
                if (!viewModel.IsValid)
                {
                    return ExecutionResult.Error("Forms.ValidationFailed", viewModel.Error).Merge(result);
                }

                // Configuration fields are paired with displayed field view models by Id equal to
                // FieldId; fields with no displayed element keep their current value.
                foreach (var (field, value) in from c in formsConfiguration.GetAllBaseElements().OfType<BaseField>()
                                                  join v in
                                                  (viewModel.GroupsToDisplay.SelectMany
                                                  (x => x.ElementsToDisplay).OfType<FieldElementViewModel>())
                                                      on c.Id equals v.FieldId
                                                  select (c, v))
                {
                    field.SetValue(value.Value);
                }

                // The document part is written only after every matched field has its new value.
                UpdateDocumentPart(content, formsConfiguration);

                return ExecutionResult.OK().Merge(result);
            }

            return ExecutionResult.Cancelled().Merge(result);
        }

        /// <summary>
        /// Looks up the "Forms" section of the document's custom XML part; CreateSections is called
        /// before searching Sections.
        /// </summary>
        private static void PutValuesFromDocumentPartIntoFormsConfiguration(FormsConfiguration formsConfiguration, TemplatePipeline.ContentContainer content)
        {
            var documentPart = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            documentPart.CreateSections();
            var formsSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Forms");

            PutValuesFromDocumentPartIntoFormsConfiguration(formsConfiguration, formsSection);
        }

        /// <summary>
        /// Matching here uses IdWithPrefix against the data node Id, not the plain Id; data nodes
        /// without a matching field are ignored.
        /// </summary>
        public static void PutValuesFromDocumentPartIntoFormsConfiguration(FormsConfiguration formsConfiguration, CustomContentSection formsSection)
        {
            var dataNodes = formsSection.DataNodes;
            foreach (var (baseField, data) in from c in formsConfiguration.GetAllBaseElements().OfType<BaseField>()
                                              join v in
                                              dataNodes
                                                  on c.IdWithPrefix equals v.Id
                                              select (c, v))
            {
                baseField.SetStringValue(data.GetValue());
            }
        }

        /// <summary>
        /// An empty or whitespace XML returns true. XML matching GlobalConfigurationRegex returns
        /// false. Otherwise, the editor is offered only for a valid configuration with no hidden
        /// field.
        /// </summary>
        public bool CanShowEditor(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return true;
            }
            if (!GlobalConfigurationRegex.IsMatch(xml))
            {
                var result = DeserializeConfigurationValidate(xml);
                if (result.GetResultType() == ExecutionResultType.OK)
                {
                    if (!result.Value.GetAllBaseElements().Any(e => e is BaseField baseField && baseField.IsHidden))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The window and its view model are returned separately; the view model gets the window's
        /// Dispatcher. Value is read without checking the validation result.
        /// </summary>
        public (Window Window, object ViewModel) GetEditor(string xml, IRepositoryProxy repositoryProxy, IEventAggregator eventAggregator)
        {
            var configuration = DeserializeConfigurationValidate(xml).Value;

            var editorWindow = new Editor.EditorWindow();

            var viewModel = new EditorMainViewModel(configuration, repositoryProxy, eventAggregator, editorWindow.Dispatcher);

            return (editorWindow, viewModel);
        }


        /// <summary>
        /// Expects the view model object produced by GetEditor; any other type fails the cast.
        /// </summary>
        public string GetXml(object viewModel)
        {
            return XmlHelper.Serialize(((EditorMainViewModel) viewModel).CreateConfiguration());
        }

        /// <summary>
        /// Reads result.Value without checking the result type, so it expects XML that
        /// CanRenderPreview accepts.
        /// </summary>
        public ImageSource RenderPreview(string xml)
        {
            var result = DeserializeConfigurationValidate(xml);

            var formsConfiguration = result.Value;

            FormsViewModel viewModel = FormsViewModel.CreateFromConfig(FormsWizardPageFactory.FromConfig(formsConfiguration));

            var dlg = new FormsDialog { DataContext = viewModel };

            // The dialog is never shown, so layout of its root Grid is forced by hand: measured at
            // the dialog width with unbounded height, then arranged at its desired size.
            var grid = (Grid)dlg.Content;

            grid.ForceTreeGeneration();
            grid.UpdateLayout();
            grid.Measure(new Size(dlg.Width, double.PositiveInfinity));
            grid.Arrange(new Rect(grid.DesiredSize));

            // The same tree-generation and layout sequence runs a second time before the size is
            // read.
            grid.ForceTreeGeneration();
            grid.UpdateLayout();
            grid.Measure(new Size(dlg.Width, double.PositiveInfinity));
            grid.Arrange(new Rect(grid.DesiredSize));

            // Each side gets one extra pixel after rounding up; for example, an actual width of
            // 300.4 gives a 302-pixel bitmap at 96 DPI.
            var image = new RenderTargetBitmap((int)Math.Ceiling(grid.ActualWidth) + 1, (int)Math.Ceiling(grid.ActualHeight) + 1, 96.0, 96.0, PixelFormats.Pbgra32);

            image.Render(grid);

            return image;
        }

        public bool CanRenderPreview(string xml) => DeserializeConfigurationValidate(xml).GetResultType() == ExecutionResultType.OK;
    }
}
