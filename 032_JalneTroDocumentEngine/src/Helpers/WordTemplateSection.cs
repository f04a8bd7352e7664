/*
 * Turns Word templates into section objects that hold body elements, section properties and copies
 * of the related package parts. ReadFirstSectionFrom reads one WordprocessingDocument: it
 * deserializes three custom XML parts, collects body children up to the end of the first section,
 * and copies styles, images, hyperlinks, altChunks, notes, comments, headers and footers.
 * ParseAndEnsureUniqunessOfIdsFrom runs it over a list of templates, passing one id counter from
 * document to document and tagging each section with its template Guid.
 * ReadSectionItemsAndSectionPropertiesFrom splits an existing body into consecutive sections
 * without changing it. TryGetTemplateIdFromSectionMarker reads the Guid back from a bookmark name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    /// One section of a template: its body elements, the section properties that close it, and byte
    /// copies of the parts those elements may refer to.
    /// </summary>
    public class WordTemplateSection
    {
        /// <summary>
        /// Bookmark names that start with this prefix carry a template Guid after it, read back by
        /// TryGetTemplateIdFromSectionMarker.
        /// </summary>
        public const string SectionMarkerPrefix = "ooT_";

        #region Properties

        /// <summary>
        /// The body-level elements themselves, in document order, taken from the source body
        /// without cloning.
        /// </summary>
        public List<OpenXmlElement> Items = new List<OpenXmlElement>();
        /// <summary>
        /// Either a SectionProperties found inside a p or sdt, which ReadFirstSectionFrom detaches
        /// from its paragraph, or a body-level sectPr, which stays in place; null means no section
        /// end was seen, and ParseAndEnsureUniqunessOfIdsFrom drops such sections.
        /// </summary>
        public OpenXmlElement SectionDefinition;
        public Styles Styles;
        public Styles StylesWithEffects;
        public JalneTroSnippetsPart JalneTroSnippetsPart { get; set; }
        /// <summary>
        /// Keyed by image part URI; the value is the relationship id from the main part plus the
        /// raw image bytes.
        /// </summary>
        public Dictionary<string, Tuple<string, byte[]>> Images = new Dictionary<string, Tuple<string, byte[]>>();
        public List<HyperlinkRelationship> LinkRelations = new List<HyperlinkRelationship>();
        /// <summary>
        /// Unlike Images, keyed by relationship id; the value is the part's content type plus its
        /// raw bytes.
        /// </summary>
        public Dictionary<string, Tuple<string, byte[]>> AltChunkRelations = new Dictionary<string, Tuple<string, byte[]>>();
        /// <summary>
        /// Starts empty and is replaced only when the source footnotes part has at least one child
        /// element; Endnotes and Comments follow the same rule.
        /// </summary>
        public Footnotes Footnotes = new Footnotes();
        public Endnotes Endnotes = new Endnotes();
        public Comments Comments = new Comments();
        /// <summary>
        /// Keyed by header part URI; the value is the id under which the main part refers to the
        /// header, plus the header part's raw XML bytes.
        /// </summary>
        public Dictionary<string, Tuple<string, byte[]>> Headers = new Dictionary<string, Tuple<string, byte[]>>();
        /// <summary>
        /// Key is the header URI followed by the image URI, so one image used by two headers gets
        /// two entries.
        /// </summary>
        public Dictionary<string, Tuple<string, byte[]>> HeaderImages = new Dictionary<string, Tuple<string, byte[]>>();
        /// <summary>
        /// Each header part that has hyperlinks replaces this list, so it holds the relationships
        /// of the last such header read; FooterLinkRelations behaves the same for footers.
        /// </summary>
        public List<HyperlinkRelationship> HeaderLinkRelations = new List<HyperlinkRelationship>();
        public Dictionary<string, Tuple<string, byte[]>> Footers = new Dictionary<string, Tuple<string, byte[]>>();
        public Dictionary<string, Tuple<string, byte[]>> FooterImages = new Dictionary<string, Tuple<string, byte[]>>();
        public List<HyperlinkRelationship> FooterLinkRelations = new List<HyperlinkRelationship>();
        /// <summary>
        /// Set by ParseAndEnsureUniqunessOfIdsFrom from the Guid paired with each template.
        /// </summary>
        public Guid TemplateId { get; set; }
        /// <summary>
        /// Private setter: only ReadFirstSectionFrom fills this and the binding part, each falling
        /// back to a new empty instance when the package lacks the part.
        /// </summary>
        public JalneTroImageDefinitionPart JalneTroImageDefinitionPart { get; private set; }
        public JalneTroExtendedBindingPart JalneTroExtendedBindingPart { get; private set; }
        public Dictionary<string, ImageNode> ImageNodes = new Dictionary<string, ImageNode>();

        #endregion

        #region Factory Methods

        /// <summary>
        /// Changes the passed document while reading it: removes the _GoBack bookmark, detaches the
        /// first paragraph-level section properties and rewrites section types to NextPage. Package
        /// parts are read even when the body is null.
        /// </summary>
        public static WordTemplateSection ReadFirstSectionFrom(WordprocessingDocument docContent)
        {
            WordTemplateSection result = new WordTemplateSection
            {
                JalneTroSnippetsPart = ReadPart<JalneTroSnippetsPart>(docContent, "http://schema.jalnetro.com/JalneTroSnippetsPart/1"),
                JalneTroImageDefinitionPart = ReadPart<JalneTroImageDefinitionPart>(docContent, "http://schema.jalnetro.com/JalneTroImageDefinitionPart/1"),
                JalneTroExtendedBindingPart = ReadPart<JalneTroExtendedBindingPart>(docContent, "http://schema.jalnetro.com/JalneTroExtendedBindingPart/1"),
                ImageNodes = ImageHelper.ExtractImagesFromDocumentPart(docContent, false),
            };

            // With no body, Items, SectionDefinition and both style sets stay unset, while the
            // part copies below are still made.
            var doc = docContent.MainDocumentPart.Document;
            if (doc.Body != null)
            {
                #region Go Back Bookmark

                //No further Processing is done with this bookmark. So we can remove this "helper" Bookmark
                BookmarkStart goBackBookmarkStart = doc.Body.Descendants<BookmarkStart>().FirstOrDefault(t => t.GetAttribute("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value.ToUpper() == "_GOBACK");
                // The end is matched to the start by the same w:id; the names are compared
                // upper-cased, so "_GoBack" matches, and both are removed only when both are
                // found.
                BookmarkEnd goBackBookmarkEnd = goBackBookmarkStart != null ? doc.Body.Descendants<BookmarkEnd>().FirstOrDefault(t => t.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value == goBackBookmarkStart.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value) : null;
                if (goBackBookmarkStart != null && goBackBookmarkEnd != null)
                {
                    goBackBookmarkStart.Remove();
                    goBackBookmarkEnd.Remove();
                }
                #endregion

                #region Items and Section property

                // Collects body children until a second section end or, once the first section end
                // is known, the next table, bookmark or altChunk. For example p, p(with sectPr),
                // p, tbl, p gives Items p, p, p, tbl, because paragraphs after the first sectPr
                // are still taken.
                foreach (OpenXmlElement bodyItem in doc.Body)
                {
                    // A break inside the switch only leaves the switch, so this flag carries the
                    // decision out to the foreach.
                    bool breakLoopAfterCurrentIteration = false;

                    switch (bodyItem.LocalName)
                    {
                        case "p":
                        case "sdt":
                            {
                                // The paragraph is added before its section properties are
                                // checked, so a paragraph carrying a second section's sectPr still
                                // ends up in Items.
                                result.Items.Add(bodyItem);

                                //Section property can also be in body, not only in p
                                SectionProperties sectionProperties = bodyItem.Descendants<SectionProperties>().FirstOrDefault();
                                if (sectionProperties != null)
                                {
                                    if (result.SectionDefinition == null)
                                    {
                                        result.SectionDefinition = sectionProperties;
                                        // Detached so the paragraph kept in Items no longer
                                        // carries the section properties, which now live only in
                                        // SectionDefinition.
                                        sectionProperties.Remove();
                                    }
                                    else
                                    {
                                        // A second section end inside a paragraph stops the scan;
                                        // that paragraph stays in Items with its own sectPr
                                        // intact.
                                        breakLoopAfterCurrentIteration = true;
                                    }

                                }
                            }
                            break;

                        case "sectPr":
                            {
                                //Section properties can occur in the middle of the body, for example the orientation block of the template
                                if (result.SectionDefinition == null)
                                {
                                    // The body-level sectPr becomes the definition but is not
                                    // added to Items and is not removed from the body.
                                    result.SectionDefinition = bodyItem;
                                }
                                else
                                {
                                    // A second body-level sectPr stops the scan without being
                                    // added.
                                    breakLoopAfterCurrentIteration = true;
                                }

                            }
                            break;

                        default:
                            {
                                // Any body child outside this list is left out of Items and never
                                // ends the scan.
                                if (
                                    bodyItem.LocalName != "tbl" && 
                                    bodyItem.LocalName != "bookmarkStart" && 
                                    bodyItem.LocalName != "bookmarkEnd" &&
                                    bodyItem.LocalName != "altChunk"
                                    )
                                {
                                    break; //switch
                                }
                                else
                                {
                                    result.Items.Add(bodyItem);
                                    // Once a definition exists, a table, bookmark or altChunk is
                                    // the last item taken before the scan ends.
                                    if (result.SectionDefinition != null)
                                    {
                                        //if we find a seperate sectionProperties element after untill we found the second we end the searching
                                        breakLoopAfterCurrentIteration = true;
                                    }
                                }

                            }
                            break;
                    }
                    if (breakLoopAfterCurrentIteration)
                    {
                        break;
                    }
                }
                #endregion

                // Styles are kept by reference to the source part's root element, and only when
                // the body exists.
                if (docContent.MainDocumentPart.StyleDefinitionsPart != null)
                {
                    result.Styles = docContent.MainDocumentPart.StyleDefinitionsPart.Styles;
                }
                if (docContent.MainDocumentPart.StylesWithEffectsPart != null)
                {
                    result.StylesWithEffects = docContent.MainDocumentPart.StylesWithEffectsPart.Styles;
                }
            }

            #region Image Parts

            // Only image parts related directly to the main part are read here; header and footer
            // images are read with their parts below.
            foreach (ImagePart partImage in docContent.MainDocumentPart.GetPartsOfType<ImagePart>())
            {
                using (Stream stream = partImage.GetStream())
                {
                    string relationId = docContent.MainDocumentPart.GetIdOfPart(partImage);
                    // The buffer is sized from the stream length and filled by ReadAll;
                    // Dictionary.Add throws if the same URI key appears twice.
                    byte[] bytes = new byte[stream.Length];
                    ReadAll(stream, bytes);
                    result.Images.Add(partImage.Uri.ToString(), new Tuple<string, byte[]>(relationId, bytes));
                }
            }
            #endregion

            #region LinkRelation Parts

            // Replaced only when non-empty, so a document without hyperlinks keeps the empty
            // default list.
            List<HyperlinkRelationship> linkRelations = docContent.MainDocumentPart.HyperlinkRelationships.ToList();
            if (linkRelations.Count > 0)
            {
                result.LinkRelations = linkRelations;
            }

            #endregion

            #region Alernative Import Relation (AltChunks) Parts

            // The part list is copied before reading, so the loop does not enumerate the live
            // relationship collection.
            foreach (AlternativeFormatImportPart partChunk in docContent.MainDocumentPart.AlternativeFormatImportParts.ToList())
            {
                using (Stream stream = partChunk.GetStream())
                {
                    string id = docContent.MainDocumentPart.GetIdOfPart(partChunk);
                    byte[] rtfContent = new byte[stream.Length];
                    ReadAll(stream, rtfContent);
                    result.AltChunkRelations.Add(id, new Tuple<string, byte[]>(partChunk.ContentType, rtfContent));
                }
            }

            #endregion

            if (docContent.MainDocumentPart.FootnotesPart != null)
            {
                Footnotes footnotes = docContent.MainDocumentPart.FootnotesPart.Footnotes;
                // Any counts child elements, so a part with an empty root leaves the default empty
                // Footnotes in place.
                if (footnotes.Any())
                {
                    result.Footnotes = footnotes;
                }
            }

            if (docContent.MainDocumentPart.EndnotesPart != null)
            {
                Endnotes endnotes = docContent.MainDocumentPart.EndnotesPart.Endnotes;
                if (endnotes.Any())
                {
                    result.Endnotes = endnotes;
                }
            }

            if (docContent.MainDocumentPart.WordprocessingCommentsPart != null)
            {
                Comments comments = docContent.MainDocumentPart.WordprocessingCommentsPart.Comments;
                if (comments.Any())
                {
                    result.Comments = comments;
                }
            }


            // Each header part contributes its hyperlinks, its images and its own raw bytes.
            foreach (HeaderPart headerPart in docContent.MainDocumentPart.GetPartsOfType<HeaderPart>())
            {
                #region LinkRelation Parts of the header
                List<HyperlinkRelationship> headerLinkRelations = headerPart.HyperlinkRelationships.ToList();
                if (headerLinkRelations.Count > 0)
                {
                    result.HeaderLinkRelations = headerLinkRelations;
                }
                #endregion

                #region Image Parts of the header
                foreach (ImagePart partImage in headerPart.ImageParts)
                {
                    using (Stream stream = partImage.GetStream())
                    {
                        string relationId = headerPart.GetIdOfPart(partImage);
                        byte[] bytes = new byte[stream.Length];
                        ReadAll(stream, bytes);
                        // The header URI is prefixed so that image URIs repeated across headers
                        // get distinct keys.
                        result.HeaderImages.Add(headerPart.Uri?.ToString() + partImage.Uri.ToString(), new Tuple<string, byte[]>(relationId, bytes));
                    }
                }
                #endregion

                #region Header definition
                using (Stream stream = headerPart.GetStream())
                {
                    // The id comes from the main part's relationship to the header, not from the
                    // header itself.
                    string headerRelationId = docContent.MainDocumentPart.GetIdOfPart(headerPart);
                    byte[] headerBytes = new byte[stream.Length];
                    ReadAll(stream, headerBytes);
                    result.Headers.Add(headerPart.Uri.ToString(), new Tuple<string, byte[]>(headerRelationId, headerBytes));
                }
                #endregion
            }


            // Same steps as for headers, written into the footer collections.
            foreach (FooterPart footerPart in docContent.MainDocumentPart.GetPartsOfType<FooterPart>())
            {
                #region LinkRelation Parts of the Footer
                List<HyperlinkRelationship> footerLinkRelations = footerPart.HyperlinkRelationships.ToList();
                if (footerLinkRelations.Count > 0)
                {
                    result.FooterLinkRelations = footerLinkRelations;
                }
                #endregion

                #region Image Parts of the Footer
                foreach (ImagePart partImage in footerPart.ImageParts)
                {
                    using (Stream stream = partImage.GetStream())
                    {
                        string relationId = footerPart.GetIdOfPart(partImage);
                        byte[] bytes = new byte[stream.Length];
                        ReadAll(stream, bytes);
                        result.FooterImages.Add(footerPart.Uri?.ToString() + partImage.Uri.ToString(), new Tuple<string, byte[]>(relationId, bytes));
                    }
                }
                #endregion

                #region Footer definition
                using (Stream stream = footerPart.GetStream())
                {

                    // As for headers, the id is the main part's relationship to the footer.
                    string footerRelationId = docContent.MainDocumentPart.GetIdOfPart(footerPart);
                    byte[] footerBytes = new byte[stream.Length];
                    ReadAll(stream, footerBytes);
                    result.Footers.Add(footerPart.Uri.ToString(), new Tuple<string, byte[]>(footerRelationId, footerBytes));
                }
                #endregion
            }
            if (result.SectionDefinition != null)
            {
                #region Section Break Type
                // Every section type other than NextPage is set to NextPage, so Continuous becomes
                // NextPage; a sectPr with no SectionType child gets none added.
                var sectionTypes = result.SectionDefinition.Descendants<SectionType>().Where(sectionType => sectionType.Val != SectionMarkValues.NextPage);
                foreach (var sectionType in sectionTypes)
                {
                    sectionType.Val = SectionMarkValues.NextPage;
                }
                #endregion

            }

            return result;
        }

        /// <summary>
        /// Loads each custom XML part, picks the first whose root namespace equals partNamespace
        /// and deserializes it into T. A missing part or a null deserialization result yields new
        /// T(); a part whose XML fails to load throws out of the search.
        /// </summary>
        private static T ReadPart<T>(WordprocessingDocument docContent, string partNamespace) where T : class, new()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            CustomXmlPart part = docContent.MainDocumentPart.CustomXmlParts.FirstOrDefault(t =>
            {
                XElement root = System.Xml.Linq.XDocument.Load(t.GetStream()).Root;
                return root != null && root.Name.NamespaceName == partNamespace;
            });
            T result;
            if (part != null)
            {
                // The stream is opened again here because the search above has already read the
                // first one.
                result = serializer.Deserialize(part.GetStream()) as T;
                if (result == null)
                {
                    return new T();
                }
            }
            else
            {
                result = new T();
            }

            return result;
        }

        /// <summary>
        /// Fills the buffer from the stream, reading until it is full or the stream ends.
        /// </summary>
        private static void ReadAll(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                // Stream.Read may return fewer bytes than asked, so the loop continues from the
                // new offset; if the stream ends early, the rest of the buffer stays zero.
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    break;
                }
                offset += read;
            }
        }

        /// <summary>
        /// Splits a body into consecutive sections without changing it. A new section starts on the
        /// first child after the current one has a definition. For example p, p(sectPr), tbl,
        /// sectPr gives [p, p] closed by the inner sectPr, then [tbl] closed by the body sectPr. An
        /// empty body gives an empty list, and a body that does not end with a section end leaves a
        /// last section with a null definition.
        /// </summary>
        public static List<WordTemplateSection> ReadSectionItemsAndSectionPropertiesFrom(Document document)
        {
            var result = new List<WordTemplateSection>();

            WordTemplateSection currentWordTemplateSection = null;
            foreach (OpenXmlElement bodyItem in document.Body)
            {
                // This check runs before the switch, so even a child that the switch skips opens a
                // new section, which can then stay empty.
                if (currentWordTemplateSection == null || currentWordTemplateSection.SectionDefinition != null)
                {
                    currentWordTemplateSection = new WordTemplateSection();
                    result.Add(currentWordTemplateSection);
                }

                switch (bodyItem.LocalName)
                {
                    case "p":
                    case "sdt":
                        {
                            currentWordTemplateSection.Items.Add(bodyItem);

                            SectionProperties sectionProperties = bodyItem.Descendants<SectionProperties>().FirstOrDefault();
                            if (sectionProperties != null)
                            {
                                // Unlike ReadFirstSectionFrom, the section properties stay inside
                                // the paragraph, and a later one in the same section overwrites
                                // the earlier.
                                currentWordTemplateSection.SectionDefinition = sectionProperties;
                            }
                        }
                        break;

                    case "sectPr":
                        currentWordTemplateSection.SectionDefinition = bodyItem;
                        break;

                    default:
                        {
                            // altChunk is not in this list, so here it is skipped along with the
                            // other unlisted elements.
                            if (
                                bodyItem.LocalName != "tbl" &&
                                bodyItem.LocalName != "bookmarkStart" &&
                                bodyItem.LocalName != "bookmarkEnd"
                                )
                            {
                                break; //switch
                            }

                            currentWordTemplateSection.Items.Add(bodyItem);
                        }
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list for null input and skips null or empty containers. Each remaining
        /// template is renumbered, read with ReadFirstSectionFrom and tagged with its Guid, in list
        /// order.
        /// </summary>
        public static IEnumerable<WordTemplateSection> ParseAndEnsureUniqunessOfIdsFrom(List<(Guid, ContentContainer)> docContents)
        {
            var result = new List<WordTemplateSection>();

            if (docContents == null)
            {
                return result;
            }

            // Starting value of the running counter shared by all templates in the list.
            uint currentId = 1000;

            foreach ((Guid id, ContentContainer content) in docContents)
            {
                if (content?.IsNull() ?? true)
                {
                    continue;
                }

                var doc = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
                WordprocessingDocument wordDocContent = doc.Document;

                // The value returned for this document is passed to the next document's call, so
                // later templates continue the sequence instead of starting over.
                currentId = WordProcessing.UpdateIds(wordDocContent, currentId);

                WordTemplateSection section = ReadFirstSectionFrom(wordDocContent);
                section.TemplateId = id;

                result.Add(section);
            }

            // Sections without a definition are dropped only after all documents are processed, so
            // their documents still used up counter values.
            result.RemoveAll(t => t.SectionDefinition == null);
            return result;
        }

        #endregion

        /// <summary>
        /// Looks only at the BookmarkStart children of the first item. It returns true for the
        /// first name that starts with the prefix and whose remainder parses as a Guid. For example
        /// "ooT_3f2504e0-4f89-11d3-9a0c-0305e82c3301" yields that Guid. Otherwise it returns false
        /// with Guid.Empty.
        /// </summary>
        public bool TryGetTemplateIdFromSectionMarker(out Guid templateId)
        {
            templateId = Guid.Empty;
            if (Items.Count > 0)
            {
                foreach (var bookmarkStart in Items.First().ChildElements.Where(x => x is BookmarkStart).Cast<BookmarkStart>())
                {
                    // Replace removes every occurrence of the prefix, not only the leading one,
                    // before the remainder is parsed.
                    if (bookmarkStart.Name.Value.StartsWith(SectionMarkerPrefix) && Guid.TryParse(bookmarkStart.Name.Value.Replace(SectionMarkerPrefix, string.Empty), out templateId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
