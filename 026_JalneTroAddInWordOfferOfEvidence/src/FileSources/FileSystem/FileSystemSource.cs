using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using Microsoft.Win32;
using NetOffice.WordApi;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources.FileSystem
{
    /// <summary>
    /// The base implementation for a file source based on the local file system.
    /// </summary>
    /// <seealso cref="FileSource" />
    public class FileSystemSource : FileSource
    {
        /// <summary>
        /// Determines whether this source provider is available for the given document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>
        /// </returns>
        public override bool IsAvailable(Document document)
        {
            // The file system is offered for every document as the fallback source.
            return true;
        }

        /// <summary>
        /// Imports multiple files using the source provider (multi-selection).
        /// </summary>
        /// <param name="ownerWindow">The parent window for the dialog.</param>
        /// <param name="target">The target document.</param>
        /// <param name="caption">The caption to be displayed on on the import dialog.</param>
        /// <returns>
        /// The list of evidences to be imported.
        /// </returns>
        public override Evidence[] ImportMultipleFiles(IntPtr ownerWindow, Document target, string caption)
        {
            // The owner window and caption are not applied here; the dialog uses its default
            // parent.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.ShowNewFolderButton = false;
            fbd.Description = Resources.ImportDirectory;

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // Only the top folder is scanned; files that match more than one pattern would be
                // added once per pattern.
                return CrawlDirectory(
                    fbd.SelectedPath,
                    SearchOption.TopDirectoryOnly,
                    "*.pdf", "*.png", "*.bmp", "*.jpg", "*.jpeg").ToArray();
            }

            // Null, not an empty array, signals that the user cancelled.
            return null;
        }

        /// <summary>
        /// Imports the single file using the source provider.
        /// </summary>
        /// <param name="ownerWindow">The parent window for the dialog.</param>
        /// <param name="target">The target document.</param>
        /// <param name="caption">The caption to be displayed on on the import dialog.</param>
        /// <returns>
        /// The evidence instance to be imported. Or null if import failed.
        /// </returns>
        public override Evidence ImportSingleFile(IntPtr ownerWindow, Document target, string caption)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = $"{Resources.AttachementFiles}|*.pdf;*.png;*.jpg;*.jpeg;*.bmp;*.docx;*.xlsx|{Resources.AllFiles}|*.*";
            ofd.Title = Resources.AttachFileTitle;

            // ShowDialog returns a nullable bool; Value is false when the user cancels.
            if (ofd.ShowDialog().Value)
            {
                return CreateEvidenceFromFile(ofd.FileName);
            }

            return null;
        }

        /// <summary>
        /// Gets the file path for a based on a Uri.
        /// </summary>
        /// <param name="uri">The Uri.</param>
        /// <param name="document">The word document.</param>
        /// <returns>
        /// A local file path.
        /// </returns>
        /// <exception cref="System.NotSupportedException">Incorrect Uri</exception>
        public override string GetFilePath(Uri uri, Document document)
        {
            if (uri.Scheme != Protocol)
            {
                throw new NotSupportedException("incorrect file Uri");
            }

            return uri.LocalPath;
        }

        /// <summary>
        /// Gets a value indicating whether this file source's implementation is exclusive.
        /// Exclusive sources will hide other generators not marked as exclusive unless 
        /// HideExclusiveGenerators = false is set.
        /// </summary>
        public override bool IsExclusive => false;

        /// <summary>
        /// Gets the icon as an image source.
        /// </summary>
        public override ImageSource Icon => Business.Utilities.BitmapToBitmapSource(Resource.FileSystemSourceIcon, true);

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public override string DisplayName => Resources.File;

        /// <summary>
        /// Gets the display name used on the import files button.
        /// Return null to use the default import button, else a menu bound to this source will be 
        /// created.
        ///
        /// Display name for multi import
        /// </summary>
        public override string ImportMultipleFilesDisplayName => Resources.ImportDirectory;

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public override string Id => "JalneTro.AddIn.Word.OfferOfEvidence.FileSources.FileSystem";

        /// <summary>
        /// Gets the protocol.
        /// </summary>
        public override string Protocol => "local";

        /// <summary>
        /// If true, media are stored in the repository anyway (like external urls)
        /// </summary>
        public override bool IsAlwaysExternal => false;

        /// <summary>
        /// Searches the specified directory officenotation.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="searchOption">The search option.</param>
        /// <param name="searchPattern">The search patterns to use.</param>
        /// <returns>
        /// all the files depending on the search options.
        /// </returns>
        public IEnumerable<Evidence> CrawlDirectory(string directory, SearchOption searchOption, params string[] searchPattern)
        {
            DirectoryInfo di = new DirectoryInfo(directory);

            if (di.Exists)
            {
                List<FileInfo> files = new List<FileInfo>();
                CrawlFiles(di, searchOption, searchPattern, files);
                int current = 1;

                foreach (FileInfo fileInfo in files)
                {
                    // Evidences are produced lazily, one per file, in the order the crawl
                    // collected them.
                    yield return CreateEvidenceFromFile(fileInfo.FullName);
                    current++;
                }
            }
        }

        /// <summary>
        /// Creates the evidence from file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public Evidence CreateEvidenceFromFile(string file)
        {
            FileInfo fileInfo = new FileInfo(file);

            var result = new Evidence();
            // Creation and last-edit stamps start out equal.
            result.CreationTime = result.LastEdited = DateTime.Now;
            result.Creator = result.LastEditedBy = Utilities.GetCurrentUserName();
            // The file's creation time is stored, but UseDate is false, so it is not shown as the
            // evidence date by default.
            result.Date = fileInfo.CreationTime;
            result.UseDate = false;
            result.ID = Guid.NewGuid();
            result.Text = new EvidenceText();
            result.Number = -1;

            result.Text.Text = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
            // This assumes that a new Evidence already holds a File instance.
            result.File.DisplayName = System.IO.Path.GetFileName(file);
            // The full path is appended escaped; GetFilePath reads it back unescaped through
            // LocalPath.
            result.File.Source = new Uri("local:" + Uri.EscapeDataString(file));
            return result;
        }

        /// <summary>
        /// Crawls the files.
        /// </summary>
        /// <param name="dInfo">The d information.</param>
        /// <param name="searchOption">The search option.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <param name="files">The files.</param>
        private void CrawlFiles(DirectoryInfo dInfo, SearchOption searchOption, string[] searchPattern, List<FileInfo> files)
        {
            // Any access error stops the crawl of this folder silently and keeps the files
            // collected so far.
            try
            {
                foreach (string s in searchPattern)
                    files.AddRange(dInfo.GetFiles(s));

                if (searchOption == SearchOption.AllDirectories)
                    foreach (DirectoryInfo d in dInfo.GetDirectories())
                        CrawlFiles(d, searchOption, searchPattern, files);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Determines whether a Uri with the current protocol
        /// can also be imported into the repository.
        /// This has to be respected in the migration. 
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can import into repository] the specified file; otherwise, <c>false</c>.
        /// </returns>
        public override bool ImportIntoRepository(Uri file)
        {
            // A query flag IsExternal=true keeps the file outside the repository; a missing or
            // unparsable flag means it is imported.
            var parsed = ParseQuery(file);
            bool isExternal = false;

            if (parsed.ContainsKey("IsExternal"))
            {
                if (!bool.TryParse(parsed["IsExternal"], out isExternal))
                {
                    isExternal = false;
                }
            }

            return !isExternal;
        }
    }
}
