/*
 * Stores a target file path for the current document and later writes the document there. An
 * "InitialData" or "SilentInitialData" command reads a path element from the module arguments,
 * expands environment variables in it and stores it as a JalneTroNestisePart custom XML part in
 * the template data. NestProcessCommand reads that part back, checks that the path has an
 * extension and that its parent directory exists, and then writes the document bytes. A .docx
 * target receives the bytes directly, while a .pdf target is made from a temporary .docx that a
 * hidden Word instance opens and exports. The process command only succeeds once the initial-data
 * command has stored a path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using NetOffice.WordApi.Enums;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using DialogHelper = JalneTro.Core.Helper.DialogHelper;
using NetStandardExecutionResult = JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult;

namespace JalneTro.Nestise
{
    /// <summary>
    /// Module documentfunction nest/is-e
    /// </summary>
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class Nestise : BaseDocumentFunctionModule, IDocumentFunction
    {
        #region Variables
        
        /// <summary>
        /// Module name string
        /// </summary>
        public const string ModuleName = "nest/is-e";

        /// <summary>
        /// Command string
        /// </summary>
        public const string NestProcessCommand = "NestProcessCommand";

        #endregion Variables

        #region Properties
        
        /// <summary>
        /// Gets the module's unique id.
        /// </summary>
        public override Guid Id => Guid.Parse("d96565fd-b4f0-4939-910f-2b4962a235c5");

        /// <summary>
        /// Gets the module's display name.
        /// </summary>
        public override string DisplayName => ModuleName;

        /// <summary>
        /// Gets the module's description.
        /// </summary>
        public override string Description => Resources.Resources.NestiseDescription;

        /// <summary>
        /// Gets the version.
        /// </summary>
        public override string Version => "1.0";

        /// <summary>
        /// Gets the ids of the meta templates this document function can be used with.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordLayoutTemplate.ID };

        /// <summary>
        /// Gets the user commands of this instance.
        /// </summary>
        public override IEnumerable<DocumentFunctionUserCommand> UserCommands => s_nestIseCommand;

        /// <summary>
        /// IDocumentFunction member (returns string of originmodule id)
        /// </summary>
        string IDocumentFunction.Id => Id.ToString();

        /// <summary>
        /// IDocumentFunction member (returns module name without namespace)
        /// </summary>
        public override string Name => ModuleName;
        #endregion Properties

        #region Members

        /// <summary>
        /// Processes the specified file.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="content">The file.</param>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        public override NetStandardExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            var command = GetCommand(context);

            // A null command cancels. A command that matches no case below does nothing and falls
            // through to OK.
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");

                return NetStandardExecutionResult.Cancelled();
            }

            switch (command)
            {
                case "InitialData":
                case "SilentInitialData":
                {
                    // The arguments are a service keyed by this module's Id, so each module
                    // instance reads only its own arguments element.
                    var arguments = context.GetService<XElement>($"Arguments_{Id}");
                    ProcessInitialDataCommand(arguments, content);
                    break;
                }

                case NestProcessCommand:
                {
                    var part = content.GetCurrentTemplateData<ICustomXmlStore>(true).GetCustomXmlPart<JalneTroNestisePart>();
                    // A missing part, a missing Configuration element or an empty value all become
                    // an empty string, which leads to the no-path dialog below.
                    string outputPath = part?.Configuration?.Value ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(outputPath))
                    {
                        DialogHelper.MessageBox(DialogHelper.GetForegroundWindow(), string.Format(Resources.Resources.NestisePathErrorMessageNoPath, outputPath), Resources.Resources.NestisePathErrorCaption, DialogHelper.MessageBoxOptions.OkOnly | DialogHelper.MessageBoxOptions.IconError);
                        return NetStandardExecutionResult.Cancelled();
                    }
                    // PathExists tests the stored path as it is. ProcessNestCommand repeats the
                    // same test on the path after it has expanded environment variables again.
                    if ((PathExists(outputPath)))
                    {
                        return ProcessNestCommand(content.GetCurrentTemplateData<ICustomXmlStore>(true),context);
                    }
                    else
                    {
                        DialogHelper.MessageBox(DialogHelper.GetForegroundWindow(), string.Format(Resources.Resources.NestisePathErrorMessage, outputPath), Resources.Resources.NestisePathErrorCaption, DialogHelper.MessageBoxOptions.OkOnly | DialogHelper.MessageBoxOptions.IconError);
                        return NetStandardExecutionResult.Cancelled();
                    }
                }
            }

            return NetStandardExecutionResult.OK();
        }

        /// <summary>
        /// Returns true only for a non-empty path that has an extension and whose parent directory
        /// exists, or that has no parent at all. For example, "C:\out\a.pdf" with an existing
        /// C:\out passes, while "C:\out\folder" fails because it has no extension.
        /// </summary>
        private bool PathExists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var directory = new DirectoryInfo(path);

            // && binds tighter than ||, so this reads as (a parent exists and is missing) or (the
            // extension is empty).
            if (directory.Parent != null && !directory.Parent.Exists || string.IsNullOrEmpty(directory.Extension))
            {
                Trace.TraceInformation($"{Name}: Specified directory of file does not exist or path is not a filepath.");
                return false;
            }

            return true;
        }

        private void ProcessInitialDataCommand(XElement arguments, ContentContainer content)
        {

            // Takes the first descendant at any depth whose name, lower-cased, is "path".
            // XName.ToString puts a namespace in braces before the local name, so an element in a
            // namespace never matches.
            string path = arguments?.Descendants()?.FirstOrDefault(x => x.Name.ToString().ToLower() == "path")?.Value;

            if (!string.IsNullOrEmpty(path))
            {
                // The path is expanded when it is stored, so for example "%TEMP%\a.pdf" is saved
                // as a full path.
                var expanded = Environment.ExpandEnvironmentVariables(path);

                var store = content.GetCurrentTemplateData<ICustomXmlStore>(true);
                // The element is named Path, and its text is the value that Execute and
                // ProcessNestCommand read as Configuration.Value.
                var nestisePart = new JalneTroNestisePart { Configuration = new XElement("Path") { Value = expanded } };

                store.UpdateOrCreateCustomXmlPart(nestisePart);

                // The updated store is written back to the content so that the new part stays with
                // the template data.
                content.SetCurrentTemplateData<ICustomXmlStore>(store);
            }
            else
            {
                Trace.TraceInformation($"{Name}: No path for NEST/is-e specified.");
            }
            
        }

        /// <summary>
        /// Makes a save as call on the document, depending on the file ext. of the output path.
        /// </summary>
        /// <param name="store">The ICustomXMLStore that contains the CXMLPart that stores the configuration</param>
        /// <returns>Returns the processed ExecutionResult</returns>
        private NetStandardExecutionResult ProcessNestCommand(ICustomXmlStore store,CreationContext context)
        {
            // Every failure below adds a warning to this OK result rather than throwing, so the
            // caller always gets a result back.
            NetStandardExecutionResult result = NetStandardExecutionResult.OK();
            try
            {
                string path = store.GetCustomXmlPart<JalneTroNestisePart>()?.Configuration?.Value;

                // Only null counts as missing here. Execute has already rejected empty or
                // whitespace paths before calling this method.
                if (path == null)
                {
                    const string message = "Could not find a path in customxmlpart";
                    return result.AddWarning(message, message);
                }

                string expandedPath = Environment.ExpandEnvironmentVariables(path);

                var directory = new DirectoryInfo(expandedPath);
                // This is the same test as PathExists, applied to the expanded path.
                if (directory.Parent != null && !directory.Parent.Exists || string.IsNullOrEmpty(directory.Extension))
                {
                    var message = "The specified path of the file \"" + expandedPath + "\" does not exist, execution cancelled";
                    return result.AddWarning(message, message);
                }
                // Save depending on the fileextension of the path
                switch (directory.Extension.ToLower())
                {
                    case ".docx":
                        {
                            // FileMode.Create overwrites a file that already exists at the target.
                            using (var file = File.Open(expandedPath, FileMode.Create))
                            {
                                // The bytes come from the IDocumentFunctionArgs service, not from
                                // the ContentContainer.
                                var data = context.GetService<IDocumentFunctionArgs>().DocumentData;
                                file.Write(data, 0, data.Length);
                            }
                            return result;
                        }
                    case ".pdf":
                        {
                            var lcid = context.GetService<IDocumentFunctionArgs>().DocumentLanguageId;
                            // GetTempFileName creates an empty file, and the .docx is a second
                            // file next to it (for example "tmpAB.tmp" and "tmpAB.tmp.docx"). That
                            // is why both files are deleted afterwards.
                            string tempbase = Path.GetTempFileName();
                            string tempfile = tempbase + ".docx";
                            using (var file = File.Open(tempfile, FileMode.Create))
                            {
                                var data = context.GetService<IDocumentFunctionArgs>().DocumentData;
                                file.Write(data, 0, data.Length);
                            }
                            // If SavePdf throws, the temporary files are left in place and the
                            // outer catch turns the exception into a warning.
                            SavePdf(tempfile, expandedPath, WdExportFormat.wdExportFormatPDF, lcid);
                            try
                            {
                                if (File.Exists(tempfile))
                                {
                                    File.Delete(tempfile);
                                }
                                if (File.Exists(tempbase))
                                {
                                    File.Delete(tempbase);
                                }
                            }
                            catch (Exception)
                            {
                                // A cleanup failure only adds a warning, because the PDF has
                                // already been written by this point.
                                var message = "Couldn't remove temp file for nest/is-e module: " + tempfile;
                                result.AddWarning(message, message);
                            }
                            return result;
                        }
                    // Any other extension, such as ".txt", passes the checks, but nothing is
                    // written and the result is OK.
                    default: return result;
                }
            }
            catch (PathTooLongException e)
            {
                // ToMessageStack adds the exception's message text to the warning.
                var message = "Path was too long " + e.ToMessageStack();
                result.AddWarning(message, message);
            }
            catch (UnauthorizedAccessException e)
            {
                var message = "Unauthorized Access " + e.ToMessageStack();
                result.AddWarning(message, message);
            }
            catch (Exception e)
            {
                // Any exception from SavePdf or the file writes ends here, so the module reports a
                // warning instead of failing.
                var message = "Unexpected Error " + e.ToMessageStack();
                result.AddWarning(message, message);
            }
            // Reached only after one of the catches, and returns the result with the added
            // warning.
            return result;

        }

        /// <summary>
        /// Sets document window type to print view, with Office 2007 it could happen that saving to pdf 
        /// errors for not visible word window
        /// </summary>
        /// <param name="wordFile"></param>
        /// <param name="outputFile"></param>
        /// <param name="format"></param>
        /// <param name="lcid"></param>
        private void SavePdf(string wordFile, string outputFile, WdExportFormat format, int lcid)
        {
            // Starts a new Word instance, retrying once if the first construction throws. If the
            // second attempt also throws, the exception propagates to ProcessNestCommand.
            NetOffice.WordApi.Application app;
            try
            {
                app = new NetOffice.WordApi.Application();
            }
            catch
            {
                app = new NetOffice.WordApi.Application();
            }
            var docs = app.Documents;
            NetOffice.WordApi.Document doc = null;
            app.Visible = false;
            // Defaults to true, so the finally block still has a value to restore if reading the
            // option throws.
            bool updateLinksAtOpen = true;

            try
            {
                // The user's setting is saved so the finally block can put it back after the
                // document is opened with link updating turned off.
                updateLinksAtOpen = app.Options.UpdateLinksAtOpen;

                var missing = System.Reflection.Missing.Value;
                app.Options.UpdateLinksAtOpen = false;
                // By position, the arguments are ReadOnly true, AddToRecentFiles false and Visible
                // true; the other optional arguments are left as Missing.
                doc = docs.Open(wordFile, missing, true,
                        false, missing, missing, missing, missing, missing,
                         missing, missing, true, missing, missing, missing, missing);

                // If no document opens, nothing is exported. The finally block still quits Word,
                // and the caller reports OK even though no PDF exists.
                if (doc == null)
                {
                    return;
                }

                // Fields of the types in DefaultFieldTypesToUnlink are unlinked before the export,
                // so the PDF is produced from the unlinked document.
                doc.UnlinkFields(DocumentExtension.DefaultFieldTypesToUnlink);

                doc.ActiveWindow.View.Type = WdViewType.wdPrintView;
                var shapeHandler = new ShapeStateHolder(doc, JalneTro.Shared.Document.SenderType.Word, () => lcid);
                shapeHandler.Init();

                // The range is the whole document, so the From and To values of 1 do not apply.
                // The export omits document properties and bookmarks, includes structure tags,
                // bitmaps missing fonts and uses ISO 19005-1 (PDF/A) output.
                doc.ExportAsFixedFormat(outputFile, format, false, WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange.wdExportAllDocument, 1, 1, WdExportItem.wdExportDocumentContent, false, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, true);

                doc.Close(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                // Setting doc to null stops the finally block from closing the document a second
                // time.
                doc = null;
                return;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{Name}: Error while Saving file({outputFile}) exc: " + ex.ToMessageStack());
                // Rethrows after tracing, so ProcessNestCommand records the error as a warning.
                throw;
            }
            finally
            {
                // Runs on every exit path: it restores the link option, closes a document left
                // open after a failed export, and quits Word without saving.
                app.Options.UpdateLinksAtOpen = updateLinksAtOpen;
                if (doc != null)
                {
                    doc.Close(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                    doc = null;
                }
                // Close word application
                app.Quit(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                app = null;
            }
        }
        #endregion Members

        /// <summary>
        /// Holds a single user command. Its Command value equals NestProcessCommand, so invoking it
        /// reaches that case in Execute.
        /// </summary>
        private static readonly List<DocumentFunctionUserCommand> s_nestIseCommand = new List<DocumentFunctionUserCommand>
        {
            new DocumentFunctionUserCommand
            {
                Command = NestProcessCommand,
                Name = NestProcessCommand,
                Label = Resources.Resources.NestiseProcessButtonText
            }
        };
    }
}
