/*
 * Runs the recipient-address step of document creation by dispatching on a command read from the
 * creation context. Most commands load the document part and contacts part from the template's
 * custom XML store, build a merged configuration, change the contact list or which contact is
 * selected, then rebuild the document content, write both parts back and pass the contacts to
 * every registered address-provider storage. Exactly which contact is rendered depends on the
 * Selected flag on ContactItem, which the dialog, the next and previous handlers and the
 * multi-letter export all read and set. SaveAsMultiLetter runs the client pipeline again once per
 * contact, turns each generated document into a PDF through a hidden Word instance and can merge
 * the PDFs with PdfSharp. The wizard entry point shows the same recipient dialog and turns the
 * chosen contacts into settings and arguments XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.Core.DialogService;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Core.WaitDialog;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.RecipientAddresses.ViewModel;
using JalneTro.Security.Cryptography;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Resources = JalneTro.RecipientAddresses.Resources;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;

namespace JalneTro.RecipientAddresses {
    /// <summary>
    /// Exported to MEF both as a Prism module named "RecipientAddresses" and as an IFunctionModule.
    /// It adds the dialog-, Word- and PDF-based commands on top of the inherited base module, whose
    /// configuration, contact-parsing and content-filling helpers it calls throughout.
    /// </summary>
    [ModuleExport("RecipientAddresses", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class RecipientAddressesModule : Server.RecipientAddresses.RecipientAddressesModule, IWpfWizardModule {
        #region Imports

        #pragma warning disable 0649

        /// <summary>
        /// Set by MEF composition rather than in code, which is why warning 0649 is suppressed
        /// around it. Only ShowDialog uses it, to display the recipient view model.
        /// </summary>
        [Import]
        private IDialogService dialogService;

        #pragma warning restore 0649

        #endregion

        /// <summary>
        /// The result starts as OK, and each sub-step is folded into it with += or
        /// MergeAndReturnValue, so warnings pile up instead of stopping the run. A cancelled
        /// sub-step returns at once, before any part is written back.
        /// </summary>
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration) {
            var result = ExecutionResult.OK();

            // Get document function command
            string command = GetCommand(context);

            // Returning here leaves the template data untouched, because the write-back at the end
            // of the method is never reached.
            if (command == null) {
			    Trace.TraceWarning(this.Name + ": Missing command");
                return result;
            }

            // Get document function module document part
            var arguments = content.GetCurrentTemplateData<ICustomXmlStore>();

            // Handle command
            switch (command) {
                // These four commands share one path. SilentInitialData passes silentMode so the
                // dialog is skipped, and ConnectUpdate first empties the stored contacts so the
                // incoming ones replace them rather than being added.
                case "InitialData":
                case "SilentInitialData":
                case "ConnectUpdate":
                case "ChangeRecipientAddress":
 
                    #region Commands for full, update or adjustment

                    {
                        var documentPart = arguments.GetCustomXmlPart<JalneTroDocumentPart>();
                        documentPart.CreateSections(); //ensure sections (loads canton/city sections if pipeline was not loaded from cxml)

                        var contactsPart = arguments.GetCustomXmlPart<JalneTroContactsPart>();

                        // Get configuration
                        var mergeConfiguration = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)), "");

                        // Create resource providers
                        var salutationsProvider = new SalutationsProvider(GetSalutationsConfiguration(mergeConfiguration));
                        var letterSalutationsProvider = new LetterSalutationsProvider(GetLetterSalutationsConfiguration(mergeConfiguration));
                        var greetingFormulaProvider = new GreetingFormulaProvider(GetGreetingFormulasConfiguration(mergeConfiguration));
                        var shippingMethodProvider = new ShippingMethodProvider(GetShippingMethodsConfiguration(mergeConfiguration));

                        // Get default countryCode from configuration
                        var defaultCountryCodeElement = mergeConfiguration.Xml.Descendants("DefaultCountryCode").FirstOrDefault();
                        // A missing DefaultCountryCode element gives an empty string, which is
                        // then passed to the contact parser as the fallback country.
                        var defaultCountryCode = defaultCountryCodeElement == null ? "" : defaultCountryCodeElement.Value;

                        // Create contact list from initial data
                        // If connect update command, clear contact items
                        if (command == "ConnectUpdate") {
                            // For the other three commands the contacts parsed below are appended
                            // to the contacts already stored in the part.
                            contactsPart.Contacts.Clear();
                        }

                        // Country settings are read before the contacts, so they are localized
                        // with the current configuration. Warnings are merged by the later call.
                        UpdateConfiguration(mergeConfiguration, contactsPart);

                        // The raw arguments are looked up as a context service keyed by this
                        // module's Id; for example, an Id of 7 gives the key "Arguments_7". The
                        // parsed contacts are localized with the document LCID, the custom country
                        // list and the English-country-name flag set by the UpdateConfiguration
                        // call just above.
                        var contactListFromXml = result.MergeAndReturnValue(GetContactListFromArguments(context.GetService<XElement>(string.Format("Arguments_{0}", this.Id)), 
                                                salutationsProvider, letterSalutationsProvider, greetingFormulaProvider, CustomCountries, UseEnglishCountryNames, documentPart.LCID, defaultCountryCode),"");

                        // If no contact list could be built, the stored contacts stay as they are:
                        // still present for three of the commands, and emptied for ConnectUpdate.
                        if (contactListFromXml != null) {
                            contactsPart.Contacts.AddRange(contactListFromXml.ContactItems);
                        }

                        // Update configuration
                        result += UpdateConfiguration(mergeConfiguration, contactsPart);
                    
                        // get settings
                        var settings = context.GetService<DocumentFunctionSettings>().GetViewFor(this);

                        // The calling window's handle becomes the owner of the recipient dialog.
                        var parentWindowHandle = context.GetService<IDocumentFunctionArgs>().WindowHandle;

                        // Edit recipients
                        result += this.EditRecipients(settings, parentWindowHandle, mergeConfiguration, documentPart, contactsPart, salutationsProvider, letterSalutationsProvider, greetingFormulaProvider, shippingMethodProvider, false, command.Equals("SilentInitialData"));

                        // On cancel the document and contacts parts are not written back, and the
                        // end-of-method write-back is skipped as well.
                        if (result.IsCancelled) {
                            return result;
                        }

                        // Update document part
					    documentPart.CreateContent();
                        // CreateContent has to run before the part is stored, so that the stored
                        // part carries the content regenerated for the chosen contact.
                        arguments.UpdateOrCreateCustomXmlPart(documentPart);
                        arguments.UpdateOrCreateCustomXmlPart(contactsPart);

                        // Update address providers
                        UpdateAddressProviderParts(arguments, contactsPart);
                    }

                    #endregion
                    break;

                // Moves the selection one contact forward. SaveAsMultiLetter issues this command
                // for each contact after the first.
                case "NextRecipientAddressAction":

                    #region Set next address

                    {
                        var documentPart = arguments.GetCustomXmlPart<JalneTroDocumentPart>();
                        documentPart.CreateSections(); //ensure sections (loads canton/city sections if pipeline was not loaded from cxml)
                        var contactsPart = arguments.GetCustomXmlPart<JalneTroContactsPart>();

                        // Get configuration
                        var mergeConfiguration = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)), "");

                        // Set next contact item to selected
                        if(!NextRecipient(documentPart, contactsPart, mergeConfiguration)) {
                            // Reached when no contact follows the selected one, or when none is
                            // selected. SaveAsMultiLetter's loop stops as soon as a pipeline run
                            // no longer reports OK.
                            return result.Cancel();
                        }

                        // Update document part
					    documentPart.CreateContent();
                        arguments.UpdateOrCreateCustomXmlPart(documentPart);
                        arguments.UpdateOrCreateCustomXmlPart(contactsPart);

                        // Update address providers
                        UpdateAddressProviderParts(arguments, contactsPart);
                    }

                    #endregion
                    break;

                // Mirrors the next-address command but moves one contact back, and cancels at the
                // first contact or when none is selected.
                case "PreviousRecipientAddressAction":

                    #region Set previous address

                    {
                        var documentPart = arguments.GetCustomXmlPart<JalneTroDocumentPart>();
                        documentPart.CreateSections(); //ensure sections (loads canton/city sections if pipeline was not loaded from cxml)
                        var contactsPart = arguments.GetCustomXmlPart<JalneTroContactsPart>();

                        // Get configuration
                        var mergeConfiguration = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)), "");

                        // Set previous contact item to selected
                        if (!PreviousRecipient(documentPart, contactsPart, mergeConfiguration)) {
                            return result.Cancel();
                        }

                        // Update document part
					    documentPart.CreateContent();
                        arguments.UpdateOrCreateCustomXmlPart(documentPart);
                        arguments.UpdateOrCreateCustomXmlPart(contactsPart);

                        // Update address providers
                        UpdateAddressProviderParts(arguments, contactsPart);
                    }

                    #endregion
                    break;

                // Fills the contact section from an empty ContactItem. The contacts part is
                // neither read nor written here, and the address providers are not updated.
                case "DesignData":

                    #region Set design address

                    {
                        var documentPart = arguments.GetCustomXmlPart<JalneTroDocumentPart>();
                        documentPart.CreateSections(); //ensure sections (loads canton/city sections if pipeline was not loaded from cxml)

                        // Get configuration
                        var mergeConfiguration = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)), "");

                        // Update document part
                        BuildDesignData(documentPart, mergeConfiguration);
                        documentPart.CreateContent();
                        arguments.UpdateOrCreateCustomXmlPart(documentPart);
                    }

                    #endregion
                    break;

                // Shows no dialog. It refreshes the configuration from the stored contacts and
                // renders whichever contact is currently marked Selected.
                case "GenerateDocument":

                    #region Generate docuemnt
                    {
                        var documentPart = arguments.GetCustomXmlPart<JalneTroDocumentPart>();
                        documentPart.CreateSections(); //ensure sections (loads canton/city sections if pipeline was not loaded from cxml)
                        var contactsPart = arguments.GetCustomXmlPart<JalneTroContactsPart>();
                        
                        // Get configuration
                        var mergeConfiguration = result.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)), "");

                        // Update configuration
                        result += UpdateConfiguration(mergeConfiguration, contactsPart);
                    
                        // Set current contact
                        CurrentRecipient(documentPart, contactsPart, mergeConfiguration);

                        // Update document part
					    documentPart.CreateContent();
                        arguments.UpdateOrCreateCustomXmlPart(documentPart);
                        arguments.UpdateOrCreateCustomXmlPart(contactsPart);

                        // Update address providers
                        UpdateAddressProviderParts(arguments, contactsPart);
                    }
                    #endregion
                    break;

                // Copies the current template bytes, the raw arguments and this module's settings
                // view into the function arguments, so that SaveMultiLetter can run the whole
                // pipeline again from those inputs.
                case "SaveAsMultiLetter":
                    #region SaveAsMultiLetter
                    {
                        var documentFunctionArgs = context.GetService<IDocumentFunctionArgs>();

                        // Get document stream
                        documentFunctionArgs.DocumentData = content.GetCurrentTemplateData<byte[]>();
                        
                        documentFunctionArgs.Arguments
                            = context.GetService<XElement>(string.Format("Arguments_{0}", this.Id));

                        // Get setting of function modules
                        var funcSettings = context.GetService<DocumentFunctionSettings>();
                        documentFunctionArgs.Settings = funcSettings.GetViewFor(this);

                        // Save multi letter
                        result += SaveMultiLetter(documentFunctionArgs);
                    }
                    #endregion
                    break;

                // An unknown command is only traced. The result stays OK, and the store is still
                // written back below.
                default:
                    Trace.WriteLine(this.Name + ": Command '" + command + "' not handled");
                    break;
            }

            // Keep current template data on error, else clear document part
            if (!result.IsCancelled) {
                // Reached with IsCancelled only when cancellation came from a path without an
                // early return, such as a cancelled SaveMultiLetter. In that case the earlier
                // template data stays in place.
                content.SetCurrentTemplateData(arguments, null);
            }

            return result;
        }

        /// <summary>
        /// Save a multiletter in a selected folder
        /// </summary>
        /// <param name="arguments">The document function arguments</param>
        /// <returns></returns>
        private ExecutionResult SaveMultiLetter(IDocumentFunctionArgs arguments) {
            // Works on a copy of the arguments. It runs the client pipeline once per contact,
            // exports each generated document to PDF through Word, and then either merges the PDFs
            // into one file or leaves one PDF per contact. Errors during generation become
            // warnings; a dialog the user dismisses becomes a cancel.
            var result = ExecutionResult.OK();

            // load config settings
            Trace.TraceInformation("Start saving multi letter in directory '{0}'", arguments.FileName);

            // default values for command config settings
            var combineDocuments = true;
            // A value of 0 means per-contact files unless combining is on. Any value above zero
            // forces a single one-to-one export, as the check further down shows.
            var saveMultiLetterType = 0;
            // This is set before any setting is read, so it stays true when SaveMultiLetterCombine
            // is false, because SaveMultiLetterOpen is only read while combining. It therefore
            // still controls the wait dialog in that case.
            var saveMultiLetterOpen = combineDocuments; // default is same as dynamic

            #region config settings

            // load the config setting for combine documents
            if (arguments.Settings != null && arguments.Settings.ContainsKey("SaveMultiLetterCombine")) {
                // bool.TryParse sets the out value to false when it fails, so an invalid value
                // such as "yes" both adds a warning and turns combining off.
                if (!bool.TryParse(arguments.Settings["SaveMultiLetterCombine"], out combineDocuments)) {
                    // send error
                    var error = "SaveMultiLetterCombine - Invalid Value";
                    result.AddWarning(error, error);
                }
            }

            // load the config setting for save multi letter
            // 0 = on combine multi letter
            // 1 = always saves multiletter
            // 2 = never saves multiletter
            if (arguments.Settings != null && arguments.Settings.ContainsKey("SaveMultiLetterType")) {
                // A failed int.TryParse leaves saveMultiLetterType at 0, the per-contact mode.
                if (!int.TryParse(arguments.Settings["SaveMultiLetterType"], out saveMultiLetterType)) {
                    // send error
                    var error = "SaveMultiLetterType - Invalid Value";
                    result.AddWarning(error, error);
                }
            }


            // load the config setting for open multiletter
            if (combineDocuments) { // if combineMultiletter is false the option is not needed
                // When the value cannot be parsed, TryParse sets saveMultiLetterOpen to false, so
                // the merged PDF is not opened afterwards.
                if (arguments.Settings != null && arguments.Settings.ContainsKey("SaveMultiLetterOpen")) {
                    if (!bool.TryParse(arguments.Settings["SaveMultiLetterOpen"], out saveMultiLetterOpen)) {
                        // send error
                        var error = "SaveMultiLetterOpen - Invalid Value";
                        result.AddWarning(error, error);
                    }
                }
            }
            #endregion

            // Prepare Path
            var path = string.IsNullOrEmpty(arguments.FileName) || string.IsNullOrEmpty(Path.GetDirectoryName(arguments.FileName)) 
                ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) 
                : Path.GetDirectoryName(arguments.FileName);

            // Prepare filename
            var filename = string.IsNullOrEmpty(arguments.FileName) ? "MultiLetter" : Path.GetFileNameWithoutExtension(arguments.FileName);

            // The path falls back to the Personal folder when FileName is empty or has no
            // directory part. The base name is "MultiLetter" only when FileName itself is empty;
            // for example, "Letter.docx" gives the base name "Letter". One-to-one mode also
            // applies when the stored contacts part holds exactly one contact.
            var oneToOneMultiLetter = saveMultiLetterType > 0  // save one to one multiletter
                                      || arguments.GetCxml<JalneTroContactsPart>().Contacts.Count == 1; // only one multiletter is available so do one to one multiletter

            // Ask for saving directory / file (based on what is saved)
            if (combineDocuments | oneToOneMultiLetter) {
                SaveFileDialog saveFileDialog = new SaveFileDialog {
                    AddExtension = true,
                    Filter = "PDF|*.pdf",
                    FileName = filename + ".pdf",
                    InitialDirectory = path
                };
                // WindowWrapper makes the calling window the owner of the dialog. Cancelling
                // returns before Word is started or any temp file is created.
                if (saveFileDialog.ShowDialog(new WindowWrapper(arguments.WindowHandle)) != DialogResult.OK) {
                    return result.Cancel();
                }
                path = saveFileDialog.FileName;
            }
            else {
                var saveFileDialog = new FolderBrowserDialog {
                    SelectedPath = path,
                    Description = Resources.MultiLetterSaveDialogDescription
                };
                if (saveFileDialog.ShowDialog(new WindowWrapper(arguments.WindowHandle)) != DialogResult.OK) {
                    return result.Cancel();
                }
                path = saveFileDialog.SelectedPath;
            }

            // Display wait dialog
            if (saveMultiLetterOpen) {
                // WaitDialogController.Stop in the finally block runs whether or not the wait
                // dialog was started here.
                WaitDialogController.Start(Resources.MultiLetterWaitDialogMessage, arguments.WindowHandle);
            }

            // Create temp file name
            var tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Creates the empty temp file and closes its handle straight away. The same path is
            // then overwritten with each contact's generated document.
            File.Create(tempFile).Dispose();
            var tempFileInfo = new FileInfo(tempFile);

            // Verify temp file
            if (!tempFileInfo.Exists) {
                return result.Cancel();
            }

            NetOffice.WordApi.Application application;
            // If creating the Word application fails a second time, the exception leaves this
            // method. That happens before the try block whose finally restores Word options and
            // stops the wait dialog.
            try {
                application = new NetOffice.WordApi.Application();
            }
            catch { // ReSharper disable once RedundantCatchClause
                // Second attempt 
                application = new NetOffice.WordApi.Application();
            }
            var documents = application.Documents;
            // Kept in a field-like local so the finally block can close a document that an
            // exception left open.
            Document document = null;
            // Word runs hidden, so the per-contact documents are never shown to the user.
            application.Visible = false;

            // disable dialog to ask to update references
            var updateLinksAtOpen = true;

            try {
                var missing = Missing.Value;

                // get the world setting
                updateLinksAtOpen = application.Options.UpdateLinksAtOpen;
                // Turned off so that opening each generated document does not stop to ask about
                // updating links. The user's value is restored in the finally block, and it falls
                // back to true if reading it threw.
                application.Options.UpdateLinksAtOpen = false;
                                
                // Create new document function args
                var documentFunctionArgs = new DocumentFunctionArgs {
                    Commands = new[] { "ChangeRecipientAddress" },
                    DocumentId = arguments.DocumentId,
                    DocumentLanguageId = arguments.DocumentLanguageId,
                    UILanguageId = arguments.UILanguageId,
                    FileName = arguments.FileName,
                    IsFileSaved = arguments.IsFileSaved,
                    MetaTemplateId = arguments.MetaTemplateId,
                    Profile = arguments.Profile,
                    Sender = arguments.Sender,
                    TemplateId = arguments.TemplateId,
                    WindowHandle = arguments.WindowHandle,
                    Arguments = arguments.Arguments,
                    Configuration = arguments.Configuration,
                    Settings = arguments.Settings == null ? null : arguments.Settings.ToDictionary(k => k.Key, k => k.Value),
                    ShapeStates = arguments.ShapeStates
                };
                // After each run the loop writes documentFunctionArgs.DocumentData to disk as that
                // run's generated document. Giving the copy its own array keeps the caller's
                // document bytes unchanged. The settings were copied with ToDictionary for the
                // same reason, so the ShowDialog override below does not alter the caller's
                // dictionary.
                documentFunctionArgs.DocumentData = new byte[arguments.DocumentData.Length];
                Array.Copy(arguments.DocumentData, documentFunctionArgs.DocumentData, arguments.DocumentData.Length);

                // With ShowDialog set to false, EditRecipients skips the recipient dialog on every
                // pipeline run of this loop, including the first ChangeRecipientAddress run.
                if (documentFunctionArgs.Settings == null)
                    documentFunctionArgs.Settings = new Dictionary<string, string>();
              
                //dont show the dialog!
                documentFunctionArgs.Settings["ShowDialog"] = false.ToString(); //avoid MessageBoxes with heavyweight form handle creation failed error while executing multiletter.

                // Add document mode part (binding mode)
                var documentModePart = documentFunctionArgs.GetCxml<JalneTroDocumentPart>();
                documentModePart.BindingMode = JalneTroDocumentModeEnum.NewDocument;
                documentFunctionArgs.UpdateCxml(documentModePart);

                // Ensure single contact is selected and update document args
                var documentContactsPart = documentFunctionArgs.GetCxml<JalneTroContactsPart>();
                // Outside one-to-one mode, only the first contact is left selected, so the first
                // run renders contact 1 and each NextRecipientAddressAction run then moves forward
                // by one. In one-to-one mode the existing selection is left alone and only one
                // document is produced.
                if (documentContactsPart.Contacts.Count > 0 && !oneToOneMultiLetter) {
                    documentContactsPart.Contacts.ForEach(x => x.Selected = false);
                    documentContactsPart.Contacts.First().Selected = true;
                    documentFunctionArgs.UpdateCxml(documentContactsPart);
                }

                var pdfExports = new List<string>();
                // Numbers the per-contact file names. It only advances in the per-contact branch
                // of the pdfPath choice, so numbering starts at 001 and has no gaps.
                int contactNumber = 1;

                // Get client pipeline
                var clientPipeline = new ClientSideJalneTroPipeline(ServiceLocator.Current.GetInstance<IRepositoryProxy>());

                // Loop contacts -> generate docs
                while (result.Merge(clientPipeline.ExecuteDocumentFunctions(documentFunctionArgs), "").GetResultType(false) == ExecutionResultType.OK) {
                    
                    // Set command to next contact
                    if (documentFunctionArgs.Commands.Contains("ChangeRecipientAddress")) {
                        // After the first run the command is switched to next-address. Each
                        // further iteration then advances one contact, until NextRecipient finds
                        // no successor and cancels, which ends the while loop.
                        documentFunctionArgs.Commands = new[] { "NextRecipientAddressAction" };
                    }

                    // Get document content part
                    var documentPart = documentFunctionArgs.GetCxml<JalneTroDocumentPart>();
                    documentPart.CreateSections();

                    // Get Selected contact
                    var contactSection = documentPart.Sections.FirstOrDefault(x => x.Name == "Contact");
                    // A run that yields no Contact section is skipped without exporting anything.
                    // The command has already been switched, so the following iteration still
                    // advances.
                    if(contactSection == null ) {
                        continue;
                    }

                    // Write generated document in temp file
                    File.WriteAllBytes(tempFileInfo.FullName, documentFunctionArgs.DocumentData);

                    // Open generated document
                    document = documents.Open(tempFileInfo.FullName, missing, true, false, missing, missing, missing, missing, missing, missing, missing, true, missing, missing, missing, missing);

                    // The temp file is opened read-only, not added to recent files, and marked
                    // visible inside the hidden application.
                    var contactDocument = document;
                    if(contactDocument == null) {
                        continue;
                    }

                    // Unlink fields in contact
                    contactDocument.UnlinkFields(DocumentExtension.DefaultFieldTypesToUnlink);

                    // Load version from the beginning 
                    //dont use custom view type because it will throw an exception 'This page cannot be accessed because it is not part of the current document. (Exception from HRESULT: 0x80070005 (E_ACCESSDENIED))'
                    contactDocument.ActiveWindow.View.Type = NetOffice.WordApi.Enums.WdViewType.wdPrintView;

                    //if we need to combine several pdf to a single pdf, generate one pdf for every contact and merge thereafter 
                    string pdfPath = combineDocuments ? Path.GetTempFileName() : oneToOneMultiLetter ? path : FileHelper.GetUniqueFileName(path, GetPdfFilename(contactSection, contactNumber++, filename) + ".pdf");

                    //update the content
                    var shapeStateHolder = new ShapeStateHolder(contactDocument, SenderType.Word, () => arguments.DocumentLanguageId);
                    shapeStateHolder.Init();


                    #region Generate PDF
                    contactDocument.ExportAsFixedFormat(pdfPath, WdExportFormat.wdExportFormatPDF, false);
                    #endregion

                    // Add pdf path to pdf documents
                    pdfExports.Add(pdfPath);

                    // Close current contact
                    contactDocument.Close(WdSaveOptions.wdDoNotSaveChanges);
                    // Cleared after closing so the finally block does not try to close the same
                    // document again.
                    document = null;

                    // One-to-one mode exports only the contact that is currently selected.
                    if (oneToOneMultiLetter) { //just one multiletter requested stop creating more...
                        break;
                    }
                }

                // Combine pdf files
                if (combineDocuments) {
                    // Pages are appended in the order the PDFs were exported, which is contact
                    // order. Each temporary PDF is deleted once its pages have been imported. A
                    // failure here only adds a warning, and the individual PDFs already written
                    // stay where they are.
                    try {
                        using (var pdfOutput = new PdfDocument()) {
                            foreach (var pdfExport in pdfExports) {
                                using (var pdf = PdfReader.Open(pdfExport, PdfDocumentOpenMode.Import)) {
                                    for (var i = 0; i < pdf.PageCount; i++) {
                                        pdfOutput.AddPage(pdf.Pages[i]);
                                    }
                                }
                                File.Delete(pdfExport);
                            }
                            // Save output file
                            pdfOutput.Save(path);
                        }

                        // saveMultiLetterOpen refers to dynamic
                        if (saveMultiLetterOpen) {
                            // Open saved file
                            var proc = new System.Diagnostics.Process();
                            // The process is started with the PDF's path rather than with a
                            // program, so the file opens in whatever application handles PDF
                            // files.
                            proc.EnableRaisingEvents = false;
                            proc.StartInfo.FileName = path;
                            proc.Start();
                        }
                    } catch (Exception exception) {
                        var error = string.Format("Error combining multiletter pdf files: {0}", exception);
                        result.AddWarning(error, error);
                    }
                }

                Trace.TraceInformation("Finished saving multi letter");
            }
            catch (Exception exception) {
                // Any failure during generation is downgraded to a warning. The result is
                // therefore not cancelled, and Execute still writes back its template data.
                var error = string.Format("Save multi letter exception: {0}", exception);
                result.AddWarning(error, error);
            }
            finally {
                // Close generation document
                application.Options.UpdateLinksAtOpen = updateLinksAtOpen;

                // Closes a document that an exception left open inside the loop, without saving
                // it.
                if (document != null) {
                    document.Close(WdSaveOptions.wdDoNotSaveChanges);
                    document = null;
                }

                // Quit application
                application.Quit(WdSaveOptions.wdDoNotSaveChanges);
                // Quits the Word instance that this method started, discarding changes.
                application = null;

                // Close progress dialog
                WaitDialogController.Stop(true);

                // Two collect-and-finalize passes let the COM wrappers that were released during
                // finalization be freed too, so the hidden Word process is not kept alive by
                // lingering references.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            return result;
        }

        /// <summary>
        /// Returns the path for the Multisave-PDF-File
        /// </summary>
        /// <param name="contactSection"></param>
        /// <param name="contactNumber"></param>
        /// <param name="originalFilename"></param>
        /// <returns></returns>
        private static string GetPdfFilename(CustomContentSection contactSection, int contactNumber, string originalFilename = null) {
            // Create filename
            var filename = string.IsNullOrWhiteSpace(originalFilename) ? "Contact" : originalFilename;
            // D3 pads the number to three digits; for example, 7 becomes "007". The company name
            // line, the last name and the first name are then added in that order, each with " - "
            // before it, and each only when its node has non-blank text.
            filename += " - " + contactNumber.ToString("D3");

            // Company / first name / last name
            var nameLine = GetTextNodeValue("Contact.Recipient.Selected.Company.NameLine1", contactSection);
            if (nameLine != null) {
                filename += " - " + nameLine.Trim();
            }

            nameLine = GetTextNodeValue("Contact.Recipient.Selected.Person.LastName", contactSection);
            if (nameLine != null) {
                filename += " - " + nameLine.Trim();
            }

            nameLine = GetTextNodeValue("Contact.Recipient.Selected.Person.FirstName", contactSection);
            if (nameLine != null) {
                filename += " - " + nameLine.Trim();
            }

            return filename;
        }

        /// <summary>
        /// Get content of a specified text node
        /// </summary>
        /// <param name="nodeId">Node id</param>
        /// <param name="contactSection">Target contact section</param>
        /// <returns></returns>
        private static string GetTextNodeValue(string nodeId, CustomContentSection contactSection) {
            // Takes the first TextNode with the given Id whose text is not blank. Every character
            // that is invalid in a file name is replaced by '-', so "A/B" becomes "A-B". Returns
            // null when no such node exists, and the caller then leaves that segment out.
            var node =
                contactSection.DataNodes.OfType<TextNode>()
                    .FirstOrDefault(x => x.Id == nodeId && !string.IsNullOrWhiteSpace(x.Text));
            if (node != null) {
                return Path.GetInvalidFileNameChars().Aggregate(node.Text,
                   (current, singleChar) => current.Replace(singleChar, '-'));
            }

            return null;
        }

        /// <summary>
        /// For each registered address-provider storage, collects the contacts that carry data
        /// under that provider's UniqueName and stores them, together with the selected contact
        /// among them (or null), through the store's part-writing callback. Providers that have no
        /// matching contacts are skipped and receive no call.
        /// </summary>
        private void UpdateAddressProviderParts(ICustomXmlStore arguments, JalneTroContactsPart contactsPart) {
            var addressproviders = ServiceLocator.Current.GetAllInstances<IAddressSearchProviderStorage>();

            foreach (var addressprovider in addressproviders) {
                var contactForAddressProvider = contactsPart.Contacts.FindAll(x => x.AddressProviderData.Any(a => a.Name == addressprovider.UniqueName));
                if (contactForAddressProvider.Count == 0) {
                    continue;
                }
                var selected = contactForAddressProvider.FirstOrDefault(x => x.Selected);
                addressprovider.Store(selected, contactForAddressProvider, arguments.UpdateOrCreateCustomXmlPart);
            }
        }
               
        /// <summary>
        /// Invokes the edit dialog.
        /// </summary>
        private ExecutionResult EditRecipients(IDictionary<string, string> settings, IntPtr windowHandle, Configuration configuration, JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart, SalutationsProvider salutationsProvider, LetterSalutationsProvider letterSalutationsProvider, GreetingFormulaProvider greetingFormulaProvider, ShippingMethodProvider shippingMethodProvider, bool isNewDocument, bool silentMode) {
            // Reads ShowDialog and OutlookContactSaveEnabled from the settings, shows the
            // recipient dialog if allowed, takes the edited list and selection from it, and
            // rebuilds the document part for the contact that ends up selected.
            var result = ExecutionResult.OK();

            var showDialog = true;
            var outlookContactSaveEnabled = true;

            if (settings != null && settings.Any()) {
                bool parsedVal;
                if (settings.ContainsKey("ShowDialog")) {
                    // Parsing into parsedVal means a value that cannot be parsed leaves the
                    // default of true in place. This differs from SaveMultiLetter, where a failed
                    // parse resets the setting to false.
                    if (bool.TryParse(settings["ShowDialog"], out parsedVal)) {
                        showDialog = parsedVal;
                    }
                    else {
                        result.AddWarning("ShowDialog - Invalid value", "ShowDialog - Invalid value");
                    }
                }

                if (settings.ContainsKey("OutlookContactSaveEnabled")) {
                    if (bool.TryParse(settings["OutlookContactSaveEnabled"], out parsedVal)) {
                        outlookContactSaveEnabled = parsedVal;
                    }
                    else {
                        result.AddWarning("OutlookContactSaveEnabled - Invalid value", "ShowDialog - Invalid value");
                    }
                }
            }

            // Silent mode always suppresses the dialog, whatever the ShowDialog setting says.
            if (showDialog & silentMode) {
                showDialog = false;
            }


            // Show dialog to select recipient, if this is not a change mode (only if showDialog = true)

            RecipientDialogViewModel recipientDialogViewModel = null;
            if (showDialog) {
                result += this.ShowDialog(windowHandle, configuration, documentPart.LCID, contactsPart.MaxContacts, contactsPart.IsMultiLetter, contactsPart.Contacts, salutationsProvider, letterSalutationsProvider, greetingFormulaProvider, shippingMethodProvider, outlookContactSaveEnabled, out recipientDialogViewModel);
            }

            // A dialog the user dismissed leaves the contacts part and the document part
            // unchanged.
            if (result.IsCancelled) {
                return result;
            }

            // Update recipient list
            if (recipientDialogViewModel != null) {
                // The dialog's list replaces the stored contacts in the dialog's order, so
                // contacts added or removed there take effect.
                contactsPart.Contacts = recipientDialogViewModel.RecipientList.Select(x => x.Item).ToList();
            }

            // Set selected item
            if (recipientDialogViewModel != null && recipientDialogViewModel.RecipientSelectedItem != null) {
                contactsPart.Contacts.ForEach(x => x.Selected = false);

                // Guarantees that exactly one contact is selected: the one highlighted in the
                // dialog.
                recipientDialogViewModel.RecipientSelectedItem.Item.Selected = true;
            }
            else {
                // No item selected, select first
                var firstContact = contactsPart.Contacts.FirstOrDefault(x => x.Selected);
                // Without a dialog selection, the first contact already marked Selected is kept
                // and any other Selected flags are cleared. If none is marked, no contact ends up
                // selected.
                if (firstContact != null) {
                    contactsPart.Contacts.Where(x => x.Selected && x != firstContact).ToList().ForEach(x => x.Selected = false);
                }
            }

            // Runs with the final list and selection, so the document part matches what the dialog
            // or the stored flags decided.
            UpdateDocumentPart(documentPart, contactsPart, configuration);

            return result;
        }

        /// <summary>
        /// Builds and shows the recipient dialog view model. A dialog closed without a true result
        /// becomes a cancel. Any exception becomes a warning instead, in which case the view model
        /// may already be assigned and its list is still used by the caller.
        /// </summary>
        private ExecutionResult ShowDialog(IntPtr windowHandle, Configuration configuration, int lcid, int maxContacts, bool isMultiLetter, List<ContactItem> contactList, SalutationsProvider salutationsProvider, LetterSalutationsProvider letterSalutationsProvider, GreetingFormulaProvider greetingFormulaProvider, ShippingMethodProvider shippingMethodProvider, bool outlookContactSaveEnabled, out RecipientDialogViewModel recipientDialogViewModel) {
            var result = ExecutionResult.OK();

            Trace.WriteLine("Showing wait dialog");

            // The out parameter must be assigned on every path; it stays null if an exception
            // happens before the view model is resolved.
            recipientDialogViewModel = null;

            try {
                // True by default. A FullDetailMode value that cannot be parsed sets it to false
                // through TryParse and adds a warning.
                var fullDetailModeEnabled = true;
                // Check full detail mode setting
                var fullDetailModeEnabledElement = configuration
                    .Xml
                    .Descendants("FullDetailMode")
                    .FirstOrDefault();

                if (fullDetailModeEnabledElement != null) {
                    var currentFullDetailModeEnabledElement = fullDetailModeEnabledElement;
                    if (
                        !bool.TryParse(
                            currentFullDetailModeEnabledElement.Value,
                            out fullDetailModeEnabled)) {
                        var error = "FullDetailMode - Invalid Value '" +
                                    currentFullDetailModeEnabledElement.Value + "'";
                        result.AddWarning(error, error);
                    }
                }

                Trace.WriteLine("Initializing recipient dialog");

                recipientDialogViewModel = ServiceLocator.Current.GetInstance<RecipientDialogViewModel>();
                recipientDialogViewModel.Initialize(fullDetailModeEnabled, salutationsProvider, letterSalutationsProvider,
                                                    greetingFormulaProvider, shippingMethodProvider,
                                                    GetAddressProviderConfigurations(configuration),
                                                    GetAddressingTypes(configuration), lcid, UseEnglishCountryNames, SalutationOnSeparateLineDefault,
                                                    CapitalizedCitiesDefault, CustomCountries, DefaultLanguageCode, DefaultCountryCode);
                // Salutation updating is switched off while the existing contacts and the initial
                // selection are loaded, and switched on again below.
                recipientDialogViewModel.UpdateSalutations = false;
                // Combined with AND, so the setting can only turn Outlook contact saving off. It
                // cannot enable it if the view model has it disabled.
                recipientDialogViewModel.OutlookContactSaveEnabled = recipientDialogViewModel.OutlookContactSaveEnabled &&
                                                                     outlookContactSaveEnabled;
                recipientDialogViewModel.MaxContactItems = maxContacts;

                recipientDialogViewModel.AddRecipientListContactItem(contactList);

                // Highlights the first contact that is marked Selected, or none if no contact is
                // marked.
                recipientDialogViewModel.RecipientSelectedItem =
                    recipientDialogViewModel.RecipientList.FirstOrDefault(t => t.Item.Selected);

                recipientDialogViewModel.IsMultiLetter = isMultiLetter;

                recipientDialogViewModel.UpdateSalutations = true;

                recipientDialogViewModel.RecipientDetailSimpleViewConfiguration =
                    configuration.Xml.XPathSelectElement("//SimpleView");

                Trace.WriteLine("Finished initialization of recipient dialog");

                
                bool? dialogResult;

     
                // Only the time the dialog is open is recorded, under the module's name with a
                // "_UI" suffix.
                using (PerformanceStatistics.MeasureTime("DocumentEngine.Execution.Step", this.Name + "_UI"))
                {
                    dialogResult = dialogService.ShowDialog(recipientDialogViewModel, windowHandle);
                }
           

                // Both a null result and false count as cancelled.
                if (dialogResult == null || dialogResult == false) {
                    result.Cancel();
                }

            }
            catch (Exception ex) {
                var error = ex.ToString();
                result.AddWarning(error, error);
            }

            return result;
        }

        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Split(System.Char[])")]
        private static List<string> GetAddressingTypes(Configuration configuration) {
            // Splits the AddressingTypes element on ';', or the resource string when the element
            // or the configuration is missing. The finally block accepts the split only when it
            // yields exactly three entries. For example, "To; Cc ;Bcc" gives To, Cc and Bcc after
            // trimming, while "To;Cc" falls back to An, Cc and Bcc. An exception thrown above
            // still propagates after the finally block.
            var addressingTypes = (IEnumerable<string>) null;
            string[] types = null;
            
            try {
                if (configuration != null) {
                    var element = configuration.Xml.Descendants("AddressingTypes").FirstOrDefault();
                    if (element != null) {
                        types = element.Value.Split(new[] { ';' });
                    }
                }

                if (types == null) {
#pragma warning disable 618
                    types = Resources.AddressingTypes.Split(new[] { ';' });
#pragma warning restore 618
                }
                
            }
            finally {
                if (types == null || types.Count() != 3) {
                    addressingTypes = new List<string> { "An", "Cc", "Bcc" };
                }
                else {
                    addressingTypes = types.ToList();
                }
            }

            addressingTypes = addressingTypes.Select(x => x.Trim());
            return addressingTypes.ToList();
        }

        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.Linq.XElement.Descendants(System.Xml.Linq.XName)")]
        private static IEnumerable<XElement> GetAddressProviderConfigurations(Configuration configuration) {
            if (configuration != null) {
                // The absolute path requires RecipientAddressesConfiguration to be the root
                // element. Returns null when there is no configuration.
                return configuration.Xml.XPathSelectElements("/RecipientAddressesConfiguration/AddressProviders/AddressProvider");
            }
            return null;
        }

        #region Command Handlers

        /// <summary>
        /// Select the current address.
        /// </summary>
        private void CurrentRecipient(JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart, Configuration configuration) {
            // If no contact is selected, SelectAddress receives null and only makes sure the
            // contact section exists.
            var selectedContact = contactsPart.Contacts.FirstOrDefault(x => x.Selected);
            
            SelectAddress(selectedContact, documentPart, configuration);
        }

        private bool NextRecipient(JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart, Configuration configuration) {
            if(!contactsPart.Contacts.Any()) {
                return false;
            }

            // IndexOf(null) gives -1 when nothing is selected, and the bounds check then yields
            // null. For example, with three contacts and index 1 selected, index 2 becomes
            // selected; with index 2 selected there is no successor, so the method returns false.
            var selectedContact = contactsPart.Contacts.FirstOrDefault(x => x.Selected);
            var selectedIndex = contactsPart.Contacts.IndexOf(selectedContact);
            var addressContactItem = selectedIndex >= 0 && (selectedIndex < contactsPart.Contacts.Count - 1) ? contactsPart.Contacts[selectedIndex + 1] : null;

            if (addressContactItem == null) {
                return false;
            }

            if (selectedContact != null) {
                selectedContact.Selected = false;
            }
            addressContactItem.Selected = true;

            SelectAddress(addressContactItem, documentPart, configuration);
            return true;
        }

        private bool PreviousRecipient(JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart, Configuration configuration) {
            if (!contactsPart.Contacts.Any()) {
                return false;
            }

            var selectedContact = contactsPart.Contacts.FirstOrDefault(x => x.Selected);
            var selectedIndex = contactsPart.Contacts.IndexOf(selectedContact);
            // Index 0, or no selection (-1), yields null, so the method returns false without
            // changing any flag.
            var addressContactItem = selectedIndex > 0 ? contactsPart.Contacts[selectedIndex - 1] : null;

            if (addressContactItem == null) {
                return false;
            }

            if (selectedContact != null) {
                selectedContact.Selected = false;
            }
            addressContactItem.Selected = true;

            SelectAddress(addressContactItem, documentPart, configuration);
            return true;
        }

        private void SelectAddress(ContactItem contactItem, JalneTroDocumentPart documentPart, Configuration configuration) {
            // The contact section is created or fetched even for a null contact, but it is only
            // filled when a contact is given.
            var contactSection = CreateOrGetContactSection(documentPart);

            if (contactItem != null) {
                FillCustomContentSection(contactSection, contactItem, documentPart.LCID, "GetInitialData", configuration, true, 0);
            }
        }

        private void BuildDesignData(JalneTroDocumentPart documentPart, Configuration configuration) {
            //we need a new object to not duplicate contact information in contactslist
            var mockContactItem = new ContactItem();
            var contactSection = CreateOrGetContactSection(documentPart);
            FillCustomContentSection(contactSection, mockContactItem, documentPart.LCID, "GetDesignData", configuration, true, 0);
        }

        /// <summary>
        /// For the WPF platform this returns a single page of type "IWpfWizardModule" that carries
        /// the configuration, and ShowWizardPage later renders that page. Every other platform is
        /// handled by the base class.
        /// </summary>
        public override bool TryGetWizardUI(string configuration, Profile profile, int lcid, 
            ConnectWizardTargetPlatform platform, KeyContainer keyContainer, 
            IList<ConnectWizardError> errorList, out IEnumerable<ConnectWizardPage> pages) {
            if (platform == ConnectWizardTargetPlatform.Wpf) {
               pages =  new List<ConnectWizardPage>() { new ConnectWizardPage() { Configuration = configuration, Type = "IWpfWizardModule" } };
               return true;
            }
            
            return base.TryGetWizardUI(configuration, profile, lcid, platform, keyContainer,  errorList, out pages);
        }
        public string ShowWizardPage(ConnectWizard wizard, ConnectWizardPage page, IntPtr ownerWindow) {
            // ThrowOnError turns a failed configuration build into an exception instead of a
            // result with warnings.
            var configuration = CreateConfiguration(GetCurrentConfiguration(page.Configuration)).ThrowOnError(true).Value;

            var salutationsProvider = new SalutationsProvider(GetSalutationsConfiguration(configuration));
            var letterSalutationsProvider = new LetterSalutationsProvider(GetLetterSalutationsConfiguration(configuration));
            var greetingFormulaProvider = new GreetingFormulaProvider(GetGreetingFormulasConfiguration(configuration));
            var shippingMethodProvider = new ShippingMethodProvider(GetShippingMethodsConfiguration(configuration));
            RecipientDialogViewModel recipientDialogViewModel;
            // Opens the dialog with an empty list, no contact limit passed (0), multi-letter on
            // and Outlook saving allowed, so the wizard user can enter the contacts from scratch.
            var executionResult = ShowDialog(ownerWindow, configuration, wizard.UILcid, 0, true,
                new List<ContactItem>(), salutationsProvider, letterSalutationsProvider, greetingFormulaProvider, shippingMethodProvider, true, out recipientDialogViewModel);

            // Produces a Settings fragment that turns ShowDialog off, followed by an Arguments
            // element holding the serialized contact list without an XML declaration.
            var sb = new StringBuilder();
            sb.Append("<Settings>\r\n    \t\t\t\t\t<Value key=\"ShowDialog\">false</Value>\r\n    \t\t\t\t</Settings>");
            sb.Append("<Arguments>");
            var contactList = new ContactList();
            contactList.ContactItems.AddRange(recipientDialogViewModel.RecipientList.Select(cItem => cItem.Item));
            sb.Append(XmlHelper.SerializeWithoutXmlDecleration(contactList));
            sb.Append("</Arguments>");
            // Cancelling the dialog returns null even though the string has already been built.
            return executionResult.IsCancelled ? null : sb.ToString();
        }
        #endregion
    }
}
