/*
 * Saves Word documents, PowerPoint presentations and Excel workbooks to a path computed by an XSLT
 * stylesheet kept in a DocumentFunctionSavePart. PrepareSavePath runs TransformBody over the
 * document's XML and may show a folder browser, running the stylesheet again with that folder's
 * file list. It then reads the Path and CreateFolder elements, expands environment variables and
 * creates or checks the folder. The public methods pass that path to Word's built-in Save As
 * dialog, a Microsoft.Win32 save dialog for PDF export, or Office's file dialog for presentations
 * and workbooks. SavePdfFile and SaveWordFile refuse to start while the document's IsSaving flag
 * is set, and exceptions from callbacks are only logged.
 */
using Microsoft.Win32;
using NetOffice;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;


namespace JalneTro.AddIn.Shared.Helper
{
    public static class SaveFileHelper
    {
        /// <summary>
        /// SaveFileInternal compares these by exact string equality to choose between SaveAs with a
        /// format and a PDF export, so a dialog must use these very strings to reach those
        /// branches.
        /// </summary>
        public static readonly string WordFilter = Resource.WordSaveFilter;
        public static readonly string PdfFilter = Resource.PdfSaveFilter;

        /// <summary>
        /// GetFileFormat reads the dialog's 1-based FilterIndex as this enum, so members start at 1
        /// and must follow the order of entries in WordFilter; for example, index 7 is Pdf.
        /// </summary>
        private enum WordSaveAsFormat
        {
            WordDocument = 1,
            WordDocumentWithMacro,
            Word972003,
            WordTemplate,
            WordTemplateWithMacro,
            Word972003Template,
            Pdf,
            Xps,
            WebsiteFile,
            Website,
            WebsiteFiltered,
            RichText,
            Text,
            WordXml,
            StrictOpenXml,
            OpenDocument
        }

