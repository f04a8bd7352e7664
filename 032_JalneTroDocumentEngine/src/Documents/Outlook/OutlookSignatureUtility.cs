/*
 * Edits Outlook signatures packed as zip archives in memory, expecting the .htm, .rtf, .txt and
 * .config files at the root and linked files in a subfolder whose name ends with a connected-file
 * suffix. Merge appends a second package to a first: it copies the second package's subfolder
 * files under the primary folder and joins the text, RTF and HTML bodies with a bookmark.
 * SplitRealFilesAndCXmlPartFiles moves subfolder files that are neither images nor listed in the
 * config into a "<name>-Parts" folder. Rename swaps the signature name in entry names and HTML
 * references. ExtractTo writes a package to disk after checking every target path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using HtmlAgilityPack;
using Ionic.Zip;

using JalneTro.DocumentEngine.Helper;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    public static class OutlookSignatureUtility
    {
        #region Merge

        /// <summary>
        ///     This method is needed to attach new content at the end to an existing outlook signature which is packed into a
        ///     zip.
        ///     The first outlook signature config is detected and used as primary content.
        /// </summary>
        public static byte[] Merge(byte[] primaryPackage, byte[] attachingPackage, string bookmark)
        {
            MemoryStream result = new MemoryStream();

            // Both names stay empty until the first attaching entry outside a part folder is seen;
            // MergeHtml rewrites links only when both are set.
            string newFileFolderName = string.Empty;
            string oldFileFolderName = string.Empty;

            using (ZipFile primaryZip = ZipFile.Read(new MemoryStream(primaryPackage)))
            {
                // This is the first entry inside any folder other than a part folder, and the
                // folder part of its name becomes the target for attached files; e.g.
                // "Sig_files/image001.png" gives "Sig_files".
                ZipEntry primaryConfig = primaryZip.Entries
                    .Where(x => x.FileName.Contains("/") && !x.FileName.Contains("-" + OutlookSignatureWellKnownKeys.PartDirectoryName))
                    .FirstOrDefault();
                string primaryNameOfFolder = primaryConfig?.FileName.Substring(0, primaryConfig.FileName.LastIndexOf("/"));

                // Without such an entry nothing is attached, and the primary package is saved back
                // as read.
                if (primaryConfig != null)
                {
                    using (ZipFile attachingZip = ZipFile.Read(new MemoryStream(attachingPackage)))
                    {
                        // Only entries inside a folder are copied; root-level body files are
                        // combined by the three merge calls below instead.
                        foreach (var entry in attachingZip.Entries.Where(x => x.FileName.Contains("/")))
                        {
                            // attach each file from attaching package to the primary package
                            using (MemoryStream memory = new MemoryStream())
                            {
                                entry.Extract(memory);
                                memory.Position = 0;

                                // Each file keeps its relative path below the primary folder, e.g.
                                // "Other_files/image001.png" becomes
                                // "Sig_files/Other_files/image001.png".
                                string newEntryFileName = primaryNameOfFolder + "/" + entry.FileName;
                                // The folder of the first non-part entry is kept as the old link
                                // prefix ("Other_files") together with its new location
                                // ("Sig_files/Other_files"), so that MergeHtml can repoint links.
                                if (string.IsNullOrWhiteSpace(oldFileFolderName) && !entry.FileName.Contains("-" + OutlookSignatureWellKnownKeys.PartDirectoryName))
                                {
                                    oldFileFolderName = entry.FileName.Substring(0, entry.FileName.LastIndexOf("/"));
                                    newFileFolderName = primaryNameOfFolder + "/" + oldFileFolderName;
                                }
                                primaryZip.AddEntry(newEntryFileName, memory.ToArray());
                            }
                        }

                        // These calls run after the files were added; each one takes the first
                        // entry in either archive whose name ends with its extension, at any
                        // folder depth.
                        MergeText(primaryZip, attachingZip);
                        MergeRtf(primaryZip, attachingZip, bookmark);
                        MergeHtml(primaryZip, attachingZip, bookmark, newFileFolderName, oldFileFolderName);
                    }
                }

                primaryZip.Save(result);
            }

            return result.ToArray();
        }

        private static void MergeText(ZipFile primaryZip, ZipFile attachingZip)
        {
            // Nothing happens unless both packages have an entry ending in ".txt".
            var txt = attachingZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".txt"));
            if (txt != null)
            {
                using (MemoryStream attachMemory = new MemoryStream())
                {
                    txt.Extract(attachMemory);
                    attachMemory.Position = 0;
                    string tail = new StreamReader(attachMemory, Encoding.Default).ReadToEnd();

                    // first .txt in primary is edited
                    var primaryTxt = primaryZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".txt"));
                    if (primaryTxt != null)
                    {
                        using (MemoryStream primaryMemory = new MemoryStream())
                        {
                            primaryTxt.Extract(primaryMemory);
                            primaryMemory.Position = 0;
                            string beforeTail = new StreamReader(primaryMemory, Encoding.Default).ReadToEnd();

                            // The texts are joined with a CRLF line break, and the entry is
                            // rewritten as UTF-16 (Encoding.Unicode), whatever encoding the
                            // originals used.
                            string attachedContent = beforeTail + "\r\n" + tail;

                            primaryZip.UpdateEntry(primaryTxt.FileName, attachedContent, Encoding.Unicode);
                        }
                    }
                }
            }
        }

        private static void MergeRtf(ZipFile primaryZip, ZipFile attachingZip, string bookmark)
        {
            // Uses the same first-match lookup as MergeText, for ".rtf".
            var rtf = attachingZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".rtf"));

            if (rtf != null)
            {
                using (MemoryStream attachMemory = new MemoryStream())
                {
                    rtf.Extract(attachMemory);
                    attachMemory.Position = 0;
                    string tail = new StreamReader(attachMemory, Encoding.Default).ReadToEnd();

                    // first .rtf in primary is edited
                    var primaryRtf = primaryZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".rtf"));
                    if (primaryRtf != null)
                    {
                        using (MemoryStream primaryMemory = new MemoryStream())
                        {
                            primaryRtf.Extract(primaryMemory);
                            primaryMemory.Position = 0;
                            string beforeTail = new StreamReader(primaryMemory, Encoding.Default).ReadToEnd();

                            // The empty bookmark is added to the attached RTF before RtfHelper
                            // merges both documents; the result is stored as ASCII.
                            string tailWithBookmark = RtfHelper.AppendEmptyBookmark(tail, bookmark);

                            string attachedContent = RtfHelper.MergeRtf(beforeTail, tailWithBookmark, "");
                            primaryZip.UpdateEntry(primaryRtf.FileName, attachedContent, Encoding.ASCII);
                        }
                    }
                }
            }
        }

        private static void MergeHtml(ZipFile primaryZip, ZipFile attachingZip, string bookmark, string newFileFolderName, string oldFileFolderName)
        {
            // Only names ending in ".htm" match, so ".html" entries are not used.
            var html = attachingZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".htm"));

            if (html != null)
            {
                using (MemoryStream attachMemory = new MemoryStream())
                {
                    html.Extract(attachMemory);
                    attachMemory.Position = 0;
                    string tail = new StreamReader(attachMemory, Encoding.Default).ReadToEnd();

                    // first .HTML in primary is edited
                    var primaryRtf = primaryZip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".htm"));
                    if (primaryRtf != null)
                    {
                        using (MemoryStream primaryMemory = new MemoryStream())
                        {
                            primaryRtf.Extract(primaryMemory);
                            primaryMemory.Position = 0;
                            string beforeTail = new StreamReader(primaryMemory, Encoding.Default).ReadToEnd();

                            HtmlDocument doc = new HtmlDocument();
                            doc.LoadHtml(tail);

                            // Only the inner HTML of the first div in the attached document is
                            // taken; the surrounding html, head and body markup is dropped.
                            HtmlNode decHtmlNode = doc.DocumentNode.SelectSingleNode("//div");

                            string attachedHtml = decHtmlNode.InnerHtml;

                            // The attaching content links to "Other_files/...", but those files
                            // now sit at "Sig_files/Other_files/...". Spaces are escaped, so "My
                            // Sig_files" becomes "My%20Sig_files". The replace covers only the
                            // attached HTML.
                            if (!string.IsNullOrWhiteSpace(oldFileFolderName) && !string.IsNullOrWhiteSpace(newFileFolderName))
                            {
                                // The escaped names are local to this method, and spaces are the
                                // only characters replaced.
                                oldFileFolderName = WordEscapeUriString(oldFileFolderName);
                                newFileFolderName = WordEscapeUriString(newFileFolderName);
                                attachedHtml = attachedHtml.Replace(oldFileFolderName, newFileFolderName);
                            }

                            // An empty anchor named after the bookmark is placed in front of the
                            // attached markup and marks where it starts.
                            string bookmarkTag = $"<a name=\"{bookmark}\"></a>{attachedHtml}";

                            // This is an ordinal search, so "</DIV>" is not found. Without a
                            // closing div nothing is inserted.
                            int attachStart = beforeTail.LastIndexOf("</div>", StringComparison.Ordinal);
                            if (attachStart >= 0)
                            {
                                beforeTail = beforeTail.Insert(attachStart, bookmarkTag);
                            }

                            // The primary HTML is written back as UTF-8, although it was read with
                            // Encoding.Default.
                            primaryZip.UpdateEntry(primaryRtf.FileName, beforeTail, Encoding.UTF8);
                        }
                    }
                }
            }
        }

        #endregion Merge

        #region SplitRealFilesAndCXmlPartFiles

        /// <summary>
        /// Suffixes of the folder that holds a signature's linked files; GetSignatureName strips
        /// the first one in this order that matches, e.g. "My Sig_files" gives "My Sig".
        /// </summary>
        private static readonly string[] s_connectedFileFolderSuffixes = { "_archivos", "_arquivos", "_bestanden", "_bylos", "-Dateien", "_datoteke", "_dosyalar", "_elemei", "_failid", "_fails", "_fajlovi", "_ficheiros", "_fichiers", "-filer", ".files", "_files", "_file", "_fitxers", "_fitxategiak", "_pliki", "_soubory", "_tiedostot" };

        /// <summary>
        ///     Moves all files in sub folders which are neither images nor listed in the signature config into the part directory.
        /// </summary>
        public static byte[] SplitRealFilesAndCXmlPartFiles(byte[] zipFile)
        {
            using (MemoryStream result = new MemoryStream())
            {
                using (ZipFile zip = ZipFile.Read(new MemoryStream(zipFile)))
                {
                    // The extension is lowered before lookup, so ".PNG" also counts as an image.
                    HashSet<string> imageExtensions = new HashSet<string> { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };

                    IEnumerable<string> fileInConfig = Enumerable.Empty<string>();

                    // Only a .config at the archive root counts; without one, fileInConfig stays
                    // empty and every non-image subfolder file is moved.
                    var config = GetConfigForSignature(zip);
                    if (config != null)
                    {
                        using (MemoryStream memory = new MemoryStream())
                        {
                            config.Extract(memory);
                            memory.Position = 0;
                            string configContent = new StreamReader(memory, Encoding.Default).ReadToEnd();

                            // Parse config content
                            try
                            {
                                // Every File element anywhere in the config is read and
                                // lowercased, so "<File>Item1.XML</File>" keeps
                                // "Sig_files/item1.xml" in place.
                                fileInConfig = XDocument.Parse(configContent).XPathSelectElements("//File")
                                    .Select(file => file.Value.ToLowerInvariant())
                                    .ToList();
                            }
                            catch (Exception e)
                            {
                                // A malformed config is only logged; the list stays empty and the
                                // split still runs.
                                System.Diagnostics.Trace.TraceWarning("Can't read Config '{0}' - Exception: {1}", config.FileName, e.Message);
                            }
                        }
                    }

                    // move all files which are not part of an signature to an Part Folder
                    var moveToPart = new List<ZipEntry>();
                    // Entries are collected first and renamed after the loop, so no name changes
                    // while zip.Entries is being enumerated.
                    foreach (var entry in zip.Entries)
                    {
                        // Files at the archive root are never moved.
                        if (entry.FileName.Contains("/"))
                        {
                            string fileNameExtension = Path.GetExtension(entry.FileName);

                            if (fileNameExtension != null && imageExtensions.Contains(fileNameExtension.ToLowerInvariant()))
                            {
                                // an image, leave it in primary folder
                                continue;
                            }

                            string fileName = Path.GetFileName(entry.FileName);

                            // Matching uses the bare file name, so a listed "item1.xml" stays in
                            // whatever subfolder it sits.
                            if (fileName == null || !fileInConfig.Contains(fileName.ToLowerInvariant()))
                            {
                                moveToPart.Add(entry);
                            }
                        }
                    }

                    // If a moved entry's first folder has no known suffix, GetSignatureName throws
                    // and nothing is saved.
                    MoveFilesToPartDirectory(moveToPart);

                    zip.Save(result);
                    return result.ToArray();
                }
            }
        }

        public static byte[] CreateEmptySignatureZipFile()
        {
            MemoryStream result = new MemoryStream();
            using (ZipFile zip = new ZipFile())
            {
                // The four root entries share the name "Empty Signature", and the config sits at
                // the root so GetConfigForSignature finds it; its Files list is empty.
                zip.AddEntry("Empty Signature.htm", @"<html>
<head>
  <meta http-equiv=Content-Type content=""text/html; charset=windows-1252"">
</head>
<body>
  <div class=WordSection1>
    <p class=MsoAutoSig>&nbsp;</p>
  </div>
</body>
</html>
");
                zip.AddEntry("Empty Signature.rtf", "{\\rtf1}");
                zip.AddEntry("Empty Signature.txt", "\r\n");
                zip.AddEntry("Empty Signature.config",
                    @"<?xml version=""1.0"" encoding=""utf-8""?>
<!--This content was generated by JalneTro. Changes to this file may cause incorrect behavior.-->
<Root>
  <Subject></Subject>
  <To></To>
  <Cc></Cc>
  <Bcc></Bcc>
  <Files />
</Root>");

                zip.Save(result);
            }
            return result.ToArray();
        }

        private static void MoveFilesToPartDirectory(IEnumerable<ZipEntry> moveToPart)
        {
            foreach (var entry in moveToPart)
            {
                // Setting FileName moves the entry inside the archive and leaves its content as it
                // is.
                entry.FileName = MoveFileToPartDirectoryGetName(entry.FileName);
            }
        }

        internal static string MoveFileToPartDirectoryGetName(string fileName)
        {
            string signatureName = GetSignatureName(fileName);

            // Move the cXml into the specified part folder
            string cXmlPartFileName = fileName.Substring(fileName.IndexOf("/") + 1, (fileName.Length - fileName.IndexOf("/") - 1));
            // E.g. "Sig_files/sub/item1.xml" gives the signature name "Sig" and the remainder
            // "sub/item1.xml", so the result is "Sig-Parts/sub/item1.xml".
            return signatureName + "-" + OutlookSignatureWellKnownKeys.PartDirectoryName + "/" + cXmlPartFileName;
        }

        internal static string GetSignatureName(string fileName)
        {
            string folderName;
            return GetSignatureName(fileName, out folderName);
        }

        internal static string GetSignatureName(string fileName, out string folderNameOut)
        {
            // The name must contain a '/'; without one IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            var folderName = fileName.Substring(0, fileName.IndexOf("/"));
            folderNameOut = folderName;
            var suffix = s_connectedFileFolderSuffixes.FirstOrDefault(x => folderName.EndsWith(x));
            if (suffix == null)
            {
                throw new InvalidOperationException("The string '" + folderName + "' (first folder name of '" + fileName + "') does not end with a connected file suffix.");
            }

            // Only the matched suffix is cut off the end, e.g. "Report_files" gives "Report".
            return folderName.Remove(folderName.Length - suffix.Length);
        }

        #endregion

        #region Rename

        public static byte[] Rename(string primaryName, byte[] zipFile)
        {
            MemoryStream result = new MemoryStream();

            using (ZipFile zip = ZipFile.Read(new MemoryStream(zipFile)))
            {
                // The old name is the root .config file name without its extension; without a
                // config the input array is returned as it is.
                var config = GetConfigForSignature(zip);
                if (config == null)
                {
                    return zipFile;
                }
                string oldNameForFolder = Path.GetFileNameWithoutExtension(config.FileName);
                // A copy of the entry list is iterated because entries are renamed and updated
                // inside the loop.
                foreach (ZipEntry entry in zip.Entries.ToArray())
                {
                    // Plain substring replacement changes every occurrence in every path; with old
                    // name "Sig" and new name "Team", "Sig.htm" becomes "Team.htm" and
                    // "Sig_files/image001.png" becomes "Team_files/image001.png".
                    string entryName = entry.FileName.Replace(oldNameForFolder, primaryName);
                    entry.FileName = entryName;

                    // Any name containing ".htm", including ".html", also gets its links
                    // rewritten.
                    if (!entry.FileName.Contains(".htm"))
                    {
                        continue;
                    }

                    string updatedHtml = RenameInFile(primaryName, oldNameForFolder, entry);
                    // The entry is written as UTF-8, while RenameInFile reads it with
                    // Encoding.Default.
                    zip.UpdateEntry(entry.FileName, updatedHtml, Encoding.UTF8);
                }

                zip.Save(result);
            }

            return result.ToArray();
        }

        private static ZipEntry GetConfigForSignature(ZipFile zip)
        {
            // Only entries in the root folder are searched for config files. 
            return zip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".config") && !x.FileName.Contains('/'));
        }

        #endregion Rename

        #region Extract

        public static void ExtractTo(string path, byte[] zipFile)
        {
            using (ZipFile zip = ZipFile.Read(new MemoryStream(zipFile)))
            {
                // An empty path means the current directory; a trailing separator is added so that
                // a folder such as "C:\out2" does not pass the prefix check for "C:\out".
                string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseFolder += Path.DirectorySeparatorChar;
                }

                // Every entry is checked before anything is written, so one entry that resolves
                // outside the folder, e.g. "../x.txt", stops the extraction before any file is
                // created.
                foreach (ZipEntry entry in zip.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(baseFolder, entry.FileName));
                    if (!target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("The entry '" + entry.FileName + "' lies outside of the target folder '" + baseFolder + "'.");
                    }
                }

                // Existing files with the same path are overwritten without notice.
                zip.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        #endregion Extract

        #region HelperMethods

        private static string RenameInFile(string newNameForFolder, string oldNameForFolder, ZipEntry entry)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                entry.Extract(memory);
                memory.Position = 0;
                string content = new StreamReader(memory, Encoding.Default).ReadToEnd();

                // if the folder changes extern files in html are referenced differently
                oldNameForFolder = WordEscapeUriString(oldNameForFolder);
                newNameForFolder = WordEscapeUriString(newNameForFolder);

                // Only references directly after =" (attributes) or (" (quoted CSS urls) change;
                // with both names escaped, src="My%20Sig_files/a.png" becomes
                // src="New_files/a.png" for the old name "My Sig" and new name "New".
                string attributeStart = @"=""";
                string cssUrlStart = @"(""";

                return content.Replace(attributeStart + oldNameForFolder, attributeStart + newNameForFolder)
                    .Replace(cssUrlStart + oldNameForFolder, cssUrlStart + newNameForFolder);
            }
        }

        private static string WordEscapeUriString(string value)
        {
            // Spaces are the only characters turned into %20; every other character stays as it
            // is.
            return value.Replace(" ", "%20");
        }

        #endregion HelperMethods

        #region SignatureNameHelper

        public static string GetValidSignatureName(string name)
        {
            // Every ampersand is removed and nothing else changes.
            return name.Replace("&", string.Empty);
        }

        #endregion SignatureNameHelper
    }
}
