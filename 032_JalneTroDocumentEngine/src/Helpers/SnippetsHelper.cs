/*
 * Fills named bookmarks in a WordprocessingML package with snippet content: plain text, RTF, PNG
 * images, embedded Open XML packages and HTML. It works on the body, every header and every
 * footer. Both public entry points read three custom XML parts (document, snippets, image
 * definitions) and hand them to one shared routine. That routine builds a map from bookmark name
 * to snippets, adds bookmarks named with the "oo_" prefix, and processes each part in turn. Within
 * a part, the scan collects emptied paragraphs and tables in a delete list and records each
 * bookmark start and end in a move map. Only after every bookmark in that part is handled are the
 * collected elements removed and the bookmarks placed around the new content. Helpers also rewrite
 * image references in HTML and flat OPC snippets and strip glossary parts before a snippet is
 * embedded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using JalneTro.Shared.Utilities;
using BookmarkEnd = DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd;
using BookmarkStart = DocumentFormat.OpenXml.Wordprocessing.BookmarkStart;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableProperties = DocumentFormat.OpenXml.Wordprocessing.TableProperties;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    /// Holds only constants and static methods, so it has no shared mutable state. The snippet map,
    /// delete list and move map are passed from method to method as parameters for each document.
    /// </summary>
    public static class SnippetsHelper
    {
        /// <summary>
        /// Captures the src attribute of a VML imagedata element into the named group "source". The
        /// lazy ".*?" parts stop each match at the first "/&gt;", and the pattern is meant to be
        /// passed as the regex argument of UpdateImages.
        /// </summary>
        public const string RegexImageSourceVml = @"<v:imagedata.*?src=""(?<source>[^""]*?)"".*?\/>";

        /// <summary>
        /// Same capture for HTML img tags. A match ends at the first "&gt;" after the src
        /// attribute.
        /// </summary>
        public const string RegexImageSource = @"<img.*?src=""(?<source>[^""]*?)"".*?>";
        /// <summary>
        /// Namespace URI used with GetAttribute to read the raw w:id attribute of bookmark starts
        /// and ends. Starts and ends are paired by this id, not by name.
        /// </summary>
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Entry point for raw document bytes. It acts only when the sender is Word or
        /// PrintComposer and DocumentData is not null; otherwise it returns an OK result with no
        /// changes. Warnings from every step collect in the returned result rather than being
        /// thrown.
        /// </summary>
        public static ExecutionResult ReplaceBookmarks(IDocumentFunctionArgs arguments, IDataRepositoryRegistration repository)
        {
            var result = ExecutionResult.OK();

            if ((arguments.Sender != SenderType.Word && arguments.Sender != SenderType.PrintComposer) ||
                arguments.DocumentData == null)
            {
                Trace.TraceInformation("Replacebookmarks: Nothing to do");
                return result;
            }

            var documentPart = arguments.GetCxml<JalneTroDocumentPart>();
            var snippetsPart = arguments.GetCxml<JalneTroSnippetsPart>();
            var imagePart = arguments.GetCxml<JalneTroImageDefinitionPart>();
            // The stream is created empty and then written to, so it can grow. The package can
            // then be saved after parts such as alternative-format import parts are added; a
            // MemoryStream built over the byte array would have a fixed size.
            var mem = new MemoryStream();

            mem.Write(arguments.DocumentData, 0, arguments.DocumentData.Length);

            using (var doc = WordprocessingDocument.Open(mem, true))
            {
                ReplaceBookmarksWithParts(arguments, repository, documentPart, snippetsPart, imagePart, doc, result);
                // Flush and Close must come before mem.ToArray. Otherwise the edited parts may not
                // yet be written to the stream and the old bytes would be returned.
                doc.Package.Flush();
                doc.Close();
            }

            // ToArray copies the whole stream regardless of its position, so no rewind is needed.
            arguments.DocumentData = mem.ToArray();

            // Written back only when flagged. UpdateBoundImages sets IsChanged whenever an encoded
            // Open Xml snippet is embedded, even if no image was actually rebound.
            if (imagePart.IsChanged)
            {
                arguments.UpdateCxml(imagePart);
            }

            // The snippets part is saved back whenever it holds at least one snippet; an empty
            // part is left as it was.
            if (snippetsPart.Snippets.Count > 0)
            {
                arguments.UpdateCxml(snippetsPart);
            }

            return result;
        }

        /// <summary>
        /// Shared by both entry points. The image list and the snippet map are built once and
        /// reused for every part. The private overload adds "oo_" bookmarks found in the body to
        /// that same map, so those entries are also looked up while headers and footers are
        /// processed.
        /// </summary>
        private static void ReplaceBookmarksWithParts(IDocumentFunctionArgs arguments,
            IDataRepositoryRegistration repository, JalneTroDocumentPart documentPart,
            JalneTroSnippetsPart snippetsPart, JalneTroImageDefinitionPart imagePart, WordprocessingDocument doc,
            ExecutionResult executionResult)
        {
            var images = documentPart.ExtractImages();
            // Script snippets are expanded here into the inline snippets stored under their
            // bookmark node.
            var snippetMapping = ExtractSnippets(documentPart, snippetsPart, executionResult);

            var styleDefinitionsPart = doc.MainDocumentPart.StyleDefinitionsPart;
            var numberingDefinitions = doc.MainDocumentPart.NumberingDefinitionsPart;
            var defaultDocumentLcid = repository.SettingsRepository.DefaultDocumentLcid;

            // Processes the body first, then each header and each footer. The results are OR-ed,
            // so an insertion in any one part is enough to trigger the id update below.
            var replaced = ReplaceBookmarks(doc.MainDocumentPart.Document.Body, styleDefinitionsPart, numberingDefinitions,
                doc.MainDocumentPart, arguments.DocumentLanguageId, defaultDocumentLcid, repository, snippetMapping, imagePart,
                images, executionResult);

            foreach (var headerPart in doc.MainDocumentPart.HeaderParts)
            {
                replaced |= ReplaceBookmarks(headerPart.Header, styleDefinitionsPart, numberingDefinitions, headerPart,
                    arguments.DocumentLanguageId, defaultDocumentLcid, repository, snippetMapping, imagePart, images,
                    executionResult);
            }

            foreach (var footerPart in doc.MainDocumentPart.FooterParts)
            {
                replaced |= ReplaceBookmarks(footerPart.Footer, styleDefinitionsPart, numberingDefinitions, footerPart,
                    arguments.DocumentLanguageId, defaultDocumentLcid, repository, snippetMapping, imagePart, images,
                    executionResult);
            }

            // Save the new docPart contents.
            doc.MainDocumentPart.Document.Save();

            // Only RichText, Image and encoded Open Xml insertions set the flag. A document
            // changed only by Text, flat OPC or HTML snippets skips WordProcessing.UpdateIds.
            if (replaced)
            {
                WordProcessing.UpdateIds(doc, 10000);
            }
        }

        /// <summary>
        /// Pipeline variant of the raw-bytes entry point. It checks only the sender, not the data,
        /// and works on the already open document inside the current WordProcessingDocContainer.
        /// Changed custom XML parts are written back through UpdateOrCreateCustomXmlPart instead of
        /// by serializing bytes.
        /// </summary>
        public static void ReplaceBookmarks(TemplatePipeline.ContentContainer content, IDocumentFunctionArgs args,
            IDataRepositoryRegistration repository, ExecutionResult executionResult)
        {
            if (args.Sender != SenderType.Word && args.Sender != SenderType.PrintComposer)
            {
                Trace.TraceInformation("Replacebookmarks: Nothing to do");
                return;
            }

            var document = content.GetCurrentTemplateData<WordProcessingDocContainer>();

            var documentPart = document.GetCustomXmlPart<JalneTroDocumentPart>();
            var snippetsPart = document.GetCustomXmlPart<JalneTroSnippetsPart>();
            var imagePart = document.GetCustomXmlPart<JalneTroImageDefinitionPart>();

            ReplaceBookmarksWithParts(args, repository, documentPart, snippetsPart, imagePart, document.Document, executionResult);

            if (imagePart.IsChanged)
            {
                document.UpdateOrCreateCustomXmlPart(imagePart);
            }

            if (snippetsPart.Snippets.Count > 0)
            {
                document.UpdateOrCreateCustomXmlPart(snippetsPart);
            }

            // Stores the container back so later pipeline steps see the edited document.
            content.SetCurrentTemplateData(document);
        }

        /// <summary>
        /// Drops snippet entries whose bookmark name no longer appears as any BookmarkStart in the
        /// body, a header or a footer. Returns true only if at least one entry was removed, and
        /// false for null inputs.
        /// </summary>
        public static bool CleanSnippetsPart(JalneTroSnippetsPart snippetsPart, WordprocessingDocument document)
        {
            if (snippetsPart?.Snippets == null || document == null)
            {
                return false;
            }

            // Entries are collected first and removed after the loop, because changing Snippets
            // while the foreach enumerates it would break the enumeration.
            var snippetsToRemove = new List<Snippet>();

            foreach (var snippet in snippetsPart.Snippets)
            {
                // Each of the three flags is true when no BookmarkStart in that area has the
                // snippet's name. All over an empty sequence is true, so a document without
                // headers yields true for headers. Example: a snippet whose bookmark exists only
                // in a footer gets true, true, false and is kept.
                var bookmarkFoundInBody = document.MainDocumentPart.Document
                    .Descendants<BookmarkStart>()
                    .All(x => x.Name != snippet.Bookmark);

                var bookmarkFoundInHeaders = document.MainDocumentPart.HeaderParts.ToList().All(
                    header => header.Header.Descendants<BookmarkStart>().All(x => x.Name != snippet.Bookmark));

                var bookmarkFoundInFooters = document.MainDocumentPart.FooterParts.ToList().All(
                    footer => footer.Footer.Descendants<BookmarkStart>().All(x => x.Name != snippet.Bookmark));

                // A snippet is removed only when its bookmark is missing from all three areas.
                if (bookmarkFoundInBody && bookmarkFoundInHeaders && bookmarkFoundInFooters)
                {
                    snippetsToRemove.Add(snippet);
                }
            }

            if (!snippetsToRemove.Any())
                return false;

            snippetsToRemove.ForEach(x => snippetsPart.Snippets.Remove(x));

            return true;
        }

        /// <summary>
        /// Builds the map from bookmark name to snippets, keeping the order of the part. Non-script
        /// snippets go in unchanged. Each script snippet is replaced by the Snippet elements stored
        /// under its bookmark node in the document part. Several part entries with the same
        /// bookmark share one list.
        /// </summary>
        public static Dictionary<string, List<Snippet>> ExtractSnippets(JalneTroDocumentPart documentPart,
            JalneTroSnippetsPart snippetsPart, ExecutionResult executionResult, bool removeData = false)
        {
            var dict = new Dictionary<string, List<Snippet>>();

            foreach (var snippet in snippetsPart.Snippets)
            {
                // The key is created before the script branch, so a script snippet whose node is
                // missing still leaves an empty list. SearchBookmarkAndReplace treats an empty
                // list as "blank the bookmark's text" rather than "skip".
                if (!dict.ContainsKey(snippet.Bookmark))
                {
                    dict[snippet.Bookmark] = new List<Snippet>();
                }

                if (snippet.IsFromScript)
                {
                    var bookmarkNode = documentPart.FindBookmark(snippet.NodeId);

                    if (bookmarkNode == null)
                    {
                        var message = $"Missing bookmark node: {snippet.NodeId})";
                        executionResult.AddWarning(message, message);
                        continue;
                    }

                    // ".//Snippet" matches Snippet elements at any depth below the node's Snippets
                    // element, not only its direct children.
                    var snippets = bookmarkNode.Snippets.XPathSelectElements(".//Snippet").ToList();

                    foreach (var element in snippets)
                    {
                        try
                        {
                            // Each element is deserialized on its own, so one malformed element
                            // becomes a warning in the catch below while the others are still
                            // added.
                            var tempSnippet = element.ToString().DeserializeNotStrict<Snippet>();

                            // The html type is compared case-insensitively. The data is stored
                            // entity-encoded in XML, so "&lt;p&gt;" becomes "<p>" here before it
                            // reaches the HTML converter.
                            if (!string.IsNullOrEmpty(tempSnippet.Type) && tempSnippet.Type.ToLower() == "html" && !string.IsNullOrEmpty(tempSnippet.Data))
                            {
                                tempSnippet.Data = WebUtility.HtmlDecode(tempSnippet.Data);
                            }

                            // The bookmark comes from the part entry, not from the stored XML, so
                            // expanded snippets always land on the entry's bookmark. Update comes
                            // from the node and later decides whether the bookmark is renamed.
                            tempSnippet.Bookmark = snippet.Bookmark;
                            tempSnippet.Update = bookmarkNode.Update;

                            dict[snippet.Bookmark].Add(tempSnippet);
                        }
                        catch (Exception ex)
                        {
                            var message = $"Error deserializing snippet: {ex}";
                            executionResult.AddWarning(message, message);
                        }
                    }

                    // Optional clearing of the stored snippets after expansion.
                    // ReplaceBookmarksWithParts uses the default false, so node data survives a
                    // replacement run.
                    if (removeData)
                    {
                        bookmarkNode.Snippets = new XElement("Snippets");
                    }
                }
                else
                {
                    dict[snippet.Bookmark].Add(snippet);
                }
            }

            return dict;
        }

        /// <summary>
        /// Rewrites image sources in HTML to temporary files cut from one shared byte array. A
        /// source file name must split on '_' and '.' into exactly four parts, where the second and
        /// third are inclusive start and end offsets. Example: "img_100_199.png" gives parts img,
        /// 100, 199, png, a length of 199 - 100 + 1 = 100 bytes, and a temp file with a new GUID
        /// name and the ".png" extension.
        /// </summary>
        public static ExecutionResult<string> UpdateImages(string html, string regex, byte[] imagesData)
        {
            var result = ExecutionResult.OK();
            // Empty HTML, an empty pattern or null image data return the input unchanged with an
            // OK result.
            if (string.IsNullOrEmpty(html) || string.IsNullOrEmpty(regex) || imagesData == null)
            {
                return result.WithValue(html);
            }

            var newHtml = html;

            // Matches are taken from the original html while replacements go into newHtml, so a
            // rewritten file URL is never matched again. Singleline lets ".*?" cross line breaks
            // inside a tag.
            for (var match = Regex.Match(html, regex, RegexOptions.Singleline); match.Success; match = match.NextMatch())
            {
                try
                {
                    if (match.Groups["source"] != null && match.Groups["source"].Captures.Count > 0)
                    {
                        var sourceKey = match.Groups["source"].Captures[0].ToString();

                        if (!string.IsNullOrEmpty(sourceKey))
                        {
                            // The source is entity-decoded first, so "&amp;" in the attribute is
                            // not part of the name. GetFileName then drops any directory or URL
                            // path before the file name.
                            var location = Path.GetFileName(WebUtility.HtmlDecode(sourceKey));

                            if (!string.IsNullOrEmpty(location))
                            {
                                var parts = location.Split(new[] { '_', '.' });

                                // Names with any other number of parts, or with offsets that are
                                // not integers, are skipped with no warning.
                                if (parts.Length == 4 && int.TryParse(parts[1], out var start) && int.TryParse(parts[2], out var end))
                                {
                                    var length = end - start + 1;
                                    var data = new byte[length];
                                    // An offset range outside imagesData makes Array.Copy throw.
                                    // The catch below turns that into a warning for this match
                                    // only, and the loop carries on.
                                    Array.Copy(imagesData, start, data, 0, length);

                                    var tempPath = Path.Combine(Path.GetTempPath(),
                                        Guid.NewGuid() + Path.GetExtension(location));

                                    File.WriteAllBytes(tempPath, data);
                                    // The raw, undecoded source text is replaced everywhere in
                                    // newHtml. A later match with the same source therefore writes
                                    // another temp file but finds nothing left to replace.
                                    newHtml = newHtml.Replace(sourceKey, "file:///" + tempPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    var message = $"Error getting images: {ex}";
                    result.AddWarning(message, message);
                }
            }

            return result.WithValue(newHtml);
        }

        /// <summary>
        /// Adds placeholder snippets for bookmarks whose names start with "oo_", then replaces
        /// bookmarks for this part. It strips "oo_", keeps the first 32 characters and parses them
        /// as a GUID. Example: "oo_3f2504e04f8941d39a0c0305e82c3301_2" gives 32 hex digits, which
        /// Guid.TryParse accepts without dashes.
        /// </summary>
        private static bool ReplaceBookmarks(OpenXmlElement rootElement, StyleDefinitionsPart styleDefinitionsPart,
            NumberingDefinitionsPart numberingDefinitions, OpenXmlPart mainElement, int documentLanguageId,
            int defaultDocumentLanguage, IDataRepositoryRegistration repository,
            Dictionary<string, List<Snippet>> bookmarks, JalneTroImageDefinitionPart imagePart,
            Dictionary<string, ImageNode> images, ExecutionResult executionResult)
        {
            foreach (var bookmarkStart in rootElement.Descendants<BookmarkStart>()
                .Where(t => t.Name != null && t.Name.HasValue && t.Name.Value.StartsWith("oo_")))
            {
                // Every "oo_" bookmark gets a map entry even if its name doesn't parse. That empty
                // list later leads to its text being blanked.
                if (!bookmarks.ContainsKey(bookmarkStart.Name.Value))
                {
                    bookmarks[bookmarkStart.Name.Value] = new List<Snippet>();
                }

                var id = bookmarkStart.Name.Value.Replace("oo_", string.Empty);

                if (id.Length > 32)
                {
                    id = id.Substring(0, 32);
                }

                // A placeholder is added only if no snippet in the list already has that Id, so
                // running over body, headers and footers with the shared map adds it at most once.
                if (Guid.TryParse(id, out var scriptId) &&
                    bookmarks[bookmarkStart.Name.Value].All(x => x.Id != scriptId))
                {
                    bookmarks[bookmarkStart.Name.Value].Add(new Snippet
                    {
                        Bookmark = bookmarkStart.Name.Value,
                        Id = scriptId
                    });
                }
            }

            return ReplaceBookmarks(bookmarks, rootElement, mainElement, styleDefinitionsPart, numberingDefinitions,
                documentLanguageId, defaultDocumentLanguage, repository, imagePart, images, executionResult);
        }

        /// <summary>
        /// Returns false for a null or empty map or a missing root or part. It processes each map
        /// entry against this part, then applies the deferred deletions, then re-places the
        /// recorded bookmarks. The order matters: elements queued for deletion are insertion
        /// references for later bookmarks until the scan is done.
        /// </summary>
        private static bool ReplaceBookmarks(Dictionary<string, List<Snippet>> snippetMapping,
            OpenXmlElement rootElement, OpenXmlPart mainElement,
            StyleDefinitionsPart styleDefinitionsPart, NumberingDefinitionsPart numberingDefinitions,
            int documentLanguage, int defaultDocumentLanguage, IDataRepositoryRegistration repository,
            JalneTroImageDefinitionPart imagePart, Dictionary<string, ImageNode> images, ExecutionResult executionResult)
        {
            if (snippetMapping == null || rootElement == null || mainElement == null || snippetMapping.Count <= 0)
            {
                return false;
            }

            var paragraphsToDelete = new List<OpenXmlElement>();
            var bookmarksToMove = new Dictionary<OpenXmlElement, OpenXmlElement>();
            var replaced = false;

            // The repository is queried only when an internal snippet actually needs looking up in
            // this part. The value is computed at most once per call, so at most once per part.
            var snippetCache = new Lazy<ISnippetContainer<ISnippetData, ISnippet, ISnippetGroup>>(() =>
            {
                // Ids are gathered from the whole map, not only bookmarks present in this part,
                // and duplicates are removed.
                var snippetIds = snippetMapping.Values.SelectMany(s => s)
                    .Where(s => s.IsInternal).Select(s => s.Id).Distinct().ToArray();

                return repository.SnippetRepository.GetSnippetContainer(snippetIds);
            });

            // The result is true when any bookmark processed had content inserted.
            foreach (var bookmark in snippetMapping)
            {
                replaced |= SearchBookmarkAndReplace(rootElement, mainElement, styleDefinitionsPart, numberingDefinitions,
                    imagePart, images, bookmark, snippetCache, documentLanguage, defaultDocumentLanguage,
                    paragraphsToDelete, bookmarksToMove, executionResult);
            }

            // Any queued element that contains SectionProperties is kept. A paragraph carrying
            // sectPr ends a section, and removing it would drop that section's page layout.
            paragraphsToDelete.ForEach(x =>
            {
                try
                {
                    if (!x.Descendants<SectionProperties>().Any())
                    {
                        x.Remove();
                    }
                }
                catch (Exception ex)
                {
                    var message = $"Snippet resolver error removing element: {ex}";
                    executionResult.AddWarning(message, message);
                }
            });

            // Each key is a BookmarkStart or BookmarkEnd; its value is the inserted element it
            // must border. A start goes just after a paragraph's or table's properties, or first
            // if there are none, or directly before other elements. An end is appended inside a
            // paragraph or table, or placed directly after other elements. As a result, the
            // bookmark wraps the new content.
            bookmarksToMove.ToList().ForEach(x =>
            {
                try
                {
                    // If detaching fails, the warning is recorded but re-placing is still
                    // attempted.
                    x.Key.Remove();
                }
                catch (Exception ex)
                {
                    var message = $"Snippet resolver error removing element: {ex}";
                    executionResult.AddWarning(message, message);
                }

                if (x.Key is BookmarkStart)
                {
                    if (x.Value is Paragraph)
                    {
                        // Placing the start after pPr keeps the properties element first in the
                        // paragraph, as WordprocessingML requires.
                        var properties = x.Value.Elements<ParagraphProperties>().FirstOrDefault();

                        if (properties != null)
                        {
                            properties.InsertAfterSelf(x.Key);
                        }
                        else
                        {
                            x.Value.PrependChild(x.Key);
                        }
                    }
                    else if (x.Value is Table)
                    {
                        var properties = x.Value.Elements<TableProperties>().FirstOrDefault();

                        if (properties != null)
                        {
                            properties.InsertAfterSelf(x.Key);
                        }
                        else
                        {
                            x.Value.PrependChild(x.Key);
                        }
                    }
                    else
                    {
                        x.Value.InsertBeforeSelf(x.Key);
                    }
                }
                else if (x.Key is BookmarkEnd)
                {
                    if (x.Value is Paragraph)
                    {
                        x.Value.AppendChild(x.Key);
                    }
                    else if (x.Value is Table)
                    {
                        x.Value.AppendChild(x.Key);
                    }
                    else
                    {
                        x.Value.InsertAfterSelf(x.Key);
                    }
                }
            });

            return replaced;
        }

        /// <summary>
        /// Replaces every BookmarkStart whose name equals the map key and returns true only when an
        /// RTF, image or encoded Open XML chunk was inserted. For an empty key or an empty list,
        /// nothing is inserted. Instead, the Text inside each sibling after the start, up to the
        /// first BookmarkEnd sibling, is blanked. That BookmarkEnd need not be the matching one.
        /// </summary>
        private static bool SearchBookmarkAndReplace(OpenXmlElement rootElement, OpenXmlPart mainElement,
            StyleDefinitionsPart styleDefinitionsPart, NumberingDefinitionsPart numberingDefinitions,
            JalneTroImageDefinitionPart imagePart, Dictionary<string, ImageNode> images, KeyValuePair<string, List<Snippet>> mappingElement,
            Lazy<ISnippetContainer<ISnippetData, ISnippet, ISnippetGroup>> snippetCache, int documentLanguage,
            int defaultDocumentLanguage, List<OpenXmlElement> paragraphsToDelete,
            Dictionary<OpenXmlElement, OpenXmlElement> bookmarksToMove, ExecutionResult executionResult)
        {
            var replaced = false;

            var bookmarkStarts = rootElement.Descendants<BookmarkStart>()
                .Where(t => t.Name != null && t.Name.HasValue && t.Name.Value == mappingElement.Key).ToList();

            if (string.IsNullOrEmpty(mappingElement.Key) ||
                mappingElement.Value == null ||
                !mappingElement.Value.Any())
            {
                foreach (var bookmarkStart in bookmarkStarts)
                {
                    // Only siblings at the start's own level are visited. If the end sits in
                    // another paragraph, the walk runs to the end of the start's parent. Text is
                    // emptied rather than removed, so runs and their formatting stay.
                    var element = bookmarkStart.NextSibling();

                    while (element != null && !(element is BookmarkEnd))
                    {
                        var next = element.NextSibling();

                        foreach (var text in element.Descendants<Text>())
                        {
                            text.Text = string.Empty;
                        }

                        element = next;
                    }
                }

                return false;
            }

            if (!bookmarkStarts.Any())
                return false;


            foreach (var bookmarkStart in bookmarkStarts)
            {
                var id = bookmarkStart.GetAttribute("id", WordNamespace).Value;
                var bookmarkFound = false;
                var inlineBookmarks = new Dictionary<BookmarkStart, bool>();

                // First removes everything between the start and its end and records other
                // bookmarks found in between. Then keeps only an inner bookmark that ends right at
                // this bookmark's end.
                ClearBookmarkContents(id, rootElement, bookmarkStart, ref bookmarkFound, inlineBookmarks);
                DeleteMatchedBookmarks(inlineBookmarks, bookmarkStart, rootElement);

                // If any snippet is marked not to update, the start is renamed, for example
                // "oo_abc" to "_oo_abc". Later runs then neither find it by exact name nor by the
                // "oo_" prefix, which freezes this insertion. The rename happens after
                // bookmarkStarts was collected, so the current run still fills it.
                if (mappingElement.Value.Any(x => x.Update == false))
                {
                    bookmarkStart.Name = $"_{bookmarkStart.Name.Value}";
                }

                // The end is found by id after clearing, which has removed the elements that lay
                // between start and end.
                var bookmarkEnd = rootElement.Descendants<BookmarkEnd>()
                    .FirstOrDefault(t => t.Id != null && t.Id.Value == id);

                // Without a matching end there is no insertion point, so this start gets no
                // snippets.
                if (bookmarkEnd == null)
                {
                    replaced = false;
                    continue;
                }

                // Each snippet is inserted before the same reference element, so snippets appear
                // in list order.
                foreach (var snippet in mappingElement.Value)
                {
                    SnippetType snippetType;
                    byte[] data;
                    string encoding;

                    bool getEncoding = true;
                    var isHtml = false;

                    if (snippet.IsInternal)
                    {
                        ISnippet snippetInformation;
                        try
                        {
                            snippetInformation = snippetCache.Value.GetSnippet(snippet.Id);
                        }
                        catch (Exception ex)
                        {
                            var message =
                                $"Error getting snippet with id '{snippet.Id}' - Exception was: {ex.ToMessageStack()}";

                            executionResult.AddWarning(message, message);
                            continue;
                        }

                        if (snippetInformation == null)
                        {
                            var message = $"Couldn't find the snippet with Id '{snippet.Id}'";
                            executionResult.AddWarning(message, message);
                            continue;
                        }

                        // Picks the data whose LCID equals the document language, then the default
                        // language, then whatever comes first. Example: document 1053, default
                        // 1033, data for 1044 and 1033 → 1033. The sort is stable, so ties keep
                        // repository order.
                        var snippetData = snippetCache.Value.GetDataForSnippet(snippetInformation.Id)
                            .OrderByDescending(d => d.LCID == documentLanguage)
                            .ThenByDescending(d => d.LCID == defaultDocumentLanguage).FirstOrDefault();

                        if (snippetData == null)
                        {
                            var message = $"Couldn't find the data for snippet with Id '{snippet.Id}'";
                            executionResult.AddWarning(message, message);
                            continue;
                        }

                        snippetType = snippetData.Type;
                        // Access the blob -> start async operation.
                        data = AsyncHelpers.RunSync(() => snippetData.GetBlobBinaryDataAsync());
                        encoding = snippetData.BlobEncoding;
                    }
                    else
                    {
                        // External snippet data is always handled as UTF-8 text from the Data
                        // property.
                        encoding = Encoding.UTF8.WebName;
                        data = Encoding.UTF8.GetBytes(snippet.Data);

                        // Type is parsed case-insensitively, and a numeric string also parses as
                        // an enum value. A name that fails to parse and equals "html" becomes Open
                        // Xml with the HTML flag; anything else, including null, falls back to
                        // Text with an info note.
                        if (!Enum.TryParse(snippet.Type, true, out snippetType))
                        {
                            if (snippet.Type?.ToLowerInvariant() == "html")
                            {
                                isHtml = true;
                                snippetType = SnippetType.OpenXml;
                            }
                            else
                            {
                                executionResult.AddInfo("Snippet.Type", $"Snippet type '{snippet.Type}' not recognized for bookmark '{snippet.Bookmark}' -> treated as text.");
                                snippetType = SnippetType.Text;
                            }
                        }

                        // External Open Xml, including HTML, skips the encoded altChunk path and
                        // is handled as flat OPC or HTML below. Internal Open Xml keeps
                        // getEncoding true and is embedded as a chunk.
                        if (snippetType == SnippetType.OpenXml)
                        {
                            getEncoding = false;
                        }
                    }

                    switch (snippetType)
                    {
                        case SnippetType.Text:

                            // The blob is decoded with its stored encoding name and inserted as a
                            // Text element. Text insertions leave replaced unchanged.
                            var text = Encoding.GetEncoding(encoding).GetString(data);
                            InsertText(bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, new Text(text));

                            break;

                        case SnippetType.RichText:

                            // The id is "AltChunkId" followed by the 32 hex digits of a new GUID,
                            // so repeated snippets never share a relationship id.
                            var chunkId = $"AltChunkId{Guid.NewGuid().ToString().Replace("-", "")}";
                            // The import part is added to the part that owns this root, because an
                            // altChunk's relationship id only resolves within its own part.
                            var chunk = CreateChunk(mainElement, chunkId, AlternativeFormatImportPartType.Rtf);

                            // RTF is re-encoded to UTF-8 unless its encoding name already matches
                            // UTF-8's web name, compared case-insensitively, so "UTF-8" and
                            // "utf-8" count as equal.
                            if (Encoding.UTF8.WebName.ToLowerInvariant() != encoding.ToLowerInvariant())
                            {
                                data = Encoding.UTF8.GetBytes(Encoding.GetEncoding(encoding).GetString(data));
                            }

                            using (var s = new MemoryStream(data))
                            {
                                chunk.FeedData(s);
                            }

                            var altChunk = new AltChunk { Id = chunkId };

                            InsertChunk(bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, altChunk);
                            replaced = true;

                            break;
                        case SnippetType.Image:
                            var imgChunkId = $"AltChunkId{Guid.NewGuid().ToString().Replace("-", "")}";
                            // Images are embedded as an RTF import, with the bytes wrapped in an
                            // RTF picture group by ImageToRtf.
                            var imgchunk = CreateChunk(mainElement, imgChunkId, AlternativeFormatImportPartType.Rtf);
                            var imageRtf = ImageToRtf(data);

                            using (var s = new MemoryStream(Encoding.UTF8.GetBytes(imageRtf)))
                            {
                                imgchunk.FeedData(s);
                            }

                            var imgAltChunk = new AltChunk {Id = imgChunkId};

                            InsertChunk(bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, imgAltChunk);
                            replaced = true;

                            break;
                        case SnippetType.OpenXml:

                            if (getEncoding)
                            {
                                var xmlChunkId = $"AltChunkId{Guid.NewGuid().ToString().Replace("-", "")}";
                                var xmlChunk = CreateChunk(mainElement, xmlChunkId, AlternativeFormatImportPartType.Xml);
                                var xml = Encoding.GetEncoding(encoding).GetString(data);

                                // A plain substring check on the header and footer content types
                                // avoids parsing the XML when the package has no such parts.
                                if (xml.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml") || xml.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml"))
                                {
                                    var xDoc = XDocument.Parse(xml);

                                    xDoc.Root.RemoveHeadersAndFooters();
                                    xml = xDoc.ToString();
                                }

                                // Image definitions are rebound and the glossary part removed
                                // before embedding. Warnings from both steps are merged into
                                // executionResult.
                                xml = executionResult.MergeAndReturnValue(UpdateBoundImages(xml, images, imagePart), "");
                                xml = executionResult.MergeAndReturnValue(RemoveGlossaryDocumentPart(xml), "");

                                // A declaration is added when missing, and it states UTF-8 to
                                // match the bytes fed into the part below.
                                if (!xml.StartsWith("<?xml"))
                                {
                                    xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + xml;
                                }

                                using (var s = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                                {
                                    xmlChunk.FeedData(s);
                                }

                                // MatchSource is false, so the import does not keep the source
                                // formatting.
                                var xmlAltChunk = new AltChunk
                                {
                                    Id = xmlChunkId,
                                    AltChunkProperties = new AltChunkProperties
                                    {
                                        MatchSource = new MatchSource
                                        {
                                            Val = false
                                        }
                                    }
                                };

                                InsertChunk(bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, xmlAltChunk);
                                replaced = true;
                            }
                            else
                            {
                                // Flat OPC is recognised by the leading "<?mso-application"
                                // processing instruction. The package is opened read-only, and its
                                // body children are cloned during insertion, so nothing still
                                // refers to it after disposal.
                                if (!isHtml && snippet.Data != null && snippet.Data.StartsWith("<?mso-application"))
                                {
                                    // Flat OPC format
                                    using (var stream = OpcHelper.FlatToOpc(XDocument.Parse(snippet.Data)))
                                    {
                                        using (var doc = WordprocessingDocument.Open(stream, false))
                                        {
                                            foreach (var snippetElement in doc.MainDocumentPart.Document.Body.ChildElements)
                                            {
                                                InsertOpenXmlElement(bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, snippetElement);
                                            }
                                        }
                                    }
                                }
                                else if (isHtml)
                                {
                                    // The converter gets the exact owning part type, so converted
                                    // content is built against the same part that holds the
                                    // bookmark.
                                    if (mainElement is MainDocumentPart mainDocumentPart)
                                    {
                                        ConvertHtmlToOpenXml(mainDocumentPart, styleDefinitionsPart, numberingDefinitions,
                                            snippet, bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, executionResult);
                                    }
                                    else if (mainElement is HeaderPart headerPart)
                                    {
                                        ConvertHtmlToOpenXml(headerPart, styleDefinitionsPart, numberingDefinitions,
                                                snippet, bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, executionResult);
                                    }
                                    else if (mainElement is FooterPart footerPart)
                                    {
                                        ConvertHtmlToOpenXml(footerPart, styleDefinitionsPart, numberingDefinitions,
                                            snippet, bookmarkStart, bookmarkEnd, paragraphsToDelete, bookmarksToMove, executionResult);
                                    }
                                }
                                else
                                {
                                    // External Open Xml that is neither flat OPC nor HTML is
                                    // reported and nothing is inserted.
                                    executionResult.AddWarning("InsertSnippet", $"Invalid open xml config.");
                                }
                            }
                            break;

                        default:
                            executionResult.AddWarning("InsertSnippet", $"Unknown snippet type {snippetType}. Ignored.");
                            break;
                    }
                }
            }

            return replaced;
        }

        /// <summary>
        /// Adds an alternative-format import part under the given id to a main document, header or
        /// footer part, and returns null for any other part type.
        /// </summary>
        private static AlternativeFormatImportPart CreateChunk(OpenXmlPart mainElement, string chunkId, AlternativeFormatImportPartType format)
        {
            AlternativeFormatImportPart chunk = null;

            if (mainElement is MainDocumentPart mainDocumentPart)
            {
                chunk = mainDocumentPart.AddAlternativeFormatImportPart(format, chunkId);
            }
            else if(mainElement is HeaderPart headerPart)
            {
                chunk = headerPart.AddAlternativeFormatImportPart(format, chunkId);
            }
            else if(mainElement is FooterPart footerPart)
            {
                chunk = footerPart.AddAlternativeFormatImportPart(format, chunkId);
            }

            return chunk;
        }

        /// <summary>
        /// Converts the snippet's HTML with the document's style and numbering definitions and
        /// inserts each resulting body child at the bookmark. If conversion throws, a warning
        /// naming the snippet id is recorded. Elements inserted before the failure stay in place.
        /// </summary>
        private static void ConvertHtmlToOpenXml(OpenXmlPart xmlPart, StyleDefinitionsPart styleDefinitionsPart, NumberingDefinitionsPart numberingDefinitions,
            Snippet snippet, BookmarkStart bookmark, BookmarkEnd bookmarkEnd, List<OpenXmlElement> paragraphsToDelete, Dictionary<OpenXmlElement, OpenXmlElement> bookmarksToMove, ExecutionResult executionResult)
        {
            var converter = new HtmlToWordprocessingOpenXmlConverter
            {
                ExistingOpenXmlPart = xmlPart,
                StyleDefinitionsPart = styleDefinitionsPart,
                NumberingDefinitionsPart = numberingDefinitions
            };

            try
            {
                var elements = converter.ToOpenXml(snippet.Data).Body.ChildElements;

                foreach (var element in elements)
                {
                    InsertOpenXmlElement(bookmark, bookmarkEnd, paragraphsToDelete, bookmarksToMove, element);
                }
            }
            catch (Exception ex)
            {
                var message = $"Couldn't parse HTML Snippet - Snippet '{snippet.Id}' Message: {ex.ToMessageStack()}. StackTrace: {ex.StackTrace}";
                executionResult.AddWarning(message, message);
            }
        }

        /// <summary>
        /// Sets IsChanged right away, so callers write the image part back even when this returns
        /// early. Each image definition carried inside the snippet package is kept only if some
        /// wp:docPr is named "ooImg_" plus its Id. Kept definitions get a new random Id, written
        /// both to the definition and to the docPr name, and are then appended to the document's
        /// image part. Afterwards ImageHelper.UpdateImages runs on the snippet package, which is
        /// returned as flat OPC text.
        /// </summary>
        internal static ExecutionResult<string> UpdateBoundImages(string snippetXml, Dictionary<string, ImageNode> images,
            JalneTroImageDefinitionPart existingImagePart)
        {
            var result = ExecutionResult.OK();
            existingImagePart.IsChanged = true;

            // Quick exits: no known images, or no "ooImg_" marker anywhere in the snippet text.
            if (images.Count <= 0 || !snippetXml.Contains("ooImg_"))
            {
                return result.WithValue(snippetXml);
            }

            var doc = XDocument.Parse(snippetXml);

            if (doc.Root == null)
            {
                return result.WithValue(snippetXml);
            }

            var ns = XmlHelper.CreateNamespaceManager();
            var imagePartNode = doc.Root.XPathSelectElement("//pkg:part//imgPart:JalneTroImageDefinitionPart", ns);
            
            if (imagePartNode != null)
            {
                // Update association between images in document and definitions in package
                var newImagePart = imagePartNode.ToString().DeserializeNotStrict<JalneTroImageDefinitionPart>();
                var toRemove = new List<ImageSizeDefinition>();

                foreach (var imageDefinition in newImagePart.ImageDefinitions)
                {
                    var docPrNode =
                        doc.Root.XPathSelectElement($"//wp:docPr[@name = 'ooImg_{imageDefinition.Id}']", ns);

                    if (docPrNode == null)
                    {
                        toRemove.Add(imageDefinition);
                    }
                    else
                    {
                        // Update image id
                        var id = RandomEx.R.Next(int.MaxValue);
                        Trace.TraceInformation("Updating image id: {0} -> {1}", imageDefinition.Id, id);
                        imageDefinition.Id = id;
                        docPrNode.Attribute("name").SetValue($"ooImg_{id}");
                    }
                }

                // Unmatched definitions are removed after the loop, because removing them inside
                // the foreach would break the enumeration.
                toRemove.ForEach(x => newImagePart.ImageDefinitions.Remove(x));
                existingImagePart.ImageDefinitions.AddRange(newImagePart.ImageDefinitions);
            }

            using (var mem = OpcHelper.FlatToOpc(doc))
            {
                using (var document = WordprocessingDocument.Open(mem, true))
                {
                    result += ImageHelper.UpdateImages(document, existingImagePart, images);

                    // Save and Flush must precede OpcToFlatOpc, or the returned flat text would
                    // lack the updated parts.
                    document.MainDocumentPart.Document.Save();
                    document.Package.Flush();

                    Trace.TraceInformation("UpdateBoundImages: Successfully updated images");

                    var xml = OpcHelper.OpcToFlatOpc(document.Package).ToString();

                    return result.WithValue(xml);
                }
            }
        }

        /// <summary>
        /// Removes the glossary document part from a flat OPC snippet and returns the rewritten
        /// flat text. The input is returned unchanged unless the quoted part name
        /// "/word/glossary/document.xml" appears in it.
        /// </summary>
        internal static ExecutionResult<string> RemoveGlossaryDocumentPart(string snippetXml)
        {
            var result = ExecutionResult.OK();


            if (!snippetXml.Contains("\"/word/glossary/document.xml\""))
            {
                return result.WithValue(snippetXml);
            }

            var doc = XDocument.Parse(snippetXml);

            if (doc.Root == null)
            {
                return result.WithValue(snippetXml);
            }

            using (var mem = OpcHelper.FlatToOpc(doc))
            {
                using (var document = WordprocessingDocument.Open(mem, true))
                {
                    var glossaryDocumentPart = document.MainDocumentPart.GlossaryDocumentPart;

                    if (glossaryDocumentPart == null)
                    {
                        // The name can appear while the main part has no glossary relationship;
                        // the original string is then returned untouched.
                        return result.WithValue(snippetXml);
                    }

                    document.MainDocumentPart.DeletePart(glossaryDocumentPart);

                    // Flushing writes the deletion into the package before it is converted back to
                    // flat text.
                    document.Package.Flush();

                    Trace.TraceInformation("RemoveGlossaryDocumentPart: Successfully removed glossary document part");

                    var xml = OpcHelper.OpcToFlatOpc(document.Package).ToString();

                    return result.WithValue(xml);
                }
            }
        }

        /// <summary>
        /// Typed entry for altChunk elements; the placement rules are all in
        /// InsertElementAtBookmarkPosition.
        /// </summary>
        internal static void InsertChunk(BookmarkStart bookmarkStart, BookmarkEnd bookmarkEnd, List<OpenXmlElement> elementsToDelete,
            Dictionary<OpenXmlElement, OpenXmlElement> elementsToMove, AltChunk altChunk)
        {
            InsertElementAtBookmarkPosition(bookmarkStart, bookmarkEnd, elementsToDelete, elementsToMove, altChunk);
        }

        /// <summary>
        /// Typed entry for Text. The shared routine wraps it in a Run or a Paragraph depending on
        /// where it lands.
        /// </summary>
        internal static void InsertText(BookmarkStart bookmarkStart, BookmarkEnd bookmarkEnd, List<OpenXmlElement> elementsToDelete,
            Dictionary<OpenXmlElement, OpenXmlElement> elementsToMove, Text text)
        {
            InsertElementAtBookmarkPosition(bookmarkStart, bookmarkEnd, elementsToDelete, elementsToMove, text);
        }

        /// <summary>
        /// Entry for body-level elements taken from converted HTML or a flat OPC package.
        /// </summary>
        internal static void InsertOpenXmlElement(BookmarkStart bookmarkStart, BookmarkEnd bookmarkEnd, List<OpenXmlElement> elementsToDelete,
            Dictionary<OpenXmlElement, OpenXmlElement> elementsToMove, OpenXmlElement elementToInsert)
        {
            InsertElementAtBookmarkPosition(bookmarkStart, bookmarkEnd, elementsToDelete, elementsToMove, elementToInsert);
        }

        /// <summary>
        /// Chooses the element before which content goes and queues emptied paragraphs or tables
        /// for later removal. It also records the inserted element in elementsToMove so the
        /// bookmark can later be placed around it. The element is cloned first, so the source tree
        /// is left intact and one element can be inserted at several bookmarks.
        /// </summary>
        private static void InsertElementAtBookmarkPosition(BookmarkStart bookmarkStart, BookmarkEnd bookmarkEnd,
            List<OpenXmlElement> elementsToDelete, Dictionary<OpenXmlElement, OpenXmlElement> elementsToMove,
            OpenXmlElement elementToInsert)
        {
            elementToInsert = elementToInsert.CloneNode(true);
            OpenXmlElement reference = null;

            // Each lookup returns the nearest ancestor of that type, or null when the bookmark is
            // not inside a table.
            var startTableCell = bookmarkStart.GetParentTableCell();
            var endTableCell = bookmarkEnd.GetParentTableCell();
            var startTable = bookmarkStart.GetParentTable();
            var endTable = bookmarkEnd.GetParentTable();

            // Cells are compared by reference, so only a bookmark whose start and end share the
            // very same cell takes this branch.
            if (startTableCell != null && endTableCell != null && startTableCell == endTableCell)
            {
                // Bookmark is in same table cell
                if (bookmarkStart.Parent is Paragraph)
                {
                    // Bookmark Start Is already in a paragraph 
                    reference = bookmarkStart.Parent;
                }
                else if (startTableCell.Descendants<Paragraph>().Any()) // we can't just insert a run in a table cell, we need to insert it in a paragraph
                {
                    // Table cell has paragraphs, use the first paragraph for insertion (better formatting)
                    reference = startTableCell.Descendants<Paragraph>().First();
                }
                else
                {
                    // Table cell has no paragraphs, create a new one and append it to the table cell, then use it for insertion
                    var tempParagraph = new Paragraph();
                    startTableCell.AppendChild(tempParagraph);
                    reference = tempParagraph;
                }
            }
            else if (startTable != null || endTable != null)
            {
                // Bookmark starts or end inside a table, use the table as insertion reference

                reference = startTable ?? endTable;

                // A bookmark that touches a table puts the content before that table, and the
                // table itself is queued for removal. Example: a bookmark spanning two tables →
                // content before the first, both tables removed, unless either contains
                // SectionProperties.
                if (startTable != null && !elementsToDelete.Contains(startTable))
                {
                    elementsToDelete.Add(startTable);
                }

                if (endTable != null && !elementsToDelete.Contains(endTable))
                {
                    elementsToDelete.Add(endTable);
                }
            }
            else
            {
                // Use Bookmark start as insertion reference
                reference = bookmarkStart.Parent is Paragraph ? bookmarkStart.Parent : bookmarkStart;

                // If element is not allowed to be inserted here inside a paragraph wrap it inside a run (Text)
                if (elementToInsert is Text)
                {
                    // Outside tables, text becomes a Run inserted directly before the start inside
                    // its paragraph.
                    elementToInsert = new Run(elementToInsert);

                    reference = bookmarkStart;
                }
            }

            // Text placed beside a paragraph or table needs its own paragraph and run.
            if (elementToInsert is Text && reference != bookmarkStart)
            {
                // Example: text in a table cell whose start sits in that cell's paragraph gets
                // reference = that paragraph, so it becomes a new paragraph placed before it.
                elementToInsert = new Paragraph(new Run(elementToInsert));
            }

            // When content goes in front of a paragraph or table, the start's paragraph is queued
            // for removal if it holds no runs after clearing.
            if (bookmarkStart != reference)
            {
                bookmarkStart.TryDeleteParentParagraph(elementsToDelete);
            }

            // The end's paragraph is handled the same way, unless that paragraph also holds this
            // start.
            if (bookmarkEnd.Parent is Paragraph &&
                !bookmarkEnd.Parent.Descendants<BookmarkStart>().Any(x => x == bookmarkStart))
            {
                bookmarkEnd.TryDeleteParentParagraph(elementsToDelete);
            }

            reference.InsertBeforeSelf(elementToInsert);

            // For the first snippet both keys are new, so the start is bound to it. For later
            // snippets both keys exist and the start keeps its first binding, while the end always
            // moves to the latest. Example: snippets A then B give start→A and end→B, so the
            // bookmark spans A through B.
            if (!elementsToMove.ContainsKey(bookmarkStart) || !elementsToMove.ContainsKey(bookmarkEnd))
            {
                elementsToMove[bookmarkStart] = elementToInsert;
            }

            elementsToMove[bookmarkEnd] = elementToInsert;
        }


        /// <summary>
        /// Queues the bookmark's parent paragraph only if it contains no Run and isn't already
        /// queued, so no paragraph is listed twice.
        /// </summary>
        private static void TryDeleteParentParagraph(this OpenXmlElement bookmark, List<OpenXmlElement> elementsToDelete)
        {
            if (bookmark.Parent is Paragraph && !bookmark.Parent.Descendants<Run>().Any() &&
                !elementsToDelete.Contains(bookmark.Parent))
            {
                elementsToDelete.Add(bookmark.Parent);
            }
        }

        /// <summary>
        /// Starts from the element's parent, so the element itself is never returned. Walks up to
        /// the nearest ancestor of type T and returns null after passing the root.
        /// </summary>
        private static T GetParent<T>(this OpenXmlElement element) where T : OpenXmlElement
        {
            var parent = element as OpenXmlElement;
            while (parent != null)
            {
                parent = parent.Parent;

                if (parent is T tableCell)
                    return tableCell;
            }

            return null;
        }

        private static Table GetParentTable(this OpenXmlElement start)
        {
            return start.GetParent<Table>();
        }

        private static TableCell GetParentTableCell(this OpenXmlElement start)
        {
            return start.GetParent<TableCell>();
        }

        /// <summary>
        /// Walks the tree depth-first from the root. Once the target start is reached, every later
        /// subtree that doesn't contain that start is removed, except other bookmarks' starts,
        /// which are kept and recorded. The walk stops when it meets the BookmarkEnd whose id
        /// matches. Example: start in p1 and end in p3 → p1's children after the start go, p2 goes
        /// entirely, p3's children before the end go.
        /// </summary>
        private static bool ClearBookmarkContents(string id, OpenXmlElement current, BookmarkStart bookmark,
            ref bool bookmarkFound, Dictionary<BookmarkStart, bool> inlineBookmarks)
        {
            if (current == null)
                return false;

            if (current == bookmark)
            {
                bookmarkFound = true;
            }

            if (!current.HasChildren)
                return false;

            // Count is re-read on every pass, and i is decremented after a removal. The next child
            // shifts into the same index and is not skipped.
            for (var i = 0; i < current.ChildElements.Count; i++)
            {
                var childElement = current.ChildElements[i];

                // Recursion comes before the removal test, so a container holding the end is
                // entered rather than deleted. A true result means the end was found deeper, and
                // it stops the walk at every level.
                if (ClearBookmarkContents(id, childElement, bookmark, ref bookmarkFound, inlineBookmarks))
                {
                    return true;
                }

                // Nothing is removed before the target start has been seen.
                if (!bookmarkFound)
                    continue;

                // An end belonging to another bookmark marks that bookmark's recorded start as
                // closed. The end itself is then removed by the else branch below, since it
                // contains no BookmarkStart.
                if (childElement is BookmarkEnd)
                {
                    var elementId = childElement.GetAttribute("id", WordNamespace);

                    if (elementId.Value == id)
                    {
                        bookmarkFound = false;
                        return true;
                    }

                    var old = inlineBookmarks.FirstOrDefault(t =>
                        t.Key.GetAttribute("id", WordNamespace).Value == elementId.Value);

                    if (old.Key != null)
                        inlineBookmarks[old.Key] = true;
                }

                if (childElement is BookmarkStart bs)
                {
                    if (bs != bookmark)
                    {
                        inlineBookmarks.Add(bs, false);
                    }
                }
                else
                {
                    // The subtree that contains the target start, such as its paragraph, survives.
                    // Anything else after the start is removed.
                    if (childElement.Descendants<BookmarkStart>().All(t => t != bookmark))
                    {
                        childElement.Remove();
                        i--;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles starts of other bookmarks left inside the cleared range. The one sitting
        /// directly before this bookmark's end is moved just after that end; the rest are removed.
        /// Example: [start B][start C][end A] → B removed, C moved after end A. Entries are checked
        /// in the order they were recorded.
        /// </summary>
        private static void DeleteMatchedBookmarks(Dictionary<BookmarkStart, bool> inlineBookmarks, BookmarkStart bookmarkStart,
            OpenXmlElement root)
        {
            if (inlineBookmarks == null || !inlineBookmarks.Any())
                return;

            var id = bookmarkStart.GetAttribute("id", WordNamespace).Value;
            var bookmarkEnd = root.Descendants<BookmarkEnd>()
                .FirstOrDefault(x => x.GetAttribute("id", WordNamespace).Value == id);

            foreach (var bookmark in inlineBookmarks)
            {
                // The end's previous sibling is re-read on each pass, because a removal can change
                // which element sits in front of the end.
                if (bookmarkEnd == null || bookmarkEnd.PreviousSibling() == null ||
                    bookmarkEnd.PreviousSibling() != bookmark.Key)
                {
                    bookmark.Key.Remove();
                }
                else
                {
                    bookmark.Key.Remove();
                    bookmarkEnd.InsertAfterSelf(bookmark.Key);
                }
            }
        }

        /// <summary>
        /// Builds a minimal RTF document holding a single PNG picture. The bytes are written as
        /// uppercase hex pairs; BitConverter gives "89-50" for 0x89, 0x50, and removing the dashes
        /// leaves "8950".
        /// </summary>
        private static string ImageToRtf(byte[] image)
        {
            return @"{\rtf1" + Environment.NewLine + @"{\pict" + Environment.NewLine + @"\pngblip" + Environment.NewLine + @"\bin " + Environment.NewLine +
                   BitConverter.ToString(image).Replace("-", string.Empty) + "}" + Environment.NewLine + "}";
        }
    }
}
