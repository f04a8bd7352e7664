/*
 * Fills a custom XML part of Word templates with "Toolbox" data when the host sends a command.
 * Execute reads the command, loads the template's custom XML store and hands both to
 * HandleCommand, which then writes the store back. Save and initial-data commands rebuild the save
 * path, document name and save timestamp nodes in the Toolbox section. DesignData adds a fresh
 * section of tool placeholders whose set depends on whether the client or the server sent the
 * command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;


namespace JalneTro.ToolboxData
{
  using Resources;
  using DocumentEngine.Documents.Word;
  using DocumentEngine.Pipeline.Infrastructure;
  using Shared.Document;
  using Microsoft.Practices.Prism.MefExtensions.Modularity;
  using Shared.DocumentFunction;
  using DocumentEngine.Pipeline.TemplatePipeline;
  using DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
  using DocumentEngine.PipelineComponents;
  using Shared.NetStandard.Infrastructure;


  /// <summary>
  /// Toolbox-Data document function module Main.
  /// </summary>
  [Export(typeof(IFunctionModule))]
  [ModuleExport(ModuleName, typeof(IFunctionModule))]
  public class ToolboxDataModule : BaseDocumentFunctionModule, IDocumentFunction
  {
    /// <summary>
    /// The name of the module.
    /// </summary>
    public const string ModuleName = "ToolboxData";


    #region IFunctionModule Properties

    /// <summary>
    /// Gets the default configuration of the module in XML schema.
    /// </summary>
    public override string DefaultConfiguration
    {
      get
      {
        // The argument is the manifest name of an embedded resource, so it must match the
        // assembly's namespace and the file's folder path.
        return GetDefaultConfigurationFromResource("JalneTro.ToolboxData.Configuration.defaultconfig.xml");
      }
    }

    /// <summary>
    /// Gets the font awesome icon as int value.
    /// </summary>
    /// <value>The icon code.</value>
    /// <remarks>
    /// https://fontawesome.com/cheatsheet
    /// </remarks>
    public override int FontAwesomeIcon
    {
      get
      {
        // <i class="fa fa-wrench">
        return 0xf0ad;
      }
    }

    /// <summary>
    /// Gets the unique identifier to store and match configuration, permissions and styles.
    /// </summary>
    public override Guid Id
    {
      get
      {
        // The value is parsed on every get but never changes, so stored configuration, permissions
        // and styles stay matched to this module.
        return Guid.Parse(@"0895CC50-2C90-4DED-9959-3978F9372C33");
      }
    }

    /// <summary>
    /// Gets the programmatic name of the module
    /// </summary>
    public override string Name
    {
      get
      {
        return ModuleName;
      }
    }

    /// <summary>
    /// Gets the display name of the module.
    /// </summary>
    public override string DisplayName
    {
      get
      {
        return Resources.Resources.DisplayName;
      }
    }

    /// <summary>
    /// Gets the description of what the module does and how it works.
    /// </summary>
    public override string Description
    {
      get
      {
        return Resources.Resources.Description;
      }
    }

    /// <summary>
    /// Gets the version string of the module.
    /// </summary>
    public override string Version
    {
      get
      {
        return "1.0";
      }
    }

    /// <summary>
    /// Gets the list of MetaTemplate identifiers the function module supports.
    /// </summary>
    public override Guid[] MetaTemplateIds
    {
      get
      {
        // A new array is built on every get, so callers that change it do not affect later reads.
        return new[]
        {
          WordStyleTemplate.ID,
          WordLayoutTemplate.ID,
          WordTemplate.ID,
          WordVirtualTemplate.ID,
          WordCampaignTemplate.ID,
          WordLabelTemplate.ID,
          WordAddressCoverTemplate.ID
        };
      }
    }

    #endregion


    #region IDocumentFunction Properties

    /// <summary>
    /// Guid.ToString() with no format gives the lowercase hyphenated form, so this string is
    /// "0895cc50-2c90-4ded-9959-3978f9372c33".
    /// </summary>
    string IDocumentFunction.Id => this.Id.ToString();

    #endregion


    #region IDocumentFunction Methods

    /// <summary>
    /// Executes the specified arguments.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="content">The content.</param>
    /// <param name="configuration">The configuration.</param>
    public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
    {
      // The arguments are fetched before the command check but are used only by HandleCommand.
      var arguments = context.GetService<IDocumentFunctionArgs>();

      var command = GetCommand(context);
      // With no command, the method returns OK without reading or writing the custom XML store.
      if (command == null)
      {
        Trace.TraceWarning(this.Name + ": Missing command");
        return ExecutionResult.OK();
      }

      var customStore = content.GetCurrentTemplateData<ICustomXmlStore>(true);

      HandleCommand(command, arguments, context, customStore);

      // The store is written back after every handled or unhandled command, so edits made through
      // customStore reach the template.
      content.SetCurrentTemplateData(customStore);

      return ExecutionResult.OK();
    }

    private void HandleCommand(string command, IDocumentFunctionArgs arguments, CreationContext context, ICustomXmlStore customStore)
    {
      if (command == null)
        return;

      switch (command)
      {
        // Initial data, silent initial data and a save all refresh the same save nodes.
        case "InitialData":
        case "SilentInitialData":
        case "DocumentSaved":
          var documentParts = customStore.GetCustomXmlPart<JalneTroDocumentPart>();
          // BuildInitialData works on documentParts.Sections, so it runs between CreateSections
          // and CreateContent, and only then is the part saved back into the store.
          documentParts.CreateSections();
          // The settings view can be null, and BuildInitialData then falls back to today's date.
          var settings = context.GetService<DocumentFunctionSettings>()
            .GetViewFor(this);
          this.BuildInitialData(arguments, settings, documentParts);
          documentParts.CreateContent();
          customStore.UpdateOrCreateCustomXmlPart(documentParts);
          break;

        case "DesignData":
          var designDocumentParts = customStore.GetCustomXmlPart<JalneTroDocumentPart>();
          designDocumentParts.CreateSections();
          // Design data depends only on the sender and ignores the file name and the settings.
          BuildDesignData(arguments.Sender, designDocumentParts);
          designDocumentParts.CreateContent();
          customStore.UpdateOrCreateCustomXmlPart(designDocumentParts);
          break;

        default:
          // An unknown command changes nothing, but Execute still stores the unchanged part.
          Trace.WriteLine(Name + ": Command '" + command + "' not handled");
          break;
      }
    }

    /// <summary>
    /// A new Toolbox section is always appended, even when one already exists. Client senders get
    /// five tool nodes plus three sample save nodes. Server senders get four tool nodes. Any other
    /// sender adds an empty section.
    /// </summary>
    private static void BuildDesignData(SenderType sender, JalneTroDocumentPart documentPart)
    {
      var newSection = new CustomContentSection { Name = "Toolbox" };
      if (sender == SenderType.Client)
      {
        newSection.DataNodes.Add(new ToolNode { Id = "Logo", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "DraftMode", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "FaxStamper", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "VectorSignature", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "Campaign", Value = "" });

        newSection.DataNodes.Add(new TextNode
        {
          Id = JalneTroDocumentPart.NodeIdSavePath,
          Text = "Document save path"
        });
        newSection.DataNodes.Add(new TextNode
        {
          Id = JalneTroDocumentPart.NodeIdDocumentName,
          Text = "Document name"
        });
        // DateTime.Today is the local date at midnight, so the sample timestamp has no time part.
        newSection.DataNodes.Add(new DateTimeNode
        {
          Id = JalneTroDocumentPart.NodeIdSaveTimestamp,
          DateTime = DateTime.Today
        });
      }
      else if (sender == SenderType.Server)
      {
        newSection.DataNodes.Add(new ToolNode { Id = "VectorSignature", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "Campaign", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "Disclaimer", Value = "" });
        newSection.DataNodes.Add(new ToolNode { Id = "Signature", Value = "" });
      }
      documentPart.Sections.Add(newSection);
    }

    private void BuildInitialData(
      IDocumentFunctionArgs arguments,
      IDictionary<string, string> settings,
      JalneTroDocumentPart documentPart)
    {
      // An existing Toolbox section is reused, so repeated saves update one section instead of
      // adding more.
      var newSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Toolbox");
      if (newSection == null)
      {
        newSection = new CustomContentSection { Name = "Toolbox" };
        documentPart.Sections.Add(newSection);
      }
      // Existing save nodes are dropped before the three save nodes are added, so repeated
      // saves never leave duplicate path, name or timestamp entries in the section.
      var saveNodeIds = new[] { JalneTroDocumentPart.NodeIdSavePath, JalneTroDocumentPart.NodeIdDocumentName, JalneTroDocumentPart.NodeIdSaveTimestamp };
      // ToList copies the matches first, so removing nodes does not change the collection while it
      // is being enumerated.
      foreach (var node in newSection.DataNodes.Where(n => saveNodeIds.Contains(n.Id)).ToList())
      {
        newSection.DataNodes.Remove(node);
      }

      // A null or empty file name is stored as a single space instead of an empty text.
      newSection.DataNodes.Add(new TextNode
      {
        Id = JalneTroDocumentPart.NodeIdSavePath,
        Text = string.IsNullOrEmpty(arguments.FileName) ? " " : arguments.FileName
      });
      // Only the last path segment is kept. For example, "C:\Docs\Offer.docx" gives the save path
      // "C:\Docs\Offer.docx" and the name "Offer.docx".
      newSection.DataNodes.Add(new TextNode
      {
        Id = JalneTroDocumentPart.NodeIdDocumentName,
        Text = string.IsNullOrEmpty(arguments.FileName) ? " " : Path.GetFileName(arguments.FileName)
      });
      // A timestamp found in the settings must be in xsd:dateTime form and is converted to local
      // time. Text that cannot be parsed makes XmlConvert throw, which stops the whole command.
      newSection.DataNodes.Add(new DateTimeNode
      {
        Id = JalneTroDocumentPart.NodeIdSaveTimestamp,
        DateTime =
          settings == null || !settings.ContainsKey(JalneTroDocumentPart.NodeIdSaveTimestamp)
            ? DateTime.Today
            : XmlConvert.ToDateTime(settings[JalneTroDocumentPart.NodeIdSaveTimestamp], XmlDateTimeSerializationMode.Local)
      });
    }

    #endregion
  }
}