        /// <summary>
        /// Exports a JalneTro document as PDF. The suggested location comes from the save part's
        /// stylesheet when one exists, otherwise from the document's current full name; no
        /// callbacks are passed, and errors are logged rather than thrown.
        /// </summary>
        public static void SavePdfFile(Document document)
        {
            if (document == null || document.IsJalneTroDocument() == false || document.IsSaving)
            {
                return;
            }

            try
            {
                var savePart = document.GetJalneTroCustomXmlPart<DocumentFunctionSavePart>();
                if (savePart != null)
                {
                    // If the user cancels the folder browser the path is null, and the dialog then
                    // opens without a suggested name.
                    string savePath = PrepareSavePath(document.WordDocument.WordOpenXMLSafe(), savePart);
                    SaveFileInternal(GetCustomSaveDialog(PdfFilter), document, savePath, null, null, null);
                }
                else
                {
                    SaveFileInternal(GetCustomSaveDialog(PdfFilter), document, document.WordDocument.FullName, null, null, null);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("SavePdfFile error: " + e);
            }
        }

        /// <summary>
        /// Returns whether Word reports the document as saved after its own Save As dialog. Returns
        /// false for a missing document or part, a non-JalneTro document, a save already running, a
        /// cancelled folder browser or an exception.
        /// </summary>
        public static bool SaveWordFile(Document document, DocumentFunctionSavePart savePart, Action<string> beforeSaveAction = null, Func<string, bool> onSaveAction = null, Action<string> afterSaveAction = null)
        {
            if (document == null || savePart == null || !document.IsJalneTroDocument() || document.IsSaving)
            {
                return false;
            }

            bool result = false;
            try
            {
                var savePath = PrepareSavePath(document.WordDocument.WordOpenXMLSafe(), savePart);
                // Null means the folder browser was cancelled. An empty path still opens the
                // dialog, just without a name.
                if (savePath == null)
                {
                    return false;
                }

                result = SaveFileInternal(document.WordDocument.Application.Dialogs[NetOffice.WordApi.Enums.WdWordDialog.wdDialogFileSaveAs], document, savePath, beforeSaveAction, onSaveAction, afterSaveAction);
            }
            catch (Exception e)
            {
                Trace.TraceError("SaveFile error: " + e);
            }

            return result;
        }

        /// <summary>
        /// Unlike the Word methods, this runs the stylesheet over the presentation's JalneTro
        /// custom XML part rather than the document body, and it does not check IsSaving on entry.
        /// </summary>
        public static bool SavePresentation(Presentation presentation, DocumentFunctionSavePart savePart)
        {
            if (presentation == null || savePart == null)
            {
                return false;
            }

            try
            {
                var wrapperPart = presentation.GetJalneTroCustomXmlPart();
                if (wrapperPart == null || wrapperPart.OfficeCustomXmlPart == null)
                {
                    return false;
                }

                string savePath = PrepareSavePath(wrapperPart.OfficeCustomXmlPart.XML, savePart);
                var dialog = presentation.PowerPointPresentation.Application.FileDialog(NetOffice.OfficeApi.Enums.MsoFileDialogType.msoFileDialogSaveAs);
                dialog.InitialFileName = savePath;
                // Show returns nonzero when the user picks a file. The binding mode is switched to
                // SavedDocument before the file is written, so the change is part of the saved
                // file.
                if (dialog.Show() != 0)
                {
                    var documentPart = presentation.GetJalneTroDocumentPart();
                    documentPart.BindingMode = JalneTroDocumentModeEnum.SavedDocument;
                    presentation.SetJalneTroDocumentPart(documentPart);

                    presentation.PowerPointPresentation.Saved = NetOffice.OfficeApi.Enums.MsoTriState.msoTrue;
                    // The save runs on a new thread about 500 ms later, so this method returns
                    // true before the file is written, and errors there are only logged. IsSaving
                    // is true only while that thread runs, and a close requested through IsClosing
                    // is carried out after the save.
                    Thread t = new Thread(() =>
                    {
                        Thread.Sleep(500);
                        try
                        {
                            presentation.IsSaving = true;
                            presentation.PowerPointPresentation.Saved = NetOffice.OfficeApi.Enums.MsoTriState.msoFalse;
                            // Execute saves under the path chosen in the dialog.
                            dialog.Execute();

                            if (presentation.IsClosing)
                            {
                                presentation.PowerPointPresentation.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError("Error saving powerpoint file: {0}", ex);
                        }
                        finally
                        {
                            presentation.IsSaving = false;
                        }
                    });
                    t.Start();
                }
                else
                {
                    // A cancelled dialog drops a pending close request; the method still returns
                    // true.
                    presentation.IsClosing = false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error saving powerpoint file: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as SavePresentation but runs synchronously. Returns false for a
        /// missing part, an empty or null path or an exception, and true otherwise, including when
        /// the user cancels the dialog.
        /// </summary>
        public static bool SaveWorkbook(Workbook workbook, DocumentFunctionSavePart savePart)
        {
            if (workbook == null || savePart == null)
            {
                return false;
            }

            try
            {
                var wrapperPart = workbook.GetJalneTroCustomXmlPart();
                if (wrapperPart == null || wrapperPart.OfficeCustomXmlPart == null)
                {
                    return false;
                }

                string savePath = PrepareSavePath(wrapperPart.OfficeCustomXmlPart.XML, savePart);
                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }

                var dialog = workbook.ExcelWorkbook.Application.FileDialog(NetOffice.OfficeApi.Enums.MsoFileDialogType.msoFileDialogSaveAs);
                dialog.InitialFileName = savePath;
                if (dialog.Show() != 0)
                {
                    dialog.Execute();
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error saving excel file: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns one of several results: null when the user cancels the folder browser, and an
        /// empty string when no path comes out. An empty transform output also gives an empty
        /// string, because XElement.Parse throws and the exception is caught. A non-file URI is
        /// returned unchanged, and a file path is returned in full only when its folder exists or
        /// is created; otherwise only the file name is returned.
        /// </summary>
        private static string PrepareSavePath(string input, DocumentFunctionSavePart savePart)
        {
            string path = "";
            bool createFolder = false;

            try
            {
                Trace.TraceInformation("DF Invoke TransformBody");
                var output = TransformBody(input, savePart);
                Trace.TraceInformation("DF Save-Output: " + output);

                XElement xOutput = XElement.Parse(output);
                // A FolderBrowser element asks the user to pick a folder first. Its defaultPath,
                // showNewFolderButton and searchPattern attributes set up the dialog and the file
                // search.
                var folderBrowserElement = xOutput.XPathSelectElement("//*[local-name() = 'FolderBrowser']");
                if (folderBrowserElement != null)
                {
                    var defaultPath = "";
                    var defaultPathAttribute = folderBrowserElement.Attribute("defaultPath");
                    if (defaultPathAttribute != null && !string.IsNullOrEmpty(defaultPathAttribute.Value))
                    {
                        defaultPath = defaultPathAttribute.Value;
                    }

                    var showNewFolderButton = false;
                    var showNewFolderButtonAttribute = folderBrowserElement.Attribute("showNewFolderButton");
                    if (showNewFolderButtonAttribute != null && !string.IsNullOrEmpty(showNewFolderButtonAttribute.Value))
                    {
                        // A value that does not parse leaves the new-folder button hidden.
                        Boolean.TryParse(showNewFolderButtonAttribute.Value, out showNewFolderButton);
                    }

                    var folderDialog = new System.Windows.Forms.FolderBrowserDialog
                    {
                        ShowNewFolderButton = showNewFolderButton,
                        Description = Resource.FolderDialogDescription
                    };

                    if (!string.IsNullOrEmpty(defaultPath))
                    {
                        folderDialog.SelectedPath = defaultPath;
                    }

                    if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return null;
                    }

                    string searchPattern = "*";
                    var searchPatternAttribute = folderBrowserElement.Attribute("searchPattern");
                    if (searchPatternAttribute != null && !string.IsNullOrEmpty(searchPatternAttribute.Value))
                    {
                        searchPattern = searchPatternAttribute.Value;
                    }

                    string folderName = folderDialog.SelectedPath;
                    // Starts with the folder and a trailing backslash, then adds each matching
                    // file's full path after a '|'. A folder D:\Out holding a.docx and b.docx
                    // gives D:\Out\|D:\Out\a.docx|D:\Out\b.docx, and an empty folder gives just
                    // D:\Out\.
                    string fileList = Directory.EnumerateFiles(folderName, searchPattern, SearchOption.TopDirectoryOnly)
                        .Aggregate(folderName + @"\", (x, y) => x + "|" + y);

                    // The stylesheet runs a second time with the file list, and its new output
                    // replaces the first one.
                    output = TransformBody(input, savePart, fileList);
                    Trace.TraceInformation("DF Save-Output 2: " + output);
                    xOutput = XElement.Parse(output);
                }

                var pathElement = xOutput.XPathSelectElement("//*[local-name() = 'Path']");
                var createFolderElement = xOutput.XPathSelectElement("//*[local-name() = 'CreateFolder']");
                if (pathElement != null)
                {
                    path = Convert.ToString(pathElement.Value);
                }

                // Path is read first, so a CreateFolder value that Convert.ToBoolean rejects
                // (anything but true or false, in any letter case) is logged while the path is
                // kept and createFolder stays false.
                if (createFolderElement != null)
                {
                    createFolder = Convert.ToBoolean(createFolderElement.Value);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("SaveFile transformation error: " + e);
            }

            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // check if url is a file url
            bool isFile = true;
            try
            {
                // A relative path, or one with unexpanded variables such as %TEMP%\a.docx, makes
                // the constructor throw and is then treated as a file path.
                var uri = new Uri(path);
                isFile = uri.IsFile;
            }
            catch (Exception)
            {
                // ignored
            }

            // A web or other non-file URI is returned as it is, without expansion or a folder
            // check.
            if (!isFile)
            {
                return path;
            }

            // check for environment variables and expand them, if found
            path = Environment.ExpandEnvironmentVariables(path);

            // check if folder/path exists, if folder is allowed to be created
            string directory = "";
            string filename = "";
            if (!string.IsNullOrEmpty(path))
            {
                directory = Path.GetDirectoryName(path);
                filename = Path.GetFileName(path);
            }

            try
            {
                // The folder is created only when the stylesheet asked for it. A failure is
                // logged, and the existence check below decides what is returned.
                if (createFolder && !string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Invalid path '{0}'. Exception: {1}", path, e.ToString());
            }

            // For %TEMP%\Report\a.docx with Report missing and CreateFolder false, the result is
            // just a.docx.
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return filename;
            }

            return path;
        }

        /// <summary>
        /// AddExtension makes the dialog append the selected filter's extension, which is needed
        /// because SaveFileInternal sets the name without one.
        /// </summary>
        private static Microsoft.Win32.SaveFileDialog GetCustomSaveDialog(string filter)
        {
            return new Microsoft.Win32.SaveFileDialog { AddExtension = true, Filter = filter ?? "" };
        }

        /// <summary>
        /// Saves the document without any user interaction
        /// </summary>
        /// <param name="document">Document to save.</param>
        public static bool BackgroundSave(Document document, Action<string> beforeSaveAction = null, Func<string, bool> onSaveAction = null, Action<string> afterSaveAction = null)
        {
            if (document == null)
            {
                return false;
            }

            try
            {
                NetOffice.WordApi.Document wordDocument = document.WordDocument;
                // An unchanged document is left alone, and the method returns true without
                // invoking any callback.
                if (!wordDocument.Saved)
                {
                    try
                    {
                        beforeSaveAction?.Invoke(wordDocument.FullName);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"BeforeSaveException: {ex.ToString()}");
                    }

                    // The finally block clears IsSaving even when Save throws, in which case the
                    // method returns false.
                    document.IsSaving = true;
                    wordDocument.Save();

                    bool requestSecondSave = false;
                    try
                    {
                        requestSecondSave = onSaveAction?.Invoke(wordDocument.FullName) ?? false;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"OnSaveException: {ex.ToString()}");
                    }

                    // When onSaveAction asks for it, the document is marked unsaved and saved
                    // again through a recursive call with no callbacks, so each callback runs
                    // once. That inner call's finally clears IsSaving before afterSaveAction runs
                    // here.
                    if (requestSecondSave)
                    {
                        try
                        {
                            document.WordDocument.Saved = false;
                            BackgroundSave(document);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError($"Exception on second save: {ex.ToString()}");
                        }
                    }

                    try
                    {
                        afterSaveAction?.Invoke(wordDocument.FullName);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"AfterSaveException: {ex.ToString()}");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SaveFile exception: {0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());
                return false;
            }
            finally
            {
                document.IsSaving = false;
            }

            return true;
        }

        /// <summary>
        /// Returns the stylesheet's output as text. The output is empty when dataPart is null, when
        /// it has no stylesheet (a warning box is shown) or when the transform fails before writing
        /// anything; failures are logged, not thrown.
        /// </summary>
        public static string TransformBody(string wordMl, DocumentFunctionSavePart dataPart, string existingFiles = null)
        {
            StringBuilder outputXml = new StringBuilder();

            if (dataPart != null)
            {
                XmlReaderSettings xrs = new XmlReaderSettings();
                // Fragment conformance lets the input XML have more than one top-level node.
                xrs.ConformanceLevel = ConformanceLevel.Fragment;

                StringBuilder xsl = null;
                using (XmlWriter writer = XmlWriter.Create(outputXml))
                {
                    try
                    {
                        if (dataPart.StyleSheet != null)
                        {
                            Trace.TraceInformation("Start Transformation Save-Config");

                            // Turns the escaped text &amp;#x0A; into the character reference
                            // &#x0A;, which the XML reader then reads as a newline.
                            xsl = new StringBuilder(dataPart.StyleSheet.ToString().Replace("&amp;#x0A;", "&#x0A;"));

                            // The stylesheet is loaded as stored, so its attribute value templates
                            // are computed.
                            XmlReader reader3 = XmlReader.Create(new StringReader(xsl.ToString()));
                            XsltArgumentList list = new XsltArgumentList();
                            // Exactly one of three parameters carries Filename: D:\Out\ has no
                            // file name and becomes path, a.docx is only a name and becomes
                            // filename, and D:\Out\a.docx becomes pathAndFilename.
                            if (!string.IsNullOrEmpty(dataPart.Filename))
                            {
                                var filenameOnly = Path.GetFileName(dataPart.Filename);
                                if (string.IsNullOrEmpty(filenameOnly))
                                {
                                    list.AddParam("path", "", dataPart.Filename);
                                }
                                else if (dataPart.Filename.Equals(filenameOnly))
                                {
                                    list.AddParam("filename", "", filenameOnly);
                                }
                                else
                                {
                                    list.AddParam("pathAndFilename", "", dataPart.Filename);
                                }
                            }

                            if (!string.IsNullOrEmpty(existingFiles))
                            {
                                // Set only on PrepareSavePath's second run, after a folder was
                                // picked.
                                list.AddParam("targetFolderFileList", "", existingFiles);
                            }

                            XslCompiledTransform transformer = new XslCompiledTransform();
                            transformer.SafeLoadWithEmbeddedImportFiles(reader3);

                            XmlReader xr = XmlReader.Create(new StringReader(wordMl), xrs);
                            transformer.Transform(xr, list, writer);

                            Trace.TraceInformation("End Transformation Save-Config");
                        }
                        else
                        {
                            Trace.TraceWarning("SaveFileHelper::TransformBody DocumentFunction 'Save' is missing");
                            MessageBox.Show(Resource.DocumentFunctionMissing, Resource.SaveDocumentFunctionMissing, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("SaveFileHelper::TransformBody error: {0}", ex);
                    }
                }
            }

            // Read after the using block, so the writer has been disposed and all of its output is
            // in the builder.
            return outputXml.ToString();
        }

        /// <summary>
        /// The runtime type of dialog decides between Word's built-in dialog and a Microsoft.Win32
        /// save dialog. Any other type saves nothing and returns false, but still runs the before
        /// and after callbacks. beforeSaveAction receives the proposed path, not the one the user
        /// finally picks.
        /// </summary>
        private static bool SaveFileInternal<T>(T dialog, Document document, String uriString, Action<string> beforeSaveAction, Func<string, bool> onSaveAction, Action<string> afterSaveAction)
        {
            bool result = false;
            try
            {
                beforeSaveAction?.Invoke(uriString);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"BeforeSaveAction exception: {ex.ToString()}");
            }

            var wordDialog = dialog as NetOffice.WordApi.Dialog;
            var winFormsDialog = dialog as Microsoft.Win32.SaveFileDialog;
            if (wordDialog != null)
            {
                if (uriString != null)
                {
                    try
                    {
                        // A COM error while setting the name is logged, and the dialog is still
                        // shown.
                        wordDialog.FileSaveAsDialogSetNameBugfix(uriString);
                    }
                    catch (COMException e)
                    {
                        Trace.TraceWarning("Error setting word save dialog name: {0}", e);
                    }
                }

                document.IsSaving = true;
                try
                {
                    wordDialog.Show();
                }
                finally
                {
                    document.IsSaving = false;
                    // The result is Word's Saved flag after the dialog closes, whether the dialog
                    // finished normally or threw.
                    result = document.WordDocument.Saved;
                }
            }
            else if (winFormsDialog != null)
            {
                if (!string.IsNullOrEmpty(uriString))
                {
                    // The name is set without its extension; the filter and AddExtension supply
                    // it.
                    winFormsDialog.InitialDirectory = Path.GetDirectoryName(uriString);
                    winFormsDialog.FileName = Path.GetFileNameWithoutExtension(uriString);
                }

                if (winFormsDialog.ShowDialog() == true)
                {
                    try
                    {
                        // Runs before the file is written, with the name the user chose; its
                        // return value is ignored here.
                        onSaveAction?.Invoke(winFormsDialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"OnSaveAction exception: {ex}");
                    }

                    document.IsSaving = true;
                    try
                    {
                        // The filter string picks the save method, and for Word saves FilterIndex
                        // picks the format through GetFileFormat.
                        if (winFormsDialog.Filter == WordFilter)
                        {
                            document.WordDocument.SaveAs(winFormsDialog.FileName, GetFileFormat(winFormsDialog.FilterIndex));
                        }
                        else if (winFormsDialog.Filter == PdfFilter)
                        {
                            document.WordDocument.ExportAsFixedFormat(winFormsDialog.FileName, WdExportFormat.wdExportFormatPDF, false);
                        }
                        else
                        {
                            document.WordDocument.SaveAs(winFormsDialog.FileName);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Could not save document with exception: {0}", e.ToMessageStack());
                        MessageBox.Show(Resource.SaveDocumentFailed, Resource.SaveDocumentFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        document.IsSaving = false;
                        // The result comes from the chosen name's extension through
                        // IsWordDocument, so a .pdf export yields false.
                        result = IsWordDocument(winFormsDialog.FileName);
                    }
                }
            }

            try
            {
                // Receives the document's FullName, which is the newly chosen name after SaveAs
                // but not after a PDF export.
                afterSaveAction?.Invoke(document.WordDocument.FullName);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"AfterSaveAction exception: {ex}");
            }
            return result;
        }

        /// <summary>
        /// Maps the 1-based filter index to Word's save format. An index outside the enum, such as
        /// 0, falls back to wdFormatDocumentDefault, and index 3 reads as Word972003 and gives
        /// wdFormatDocument97.
        /// </summary>
        private static WdSaveFormat GetFileFormat(int filterIndex)
        {
            var saveAsFormat = WdSaveFormat.wdFormatDocumentDefault;
            switch ((WordSaveAsFormat) filterIndex)
            {
                case WordSaveAsFormat.WordDocument:
                    saveAsFormat = WdSaveFormat.wdFormatXMLDocument;
                    break;
                case WordSaveAsFormat.Pdf:
                    saveAsFormat = WdSaveFormat.wdFormatPDF;
                    break;
                case WordSaveAsFormat.RichText:
                    saveAsFormat = WdSaveFormat.wdFormatRTF;
                    break;
                case WordSaveAsFormat.OpenDocument:
                    saveAsFormat = WdSaveFormat.wdFormatOpenDocumentText;
                    break;
                case WordSaveAsFormat.StrictOpenXml:
                    saveAsFormat = WdSaveFormat.wdFormatStrictOpenXMLDocument;
                    break;
                case WordSaveAsFormat.Text:
                    saveAsFormat = WdSaveFormat.wdFormatText;
                    break;
                case WordSaveAsFormat.Website:
                    saveAsFormat = WdSaveFormat.wdFormatHTML;
                    break;
                case WordSaveAsFormat.WebsiteFile:
                    saveAsFormat = WdSaveFormat.wdFormatWebArchive;
                    break;
                case WordSaveAsFormat.WebsiteFiltered:
                    saveAsFormat = WdSaveFormat.wdFormatFilteredHTML;
                    break;
                case WordSaveAsFormat.WordXml:
                    saveAsFormat = WdSaveFormat.wdFormatXML;
                    break;
                case WordSaveAsFormat.Word972003:
                    saveAsFormat = WdSaveFormat.wdFormatDocument97;
                    break;
                case WordSaveAsFormat.WordDocumentWithMacro:
                    saveAsFormat = WdSaveFormat.wdFormatXMLDocumentMacroEnabled;
                    break;
                case WordSaveAsFormat.Xps:
                    saveAsFormat = WdSaveFormat.wdFormatXPS;
                    break;
                case WordSaveAsFormat.WordTemplate:
                    saveAsFormat = WdSaveFormat.wdFormatXMLTemplate;
                    break;
                case WordSaveAsFormat.WordTemplateWithMacro:
                    saveAsFormat = WdSaveFormat.wdFormatXMLTemplateMacroEnabled;
                    break;
                case WordSaveAsFormat.Word972003Template:
                    saveAsFormat = WdSaveFormat.wdFormatTemplate97;
                    break;
            }

            return saveAsFormat;
        }

        /// <summary>
        /// Checks the extension case-sensitively, so report.DOCX does not count as a Word document,
        /// while .xml and the template extensions do.
        /// </summary>
        public static bool IsWordDocument(string filename)
        {
            return !String.IsNullOrEmpty(filename) && (filename.EndsWith(".docx") || filename.EndsWith(".doc") || filename.EndsWith(".xml") || filename.EndsWith(".dotx") || filename.EndsWith(".dot"));
        }
    }
}
