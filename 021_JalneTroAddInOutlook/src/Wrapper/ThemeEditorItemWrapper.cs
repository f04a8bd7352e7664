/*
 * Edits a template's quick style set inside an Outlook mail inspector and stores it back to the
 * service. On construction it downloads the template's zip package, places its .dotx in the user's
 * QuickStyles folder, and starts a timer that waits for the Word editor and applies that style set
 * once. Saving, from the item's write event or the ribbon button, turns the edited styles into a
 * new zip with a filtered registry export and uploads it with the document XML. TemplateId, read
 * from the message class, names every file and upload.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Ionic.Zip;
using NetOffice;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Outlook.Class;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core.IPC;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Outlook.Wrapper {
  internal class ThemeEditorItemWrapper : AppConnector, IMailWrapper {
    protected Document Document { get; private set; }
    /// <summary>
    /// Cache behind TemplateId; null until the getter finds a value or the setter assigns one.
    /// </summary>
    private Guid? templateId;

    /// <summary>
    /// Parses the last dot-separated segment of the message class, so
    /// 'IPM.Note.Design.&lt;guid&gt;' yields that guid. If parsing fails while Document is null,
    /// Guid.Empty is returned uncached and a later read tries again; once Document exists,
    /// Guid.Empty is cached.
    /// </summary>
    protected Guid TemplateId {
      get {
        if (templateId.HasValue)
          return templateId.Value;

        if (Guid.TryParse(Context.MailItem.MessageClass.Split('.').LastOrDefault(), out var tempGuid)) {
          templateId = tempGuid;
          return tempGuid;
        }

        // fallback if messageClass has not saved our TemplateId
        if (Document == null)
          return Guid.Empty;

        templateId = Guid.Empty;
        Trace.TraceWarning("ThemeEditor - couldn't retrieve TemplateId.");

        return templateId.Value;
      }

      set => templateId = value;
    }

    private readonly DispatcherTimer editorTimer = new DispatcherTimer();

    /// <summary>
    /// Context must be set before Initialize, because TemplateId and the package load read
    /// Context.MailItem.
    /// </summary>
    public ThemeEditorItemWrapper( IMailItemContext context) {
      JalneTroOutlookAddIn.Singleton.RegisterCustomTaskPanes(this, context.View);

      Context = context;

      Initialize();
    }

    /// <summary>
    /// Passes through to Word's application, so it throws until TryCreatingDocument has set
    /// Document.
    /// </summary>
    public override bool ScreenUpdating {
      get => Document.WordDocument.Application.ScreenUpdating;
      set => Document.WordDocument.Application.ScreenUpdating = value;
    }

    public override SenderType GetApplicationType() => SenderType.Outlook;

    public override Document GetActiveDocument() => Document;

    public override bool GetDesignMode() => true;

    public override Dispatcher GetUiDispatcher() => JalneTroOutlookAddIn.Singleton.UiDispatcher;

    protected void Initialize()
    {
      Trace.TraceInformation("Initialize");

      // Runs before the timer starts so the .dotx is already in QuickStyles when the first tick
      // tries to apply it.
      LoadPackage();

      // Each save of the mail item rebuilds and uploads the package; the bool result is dropped
      // here, so a failure shows only in the trace.
      Context.MailItem.WriteEvent += (ref bool b) =>
      {
        Trace.TraceInformation("ItemWrite start");
        CreateAndSavePackage();
      };

      // On close the QuickStyles copy is removed and the item is closed discarding changes; a
      // failed delete is logged and does not stop the close.
      Context.MailItem.CloseEvent += (ref bool cancel) =>
      {
        try
        {
          if( File.Exists( FullQuickStylePathForTemplateEdit ) )
            File.Delete( FullQuickStylePathForTemplateEdit );
        }
        catch( Exception ex )
        {
          Trace.TraceWarning($"Initilaize: Cleanup faild: {ex.ToMessageStack()}");
        }

        Context.MailItem.Close( OlInspectorClose.olDiscard );
      };

      Trace.TraceInformation( $"Try to start timer to apply Quickstyle for '{TemplateId}'" );

      editorTimer.Interval = TimeSpan.FromMilliseconds( 500 );
      // Both steps return early while Word is not ready or the file is missing, so ticks repeat
      // every 500 ms until QuickStyleAlreadyApplied becomes true.
      editorTimer.Tick += ( sender, args ) =>
      {
        TryCreatingDocument();

        TryToApplyQuickStyleSet();

        if( this.QuickStyleAlreadyApplied )
        {
          Trace.TraceInformation( $"Quickstyle applied and timer will be stopped for '{TemplateId}'" );
          editorTimer.Stop();
        }
      };

      editorTimer.Start();
    }

    /// <summary>
    /// The user's ApplicationData\Microsoft\QuickStyles folder with a trailing separator; the code
    /// expects SaveAsQuickStyleSet to write '&lt;guid&gt;.dotx' there.
    /// </summary>
    private string QuickStyleDir => Path.Combine( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "Microsoft" ), "QuickStyles" ) + Path.DirectorySeparatorChar;
    /// <summary>
    /// Per-template working folder 'package-&lt;guid&gt;' under the temporary templating folder; it
    /// is wiped and refilled on each load and save.
    /// </summary>
    private string DirectoryForPackageEditor => Path.Combine( JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(), "package-" + TemplateId.ToString() );
    private string FullQuickStylePathForTemplateEdit => Path.Combine( QuickStyleDir, TemplateId.ToString() + ".dotx" );

    /// <summary>
    /// Exports the MailSettings key of the running Office major version into mailsettings.reg with
    /// reg.exe, waits for it to finish, then strips the values in s_dataItemNamesToDelete. Each
    /// phase catches and logs its own errors, so a failed export makes the edit phase log a
    /// missing-file error instead of throwing.
    /// </summary>
    private void ExportMailSettingsRegistryKey( string exportPath )
    {
      var msOfficeMajorVersion = OfficeVersion.Version;
      var mailSettingsRegistryKey = $@"HKEY_CURRENT_USER\Software\Microsoft\Office\{msOfficeMajorVersion}.0\Common\MailSettings";
      var resultExportFile = Path.Combine( exportPath, "mailsettings.reg" );
      var resultExportFilePathCmd = @"""" + resultExportFile + @"""";
      var mailSettingsRegistryKeyCmd = @"""" + mailSettingsRegistryKey + @"""";

      using( var proc = new Process() )
      {
        try
        {
          proc.StartInfo.FileName = "reg.exe";
          proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
          proc.StartInfo.CreateNoWindow = true;
          proc.StartInfo.UseShellExecute = false;

          // /y overwrites an existing file without a prompt that the hidden window could not
          // answer.
          var cmd = @"export " + mailSettingsRegistryKeyCmd + @" " + resultExportFilePathCmd + @" /y";
          proc.StartInfo.Arguments = cmd;

          proc.Start();
          //waits until the process is finished before continuing
          proc.WaitForExit();
        }
        catch( Exception ex )
        {
          Trace.TraceWarning( $"ExportMailSettingsRegistryKey failed when trying to perform the export with reg.exe: {ex?.GetType()?.FullName}, {ex.ToMessageStack()}" );
        }
      }

      // remove deprecated and not needed settings
      try
      {
        string regFileText;
        using( var fileReader = new StreamReader( resultExportFile ) )
        {
          regFileText = fileReader.ReadToEnd();
        }

        var altered = EditMailSettingsRegistryFile( regFileText );
        // The file is rewritten only when a value was actually removed.
        if( regFileText != altered )
        {
          using( var stream = new StreamWriter( resultExportFile, append: false ) )
          {
            stream.Write( altered );
            stream.Close();
          }
        }
      }
      catch( Exception unexpectedException )
      {
        Trace.TraceWarning( $"ExportMailSettingsRegistryKey failed when trying to edit the registry file content: {unexpectedException?.GetType()?.FullName}, {unexpectedException.ToMessageStack()}" );
      }
    }

    /// <summary>
    /// Value names removed from the exported MailSettings file before it goes into the package.
    /// </summary>
    private static readonly string[] s_dataItemNamesToDelete = new string[]
    {
      "CurrentZoomLevel",
      "MarkComments",
      "MarkCommentsWith",
      "EnableStickyZoom",
      "CustomReadingZoomLevel",
    };

    /// <summary>
    /// Throws when the regedit 5.00 header is missing or a listed name survives removal; the caller
    /// catches both. Text containing none of the names comes back unchanged.
    /// </summary>
    internal static string EditMailSettingsRegistryFile( string input )
    {
      if( false == input.StartsWith( "Windows Registry Editor Version 5.00" ) )
        throw new InvalidOperationException( $"Expect first line to equal 'Windows Registry Editor Version 5.00'. Found '{input.Split( new[] { '\r', '\n' } ).FirstOrDefault()}' instead." );

      var output = input;
      foreach( var unwantedDataItemName in s_dataItemNamesToDelete )
      {
        var matchKey = "\"" + unwantedDataItemName + "\"";
        if( output.Contains( matchKey ) )
        {
          // Matches lazily from '"Name"=' to the first line break whose preceding character is
          // neither a backslash nor a carriage return, so a hex value continued over lines ending
          // in backslashes goes whole; '"MarkComments"=dword:00000001\r\n' is removed with its
          // line break.
          var matchPattern = "\"" + unwantedDataItemName + "\"=[\\s\\S]*?[^\\\\\\r]\\r?\\n";
          output = System.Text.RegularExpressions.Regex.Replace( output, matchPattern, string.Empty );

          // A remaining match, such as a value on a last line with no line break, which the
          // pattern cannot reach, aborts the edit.
          if( output.Contains( matchKey ) )
            throw new InvalidOperationException( $"Error trying to replace data item '{unwantedDataItemName}'." );
        }
      }

      return output;
    }

    /// <summary>
    /// The order matters. Word writes the style set into QuickStyles, the file is moved into a
    /// fresh package folder with the registry export, the folder is zipped, and then the document
    /// XML and the zip are uploaded. A failure is logged and returns false.
    /// </summary>
    public bool CreateAndSavePackage() {
      try {
        // The move below expects Word to have written this set as
        // FullQuickStylePathForTemplateEdit.
        Document.WordDocument.SaveAsQuickStyleSet(TemplateId.ToString());

        var packageEditor = DirectoryForPackageEditor;
        // Clearing the folder first keeps files from an earlier load or save out of the zip.
        if (Directory.Exists(packageEditor))
          Directory.Delete(packageEditor, true);

        Directory.CreateDirectory(packageEditor);

        //Blob for packaging
        File.Move(FullQuickStylePathForTemplateEdit, Path.Combine(packageEditor, TemplateId.ToString() + ".dotx"));
        ExportMailSettingsRegistryKey( packageEditor );

        using (var zipStream = new MemoryStream())
        {
          using (var ionicZipFile = new ZipFile())
          {
            // Adds the folder's contents, the .dotx and mailsettings.reg; LoadPackage later
            // expects '<guid>.dotx' at the top of the extracted folder.
            ionicZipFile.AddDirectory(packageEditor);
            ionicZipFile.Save(zipStream);
          }

          // One proxy serves both uploads; an exception skips Close and lands in the catch.
          var client = new JalneTroClientServiceProxy(this);

          // Word's flat Open XML is parsed and converted into a package stream, uploaded as the
          // Document blob with the template content type.
          using (var memoryStream = OpcHelper.FlatToOpc(XDocument.Parse(DocumentExtension.WordOpenXMLSafe(Document.WordDocument))))
          {
            memoryStream.Position = 0;
            client.SaveTemplateData(TemplateId, BlobTypeEnum.Document, "application/vnd.openxmlformats-officedocument.wordprocessingml.template", memoryStream);
          }

          // Disposing zipStream twice is harmless. Position must be reset after the zip was written, or an
          // empty stream would be uploaded.
          using (zipStream)
          {
            zipStream.Position = 0;
            client.SaveTemplateData(TemplateId, BlobTypeEnum.Zip, "application/zip", zipStream);
          }

          client.Close();
        }
        return true;
      }
      catch (Exception e)
      {
        Trace.TraceError($"CreateAndSavePackage Error on TemplateId '{TemplateId}' with Error: {e.ToMessageStack()}");
        return false;
      }
    }

    /// <summary>
    /// Exports page 1 only as XPS into the repository temp folder, converts it to JPEG, uploads it
    /// as the Preview blob and deletes the XPS. Nothing is sent if no file was written; exceptions
    /// are not caught here and reach the ribbon callback.
    /// </summary>
    private void CreateAndSavePreview() {
      var previewPath = Path.Combine(JalneTroEnvironment.CreateAndGetPathOfTemporaryRepoFolder(), $"{TemplateId}.xps");

      // Not opened afterwards, on-screen quality, pages 1 to 1, content without markup, no
      // document properties or bookmarks, IRM kept, bitmaps for missing fonts, not PDF/A.
      Document.WordDocument.ExportAsFixedFormat(previewPath, WdExportFormat.wdExportFormatXPS, false,
        WdExportOptimizeFor.wdExportOptimizeForOnScreen, WdExportRange.wdExportFromTo, 1, 1, WdExportItem.wdExportDocumentContent,
        false, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, false, true, false, System.Type.Missing);

      if (File.Exists(previewPath)) {
        var client = new JalneTroClientServiceProxy(this);

        using (var providerGeneratePreview = new MemoryStream(FileConversions.ConvertXpsToJpeg(previewPath))) {
          client.SaveTemplateData(TemplateId, BlobTypeEnum.Preview, "image/jpeg", providerGeneratePreview);
        }

        client.Close();
        File.Delete(previewPath);
      }
    }

    public void RegisterTaskPanes(Register register)
    {
    }

    /// <summary>
    /// Hides the mail tab, shows the design tab, wires the save and preview buttons and disables
    /// the three design panes; Invalidate makes the ribbon query these callbacks again.
    /// </summary>
    public virtual void RegisterCallback(Invoker invoker) {
      Trace.TraceInformation("RegisterCallback");

      invoker.Invoke().AddCallback("tabJalneTroMail", "GetVisible",
        args => false);

      invoker.Invoke().AddCallback("tabJalneTroDesign", "GetVisible",
        args => true);

      // Reports the click as handled even when saving fails; the message box is the user's only
      // sign of failure.
      invoker.Invoke().AddCallback("FileSaveDesign", "OnAction", args => {

        if (!CreateAndSavePackage())
          System.Windows.MessageBox.Show(Shared.Resource.SaveDocumentFailed, Shared.Resource.SaveDocumentFailedCaption,
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

        return true;
      });

      invoker.Invoke().AddCallback("SaveDocumentPreview", "OnAction", args => {

        CreateAndSavePreview();

        return true;
      });

      invoker.Invoke().AddCallback("DesignBindingPane", "GetEnabled", args => false);

      invoker.Invoke().AddCallback("RichTextDesignPane", "GetEnabled", args => false);
      invoker.Invoke().AddCallback("TextOnlyDesignPane", "GetEnabled", args => false);

      JalneTroOutlookAddIn.Singleton.Ribbon.Invalidate();
    }

    /// <summary>
    /// Applies the QuickStyles file at most once. It returns quietly while the file is missing, the
    /// set is already applied or Word's document is unavailable, so a later tick can retry.
    /// </summary>
    public void TryToApplyQuickStyleSet() {

      if (!File.Exists(FullQuickStylePathForTemplateEdit))
        return;

      if (this.QuickStyleAlreadyApplied)
        return;

      // Document is created when WordEditor is accessable
      if (Document == null || Document.WordDocument == null)
        return;

      try {
        // Uses ApplyQuickStyleSet2 from Office 2010 on and ApplyQuickStyleSet on older versions.
        if( OfficeVersion.IsOffice2010OrHigher )
          Document.WordDocument.ApplyQuickStyleSet2( TemplateId.ToString() );
        else
          Document.WordDocument.ApplyQuickStyleSet( TemplateId.ToString() );

        Trace.TraceInformation("QuickStyle '" + TemplateId.ToString() +"' applied!");
        QuickStyleAlreadyApplied = true;
      }
      catch (Exception e)
      {
        // A failure leaves QuickStyleAlreadyApplied false so the next tick retries; COM errors log
        // a short hint instead of the message stack.
        var message = e is System.Runtime.InteropServices.COMException
          ? "COMException: Check if QuickStyle config is correct."
          : e.ToMessageStack();
        Trace.TraceError( $"ApplyQuickStylesSet Error on TemplateId '{TemplateId}' with Error: {message}" );
      }
    }

    /// <summary>
    /// Set only by a successful apply, and it is what stops editorTimer.
    /// </summary>
    public bool QuickStyleAlreadyApplied { get; set; }

    /// <summary>
    /// Downloads the Zip blob for TemplateId, replaces the working folder with its contents and
    /// moves the .dotx into QuickStyles over any older copy. A missing blob or any failure is only
    /// logged, and no style set is applied then.
    /// </summary>
    private void LoadPackage() {
      var client = new JalneTroClientServiceProxy(this);
      var zipFile = client.GetTemplateData(TemplateId, BlobTypeEnum.Zip);
      client.Close();

      if (zipFile != null) {
        try {
          if (Directory.Exists(DirectoryForPackageEditor))
              Directory.Delete(DirectoryForPackageEditor, true);

          using (var memoryStream = new MemoryStream(zipFile)) {

            using (var zipUnpack = Ionic.Zip.ZipFile.Read(memoryStream)) {
              zipUnpack.ExtractAll(DirectoryForPackageEditor);
            }
          }

          if (File.Exists(FullQuickStylePathForTemplateEdit))
            File.Delete(FullQuickStylePathForTemplateEdit);

          File.Move(Path.Combine(DirectoryForPackageEditor, TemplateId.ToString() + ".dotx"), FullQuickStylePathForTemplateEdit);
        }
        catch (Exception e) {
          Trace.TraceError($"LoadPackage Error on TemplateId '{TemplateId}' with Error: {e.ToMessageStack()}");
        }
      } else {
        Trace.TraceError($"No Package found for TemplateId '{TemplateId}'");
      }
    }

    /// <summary>
    /// Sets Document once, when the inspector exposes a Word editor; errors are logged so a later
    /// tick can try again.
    /// </summary>
    private void TryCreatingDocument()
    {
      try
      {
        var inspector = Context.MailItem.GetInspector;
        if (Document == null && inspector.IsWordMail() && inspector.WordEditor != null)
        {
          var wordDocument = inspector.WordEditor as NetOffice.WordApi.Document;
          Document = Document.CreateDocument(wordDocument);
        }
      }
      catch (Exception e)
      {
        Trace.TraceWarning($"ThemeEditorItemWrapper.TryCreatingDocument failed: {e.ToMessageStack()}");
      }
    }

    public NetOffice.OfficeApi.IRibbonUI RibbonUi { get; set; }
    public CultureInfo UICulture { get; private set; }

    public void Dispose() {
      Context.MailItem.Dispose();
      Context.DisposeView();
    }

    public IMailItemContext Context { get; private set; }

    public HotkeyBindings HotkeyBindings { get; set; }
  }
}
