using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.OutputManagement.Save
{
  [ModuleExport("Save", typeof(IFunctionModule))]
  [Export(typeof(IFunctionModule))]
  public class SaveModule : BaseDocumentFunctionModule
  {
    [Import(AllowDefault = true)]
    private IDocumentSaveLocation saveLocation;

    /// <summary>
    /// Represents the name of this module
    /// </summary>
    public const string ModuleName = "Save";

    /// <summary>
    /// Gets the id of the module.
    /// </summary>
    /// <value>The id.</value>
    public override Guid Id => Guid.Parse("187593ed-59af-4642-af9f-2f7fa56915bb");

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public override string Name => ModuleName;

    /// <summary>
    /// Gets the font awesome icon.
    /// </summary>
    /// <value>The font awesome icon.</value>
    public override int FontAwesomeIcon => 0xf0c7;

    /// <summary>
    /// Gets the display name.
    /// </summary>
    /// <value>The display name.</value>
    public override string DisplayName => JalneTro.OutputManagement.Save.Resources.Resources.DisplayName;

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public override string Description => JalneTro.OutputManagement.Save.Resources.Resources.Description;

    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <value>The version.</value>
    public override string Version => "1.0";

    /// <summary>
    /// Gets the meta template ids.
    /// </summary>
    /// <value>The meta template ids.</value>
    public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordLabelTemplate.ID, WordAddressCoverTemplate.ID, WordLayoutTemplate.ID, WordStyleTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID };

    /// <summary>
    /// Gets the default configuration.
    /// </summary>
    /// <value>The default configuration.</value>
    public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.OutputManagement.Save.Configuration.defaultconfig.xml", true);

    /// <summary>
    /// Executes the function.
    /// </summary>
    /// <param name="context">The creation context.</param>
    /// <param name="content">The content container of your extension method, which is set to the current template and additional informations that can be useful for your function.</param>
    /// <param name="configuration">The configuration of your function.</param>
    public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
    {
      var result = ExecutionResult.OK();
      var command = GetCommand(context);
      if (command == null)
      {
        Trace.TraceWarning(Name + ": Missing command");
        return result;
      }

      switch (command)
      {
        // Design-time data needs no save target, so this command returns OK without touching the
        // document.
        case "DesignData":
          break;
        case "InitialData":
        case "SilentInitialData":
          // Problems met while building the configuration are merged into the result before the
          // save target is written.
          var configXml = result.MergeAndReturnValue(CreateXDocument(GetCurrentConfiguration(configuration)));
          result += DoWork(context, content, configXml);
          break;
        default:
          Trace.WriteLine(Name + ": Command '" + command + "' not handled");
          break;
      }

      return result;
    }

    public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
    {
      return ExecutionResult.OK();
    }

    /// <summary>
    /// Does the work all the way down here.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="content">The content.</param>
    /// <returns>The execution result.</returns>
    private ExecutionResult DoWork(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, XDocument configuration)
    {
      var functionArgs = context.GetService<IDocumentFunctionArgs>();

      // Only Word (saving a Word document) and Outlook (sending or regenerating a document-related
      // mail) set a target; any other sender gets a warning but the result stays OK.
      if (functionArgs.Sender != SenderType.Word && functionArgs.Sender != SenderType.Outlook)
      {
        var message = $"Invalid sender type {functionArgs.Sender}";
        return ExecutionResult.OK().AddWarning(message, message);
      }

      var data = content.GetCurrentTemplateData<ICustomXmlStore>(true);
      var saveLocationFromArgs = string.Empty;

      // Arguments are looked up under a key built from this module's Id, so changing Id stops this
      // module from finding its arguments.
      var argumentElement = context.GetService<XElement>($"Arguments_{Id}");

      if (argumentElement != null)
      {
        // Only the first Value element among the descendants is used; any further ones are
        // ignored, and a missing or empty one leaves the target empty.
        var valueElement = argumentElement.Descendants("Value").FirstOrDefault();
        if (valueElement != null)
        {
          saveLocationFromArgs = valueElement.Value;
        }
      }

      // The shared save location is only a fallback when the arguments give no target, and it is
      // reset once read so a later document does not reuse the same target.
      if (string.IsNullOrEmpty(saveLocationFromArgs) && this.saveLocation != null && !string.IsNullOrEmpty(this.saveLocation.Uri))
      {
        saveLocationFromArgs = this.saveLocation.Uri;
        this.saveLocation.Reset();
      }

      // This check comes after the shared location was reset, so that value is consumed even when
      // the configuration gives no root.
      if (configuration.Root == null)
      {
        return ExecutionResult.OK().AddWarning("Configuration root is null", "Configuration root is null");
      }

      var saveFunctionPart = data.GetCustomXmlPart<DocumentFunctionSavePart>();
      var rootNamespace = configuration.Root;
      // The stylesheet element can be found anywhere in the configuration; when none is present,
      // null is stored.
      saveFunctionPart.StyleSheet = rootNamespace.XPathSelectElement("//xsl:stylesheet", XmlHelper.CreateNamespaceManager());
      // The filename is stored even when empty, replacing any value already held in the part.
      saveFunctionPart.Filename = saveLocationFromArgs;

      var saveNewDocumentOnOpen = configuration.Root.XPathSelectElement("SaveNewDocumentOnOpen");
      // The flag is true only when the element exists and its text parses as true; a missing
      // element or text such as "yes" gives false.
      saveFunctionPart.SaveNewDocumentOnOpen = saveNewDocumentOnOpen != null && bool.TryParse(saveNewDocumentOnOpen.Value, out var result) && result;

      data.UpdateOrCreateCustomXmlPart(saveFunctionPart);

      // The updated data is written back to the template, so the stored part takes effect.
      content.SetCurrentTemplateData(data);
      return ExecutionResult.OK();
    }
  }
}
