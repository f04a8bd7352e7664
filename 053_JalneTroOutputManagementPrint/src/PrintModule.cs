/*
 * Provides a document function module that shows a print dialog and prints the current Word
 * document through a hidden Word instance. Execute and ExecuteWithDocumentFunctionArgs pass the
 * "Print" command to DoWork. DoWork loads the configuration, installed printers and user profile
 * into a PrintViewModel, shows the dialog, stores the chosen definition in the document's custom
 * XML and calls Print. Print writes the document bytes to a temporary file and opens it in Word.
 * It applies per-section trays and margin offsets, switches the printer's per-user DEVMODE and
 * prints, then restores the Word options and printer settings. The DEVMODE helpers share the
 * printerHandle, privateData, privateDataBefore and devModeBefore fields, so they depend on the
 * call order Print uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.DialogService;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Print;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.Core.WaitDialog;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.OutputManagement.Print.Structs;
using JalneTro.OutputManagement.Print.ViewModel;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using IDocumentFunctionArgs = JalneTro.Shared.DocumentFunction.IDocumentFunctionArgs;
using Word = NetOffice.WordApi;

namespace JalneTro.OutputManagement.Print
{
    /// <summary>
    /// Exported through MEF both as an IFunctionModule and as a Prism module named by ModuleName,
    /// so that the host can find it either way.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IFunctionModule))]
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    public class PrintModule : BaseDocumentFunctionModule
    {
        /// <summary>
        /// Besides being the module name, this is the command string that
        /// ExecuteWithDocumentFunctionArgs dispatches to DoWork.
        /// </summary>
        public const string ModuleName = "Print";

        public const int WordTrue = -1;
        public const int WordFalse = 0;

        [Import]
        private IDialogService dialogService;

        // printer settings
        private byte[] privateData;
        /// <summary>
        /// Driver-specific bytes that follow the public DEVMODE fields. GetPrinterSettings refills
        /// privateData on each call. privateDataBefore keeps the copy taken at the first change, so
        /// RewindPrinterSettings can write it back.
        /// </summary>
        private byte[] privateDataBefore;
        /// <summary>
        /// Handle set by OpenPrinter and cleared by ClosePrinter. GetPrinterSettings leaves it open
        /// so that ChangePrinterSettings can call SetPrinter with it and then close it.
        /// </summary>
        private IntPtr printerHandle;
        /// <summary>
        /// Snapshot of the printer's DEVMODE before the first change in a Print call. Print resets
        /// it to default, and a dmSize of zero means no snapshot has been taken yet.
        /// </summary>
        private DEVMODE devModeBefore;

        /// <summary>
        /// Win32 spooler entry points used by the DEVMODE helpers at the end of the class.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
        private static extern int ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "DocumentProperties", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] string pDeviceName,
                                                     IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv", EntryPoint = "GetPrinter", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", EntryPoint = "SetPrinter", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int SetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int Command);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalSize(IntPtr handle);

        #region Public Properties

        /// <summary>
        /// Gets this module's unique identifier.
        /// </summary>
        public override Guid Id
        {
            // Parsed on each read, so every access returns an equal Guid value.
            get { return Guid.Parse("D0715C8D-EBE3-45D4-B5FE-7ED00BE56A5B"); }
        }

        /// <summary>
        /// Gets this module's name. Has to be unique.
        /// </summary>
        public override string Name
        {
            get { return ModuleName; }
        }

        /// <summary>
        /// Gets this module's display name.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.Resources.DisplayName; }
        }

        /// <summary>
        /// Gets this module's description.
        /// </summary>
        public override string Description
        {
            get { return Resources.Resources.Description; }
        }

        public override int FontAwesomeIcon
        {
            get { return 0xF12F; }
        }

        /// <summary>
        /// Gets this module's version.
        /// </summary>
        public override string Version
        {
            get { return "1.0"; }
        }

        /// <summary>
        /// Gets all supported document meta template identifiers.
        /// </summary>
        public override Guid[] MetaTemplateIds
        {
            get
            {
                // The six Word template kinds this module is offered for.
                return new[]
                {
                    WordStyleTemplate.ID,
                    WordLayoutTemplate.ID,
                    WordTemplate.ID,
                    WordVirtualTemplate.ID,
                    WordLabelTemplate.ID,
                    WordAddressCoverTemplate.ID
                };
            }
        }

        public override string DefaultConfiguration
        {
            get
            {
                // Reads the embedded default configuration by its resource name. DoWork merges it
                // through GetCurrentConfiguration before reading printer rules from it.
                return GetDefaultConfigurationFromResource("JalneTro.OutputManagement.Print.Configuration.defaultconfig.xml");
            }
        }

        public override bool IsAvailable
        {
            get
            {
                // The module counts as available only while both the base flag and the
                // UsePrintModule setting are true. Turning the setting off hides it even if the
                // base flag is set.
                return base.IsAvailable && JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule;
            }

            set
            {
                // The setter writes only the base flag, so the setting check in the getter still
                // applies afterwards.
                base.IsAvailable = value;
            }
        }

        #endregion

        public override void Initialize(Shared.Repository.IDataRepositoryRegistration repository)
        {
            base.Initialize(repository);
            // For an available module, the base flag is then overwritten with the UsePrintModule
            // setting, so the stored flag follows the setting from here on.
            if (!IsAvailable)
                return;
            IsAvailable = JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule;
        }

        #region IFunctionModule Members

        public override ExecutionResult Execute(DocumentEngine.Pipeline.TemplatePipeline.CreationContext context, DocumentEngine.Pipeline.TemplatePipeline.ContentContainer content, string configuration)
        {
            // Builds the argument object from services registered in the pipeline context. The
            // arguments element is looked up under a key that includes this module's Id.
            var args = context.GetService<IDocumentFunctionArgs>();
            args.DocumentData = content.GetCurrentTemplateData<byte[]>(true);
            args.Arguments = context.GetService<XElement>($"Arguments_{Id}");
            args.Settings = context.GetService<DocumentFunctionSettings>().GetViewFor(this);

            var result = ExecuteWithDocumentFunctionArgs(args, configuration);

            // Copies the argument's document bytes back into the content container after the work,
            // so that later pipeline steps see the current bytes.
            content.SetCurrentTemplateData(args.DocumentData);
            return result;
        }

        public ExecutionResult ExecuteWithDocumentFunctionArgs(IDocumentFunctionArgs arguments, string configuration)
        {
            var result = ExecutionResult.OK();

            // Only the first command is used. Null arguments, a null command list or an empty one
            // all end here with a warning and an OK result.
            var command = arguments?.Commands?.FirstOrDefault();
            if (command == null)
            {
                Trace.TraceWarning(Name + @": Missing command");
                return result;
            }

            switch (command)
            {
                // The data-loading commands are accepted as no-ops and return OK. Any other
                // unknown command is only traced.
                case "InitialData":
                case "SilentInitialData":
                case "DesignData":
                    break;
                case ModuleName:
                    result = this.DoWork(arguments, configuration);
                    break;
                default:
                    Trace.WriteLine(Name + $@": Command '{command}' not handled");
                    break;
            }

            return result;
        }

        #endregion

        #region Print implementation

        /// <summary>
        /// Prepares and shows the print dialog, then prints if the user confirms. The result is
        /// cancelled for any dialog outcome other than true, so a closed or dismissed dialog counts
        /// as a cancel.
        /// </summary>
        private ExecutionResult DoWork(IDocumentFunctionArgs arguments, string configuration)
        {
            var result = ExecutionResult.OK();
            // The wait dialog covers the slow loading of profile, configuration and printers. It
            // is stopped in the finally block, so it is gone before the modal print dialog opens,
            // even if loading throws.
            WaitDialogController.Start(Resources.Resources.WaitDialogLabel, arguments.WindowHandle, false);
            var viewModel = ServiceLocator.Current.GetInstance<PrintViewModel>();

            try
            {
                // load lists
                var userProfile = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()).Service.GetProfile(arguments.Profile.ProfileId);
                // Errors from building the configuration are merged into result, and an empty
                // string is used as the fallback value.
                var configData = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration), false), "").Xml;
                // Printers are listed by name here; the priority values set by GetPrinters are
                // handed on to PrintDefinition.GenerateDefinition along with the list.
                var printers = GetPrinters(configData).OrderBy(t => t.Name).ToList();
                viewModel.Printers = new ObservableCollection<PrinterDevice>(printers);
                viewModel.Definition = PrintDefinition.GenerateDefinition(arguments, configData, printers, userProfile?.OrganizationUnitId);

                // check multi letter
                var contacts = arguments.GetCxml<JalneTroContactsPart>();
                // The multi-letter option is offered only when there is more than one contact and
                // the contacts part is flagged as multi-letter.
                if (contacts.Contacts.Count > 1 && contacts.IsMultiLetter)
                {
                    viewModel.IsMultiLetterEnabled = true;
                }
            }
            finally
            {
                WaitDialogController.Stop(true, true);
            }

            System.Diagnostics.Trace.TraceInformation("PrintModule: Showing dialog");
            this.dialogService.ShowDialog(viewModel, arguments.WindowHandle);
            System.Diagnostics.Trace.TraceInformation("PrintModule: Dialog closed");
            // Print checks for the print definition part in the custom XML, so the chosen
            // definition has to be written with UpdateCxml before Print runs.
            if (viewModel.DialogResult != null && viewModel.DialogResult == true)
            {
                var printDefinition = new JalneTroPrintDefinitionPart { PrintDefinition = viewModel.Definition };
                arguments.UpdateCxml(printDefinition);

                // print as unbound document and restore the binding mode afterwards
                var documentPart = arguments.GetCxml<JalneTroDocumentPart>();
                // The binding mode is saved, the document is printed in EditTemplate mode, and the
                // saved mode is then written back. If Print throws, the restore lines are skipped.
                var bindingMode = documentPart.BindingMode;
                documentPart.BindingMode = JalneTroDocumentModeEnum.EditTemplate;
                arguments.UpdateCxml(documentPart);
                this.Print(arguments);
                documentPart.BindingMode = bindingMode;
                arguments.UpdateCxml(documentPart);
            }

            if (viewModel.DialogResult != true)
            {
                result.Cancel();
            }
            return result;
        }

        /// <summary>
        /// Prints the current document bytes through a private, hidden Word instance, using the
        /// print definition stored in the custom XML. Errors inside the main block are logged and
        /// not rethrown, so a failed print still returns normally to DoWork.
        /// </summary>
        private void Print(IDocumentFunctionArgs arguments)
        {
            // Nothing is printed unless DoWork or some other caller has stored a print definition
            // part in the document.
            if (!arguments.GetCxmlNamespaces().Contains("http://schema.jalnetro.com/JalneTroPrintDefinitionPart/1"))
                return;

            // create a local copy of the file for further processing
            // -----------------------------------------------------
            System.Diagnostics.Trace.TraceInformation("PrintModule: Creating temporary file");
            // The temporary file gets a new GUID name and keeps the extension of the document's
            // file name.
            var tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + Path.GetExtension(arguments.FileName));
            // Creating and disposing the file at once makes sure it exists without keeping a
            // handle open. It is filled later with File.WriteAllBytes on each pass.
            File.Create(tempFile).Dispose();
            var tempFileInfo = new FileInfo(tempFile);
            if (!tempFileInfo.Exists)
                return;

            // open word document
            // -------------------
            System.Diagnostics.Trace.TraceInformation("PrintModule: Getting word application");
            Word.Application wordApp;

            // Creating the Word instance is tried twice. A second failure propagates to the
            // caller, because it happens before the try block.
            try
            {
                wordApp = new Word.Application();
            }
            catch (Exception) // sometimes the first attempt fails, so we try again
            {
                wordApp = new Word.Application();
            }

            var documents = wordApp.Documents;
            Word.Document document = null;
            wordApp.Visible = false;
            PrintDefinition layoutData = null;
            string currentPrinter = null;
            // Clears the DEVMODE snapshot, so that ChangePrinterSettings captures the printer's
            // state afresh for this print run.
            devModeBefore = default(DEVMODE);
            // These defaults are what the finally block writes back if an exception occurs before
            // the real option values are read.
            bool rewindPrinter = true;
            bool updateFieldsAtPrintOption = true;
            bool updateFieldsWithTrackedChangesAtPrintOption = true;
            bool updateLinksAtOpenOption = true;
            bool updateLinksAtPrintOption = true;
            try
            {
                var missing = System.Reflection.Missing.Value;
                var fileName = tempFileInfo.FullName;

                // prevent field and link updates while printing
                // ---------------------------------------------
                updateFieldsAtPrintOption = wordApp.Options.UpdateFieldsAtPrint;
                updateLinksAtOpenOption = wordApp.Options.UpdateLinksAtOpen;
                updateLinksAtPrintOption = wordApp.Options.UpdateLinksAtPrint;
                wordApp.Options.UpdateFieldsAtPrint = false;
                wordApp.Options.UpdateLinksAtOpen = false;
                wordApp.Options.UpdateLinksAtPrint = false;
                // The tracked-changes field option is read and set only when the helper reports
                // Office 2010 or higher. The finally block applies the same check when restoring
                // it.
                if (OfficeVersionHelper.IsOffice2010OrHigher(wordApp.Version))
                {
                    updateFieldsWithTrackedChangesAtPrintOption = wordApp.Options.UpdateFieldsWithTrackedChangesAtPrint;
                    wordApp.Options.UpdateFieldsWithTrackedChangesAtPrint = false;
                }

                IDocumentFunctionArgs childArguments = null;

                JalneTroPrintDefinitionPart printDefinitionPart = arguments.GetCxml<JalneTroPrintDefinitionPart>();
                // For a multi-letter print, a child argument set is built that runs the
                // recipient-switching document functions through the client pipeline, one
                // recipient per pass.
                if (printDefinitionPart.PrintDefinition.MultiLetter)
                {
                    childArguments = new DocumentFunctionArgs()
                    {
                        Arguments = arguments.Arguments,
                        Commands = new[] { "ChangeRecipientAddress" },
                        Configuration = arguments.Configuration,
                        DocumentData = new byte[arguments.DocumentData.Length],
                        DocumentId = arguments.DocumentId,
                        DocumentLanguageId = arguments.DocumentLanguageId,
                        UILanguageId = arguments.UILanguageId,
                        FileName = arguments.FileName,
                        IsFileSaved = arguments.IsFileSaved,
                        MetaTemplateId = arguments.MetaTemplateId,
                        Profile = arguments.Profile,
                        Sender = arguments.Sender,
                        Settings = arguments.Settings,
                        ShapeStates = arguments.ShapeStates,
                        TemplateId = arguments.TemplateId,
                        WindowHandle = arguments.WindowHandle
                    };
                    // The child gets its own copy of the document bytes, so the pipeline changes
                    // the copy and arguments.DocumentData stays as it was.
                    Array.Copy(arguments.DocumentData, childArguments.DocumentData, arguments.DocumentData.Length);

                    if (childArguments.Settings == null)
                    {
                        childArguments.Settings = new Dictionary<string, string>();
                    }
                    // set ShowDialog=false
                    childArguments.Settings["ShowDialog"] = false.ToString();

                    // SaveAs = Copy
                    JalneTroDocumentPart documentStateInformation = childArguments.GetCxml<JalneTroDocumentPart>();
                    documentStateInformation.BindingMode = JalneTroDocumentModeEnum.EditTemplate;
                    childArguments.UpdateCxml(documentStateInformation);

                    // primary select one contact
                    JalneTroContactsPart ooContactsPart = childArguments.GetCxml<JalneTroContactsPart>();
                    // Exactly one contact, the first, is marked as selected before the first pass.
                    // Later passes move on through NextRecipientAddressAction. With no contacts,
                    // the part is left unchanged.
                    if (ooContactsPart.Contacts.Count > 0)
                    {
                        ooContactsPart.Contacts.ForEach(x => x.Selected = false);
                        ooContactsPart.Contacts.First().Selected = true;
                        childArguments.UpdateCxml(ooContactsPart);
                    }
                }

                // Each pass writes one version of the document to the temporary file, opens it,
                // prints it and closes it. Without multi-letter there is a single pass. With
                // multi-letter, the loop repeats until the pipeline returns a result other than OK
                // or an exception leaves the loop.
                do
                {
                    // if multi letter
                    if (childArguments != null)
                    {
                        System.Diagnostics.Trace.TraceInformation("PrintModule: Updating recipients for multi letter");
                        JalneTroPipelineHelper pipeline = new ClientSideJalneTroPipeline(ServiceLocator.Current.GetInstance<IRepositoryProxy>());
                        // A failed or finished recipient step sets childArguments to null. The
                        // continue then jumps to the loop condition, which ends the loop without
                        // printing this pass.
                        if (pipeline.ExecuteDocumentFunctions(childArguments).GetResultType() != ExecutionResultType.OK)
                        {
                            childArguments = null;
                            continue;
                        }
                        File.WriteAllBytes(tempFile, childArguments.DocumentData);
                        // The first pass uses ChangeRecipientAddress. Every later pass asks the
                        // pipeline for NextRecipientAddressAction instead.
                        if (childArguments.Commands.Contains("ChangeRecipientAddress"))
                        {
                            childArguments.Commands = new[] { "NextRecipientAddressAction" };
                        }
                    }
                    else
                    {
                        File.WriteAllBytes(tempFile, arguments.DocumentData);
                    }

                    System.Diagnostics.Trace.TraceInformation("PrintModule: Opening temporary file ({0})", tempFile);

                    // Opens the temporary file read-only, without adding it to the recent files
                    // list, and with Visible passed as true.
                    document = documents.Open(fileName, missing, true, false, missing, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing);
                    if (document != null)
                    {
                        // remove field data
                        document.UnlinkFields(DocumentExtension.DefaultFieldTypesToUnlink);

                        document.ActiveWindow.View.Type = Word.Enums.WdViewType.wdPrintView;

                        // process paper settings for each section
                        var sections = document.Sections;

                        // layoutData being non-null later tells the finally block that printer
                        // settings may have been changed and must be reset.
                        layoutData = printDefinitionPart.PrintDefinition;

                        for (var i = 0; i < sections.Count; i++)
                        {
                            Trace.TraceInformation("PrintModule: Processing section {0}", i);
                            // Document sections beyond the definition's list reuse the last
                            // defined section. For example, with 2 defined sections and 4 document
                            // sections, sections 3 and 4 use definition section 2. With no defined
                            // sections the value is null and the section is skipped.
                            var printSection = layoutData.Sections.LastOrDefault();
                            if (i < layoutData.Sections.Count)
                            {
                                printSection = layoutData.Sections[i];
                            }
                            if (printSection == null)
                                continue;

                            // we use index 1 to avoid a silly bug in office object model
                            Word.PageSetup pageSetup = sections[i + 1].PageSetup;

                            // tray
                            Word.Enums.WdPaperTray trayId;
                            // The configured tray is converted to a string and parsed into Word's
                            // paper tray enum. A value that doesn't parse leaves that tray setting
                            // unchanged.
                            if (Enum.TryParse(Convert.ToString(printSection.FirstTray), out trayId))
                            {
                                pageSetup.FirstPageTray = trayId;
                            }
                            if (Enum.TryParse(Convert.ToString(printSection.Tray), out trayId))
                            {
                                pageSetup.OtherPagesTray = trayId;
                            }

                            // top margin
                            var topMargin = printSection.TopMargin * 28.35f;
                            if (pageSetup.TopMargin + topMargin < 0)
                            {
                                pageSetup.BottomMargin -= pageSetup.TopMargin;
                                pageSetup.TopMargin = 0;
                            }
                            else if (pageSetup.BottomMargin - topMargin < 0)
                            {
                                pageSetup.TopMargin += pageSetup.BottomMargin;
                                pageSetup.BottomMargin = 0;
                            }
                            else
                            {
                                pageSetup.TopMargin += topMargin;
                                pageSetup.BottomMargin -= topMargin;
                            }

                            // left margin
                            var leftMargin = printSection.LeftMargin * 28.35f;
                            if (pageSetup.LeftMargin + leftMargin < 0)
                            {
                                pageSetup.RightMargin -= pageSetup.LeftMargin;
                                pageSetup.LeftMargin = 0;
                            }
                            else if (pageSetup.RightMargin - leftMargin < 0)
                            {
                                pageSetup.LeftMargin += pageSetup.RightMargin;
                                pageSetup.RightMargin = 0;
                            }
                            else
                            {
                                pageSetup.LeftMargin += leftMargin;
                                pageSetup.RightMargin -= leftMargin;
                            }
                        }

                        // set shape and sign state
                        Trace.TraceInformation("PrintModule: Updating shape states");
                        // The user's printer is captured only on the first pass. Later passes
                        // would otherwise record the printer that was switched in below.
                        if (currentPrinter == null)
                        {
                            currentPrinter = wordApp.ActivePrinter;
                        }
                        // Each placeholder shape is switched on only when its flag in the
                        // definition has a value and that value is true. Null flags count as
                        // false.
                        var shapeHolder = new ShapeStateHolder(document, SenderType.PrintComposer, () => arguments.DocumentLanguageId);
                        shapeHolder.OverrideShapeState(new Dictionary<string, bool> {
                            { "###Logo###", layoutData.Logo.HasValue && layoutData.Logo.Value },
                            { "###DraftMode###", layoutData.Draft.HasValue && layoutData.Draft.Value },
                            { "###FaxStamper###", layoutData.Fax.HasValue && layoutData.Fax.Value },
                            { "###VectorSignature###", layoutData.VectorSignature.HasValue && layoutData.VectorSignature.Value },
                            { "###Campaign###", layoutData.Campaign.HasValue && layoutData.Campaign.Value }
                        });

                        // set printer name - workaround to PrintOut method missing printer argument option
                        Trace.TraceInformation("PrintModule: Updating printer settings");
                        wordApp.ActivePrinter = layoutData.PrinterName;

                        // change printer settings
                        ChangePrinterSettings(layoutData.PrinterName, layoutData);

                        // Holding both Alt keys replaces printing with a raw DEVMODE dump. The
                        // user's answer in the dump dialog then decides whether the printer
                        // settings are reset in the finally block.
                        if (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.RightAlt))
                        {
                            rewindPrinter = DumpDevMode(layoutData.PrinterName);
                        }
                        else
                        {
                            try
                            {
                                // A PrintRangeOfPages of zero prints the whole document. Any other
                                // value prints the page string in layoutData.Pages. Background is
                                // false in both calls, so PrintOut returns before the document is
                                // closed below.
                                if (layoutData.PrintRangeOfPages == 0)
                                {
                                    Trace.TraceInformation("PrintModule: Printing all pages");
                                    document.PrintOut(false, missing, missing, missing, missing, missing, missing, layoutData.Copies);
                                }
                                else
                                {
                                    Trace.TraceInformation("PrintModule: Printing selected pages");
                                    document.PrintOut(false, missing, Word.Enums.WdPrintOutRange.wdPrintRangeOfPages, missing, missing, missing, missing, layoutData.Copies, layoutData.Pages);
                                }
                            }
                            catch (Exception e)
                            {
                                // The error is shown to the user and then rethrown, so the outer
                                // catch logs it and the loop stops.
                                DialogHelper.MessageBox(arguments.WindowHandle, e.GetBaseException().Message, JalneTro.Core.Resources.WindowTitleDocumentFunctionsPrint, DialogHelper.MessageBoxOptions.Modal);
                                throw;
                            }
                        }
                        // The document is closed without saving, so the margin and shape changes
                        // never reach the temporary file's content.
                        document.Close(Word.Enums.WdSaveOptions.wdDoNotSaveChanges, Word.Enums.WdOriginalFormat.wdOriginalDocumentFormat, false);

                        // Nulling the reference stops the finally block from closing the same
                        // document a second time.
                        document = null;

                        Trace.TraceInformation("PrintModule: Document closed");
                    }
                }
                while (childArguments != null);
            }
            catch (Exception e)
            {
                // Exceptions end the current pass and any remaining multi-letter passes, and are
                // only logged. The finally block still restores Word and the printer.
                Trace.TraceError("Print exception: {0}", e);
            }
            finally
            {
                System.Diagnostics.Trace.TraceInformation("PrintModule: Reset word options");
                // Writes back the option values read earlier, or the true defaults if the failure
                // came before they were read.
                wordApp.Options.UpdateFieldsAtPrint = updateFieldsAtPrintOption;
                wordApp.Options.UpdateLinksAtOpen = updateLinksAtOpenOption;
                wordApp.Options.UpdateLinksAtPrint = updateLinksAtPrintOption;
                if (OfficeVersionHelper.IsOffice2010OrHigher(wordApp.Version))
                {
                    wordApp.Options.UpdateFieldsWithTrackedChangesAtPrint = updateFieldsWithTrackedChangesAtPrintOption;
                }
                // Set only when an exception left a document open between Open and Close.
                if (document != null)
                {
                    document.Close(Word.Enums.WdSaveOptions.wdDoNotSaveChanges, Word.Enums.WdOriginalFormat.wdOriginalDocumentFormat, false);
                    document = null;
                }

                // reset printer
                if (layoutData != null)
                {
                    // Printer settings are reset unless a DEVMODE dump was taken and the user
                    // declined the reset. Word's active printer is set back to the one captured on
                    // the first pass.
                    if (rewindPrinter)
                    {
                        RewindPrinterSettings(layoutData.PrinterName);
                    }
                    wordApp.ActivePrinter = currentPrinter;
                }

                // close word
                wordApp.Quit(Word.Enums.WdSaveOptions.wdDoNotSaveChanges, Word.Enums.WdOriginalFormat.wdOriginalDocumentFormat, false);
                wordApp = null;
                // Two collect-and-finalize rounds let objects freed by finalizers in the first
                // round be collected in the second, releasing the remaining references to the
                // closed Word instance.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                System.Diagnostics.Trace.TraceInformation("PrintModule: Word closed");
            }
            // The temporary file is removed once Word has quit and no document is open on it any
            // more.
            File.Delete(tempFile);
        }


        /// <summary>
        /// Gets a collection of installed printers.
        /// </summary>
        /// <returns></returns>
        private List<PrinterDevice> GetPrinters(XDocument xml)
        {
            // For each installed printer, the priority is set from the configuration and then from
            // the user settings. Tray margins are also adjusted from the configuration.
            var printers = PrinterHelper.GetPrinters();
            // search in configuration xml
            foreach (var printer in printers)
            {
                var printerName = printer.Name.ToUpperInvariant();
                // Printer rules are matched by DeviceId without regard to case, and only the first
                // matching rule supplies the priority.
                var printerRules = xml.XPathSelectElements("/Configuration/Printer")
                    .Where(p => p.Attribute("DeviceId") != null && p.Attribute("DeviceId").Value.ToUpperInvariant() == printerName)
                    .ToList();
                var printerRule = printerRules.FirstOrDefault();
                if (printerRule != null)
                {
                    // check priority
                    int priority;
                    // A rule without a Priority attribute gives int.MaxValue. A Priority that
                    // doesn't parse leaves the printer's priority as PrinterHelper returned it. A
                    // printer with no rule also gets int.MaxValue.
                    if (int.TryParse(printerRule.Attribute("Priority") != null ? printerRule.Attribute("Priority").Value : Convert.ToString(int.MaxValue), out priority))
                    {
                        printer.Priority = priority;
                    }

                }
                else
                {
                    printer.Priority = int.MaxValue;
                }

                // recheck priority from setting, overrides configXML
                if (JalneTroSettingsProvider<JalneTroSettings>.Settings.PrinterPriority != null)
                {
                    // Setting entries have the form "name|number" and are matched by a
                    // case-insensitive prefix of the printer name plus the bar. For example,
                    // "Office Laser|5" gives priority 5 to the printer "Office Laser". A
                    // non-numeric part after the bar makes Convert.ToInt32 throw.
                    var setting = JalneTroSettingsProvider<JalneTroSettings>.Settings.PrinterPriority.FirstOrDefault(t => t.ToUpperInvariant().StartsWith(printer.Name.ToUpperInvariant() + "|"));
                    if (setting != null)
                    {
                        printer.Priority = Convert.ToInt32(setting.Substring(setting.IndexOf("|", StringComparison.Ordinal) + 1));
                    }
                }

                // search in configuration xml for margins settings
                foreach (var tray in printerRules.SelectMany(p => p.Elements("Tray")).Where(t => t.Attribute("TopMargin") != null || t.Attribute("LeftMargin") != null))
                {
                    // Configured trays are matched to the printer's trays by numeric Id. A tray
                    // element without an Id uses -1. A non-numeric Id makes Convert.ToInt32 throw.
                    var existingTray = printer.Trays.FirstOrDefault(t => t.Id == (tray.Attribute("Id") != null ? Convert.ToInt32(tray.Attribute("Id").Value) : -1));
                    if (existingTray != null)
                    {
                        // adjust top margin
                        int topMargin;
                        // Each margin is replaced only when its attribute is present and parses as
                        // an integer. Otherwise the tray keeps its current value.
                        if (tray.Attribute("TopMargin") != null && int.TryParse(tray.Attribute("TopMargin").Value, out topMargin))
                        {
                            existingTray.TopMargin = topMargin;
                        }
                        // adjust left margin
                        int leftMargin;
                        if (tray.Attribute("LeftMargin") != null && int.TryParse(tray.Attribute("LeftMargin").Value, out leftMargin))
                        {
                            existingTray.LeftMargin = leftMargin;
                        }
                    }
                }
            }

            return printers;
        }

        #endregion

        #region DEVMODE Handling

        /// <summary>
        /// Opens a spooler handle for the printer and stores it in printerHandle for the helpers
        /// that follow. The PRINTER_DEFAULTS buffer is needed only for the call and is freed
        /// straight after it.
        /// </summary>
        private bool OpenPrinter(string printerName)
        {
            var defaults = new PRINTER_DEFAULTS
            {
                pDatatype = IntPtr.Zero,
                pDevMode = IntPtr.Zero,
                DesiredAccess = 8 // PRINTER_ACCESS_USE
            };
            var type = IntPtr.Zero;
            try
            {
                type = Marshal.AllocCoTaskMem(Marshal.SizeOf(defaults));
                Marshal.StructureToPtr(defaults, type, true);
                return Convert.ToInt32(OpenPrinter(printerName, out printerHandle, type)) >= 0;
            }
            finally
            {
                if (type != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(type);
                }
            }
        }

        /// <summary>
        /// Does nothing when no handle is stored. Otherwise it closes the handle and clears the
        /// field, so a second call has no effect.
        /// </summary>
        private void ClosePrinter()
        {
            if (printerHandle == IntPtr.Zero)
                return;

            ClosePrinter(printerHandle);
            printerHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Reads the printer's current DEVMODE, applies the definition's duplex, copies and draft
        /// settings, and writes it back as the per-user DEVMODE through SetPrinter at level 9. It
        /// depends on GetPrinterSettings leaving printerHandle open, and it closes that handle
        /// itself.
        /// </summary>
        private bool ChangePrinterSettings(string printerName, PrintDefinition definition)
        {
            var newSettings = GetPrinterSettings(printerName);
            // Only the first change in a Print call stores the "before" state. With multi-letter,
            // later passes therefore keep the original settings for the reset and not those of an
            // earlier pass.
            if (devModeBefore.dmSize == 0)
            {
                devModeBefore = newSettings;
                privateDataBefore = privateData;
            }
            // The duplex mode is set only if the driver reports duplex support in dmFields.
            // Otherwise dmDuplex is left as read.
            if ((newSettings.dmFields & DM.Duplex) != 0)
            {
                switch (definition.Duplex)
                {
                    case System.Printing.Duplexing.TwoSidedLongEdge:
                        newSettings.dmDuplex = 2; // DMDUP_VERTICAL
                        break;
                    case System.Printing.Duplexing.TwoSidedShortEdge:
                        newSettings.dmDuplex = 3; // DMDUP_HORIZONTAL
                        break;
                    default:
                        newSettings.dmDuplex = 1; // DMDUP_SIMPLEX
                        break;
                }
            }
            // Copies is cast to short, which is the width of the DEVMODE field.
            newSettings.dmCopies = (short)definition.Copies;
            if (definition.SaveMode)
            {
                newSettings.dmPrintQuality = -1; // DMRES_DRAFT
            }

            var pDevMode = IntPtr.Zero;
            var pPrinterInfo = IntPtr.Zero;
            try
            {
                // The buffer holds the public fields plus the driver's private bytes. The private
                // bytes are placed straight after dmSize bytes.
                pDevMode = Marshal.AllocCoTaskMem(newSettings.dmSize + newSettings.dmDriverExtra);
                Marshal.StructureToPtr(newSettings, pDevMode, true);

                // The private data is copied back only when its length matches the dmDriverExtra
                // of the captured state. Otherwise that tail of the buffer is left as allocated.
                if (devModeBefore.dmDriverExtra > 0 && privateData != null && devModeBefore.dmDriverExtra == privateData.Length)
                {
                    IntPtr device = new IntPtr(pDevMode.ToInt64() + devModeBefore.dmSize);
                    Marshal.Copy(privateData, 0, device, privateData.Length);
                }

                var info = new PRINTER_INFO_9
                {
                    pDevMode = pDevMode
                };

                pPrinterInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(info));
                Marshal.StructureToPtr(info, pPrinterInfo, true);

                int setResult = SetPrinter(printerHandle, 9, pPrinterInfo, 0);
                NativeMethods.CheckForWin32Error(setResult, printerName);

                ClosePrinter();
                return setResult != 0;
            }
            finally
            {
                if (pDevMode != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pDevMode);
                }
                if (pPrinterInfo != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pPrinterInfo);
                }
            }
        }

        /// <summary>
        /// Writes the DEVMODE and private data captured before the first change back as the
        /// printer's per-user settings. It opens its own handle and closes it after SetPrinter. If
        /// the printer can't be opened, it does nothing.
        /// </summary>
        private void RewindPrinterSettings(string printerName)
        {
            if (!OpenPrinter(printerName))
                return;

            var pDevMode = IntPtr.Zero;
            var pPrinterInfo = IntPtr.Zero;
            try
            {
                pDevMode = Marshal.AllocCoTaskMem(devModeBefore.dmSize + devModeBefore.dmDriverExtra);
                Marshal.StructureToPtr(devModeBefore, pDevMode, true);

                if (devModeBefore.dmDriverExtra > 0 && privateDataBefore != null && devModeBefore.dmDriverExtra == privateDataBefore.Length)
                {
                    IntPtr device = new IntPtr(pDevMode.ToInt64() + devModeBefore.dmSize);
                    Marshal.Copy(privateDataBefore, 0, device, privateDataBefore.Length);
                }

                var info = new PRINTER_INFO_9
                {
                    pDevMode = pDevMode
                };

                pPrinterInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(info));
                Marshal.StructureToPtr(info, pPrinterInfo, true);

                NativeMethods.CheckForWin32Error(SetPrinter(printerHandle, 9, pPrinterInfo, 0), printerName);

                ClosePrinter();
            }
            finally
            {
                if (pDevMode != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pDevMode);
                }
                if (pPrinterInfo != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pPrinterInfo);
                }
            }
        }

        /// <summary>
        /// Returns the printer's per-user DEVMODE and stores its private bytes in privateData. If
        /// the printer can't be opened, a DEVMODE with only dmSize set comes back, and
        /// printerHandle is left open for the next SetPrinter.
        /// </summary>
        private DEVMODE GetPrinterSettings(string printerName)
        {
            DEVMODE dm = new DEVMODE() { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };

            if (!OpenPrinter(printerName))
                return dm;

            // obtain the buffer size for the DEVMODE structure
            int hr;
            int needed;
            // The first call with no buffer only reports the needed size. The second call fills a
            // buffer of that size.
            GetPrinter(printerHandle, 9, IntPtr.Zero, 0, out needed);
            if (needed > 0)
            {
                var handle = IntPtr.Zero;
                var buffer = IntPtr.Zero;
                try
                {
                    handle = Marshal.AllocCoTaskMem(needed);
                    int bytesNeeded;

                    hr = Convert.ToInt32(GetPrinter(printerHandle, 9, handle, needed, out bytesNeeded));
                    if (NativeMethods.CheckForWin32Error(hr, printerName))
                    {
                        var pInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(handle, typeof(PRINTER_INFO_9));
                        // When no per-user DEVMODE is stored, the driver's default is used
                        // instead. DocumentProperties with mode 0 returns the needed size, and
                        // mode 2 then fills the buffer.
                        if (pInfo.pDevMode == IntPtr.Zero)
                        {
                            // If DEVMODE is empty, use DocumentProperties call to populate DEVMODE
                            hr = DocumentProperties(IntPtr.Zero, printerHandle, printerName, IntPtr.Zero, IntPtr.Zero, 0);
                            if (!NativeMethods.CheckForWin32Error(hr, printerName))
                                return dm;

                            buffer = Marshal.AllocCoTaskMem(hr);
                            // Get the default DevMode from printer driver (DM_OUT_BUFFER)
                            DocumentProperties(IntPtr.Zero, printerHandle, printerName, buffer, IntPtr.Zero, 2);
                            dm = (DEVMODE)Marshal.PtrToStructure(buffer, typeof(DEVMODE));

                            // read private data too
                            privateData = new byte[dm.dmDriverExtra];
                            Marshal.Copy(new IntPtr(buffer.ToInt64() + dm.dmSize), privateData, 0, dm.dmDriverExtra);
                        }
                        else
                        {
                            // DEVMODE already loaded from PRINTER_INFO_9
                            dm = (DEVMODE)Marshal.PtrToStructure(pInfo.pDevMode, typeof(DEVMODE));

                            // read private data too
                            privateData = new byte[dm.dmDriverExtra];
                            // The private data is copied out of the spooler buffer before that
                            // buffer is freed in the finally block.
                            Marshal.Copy(new IntPtr((pInfo.pDevMode).ToInt64() + dm.dmSize), privateData, 0, dm.dmDriverExtra);
                        }
                    }
                }
                finally
                {
                    if (handle != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(handle);
                    }
                    if (buffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(buffer);
                    }
                }
            }

            return dm;
        }

        #region DUMP PRINTER DEVMODE

        /// <summary>
        /// Writes the printer's current DEVMODE, public fields and private bytes, as raw bytes to a
        /// time-stamped file in the temp folder. It then asks whether to reset the printer. The
        /// return value becomes rewindPrinter in Print, and every path that doesn't show the dialog
        /// returns true.
        /// </summary>
        private bool DumpDevMode(string printerName)
        {
            if (!OpenPrinter(printerName))
                return true;

            // obtain the buffer size for the DEVMODE structure
            int hr;
            int needed;
            GetPrinter(printerHandle, 9, IntPtr.Zero, 0, out needed);
            if (needed > 0)
            {
                var handle = IntPtr.Zero;
                var buffer = IntPtr.Zero;
                try
                {
                    handle = Marshal.AllocCoTaskMem(needed);
                    int bytesNeeded;

                    hr = Convert.ToInt32(GetPrinter(printerHandle, 9, handle, needed, out bytesNeeded));
                    if (NativeMethods.CheckForWin32Error(hr, printerName))
                    {
                        var filePath = Path.GetTempPath() + "DevModeDump" + DateTime.Now.ToString("ddMMyyyyhhmmss") + ".bin";
                        var pInfo = (PRINTER_INFO_9)Marshal.PtrToStructure(handle, typeof(PRINTER_INFO_9));
                        if (pInfo.pDevMode == IntPtr.Zero)
                        {
                            // If DEVMODE is empty, use DocumentProperties call to populate DEVMODE
                            hr = DocumentProperties(IntPtr.Zero, printerHandle, printerName, IntPtr.Zero, IntPtr.Zero, 0);
                            if (!NativeMethods.CheckForWin32Error(hr, printerName))
                                return true;

                            buffer = Marshal.AllocCoTaskMem(hr);
                            // Get the default DevMode from printer driver (DM_OUT_BUFFER)
                            DocumentProperties(IntPtr.Zero, printerHandle, printerName, buffer, IntPtr.Zero, 2);
                            var newSettings = (DEVMODE)Marshal.PtrToStructure(buffer, typeof(DEVMODE));
                            using (var fs = new FileStream(filePath, FileMode.Create))
                            {
                                // Exactly dmSize plus dmDriverExtra bytes are written, byte by
                                // byte, from the buffer the driver filled.
                                for (int index = 0; index < newSettings.dmSize + newSettings.dmDriverExtra; ++index)
                                {
                                    fs.WriteByte(Marshal.ReadByte(buffer, index));
                                }
                            }
                        }
                        else
                        {
                            // DEVMODE already loaded from PRINTER_INFO_9
                            var newSettings = (DEVMODE)Marshal.PtrToStructure(pInfo.pDevMode, typeof(DEVMODE));
                            using (var fs = new FileStream(filePath, FileMode.Create))
                            {
                                for (int index = 0; index < newSettings.dmSize + newSettings.dmDriverExtra; ++index)
                                {
                                    fs.WriteByte(Marshal.ReadByte(pInfo.pDevMode, index));
                                }
                            }
                        }
                        // Answering Yes returns true, so the settings changed for this print are
                        // reset. Answering No keeps them on the printer.
                        var response = MessageBox.Show("Printer device mode dumped to '" + filePath + "'.\n\nWould you like to reset the printer settings?", "Dump successful",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        return response == MessageBoxResult.Yes;
                    }
                }
                finally
                {
                    if (handle != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(handle);
                    }
                    if (buffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(buffer);
                    }
                }
            }
            return true;
        }

        #endregion

        #endregion
    }
}
