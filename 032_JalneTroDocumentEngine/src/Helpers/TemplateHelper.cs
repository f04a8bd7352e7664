/*
 * Static helpers that rewrite OpenXML word-processing templates, given either as raw byte arrays
 * or wrapped in a ContentContainer. Most byte-array entry points copy the bytes into a growable
 * MemoryStream, open the package for editing, run a private worker that the container overloads
 * share, then copy the stream back into the ref array. The workers strip or refresh the program's
 * custom XML parts, blank out bound pictures, rename built-in style ids through a flat OPC copy,
 * and merge three custom XML part types between stores. WriteTemplateContent appends one section,
 * with its parts and relationships, to a body, and CloneTemplatePage repeats it once per page.
 * Several methods trace exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    /// Stateless: every member is static and works only on the package, container or section passed
    /// in, so calls from different callers share nothing but the parts they are given.
    /// </summary>
    public static class TemplateHelper
    {
        /// <summary>
        /// WordprocessingML main namespace, used to read the w:id attribute of footnotes, endnotes
        /// and comments when WriteTemplateContent renumbers colliding ids.
        /// </summary>
        public const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Deletes from the body every section whose template marker matches the given id, and
        /// keeps the last remaining section as the owner of the body-level section properties. The
        /// document is changed in place and not saved here.
        /// </summary>
        public static void RemoveTemplateContent(
          DocumentFormat.OpenXml.Wordprocessing.Document document,
          Guid deletedSectionWithTemplateId)
        {
            // A document without a body has nothing to remove, and the later Body.Elements() calls
            // need a body.
            if (document.Body == null)
                return;
            // Each entry groups the body elements of one section together with the element that
            // holds its section properties.
            List<WordTemplateSection> sectionList = WordTemplateSection.ReadSectionItemsAndSectionPropertiesFrom(document);
            WordTemplateSection templateSection = null;
            for (int index = 0; index < sectionList.Count; ++index)
            {
                WordTemplateSection section = sectionList[index];
                Guid sectionId;
                // Only sections whose marker yields a template id equal to the requested one are
                // deleted. Several sections may match, and all of them are removed in this single
                // pass.
                if (section.Items.First() != null && section.TryGetTemplateIdFromSectionMarker(out sectionId) && sectionId == deletedSectionWithTemplateId)
                {
                    // The last section's properties sit at the end of the body rather than in a
                    // paragraph. When it goes, the previous section has to take over that role. If
                    // the first section is also the last one, there is no previous section to take
                    // over.
                    if (section == sectionList.Last() && index > 0)
                        templateSection = sectionList[index - 1];
                    // Removes the section's own elements from the body. The list was read
                    // beforehand, so detaching elements does not disturb the loop over
                    // sectionList.
                    foreach (DocumentFormat.OpenXml.OpenXmlElement openXmlElement in section.Items)
                        openXmlElement.Remove();
                }
            }
            // Only a deleted last section with a predecessor sets templateSection. When just inner
            // sections were removed, the trailing body properties still belong to a surviving
            // section and are left alone.
            if (templateSection == null)
                return;
            // Drops the trailing body child, which held the deleted last section's properties,
            // before the predecessor's definition is moved into its place.
            document.Body.Elements().Last().Remove();
            // A deep clone is taken before the original is removed, so the definition can be
            // reattached at body level after leaving the paragraph that held it.
            DocumentFormat.OpenXml.OpenXmlElement cloneNode = templateSection.SectionDefinition.CloneNode(true);
            templateSection.SectionDefinition.Remove();
            // Inserting at the current element count places the definition as the final child of
            // the body, where the last section's properties belong.
            document.Body.InsertAt<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode, document.Body.Elements().Count<DocumentFormat.OpenXml.OpenXmlElement>());
        }

        /// <summary>
        /// Rebuilds the body so that the first section of the document appears pageCount times in a
        /// row. Example: pageCount 3 writes the section three times, and only the third copy ends
        /// with body-level section properties.
        /// </summary>
        public static void CloneTemplatePage(
          DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc,
          int pageCount,
          TemplateHelper.PrepareSectionDelegate prepareSection = null)
        {
            // Zero or one page needs no copies, so the document is left unchanged.
            if (wordDoc == null || pageCount < 2)
                return;
            DocumentFormat.OpenXml.Wordprocessing.Document document = wordDoc.MainDocumentPart.Document;
            // The template section must be read before the body is cleared below, because after
            // that the body no longer holds its content.
            WordTemplateSection templateSection = WordTemplateSection.ReadFirstSectionFrom(wordDoc);
            if (document.Body == null)
                document.Body = new DocumentFormat.OpenXml.Wordprocessing.Body();
            // The body is emptied so that the copies written below are its only content.
            document.Body.RemoveAllChildren();
            // The same templateSection object is reused for every page, so changes made by
            // prepareSection on one page stay in place for the pages after it.
            for (int index = 0; index < pageCount; ++index)
            {
                if (prepareSection != null)
                    prepareSection(templateSection, index);
                // Only the final index passes isLastSection true. Earlier copies end with a
                // paragraph-level section break, and the last copy gets the body-level section
                // properties.
                TemplateHelper.WriteTemplateContent(wordDoc, templateSection, false, index == pageCount - 1);
            }
            // Saving the DOM and flushing the package write the rebuilt body and the newly added
            // parts into the underlying stream.
            document.Save();
            wordDoc.Package.Flush();
        }

        /// <summary>
        /// Refreshes template images only when the sender is one of the two designer kinds. For any
        /// other sender, templateData is returned untouched with an OK result.
        /// </summary>
        public static ExecutionResult UpdateImages(
          ref byte[] templateData,
          SenderType sender,
          bool removeDocumentPartImages = true)
        {
            ExecutionResult currentResult = ExecutionResult.OK();
            if (sender != SenderType.JalneTroDesigner && sender != SenderType.JalneTroDesignerServer)
                return currentResult;
            using (MemoryStream tempDocumentstream = new MemoryStream())
            {
                // The bytes are written into a new MemoryStream instead of wrapping the array,
                // because a MemoryStream built over an existing array cannot grow, while the
                // package may get larger when parts are rewritten.
                tempDocumentstream.Write(templateData, 0, templateData.Length);
                tempDocumentstream.Position = 0L;
                using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempDocumentstream, true))
                {
                    // The worker's result is added to the running OK result through
                    // ExecutionResult's + operator, so any problems it reports reach the caller.
                    currentResult = currentResult + TemplateHelper.UpdateImagesWithDocument(removeDocumentPartImages, document);
                    document.Close();
                }
                tempDocumentstream.Position = 0L;
                // This runs after the using block has disposed the package, so the array returned
                // to the caller contains everything the package wrote.
                templateData = tempDocumentstream.ToArray();
            }
            return currentResult;
        }

        /// <summary>
        /// Shared worker for both UpdateImages overloads. It collects the document's images, lets
        /// ImageHelper update and manually bind them against the image definition part, writes that
        /// part back and saves.
        /// </summary>
        private static ExecutionResult UpdateImagesWithDocument(
          bool removeDocumentPartImages,
          DocumentFormat.OpenXml.Packaging.WordprocessingDocument document)
        {
            ExecutionResult currentResult = ExecutionResult.OK();
            // The extracted images, keyed by string, feed both ImageHelper steps below. When
            // removeDocumentPartImages is set, they may also be taken out of the document part.
            Dictionary<string, ImageNode> sourceImages = ImageHelper.ExtractImagesFromDocumentPart(document, removeDocumentPartImages);
            JalneTroImageDefinitionPart cxml = WordDocumentExtensions.GetCxml<JalneTroImageDefinitionPart>(document);
            // UpdateImages runs before ManuallyBindImages, and their results are combined with the
            // + operator. Both steps work on the same cxml instance and image dictionary.
            ExecutionResult executionResult = currentResult + ImageHelper.UpdateImages(document, cxml, sourceImages) + ImageHelper.ManuallyBindImages(document, cxml, sourceImages);
            // The image definition part object was changed in memory by the steps above, so it is
            // written back into its custom XML part before the package is saved.
            WordDocumentExtensions.UpdateCxml<JalneTroImageDefinitionPart>(document, cxml);
            document.MainDocumentPart.Document.Save();
            document.Package.Flush();
            return executionResult;
        }

        /// <summary>
        /// Container overload of UpdateImages. It acts only on the "Word Template" and "Outlook
        /// Content" content types and returns OK for any other type without touching the content.
        /// </summary>
        public static ExecutionResult UpdateImages(
          ContentContainer content,
          bool removeDocumentPartImages = true)
        {
            if (content.ContentType != "Word Template" && content.ContentType != "Outlook Content")
                return ExecutionResult.OK();
            // The open package is taken from the container, edited in place by the shared worker,
            // and then stored back in the container below.
            WordProcessingDocContainer processingDocData = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
            ExecutionResult executionResult = TemplateHelper.UpdateImagesWithDocument(removeDocumentPartImages, processingDocData.Document);
            content.SetCurrentTemplateData<WordProcessingDocContainer>(processingDocData);
            return executionResult;
        }

        /// <summary>
        /// Strips data from a ".dotx" template: it prunes or refreshes the custom XML parts,
        /// deletes some of them, and blanks the pictures of data-bound picture content controls.
        /// Any exception is traced and swallowed, and templateData then keeps its earlier bytes.
        /// </summary>
        public static void CleanUpDocumentParts(ref byte[] templateData, string contentType)
        {
            try
            {
                // The check compares contentType with an extension string. Any other value leaves
                // templateData unchanged.
                if (contentType != ".dotx")
                    return;
                using (MemoryStream tempDocumentstream = new MemoryStream())
                {
                    tempDocumentstream.Write(templateData, 0, templateData.Length);
                    tempDocumentstream.Position = 0L;
                    using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempDocumentstream, true))
                    {
                        // Custom XML parts whose root element is in one of these three namespaces
                        // are deleted entirely by the last branch of the loop.
                        string[] deletedNamespaces = new string[3]
                        {
              "http://schema.jalnetro.com/JalneTroContactsPart/1",
              "http://schema.jalnetro.com/JalneTroFormattingPart/1",
              "http://schema.jalnetro.com/JalneTroPrintDefinitionPart/1"
                        };
                        // Parts to delete are only collected here and removed after the loop ends,
                        // because deleting them while CustomXmlParts is being enumerated would
                        // change the collection during the loop.
                        List<DocumentFormat.OpenXml.Packaging.CustomXmlPart> customXmlPartList = new List<DocumentFormat.OpenXml.Packaging.CustomXmlPart>();
                        foreach (DocumentFormat.OpenXml.Packaging.CustomXmlPart customXmlPart in document.MainDocumentPart.CustomXmlParts)
                        {
                            XDocument xmlPart = XDocument.Load(customXmlPart.GetStream());
                            if (xmlPart.Root != null)
                            {
                                // Extended binding part: its style sheet is emptied and every
                                // binding not flagged BuiltIn is dropped. MergeExtendedBindingPart
                                // marks bindings it copies in as not built in, so those are
                                // removed here.
                                if (xmlPart.Root.Name.Namespace == (XNamespace)"http://schema.jalnetro.com/JalneTroExtendedBindingPart/1")
                                {
                                    JalneTroExtendedBindingPart part = XmlHelper.DeserializeNotStrict<JalneTroExtendedBindingPart>(xmlPart.ToString());
                                    if (part.StyleSheet != null)
                                        part.StyleSheet.RemoveAll();
                                    // Non-built-in bindings are removed before serializing, so the
                                    // part fed back contains only the built-in ones.
                                    part.ExtendedBindings.RemoveAll(t => !t.BuiltIn);
                                    using (MemoryStream memoryStream = new MemoryStream())
                                    {
                                        using (XmlTextWriter xtw = new XmlTextWriter(memoryStream, Encoding.UTF8))
                                        {
                                            XmlHelper.Serialize<JalneTroExtendedBindingPart>(xtw, part);
                                            memoryStream.Seek(0L, SeekOrigin.Begin);
                                            customXmlPart.FeedData(memoryStream);
                                        }
                                        // The continue skips the namespace checks below, because
                                        // this part has already been handled.
                                        continue;
                                    }
                                }
                                // Image definition part: when every definition has an empty XPath,
                                // the part is deleted. An empty definition list also counts,
                                // because All returns true for no items. Otherwise, the part is
                                // rewritten only when CleanImageDefinitionPart reports a change.
                                if (xmlPart.Root.Name.Namespace == (XNamespace)"http://schema.jalnetro.com/JalneTroImageDefinitionPart/1")
                                {
                                    JalneTroImageDefinitionPart definitionPart = XmlHelper.DeserializeNotStrict<JalneTroImageDefinitionPart>(xmlPart.ToString());
                                    if (definitionPart.ImageDefinitions.All<ImageSizeDefinition>(x => string.IsNullOrEmpty(x.XPath)))
                                        customXmlPartList.Add(customXmlPart);
                                    else if (ImageHelper.CleanImageDefinitionPart(document, definitionPart))
                                    {
                                        using (MemoryStream memoryStream = new MemoryStream())
                                        {
                                            using (XmlTextWriter xtw = new XmlTextWriter(memoryStream, Encoding.UTF8))
                                            {
                                                XmlHelper.Serialize<JalneTroImageDefinitionPart>(xtw, definitionPart);
                                                memoryStream.Seek(0L, SeekOrigin.Begin);
                                                customXmlPart.FeedData(memoryStream);
                                            }
                                        }
                                    }
                                }
                                else if (xmlPart.Root.Name.Namespace == (XNamespace)"http://schema.jalnetro.com/JalneTroSnippetsPart/1")
                                {
                                    JalneTroSnippetsPart snippetsPart = XmlHelper.DeserializeNotStrict<JalneTroSnippetsPart>(xmlPart.ToString());
                                    // A snippets part is written back only when CleanSnippetsPart
                                    // returns true. Otherwise the stored XML stays as it is.
                                    if (SnippetsHelper.CleanSnippetsPart(snippetsPart, document))
                                    {
                                        using (MemoryStream memoryStream = new MemoryStream())
                                        {
                                            using (XmlTextWriter xtw = new XmlTextWriter(memoryStream, Encoding.UTF8))
                                            {
                                                XmlHelper.Serialize<JalneTroSnippetsPart>(xtw, snippetsPart);
                                                memoryStream.Seek(0L, SeekOrigin.Begin);
                                                customXmlPart.FeedData(memoryStream);
                                            }
                                        }
                                    }
                                }
                                else if (xmlPart.Root.Name.Namespace == (XNamespace)"http://schema.jalnetro.com/JalneTroDocumentPart/1")
                                {
                                    // Document part: its revision and modification stamps are
                                    // refreshed, and its content is rebuilt before it is
                                    // serialized back.
                                    JalneTroDocumentPart documentPart = XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(xmlPart.ToString());
                                    if (documentPart != null)
                                    {
                                        // Each cleanup raises the revision by one. Example: a part
                                        // stored with revision 4 comes out with revision 5.
                                        documentPart.Revision = documentPart.Revision + 1UL;
                                        DateTime now = DateTime.Now;
                                        documentPart.Modified = now;
                                        DateTime dateTime = documentPart.Created;
                                        // A Created value equal to default(DateTime) means it was
                                        // never set, so it takes the same time as Modified.
                                        documentPart.Created = dateTime == new DateTime() ? now : documentPart.Created;
                                        documentPart.ModifiedMajorVersion = ApplicationInformation.ExecutingAssemblyVersion.Major;
                                        documentPart.ModifiedMinorVersion = ApplicationInformation.ExecutingAssemblyVersion.Minor;
                                        // The minor version must be set before the major one,
                                        // because both checks read the created major version that
                                        // the next line overwrites. Example: created 0.0 with
                                        // assembly 3.7 gives minor 7, then major 3, so 3.7. In the
                                        // other order the major becomes 3 first, and the minor
                                        // check then keeps 0.
                                        documentPart.CreatedMinorVersion = documentPart.CreatedMajorVersion == 0 ? documentPart.ModifiedMinorVersion : documentPart.CreatedMinorVersion;
                                        documentPart.CreatedMajorVersion = documentPart.CreatedMajorVersion == 0 ? documentPart.ModifiedMajorVersion : documentPart.CreatedMajorVersion;
                                        // The section list is cleared before CreateContent runs,
                                        // so the serialized part carries no sections from before
                                        // the cleanup.
                                        documentPart.Sections.Clear();
                                        documentPart.CreateContent();
                                        using (MemoryStream memoryStream = new MemoryStream())
                                        {
                                            using (XmlTextWriter xtw = new XmlTextWriter(memoryStream, Encoding.UTF8))
                                            {
                                                XmlHelper.Serialize<JalneTroDocumentPart>(xtw, documentPart);
                                                memoryStream.Seek(0L, SeekOrigin.Begin);
                                                customXmlPart.FeedData(memoryStream);
                                            }
                                        }
                                    }
                                }
                                else if (deletedNamespaces.Any<string>(ns => xmlPart.Root.Name.Namespace == (XNamespace)ns))
                                    customXmlPartList.Add(customXmlPart);
                            }
                        }
                        // All collected parts are deleted at once: image definition parts with no
                        // XPath, and parts in the three removed namespaces.
                        document.MainDocumentPart.DeleteParts<DocumentFormat.OpenXml.Packaging.CustomXmlPart>(customXmlPartList);
                        document.MainDocumentPart.Document.Save();
                        document.Package.Flush();
                        IEnumerable<DocumentFormat.OpenXml.Packaging.HeaderPart> headerParts = document.MainDocumentPart.HeaderParts;
                        IEnumerable<DocumentFormat.OpenXml.Packaging.FooterPart> footerParts = document.MainDocumentPart.FooterParts;
                        // Picture content controls are selected only when their properties hold
                        // both a picture element and a data binding. The same filter is applied in
                        // the header and footer loops below. Each selected control has its image
                        // replaced through ReplaceImage.
                        foreach (DocumentFormat.OpenXml.Wordprocessing.SdtElement sdtElement in document.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.SdtElement>().Where<DocumentFormat.OpenXml.Wordprocessing.SdtElement>(t =>
                        {
                            DocumentFormat.OpenXml.Wordprocessing.SdtProperties sdtProperties = t.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>();
                            return sdtProperties != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>() != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.DataBinding>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.DataBinding>() != null;
                        }))
                            TemplateHelper.ReplaceImage(document.MainDocumentPart, sdtElement);
                        // Headers and footers own their image relationships, so each header part
                        // and footer part is passed to ReplaceImage for its own pictures.
                        foreach (DocumentFormat.OpenXml.Packaging.HeaderPart headerPart in headerParts)
                        {
                            foreach (DocumentFormat.OpenXml.Wordprocessing.SdtElement sdtElement in headerPart.Header.Descendants<DocumentFormat.OpenXml.Wordprocessing.SdtElement>().Where<DocumentFormat.OpenXml.Wordprocessing.SdtElement>(t =>
                            {
                                DocumentFormat.OpenXml.Wordprocessing.SdtProperties sdtProperties = t.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>();
                                return sdtProperties != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>() != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.DataBinding>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.DataBinding>() != null;
                            }))
                                TemplateHelper.ReplaceImage(headerPart, sdtElement);
                        }
                        foreach (DocumentFormat.OpenXml.Packaging.FooterPart footerPart in footerParts)
                        {
                            foreach (DocumentFormat.OpenXml.Wordprocessing.SdtElement sdtElement in footerPart.Footer.Descendants<DocumentFormat.OpenXml.Wordprocessing.SdtElement>().Where<DocumentFormat.OpenXml.Wordprocessing.SdtElement>(t =>
                            {
                                DocumentFormat.OpenXml.Wordprocessing.SdtProperties sdtProperties = t.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>();
                                return sdtProperties != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SdtContentPicture>() != null && sdtProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.DataBinding>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.DataBinding>() != null;
                            }))
                                TemplateHelper.ReplaceImage(footerPart, sdtElement);
                        }
                        document.MainDocumentPart.Document.Save();
                        document.Package.Flush();
                    }
                    tempDocumentstream.Position = 0L;
                    templateData = tempDocumentstream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // The exception is only traced. The caller gets no signal, and templateData keeps
                // its earlier bytes unless the failure came after the final copy.
                System.Diagnostics.Trace.TraceError("Stripping data failed with message: " + ex.Message);
            }
        }

        /// <summary>
        /// Renames style ids in a ".dotx" template. For any other contentType nothing happens, and
        /// exceptions are traced instead of thrown.
        /// </summary>
        public static void AdjustStyles(ref byte[] templateData, string contentType)
        {
            try
            {
                if (!(contentType == ".dotx"))
                    return;
                TemplateHelper.AdjustWordStyles(ref templateData);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Adjust styles failed with message: {0}", ex);
            }
        }

        /// <summary>
        /// templateData is replaced only when the worker reports that at least one style id was
        /// renamed. Otherwise the array stays as it was.
        /// </summary>
        private static void AdjustWordStyles(ref byte[] templateData)
        {
            using (MemoryStream tempDocumentstream = new MemoryStream())
            {
                tempDocumentstream.Write(templateData, 0, templateData.Length);
                tempDocumentstream.Position = 0L;
                using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempDocumentstream, true))
                {
                    MemoryStream changedDocument;
                    // When no style needs renaming, the method returns and the original bytes stay
                    // in templateData.
                    if (!TemplateHelper.TryAdjustWordStylesWithDocument(wordDoc, out changedDocument))
                        return;
                    // The new bytes come from the flat OPC copy rebuilt by the worker, not from
                    // the stream the package was opened on.
                    templateData = changedDocument.ToArray();
                }
            }
        }

        /// <summary>
        /// Renames the id of each non-custom style to its display name with spaces removed, and
        /// updates every reference to it across all parts. It returns false, with an empty stream,
        /// when nothing needs renaming. Example: a style with id "TOC1" and name "toc 1" is mapped
        /// to "toc1".
        /// </summary>
        private static bool TryAdjustWordStylesWithDocument(
          DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc,
          out MemoryStream changedDocument)
        {
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            changedDocument = new MemoryStream();
            OpenXmlStyleDictionary xmlStyleDictionary = new OpenXmlStyleDictionary(wordDoc);
            // Goes through every style in the package, as listed by OpenXmlStyleDictionary.
            foreach (DocumentFormat.OpenXml.Wordprocessing.Style allStyle in xmlStyleDictionary.AllStyles)
            {
                // A style is renamed unless its CustomStyle flag is present and true. An absent
                // flag and an explicit false are treated the same way.
                if (allStyle.CustomStyle == null || !allStyle.CustomStyle.HasValue || !allStyle.CustomStyle.Value)
                {
                    string styleId = allStyle.StyleId.Value;
                    // Only spaces are removed. The comparison on the next line is case-sensitive,
                    // so an id that differs from its name only in case is still mapped.
                    string styleName = allStyle.StyleName.Val.Value.Replace(" ", string.Empty);
                    if (!(styleId == styleName) && !mapping.ContainsKey(styleId))
                        mapping.Add(styleId, styleName);
                }
            }
            // An empty mapping means every id already equals its space-free name, so no flat OPC
            // round trip is done.
            if (!mapping.Any<KeyValuePair<string, string>>())
                return false;
            // Numbering held in memory is saved first, so the flat OPC copy taken from the package
            // includes it.
            wordDoc.MainDocumentPart.NumberingDefinitionsPart?.Numbering?.Save();
            // The whole package becomes one XML tree, so the XPath queries below reach styles and
            // references in every part: body, headers, footers, numbering and styles.
            XDocument doc = OpcHelper.OpcToFlatOpc(wordDoc.Package);
            XmlNamespaceManager namespaceManager = XmlHelper.CreateNamespaceManager();
            string uriName = namespaceManager.LookupNamespace("w");
            XName valName = XName.Get("val", uriName);
            XName styleIdName = XName.Get("styleId", uriName);
            // First pass: the w:styleId attribute of every matching style definition is changed to
            // the new id.
            foreach (KeyValuePair<string, string> keyValuePair in mapping)
            {
                foreach (XElement xelement in doc.XPathSelectElements(string.Format("//w:style[@w:styleId='{0}']", keyValuePair.Key), namespaceManager))
                    xelement.SetAttributeValue(styleIdName, keyValuePair.Value);
            }
            // Second pass: links between styles (link, next and basedOn) that point at an old id
            // are moved to the new one.
            string[] styleXPaths = new string[3]
            {
        "//w:style/w:link[@w:val='{0}']",
        "//w:style/w:next[@w:val='{0}']",
        "//w:style/w:basedOn[@w:val='{0}']"
            };
            foreach (string xpathFormat in styleXPaths)
            {
                foreach (KeyValuePair<string, string> keyValuePair in mapping)
                {
                    foreach (XElement xelement in doc.XPathSelectElements(string.Format(xpathFormat, keyValuePair.Key), namespaceManager))
                        xelement.SetAttributeValue(valName, keyValuePair.Value);
                }
            }
            // Third pass: references from content, tables and numbering to an old style id are
            // changed to the new one.
            string[] referenceXPaths = new string[5]
            {
        "//w:pStyle[@w:val='{0}']",
        "//w:rStyle[@w:val='{0}']",
        "//w:tblStyle[@w:val='{0}']",
        "//w:numStyleLink[@w:val='{0}']",
        "//w:styleLink[@w:val='{0}']"
            };
            foreach (string xpathFormat in referenceXPaths)
            {
                foreach (KeyValuePair<string, string> keyValuePair in mapping)
                {
                    foreach (XElement xelement in doc.XPathSelectElements(string.Format(xpathFormat, keyValuePair.Key), namespaceManager))
                        xelement.SetAttributeValue(valName, keyValuePair.Value);
                }
            }
            // The edited flat XML is turned back into a package stream and rewound, so the callers
            // can read it from the start.
            changedDocument = OpcHelper.FlatToOpc(doc);
            changedDocument.Position = 0L;
            return true;
        }

        /// <summary>
        /// Container overload of AdjustStyles. It acts only on "Word Template" content and stores
        /// the rebuilt package as a byte array, replacing the container's current template data,
        /// only when a style was renamed.
        /// </summary>
        public static void AdjustStyles(ContentContainer content)
        {
            MemoryStream changedDocument;
            if (content.ContentType != "Word Template" || !TemplateHelper.TryAdjustWordStylesWithDocument(content.GetCurrentTemplateData<WordProcessingDocContainer>(true).Document, out changedDocument))
                return;
            content.SetCurrentTemplateData<byte[]>(changedDocument.ToArray());
        }

        /// <summary>
        /// Merges custom XML parts from source into target. Nothing happens when either container
        /// does not give an ICustomXmlStore.
        /// </summary>
        public static void MergeCustomXmlParts(
          ContentContainer target,
          ContentContainer source)
        {
            ICustomXmlStore targetStore = target.GetCurrentTemplateData<ICustomXmlStore>(false);
            ICustomXmlStore sourceStore = source.GetCurrentTemplateData<ICustomXmlStore>(false);
            if (targetStore == null || sourceStore == null)
                return;
            TemplateHelper.MergeCustomXmlParts(targetStore, sourceStore);
            // The merged store is stored back in the target container so that the merge takes
            // effect there.
            target.SetCurrentTemplateData<ICustomXmlStore>(targetStore);
        }


        /// <summary>
        /// Merges the extended binding, image definition and snippets parts one after another. Each
        /// type is handled on its own by MergeCustomXmlPart.
        /// </summary>
        public static void MergeCustomXmlParts(
          ICustomXmlStore targetStore,
          ICustomXmlStore sourceStore)
        {
            TemplateHelper.MergeCustomXmlPart<JalneTroExtendedBindingPart>(targetStore, sourceStore, TemplateHelper.MergeExtendedBindingPart);
            TemplateHelper.MergeCustomXmlPart<JalneTroImageDefinitionPart>(targetStore, sourceStore, TemplateHelper.MergeImageDefintionPart);
            TemplateHelper.MergeCustomXmlPart<JalneTroSnippetsPart>(targetStore, sourceStore, TemplateHelper.MergeSnippetsPart);
        }

        /// <summary>
        /// Combines one part type. If the source lacks the part, nothing happens. If only the
        /// source has it, the part is copied to the target. If both have it, the result of
        /// mergeFunc is written to the target.
        /// </summary>
        private static void MergeCustomXmlPart<T>(
          ICustomXmlStore targetStore,
          ICustomXmlStore sourceStore,
          Func<T, T, T> mergeFunc)
          where T : new()
        {
            bool hasSourcePart = sourceStore.TryGetCustomXmlPart<T>(out T sourcePart);
            // When the target has no part, targetPart is not used, and the source part is written
            // as is.
            if (!targetStore.TryGetCustomXmlPart<T>(out T targetPart))
            {
                if (!hasSourcePart)
                    return;
                targetStore.UpdateOrCreateCustomXmlPart<T>(sourcePart);
            }
            else
            {
                if (!hasSourcePart)
                    return;
                // mergeFunc may change targetPart in place and return it. The returned value is
                // what gets written.
                targetStore.UpdateOrCreateCustomXmlPart<T>(mergeFunc(targetPart, sourcePart));
            }
        }

        /// <summary>
        /// Appends the source snippets whose key is not already in the target. On a duplicate key
        /// the target's snippet wins.
        /// </summary>
        public static JalneTroSnippetsPart MergeSnippetsPart(
          JalneTroSnippetsPart targetPart,
          JalneTroSnippetsPart sourcePart)
        {
            // The lookup is built from the target's snippets before anything is appended. Two
            // source snippets with the same new key are therefore both added.
            ISet<(string, Guid, string)> lookup = targetPart.Snippets.Select<Snippet, (string, Guid, string)>(i => i.Key).ToSet<(string, Guid, string)>();
            targetPart.Snippets.AddRange(sourcePart.Snippets.Where<Snippet>(i => !lookup.Contains(i.Key)));
            return targetPart;
        }

        /// <summary>
        /// Appends the source image definitions whose Id is not already used in the target. The
        /// target keeps its own definition for any duplicate Id.
        /// </summary>
        public static JalneTroImageDefinitionPart MergeImageDefintionPart(
          JalneTroImageDefinitionPart targetPart,
          JalneTroImageDefinitionPart sourcePart)
        {
            HashSet<int> lookup = new HashSet<int>(targetPart.ImageDefinitions.Select<ImageSizeDefinition, int>(i => i.Id));
            targetPart.ImageDefinitions.AddRange(sourcePart.ImageDefinitions.Where<ImageSizeDefinition>(i => !lookup.Contains(i.Id)));
            return targetPart;
        }

        /// <summary>
        /// Appends the source extended bindings whose Tag is new to the target, and marks each
        /// appended one as not built in. Example: target tags {A}, source tags {A, B}: only B is
        /// added, with BuiltIn set to false.
        /// </summary>
        public static JalneTroExtendedBindingPart MergeExtendedBindingPart(
          JalneTroExtendedBindingPart targetPart,
          JalneTroExtendedBindingPart sourcePart)
        {
            HashSet<string> lookup = new HashSet<string>(targetPart.ExtendedBindings.Select<ExtendedBindingNode, string>(e => e.Tag));
            // The Select runs lazily while AddRange enumerates it, so the BuiltIn flag is set on
            // the same source node objects that are added to the target.
            targetPart.ExtendedBindings.AddRange(sourcePart.ExtendedBindings.Where<ExtendedBindingNode>(ebn => !lookup.Contains(ebn.Tag)).Select<ExtendedBindingNode, ExtendedBindingNode>(ebn =>
            {
                // Bindings brought in from another template are marked as not built in.
                // CleanUpDocumentParts removes every binding with this flag.
                ebn.BuiltIn = false;
                return ebn;
            }));
            return targetPart;
        }

        /// <summary>
        /// Removes the two privacy settings from the settings part. This runs only for the
        /// JalneTroDesigner sender, unlike UpdateImages, which also accepts the designer server.
        /// Exceptions are traced.
        /// </summary>
        public static void InitDocumentSettings(ref byte[] templateData, SenderType sender)
        {
            if (sender != SenderType.JalneTroDesigner)
                return;
            try
            {
                using (MemoryStream tempDocumentstream = new MemoryStream())
                {
                    tempDocumentstream.Write(templateData, 0, templateData.Length);
                    tempDocumentstream.Position = 0L;
                    using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(tempDocumentstream, true))
                    {
                        TemplateHelper.InitDocumentSettingsWithDocument(document);
                        document.Close();
                    }
                    tempDocumentstream.Position = 0L;
                    templateData = tempDocumentstream.ToArray();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Exception updating document settings: {0}", ex);
            }
        }

        /// <summary>
        /// A package without a document settings part is left unchanged.
        /// </summary>
        private static void InitDocumentSettingsWithDocument(
          DocumentFormat.OpenXml.Packaging.WordprocessingDocument document)
        {
            DocumentFormat.OpenXml.Packaging.DocumentSettingsPart documentSettingsPart = document.MainDocumentPart.GetPartsOfType<DocumentFormat.OpenXml.Packaging.DocumentSettingsPart>().FirstOrDefault<DocumentFormat.OpenXml.Packaging.DocumentSettingsPart>();
            if (documentSettingsPart == null)
                return;
            // Both the removePersonalInformation and the removeDateAndTime elements are removed,
            // including any duplicates, before the settings are saved.
            documentSettingsPart.Settings.RemoveAllChildren<DocumentFormat.OpenXml.Wordprocessing.RemovePersonalInformation>();
            documentSettingsPart.Settings.RemoveAllChildren<DocumentFormat.OpenXml.Wordprocessing.RemoveDateAndTime>();
            documentSettingsPart.Settings.Save();
            document.MainDocumentPart.Document.Save();
            document.Package.Flush();
        }

        /// <summary>
        /// Container overload of InitDocumentSettings. It acts only on "Word Template" content and
        /// writes the edited package back to the container.
        /// </summary>
        public static void InitDocumentSettings(ContentContainer content)
        {
            if (content.ContentType != "Word Template")
                return;
            WordProcessingDocContainer processingDocData = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
            TemplateHelper.InitDocumentSettingsWithDocument(processingDocData.Document);
            content.SetCurrentTemplateData<WordProcessingDocContainer>(processingDocData);
        }

        /// <summary>
        /// A new MetaTemplateDirectory is created on each call, so no directory instance is shared
        /// between calls.
        /// </summary>
        public static Documents.IMetaTemplate GetMetaTemplate(Guid metaTemplateId)
        {
            MetaTemplateDirectory templateDirectory = new MetaTemplateDirectory();
            return templateDirectory.Get(metaTemplateId);
        }

        public static IMetaTemplateConfiguration GetMetaTemplateConfigurationForTemplate(
          Guid metaTemplateId,
          string configuration)
        {
            // The null-conditional operator returns null instead of throwing when no meta template
            // exists for the id.
            return TemplateHelper.GetMetaTemplate(metaTemplateId)?.ConfigurationToObject(configuration);
        }

        /// <summary>
        /// Appends one template section to the end of the body. It recreates the section's images,
        /// alt chunks, headers and footers as new parts, remaps their relationship ids, places the
        /// section break, and merges notes, comments and styles. isLastSection decides between a
        /// body-level and a paragraph-level break, and isSectionBeforeMainDocument chooses which
        /// item carries the marker.
        /// </summary>
        public static void WriteTemplateContent(
          DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc,
          WordTemplateSection sec,
          bool isSectionBeforeMainDocument,
          bool isLastSection,
          bool insertSectionMarker = false)
        {
            // Without a package, a section or its section definition there is nothing to write,
            // because the section break is built from that definition.
            if (wordDoc == null || sec == null || sec.SectionDefinition == null)
                return;
            // This changes the caller's section object: its definition loses all attributes, and
            // every clone made from it later inherits that.
            sec.SectionDefinition.ClearAllAttributes();
            DocumentFormat.OpenXml.Wordprocessing.Document document = wordDoc.MainDocumentPart.Document;
            Dictionary<string, string> imageDictionary = new Dictionary<string, string>();
            // Each stored image becomes a new PNG part. Its old relationship id (Item1) is mapped
            // to the new id so the blips in the cloned items can be rewired.
            foreach (string key in sec.Images.Keys)
            {
                DocumentFormat.OpenXml.Packaging.ImagePart part = document.MainDocumentPart.AddImagePart(DocumentFormat.OpenXml.Packaging.ImagePartType.Png);
                using (MemoryStream memoryStream = new MemoryStream(sec.Images[key].Item2))
                    part.FeedData(memoryStream);
                string idOfPart = document.MainDocumentPart.GetIdOfPart(part);
                imageDictionary.Add(sec.Images[key].Item1, idOfPart);
            }
            Dictionary<string, string> chunkDictionary = new Dictionary<string, string>();
            // The alt chunk key is the old relationship id. Item1 is passed as the part's content
            // type and Item2 holds its bytes.
            foreach (string chunkRelation in sec.AltChunkRelations.Keys)
            {
                DocumentFormat.OpenXml.Packaging.AlternativeFormatImportPart part = document.MainDocumentPart.AddAlternativeFormatImportPart(sec.AltChunkRelations[chunkRelation].Item1);
                using (MemoryStream memoryStream = new MemoryStream(sec.AltChunkRelations[chunkRelation].Item2))
                    part.FeedData(memoryStream);
                string idOfPart = document.MainDocumentPart.GetIdOfPart(part);
                chunkDictionary.Add(chunkRelation, idOfPart);
            }
            Dictionary<string, string> headerDictionary = new Dictionary<string, string>();
            // Each header becomes a new header part of the main document. The old id in Item1 is
            // mapped to the new id for the section properties built by GetSectionXmlElement.
            foreach (string headerKey in sec.Headers.Keys)
            {
                DocumentFormat.OpenXml.Packaging.HeaderPart part = document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.HeaderPart>();
                using (MemoryStream memoryStream = new MemoryStream(sec.Headers[headerKey].Item2))
                    part.FeedData(memoryStream);
                string idOfPart = document.MainDocumentPart.GetIdOfPart(part);
                string headerId = sec.Headers[headerKey].Item1;
                headerDictionary.Add(headerId, idOfPart);
                Dictionary<string, string> headerImageDictionary = new Dictionary<string, string>();
                // A header image belongs to this header when its key starts with the header key,
                // and it is added as an image part of the header, not of the main document.
                foreach (string headerImage in sec.HeaderImages.Keys)
                {
                    if (headerImage.StartsWith(headerKey))
                    {
                        DocumentFormat.OpenXml.Packaging.ImagePart imagePart = part.AddImagePart(DocumentFormat.OpenXml.Packaging.ImagePartType.Png);
                        using (MemoryStream memoryStream = new MemoryStream(sec.HeaderImages[headerImage].Item2))
                            imagePart.FeedData(memoryStream);
                        string imageIdOfPart = part.GetIdOfPart(imagePart);
                        headerImageDictionary.Add(sec.HeaderImages[headerImage].Item1, imageIdOfPart);
                    }
                }
                // Blips inside the header are rewired with the header's own image map, because
                // their relationships live in the header part.
                List<DocumentFormat.OpenXml.OpenXmlElement> imageBlipElements = part.RootElement.Descendants().Where<DocumentFormat.OpenXml.OpenXmlElement>(t => t.LocalName == "blip").ToList<DocumentFormat.OpenXml.OpenXmlElement>();
                if (imageBlipElements.Any<DocumentFormat.OpenXml.OpenXmlElement>())
                    TemplateHelper.ReplaceImageReferenceIds(ref document, "embed", headerImageDictionary, imageBlipElements);
                List<DocumentFormat.OpenXml.Wordprocessing.Hyperlink> list_hyperlinks = part.RootElement.Descendants<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>().ToList<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>();
                if (list_hyperlinks.Any<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>())
                {
                    foreach (DocumentFormat.OpenXml.Wordprocessing.Hyperlink hyperlink in list_hyperlinks)
                    {
                        // Each hyperlink's old id is looked up among the header's saved
                        // relationships. When found, a new relationship is created in this header
                        // part and the hyperlink points at it. Unmatched hyperlinks keep their
                        // ids.
                        DocumentFormat.OpenXml.Packaging.HyperlinkRelationship relation = sec.HeaderLinkRelations.FirstOrDefault<DocumentFormat.OpenXml.Packaging.HyperlinkRelationship>(t => t.Id == (string)hyperlink.Id);
                        if (relation != null)
                        {
                            DocumentFormat.OpenXml.Packaging.HyperlinkRelationship Hr = part.AddHyperlinkRelationship(relation.Uri, relation.IsExternal);
                            hyperlink.Id = (DocumentFormat.OpenXml.StringValue)Hr.Id;
                        }
                    }
                }
                part.Header.Save();
            }
            Dictionary<string, string> footerDictionary = new Dictionary<string, string>();
            // Footers are handled in the same way as headers, using the footer image and footer
            // hyperlink collections.
            foreach (string footerKey in sec.Footers.Keys)
            {
                DocumentFormat.OpenXml.Packaging.FooterPart part = document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.FooterPart>();
                using (MemoryStream memoryStream = new MemoryStream(sec.Footers[footerKey].Item2))
                    part.FeedData(memoryStream);
                string idOfPart = document.MainDocumentPart.GetIdOfPart(part);
                string footerId = sec.Footers[footerKey].Item1;
                footerDictionary.Add(footerId, idOfPart);
                Dictionary<string, string> footerImageDictionary = new Dictionary<string, string>();
                foreach (string footerImage in sec.FooterImages.Keys)
                {
                    if (footerImage.StartsWith(footerKey))
                    {
                        DocumentFormat.OpenXml.Packaging.ImagePart imagePart = part.AddImagePart(DocumentFormat.OpenXml.Packaging.ImagePartType.Png);
                        using (MemoryStream memoryStream = new MemoryStream(sec.FooterImages[footerImage].Item2))
                            imagePart.FeedData(memoryStream);
                        string imageIdOfPart = part.GetIdOfPart(imagePart);
                        footerImageDictionary.Add(sec.FooterImages[footerImage].Item1, imageIdOfPart);
                    }
                }
                List<DocumentFormat.OpenXml.OpenXmlElement> imageBlipElements = part.RootElement.Descendants().Where<DocumentFormat.OpenXml.OpenXmlElement>(t => t.LocalName == "blip").ToList<DocumentFormat.OpenXml.OpenXmlElement>();
                if (imageBlipElements.Any<DocumentFormat.OpenXml.OpenXmlElement>())
                    TemplateHelper.ReplaceImageReferenceIds(ref document, "embed", footerImageDictionary, imageBlipElements);
                List<DocumentFormat.OpenXml.Wordprocessing.Hyperlink> list_hyperlinks = part.RootElement.Descendants<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>().ToList<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>();
                if (list_hyperlinks.Any<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>())
                {
                    foreach (DocumentFormat.OpenXml.Wordprocessing.Hyperlink hyperlink in list_hyperlinks)
                    {
                        DocumentFormat.OpenXml.Packaging.HyperlinkRelationship relation = sec.FooterLinkRelations.FirstOrDefault<DocumentFormat.OpenXml.Packaging.HyperlinkRelationship>(t => t.Id == (string)hyperlink.Id);
                        if (relation != null)
                        {
                            DocumentFormat.OpenXml.Packaging.HyperlinkRelationship Hr = part.AddHyperlinkRelationship(relation.Uri, relation.IsExternal);
                            hyperlink.Id = (DocumentFormat.OpenXml.StringValue)Hr.Id;
                        }
                    }
                }
                part.Footer.Save();
            }
            // Items are cloned, so the section's own elements stay unchanged and the same section
            // can be written again, as CloneTemplatePage does.
            for (int index = 0; index < sec.Items.Count; ++index)
            {
                DocumentFormat.OpenXml.OpenXmlElement cloneNode = sec.Items[index].CloneNode(true);
                DocumentFormat.OpenXml.Wordprocessing.Paragraph sectionParagraph = null;
                // A paragraph-level section break is needed on the last item when this section
                // comes before the main document or when more sections follow. Only the very last
                // section ends with body-level properties instead.
                if (index == sec.Items.Count - 1 && (isSectionBeforeMainDocument || !isLastSection))
                {
                    DocumentFormat.OpenXml.OpenXmlElement sectionXmlElement = TemplateHelper.GetSectionXmlElement(sec, headerDictionary, footerDictionary);
                    // Only a paragraph has direct paragraph properties. Any section properties it
                    // already holds are replaced by the remapped ones, so it never carries two.
                    DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties paragraphProperties = cloneNode.Elements<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>();
                    if (paragraphProperties != null)
                    {
                        DocumentFormat.OpenXml.Wordprocessing.SectionProperties existingSection = paragraphProperties.Elements<DocumentFormat.OpenXml.Wordprocessing.SectionProperties>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.SectionProperties>();
                        if (existingSection != null)
                            existingSection.Remove();
                        paragraphProperties.Append(new DocumentFormat.OpenXml.OpenXmlElement[1]
                        {
              sectionXmlElement
                        });
                    }
                    else if (cloneNode is DocumentFormat.OpenXml.Wordprocessing.Paragraph)
                        cloneNode.InsertAt<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>(new DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties(new DocumentFormat.OpenXml.OpenXmlElement[1]
                        {
              sectionXmlElement
                        }), 0);
                    else if (cloneNode is DocumentFormat.OpenXml.Wordprocessing.SdtBlock)
                    {
                        // Section properties cannot sit inside a content control block or a table,
                        // so an extra empty paragraph carrying them is appended right after the
                        // item.
                        DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                        paragraph.InsertAt<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>(new DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties(new DocumentFormat.OpenXml.OpenXmlElement[1]
                        {
              sectionXmlElement
                        }), 0);
                        sectionParagraph = paragraph;
                    }
                    else if (cloneNode is DocumentFormat.OpenXml.Wordprocessing.Table)
                    {
                        DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                        paragraph.InsertAt<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>(new DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties(new DocumentFormat.OpenXml.OpenXmlElement[1]
                        {
              sectionXmlElement
                        }), 0);
                        sectionParagraph = paragraph;
                    }
                }
                // Blips in the main body are rewired with the main document's image map built
                // above.
                List<DocumentFormat.OpenXml.OpenXmlElement> imageBlipElements = cloneNode.Descendants().Where<DocumentFormat.OpenXml.OpenXmlElement>(t => t.LocalName == "blip").ToList<DocumentFormat.OpenXml.OpenXmlElement>();
                if (imageBlipElements.Any<DocumentFormat.OpenXml.OpenXmlElement>())
                    TemplateHelper.ReplaceImageReferenceIds(ref document, "embed", imageDictionary, imageBlipElements);
                // The alt chunk's id is swapped for the id of the new import part built above for
                // that old id.
                if (cloneNode is DocumentFormat.OpenXml.Wordprocessing.AltChunk altChunk)
                    altChunk.Id = (DocumentFormat.OpenXml.StringValue)chunkDictionary[(string)altChunk.Id];
                List<DocumentFormat.OpenXml.Wordprocessing.Hyperlink> list_hyperlinks = cloneNode.Descendants<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>().ToList<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>();
                if (list_hyperlinks.Any<DocumentFormat.OpenXml.Wordprocessing.Hyperlink>())
                {
                    foreach (DocumentFormat.OpenXml.Wordprocessing.Hyperlink hyperlink in list_hyperlinks)
                    {
                        DocumentFormat.OpenXml.Packaging.HyperlinkRelationship relation = sec.LinkRelations.FirstOrDefault<DocumentFormat.OpenXml.Packaging.HyperlinkRelationship>(t => t.Id == (string)hyperlink.Id);
                        if (relation != null)
                        {
                            DocumentFormat.OpenXml.Packaging.HyperlinkRelationship Hr = document.MainDocumentPart.AddHyperlinkRelationship(relation.Uri, relation.IsExternal);
                            hyperlink.Id = (DocumentFormat.OpenXml.StringValue)Hr.Id;
                        }
                    }
                }
                // The boundary item is the last one when the section goes before the main
                // document, and the first one otherwise. Only that item receives the marker
                // bookmark and the hidden page-break run.
                if (isSectionBeforeMainDocument && index == sec.Items.Count - 1 || !isSectionBeforeMainDocument && index == 0)
                {
                    // The marker is written only on request and only for a section with a
                    // non-empty template id. Its bookmark name joins the "ooT_" prefix with the
                    // template id.
                    if (insertSectionMarker && sec.TemplateId != Guid.Empty)
                    {
                        string markerName = "ooT_" + sec.TemplateId.ToString();
                        DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd bookmarkEnd = new DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd()
                        {
                            Id = (DocumentFormat.OpenXml.StringValue)markerName
                        };
                        DocumentFormat.OpenXml.Wordprocessing.BookmarkStart bookmarkStart = new DocumentFormat.OpenXml.Wordprocessing.BookmarkStart()
                        {
                            Id = (DocumentFormat.OpenXml.StringValue)markerName,
                            Name = (DocumentFormat.OpenXml.StringValue)markerName
                        };
                        // In a paragraph, the bookmark goes right after its properties element.
                        // Otherwise it is placed in front of the existing children, start before end.
                        if (cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties)
                        {
                            cloneNode.InsertAfter<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>(bookmarkStart, cloneNode.FirstChild);
                            cloneNode.InsertAfter<DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd>(bookmarkEnd, bookmarkStart);
                        }
                        else
                        {
                            cloneNode.PrependChild<DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd>(bookmarkEnd);
                            cloneNode.PrependChild<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>(bookmarkStart);
                        }
                    }
                    // This check runs after the marker was inserted, so a bookmark prepended just
                    // above counts as the first child. Elements that begin with a properties
                    // element or a hyperlink get no extra run.
                    if (!(cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.SdtProperties) && !(cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties) && !(cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.RunProperties) && !(cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.TableProperties) && !(cloneNode.FirstChild is DocumentFormat.OpenXml.Wordprocessing.Hyperlink))
                    {
                        // The element itself is a bookmark, which cannot take a run here, so only
                        // a warning is traced.
                        if (cloneNode is DocumentFormat.OpenXml.Wordprocessing.BookmarkStart || cloneNode is DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd)
                            System.Diagnostics.Trace.TraceWarning("Template Merging can't find correct element for the pageBreak element. The current element looks like a bookmark, which is not supported: " + cloneNode.OuterXml);
                        else if (isLastSection)
                        {
                            // A run hidden with vanish that carries a last-rendered page break is
                            // prepended only in the last section.
                            DocumentFormat.OpenXml.Wordprocessing.Run newChild = new DocumentFormat.OpenXml.Wordprocessing.Run()
                            {
                                RunProperties = new DocumentFormat.OpenXml.Wordprocessing.RunProperties()
                                {
                                    Vanish = new DocumentFormat.OpenXml.Wordprocessing.Vanish()
                                }
                            };
                            newChild.AppendChild<DocumentFormat.OpenXml.Wordprocessing.LastRenderedPageBreak>(new DocumentFormat.OpenXml.Wordprocessing.LastRenderedPageBreak());
                            cloneNode.PrependChild<DocumentFormat.OpenXml.Wordprocessing.Run>(newChild);
                        }
                    }
                }
                // The section-break paragraph, when one was made, is appended right after its item
                // so that it ends the section.
                document.Body.Append(new DocumentFormat.OpenXml.OpenXmlElement[1]
                {
          cloneNode
                });
                if (sectionParagraph != null)
                    document.Body.Append(new DocumentFormat.OpenXml.OpenXmlElement[1]
                    {
            sectionParagraph
                    });
            }
            // The last section of the main document gets its properties as the final child of the
            // body. Example: with three pages from CloneTemplatePage, this runs only for the third
            // copy.
            if (isLastSection && !isSectionBeforeMainDocument)
            {
                DocumentFormat.OpenXml.OpenXmlElement bodySectionElement = TemplateHelper.GetSectionXmlElement(sec, headerDictionary, footerDictionary);
                document.Body.Append(new DocumentFormat.OpenXml.OpenXmlElement[1]
                {
          bodySectionElement
                });
            }
            // The check covers footnote references anywhere in the body, including earlier
            // content. When there are none, the section's footnotes are not merged.
            if (document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>().Any<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>())
            {
                DocumentFormat.OpenXml.Packaging.FootnotesPart footnotesPart = document.MainDocumentPart.FootnotesPart ?? document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.FootnotesPart>();
                // When the target already holds footnotes, the section's notes are merged one by
                // one. Otherwise the whole footnote collection is copied from the section.
                if (footnotesPart.Footnotes != null && footnotesPart.Footnotes.HasChildren)
                {
                    foreach (DocumentFormat.OpenXml.OpenXmlElement fn in sec.Footnotes)
                    {
                        DocumentFormat.OpenXml.OpenXmlElement cloneNode = fn.CloneNode(true);
                        DocumentFormat.OpenXml.OpenXmlAttribute idAttr = cloneNode.GetAttribute("id", TemplateHelper.WordNamespace);
                        // A colliding id means an existing footnote already uses it. The body
                        // reference is then looked up so both sides can be renumbered together.
                        if (footnotesPart.Footnotes.Any<DocumentFormat.OpenXml.OpenXmlElement>(t => t.GetAttribute("id", TemplateHelper.WordNamespace).Value == idAttr.Value))
                        {
                            // With isSectionBeforeMainDocument the first matching reference is
                            // taken, and otherwise the last one.
                            DocumentFormat.OpenXml.Wordprocessing.FootnoteReference footnoteReference = isSectionBeforeMainDocument ? document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>(t => Convert.ToString((long)t.Id.Value) == idAttr.Value) : document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>().LastOrDefault<DocumentFormat.OpenXml.Wordprocessing.FootnoteReference>(t => Convert.ToString((long)t.Id.Value) == idAttr.Value);
                            if (footnoteReference != null)
                            {
                                // The new id is the current number of footnote elements. Example:
                                // the part holds 3 footnotes and an incoming footnote uses id 1,
                                // which is taken, so the reference and the clone both get id 3.
                                // When no reference is found, the colliding footnote is not
                                // appended.
                                footnoteReference.Id.Value = (long)footnotesPart.Footnotes.Count<DocumentFormat.OpenXml.OpenXmlElement>();
                                idAttr.Value = Convert.ToString((long)footnoteReference.Id.Value);
                                cloneNode.SetAttribute(idAttr);
                                footnotesPart.Footnotes.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode);
                            }
                        }
                        else
                            footnotesPart.Footnotes.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode);
                    }
                }
                else
                    footnotesPart.Footnotes = sec.Footnotes.CloneNode(true) as DocumentFormat.OpenXml.Wordprocessing.Footnotes;
                // Footnotes copied from a section that has none can leave the part without a root,
                // so save only runs when a root exists.
                if (footnotesPart.Footnotes != null)
                    footnotesPart.Footnotes.Save();
            }
            // Endnotes are merged with the same collision and renumbering rules as footnotes.
            if (document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>().Any<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>())
            {
                DocumentFormat.OpenXml.Packaging.EndnotesPart endnotesPart = document.MainDocumentPart.EndnotesPart ?? document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.EndnotesPart>();
                if (endnotesPart.Endnotes != null && endnotesPart.Endnotes.HasChildren)
                {
                    foreach (DocumentFormat.OpenXml.OpenXmlElement en in sec.Endnotes)
                    {
                        DocumentFormat.OpenXml.OpenXmlElement cloneNode = en.CloneNode(true);
                        DocumentFormat.OpenXml.OpenXmlAttribute idAttr = cloneNode.GetAttribute("id", TemplateHelper.WordNamespace);
                        if (endnotesPart.Endnotes.Any<DocumentFormat.OpenXml.OpenXmlElement>(t => t.GetAttribute("id", TemplateHelper.WordNamespace).Value == idAttr.Value))
                        {
                            DocumentFormat.OpenXml.Wordprocessing.EndnoteReference endnoteReference = isSectionBeforeMainDocument ? document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>(t => Convert.ToString((long)t.Id.Value) == idAttr.Value) : document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>().LastOrDefault<DocumentFormat.OpenXml.Wordprocessing.EndnoteReference>(t => Convert.ToString((long)t.Id.Value) == idAttr.Value);
                            if (endnoteReference != null)
                            {
                                endnoteReference.Id.Value = (long)endnotesPart.Endnotes.Count<DocumentFormat.OpenXml.OpenXmlElement>();
                                idAttr.Value = Convert.ToString((long)endnoteReference.Id.Value);
                                cloneNode.SetAttribute(idAttr);
                                endnotesPart.Endnotes.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode);
                            }
                        }
                        else
                            endnotesPart.Endnotes.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode);
                    }
                }
                else
                    endnotesPart.Endnotes = sec.Endnotes.CloneNode(true) as DocumentFormat.OpenXml.Wordprocessing.Endnotes;
                if (endnotesPart.Endnotes != null)
                    endnotesPart.Endnotes.Save();
            }
            // Comments follow the same pattern, but a colliding comment is always renumbered and
            // appended, even when no reference or range in the body has its id.
            if (document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentReference>().Any<DocumentFormat.OpenXml.Wordprocessing.CommentReference>())
            {
                DocumentFormat.OpenXml.Packaging.WordprocessingCommentsPart commentsPart = document.MainDocumentPart.WordprocessingCommentsPart ?? document.MainDocumentPart.AddNewPart<DocumentFormat.OpenXml.Packaging.WordprocessingCommentsPart>();
                if (commentsPart.Comments != null && commentsPart.Comments.HasChildren)
                {
                    foreach (DocumentFormat.OpenXml.OpenXmlElement cm in sec.Comments)
                    {
                        DocumentFormat.OpenXml.OpenXmlElement cloneNode = cm.CloneNode(true);
                        DocumentFormat.OpenXml.OpenXmlAttribute idAttr = cloneNode.GetAttribute("id", TemplateHelper.WordNamespace);
                        if (commentsPart.Comments.Any<DocumentFormat.OpenXml.OpenXmlElement>(t => t.GetAttribute("id", TemplateHelper.WordNamespace).Value == idAttr.Value))
                        {
                            DocumentFormat.OpenXml.Wordprocessing.CommentReference commentReference = isSectionBeforeMainDocument ? document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentReference>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentReference>(t => t.Id.Value == idAttr.Value) : document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentReference>().LastOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentReference>(t => t.Id.Value == idAttr.Value);
                            DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart commentRangeStart = isSectionBeforeMainDocument ? document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart>(t => t.Id.Value == idAttr.Value) : document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart>().LastOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart>(t => t.Id.Value == idAttr.Value);
                            DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd commentRangeEnd = isSectionBeforeMainDocument ? document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd>(t => t.Id.Value == idAttr.Value) : document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd>().LastOrDefault<DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd>(t => t.Id.Value == idAttr.Value);
                            // The new id is the comment count, formatted with the invariant
                            // culture. Example: 5 existing comments give "5", which is set on the
                            // clone, the reference, and the range start and end.
                            string id = commentsPart.Comments.Count<DocumentFormat.OpenXml.OpenXmlElement>().ToString(CultureInfo.InvariantCulture);
                            idAttr.Value = id;
                            cloneNode.SetAttribute(idAttr);
                            if (commentReference != null)
                                commentReference.Id.Value = id;
                            if (commentRangeStart != null)
                                commentRangeStart.Id.Value = id;
                            if (commentRangeEnd != null)
                                commentRangeEnd.Id.Value = id;
                        }
                        commentsPart.Comments.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(cloneNode);
                    }
                }
                else
                    commentsPart.Comments = sec.Comments.CloneNode(true) as DocumentFormat.OpenXml.Wordprocessing.Comments;
                if (commentsPart.Comments != null)
                    commentsPart.Comments.Save();
            }
            // A style from the section is added only when every existing style has an id different
            // from its own. An incoming style without an id is skipped unless the target has no
            // styles at all.
            if (document.MainDocumentPart.StyleDefinitionsPart != null && sec.Styles != null)
            {
                foreach (DocumentFormat.OpenXml.Wordprocessing.Style style in sec.Styles.Descendants<DocumentFormat.OpenXml.Wordprocessing.Style>())
                {
                    if (document.MainDocumentPart.StyleDefinitionsPart.Styles.Descendants<DocumentFormat.OpenXml.Wordprocessing.Style>().All<DocumentFormat.OpenXml.Wordprocessing.Style>(t => t.StyleId.HasValue && style.StyleId.HasValue && t.StyleId.Value != style.StyleId.Value))
                        document.MainDocumentPart.StyleDefinitionsPart.Styles.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(style.CloneNode(true));
                }
                document.MainDocumentPart.StyleDefinitionsPart.Styles.Save();
            }
            // Styles-with-effects are merged only when both the target part and the section's
            // collection exist. Otherwise the method ends here.
            if (document.MainDocumentPart.StylesWithEffectsPart == null || sec.StylesWithEffects == null)
                return;
            foreach (DocumentFormat.OpenXml.Wordprocessing.Style style in sec.StylesWithEffects.Descendants<DocumentFormat.OpenXml.Wordprocessing.Style>())
            {
                if (document.MainDocumentPart.StylesWithEffectsPart.Styles.Descendants<DocumentFormat.OpenXml.Wordprocessing.Style>().All<DocumentFormat.OpenXml.Wordprocessing.Style>(t => t.StyleId.HasValue && style.StyleId.HasValue && t.StyleId.Value != style.StyleId.Value))
                    document.MainDocumentPart.StylesWithEffectsPart.Styles.AppendChild<DocumentFormat.OpenXml.OpenXmlElement>(style.CloneNode(true));
            }
            document.MainDocumentPart.StylesWithEffectsPart.Styles.Save();
        }

        /// <summary>
        /// Returns a deep clone of the section definition with its header and footer reference ids
        /// remapped to the newly created parts. The caller's definition is not modified.
        /// </summary>
        private static DocumentFormat.OpenXml.OpenXmlElement GetSectionXmlElement(
          WordTemplateSection sec,
          Dictionary<string, string> headerDictionary,
          Dictionary<string, string> footerDictionary)
        {
            DocumentFormat.OpenXml.OpenXmlElement cloneNode = sec.SectionDefinition.CloneNode(true);
            IEnumerable<DocumentFormat.OpenXml.Wordprocessing.HeaderReference> headerReferences = cloneNode.Elements<DocumentFormat.OpenXml.Wordprocessing.HeaderReference>();
            TemplateHelper.ReplaceReferenceIds("id", headerDictionary, headerReferences);
            IEnumerable<DocumentFormat.OpenXml.Wordprocessing.FooterReference> footerReferences = cloneNode.Elements<DocumentFormat.OpenXml.Wordprocessing.FooterReference>();
            TemplateHelper.ReplaceReferenceIds("id", footerDictionary, footerReferences);
            return cloneNode;
        }

        /// <summary>
        /// Rewrites the relationship-namespace id attribute of each reference through the map. An
        /// unknown id is traced as an error and left unchanged.
        /// </summary>
        private static void ReplaceReferenceIds(
          string idAttribute,
          Dictionary<string, string> idDictionary,
          IEnumerable<DocumentFormat.OpenXml.OpenXmlElement> references)
        {
            foreach (DocumentFormat.OpenXml.OpenXmlElement reference in references)
            {
                DocumentFormat.OpenXml.OpenXmlAttribute attribute = reference.GetAttribute(idAttribute, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                if (idDictionary.ContainsKey(attribute.Value))
                    attribute.Value = idDictionary[attribute.Value];
                else
                    System.Diagnostics.Trace.TraceError("Reference id '{0}' not found", attribute.Value);
                // The attribute obtained above is a value copy, so the change reaches the element
                // only through SetAttribute.
                reference.SetAttribute(attribute);
            }
        }

        /// <summary>
        /// Rewrites blip embed ids through idDictionary. It first updates the blip ids stored in
        /// the matching extended bindings of the main document's extended binding part, so bound
        /// content keeps pointing at the new image parts.
        /// </summary>
        private static void ReplaceImageReferenceIds(
          ref DocumentFormat.OpenXml.Wordprocessing.Document document,
          string idAttribute,
          Dictionary<string, string> idDictionary,
          IEnumerable<DocumentFormat.OpenXml.OpenXmlElement> references)
        {
            // Uses the first custom XML part whose root is in the extended binding namespace. When
            // there is none, only the element ids are rewritten.
            DocumentFormat.OpenXml.Packaging.CustomXmlPart customXmlPart = document.MainDocumentPart.CustomXmlParts.FirstOrDefault<DocumentFormat.OpenXml.Packaging.CustomXmlPart>(t =>
            {
                XElement root = XDocument.Load(t.GetStream()).Root;
                return root != null && root.Name.NamespaceName == "http://schema.jalnetro.com/JalneTroExtendedBindingPart/1";
            });
            // The references are materialized once, because they are enumerated for every binding
            // blip and again in the final loop.
            IList<DocumentFormat.OpenXml.OpenXmlElement> elements = references as IList<DocumentFormat.OpenXml.OpenXmlElement> ?? references.ToList<DocumentFormat.OpenXml.OpenXmlElement>();
            if (customXmlPart != null)
            {
                JalneTroExtendedBindingPart xmlDocument = new XmlSerializer(typeof(JalneTroExtendedBindingPart)).Deserialize(customXmlPart.GetStream()) as JalneTroExtendedBindingPart;
                if (xmlDocument != null)
                {
                    XmlNamespaceManager manager = XmlHelper.CreateNamespaceManager();
                    XName name = XName.Get("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    foreach (ExtendedBindingNode binding in xmlDocument.ExtendedBindings)
                    {
                        // The binding blips are selected through XPath with the "a" prefix from
                        // the shared namespace manager.
                        foreach (XElement xelement in binding.Body.XPathSelectElements("//a:blip", manager))
                        {
                            foreach (DocumentFormat.OpenXml.OpenXmlElement openXmlElement in elements)
                            {
                                // An element is tied to this binding when one of its content
                                // control ancestors has a tag equal to the binding's tag.
                                if (openXmlElement.Ancestors<DocumentFormat.OpenXml.Wordprocessing.SdtElement>().Any<DocumentFormat.OpenXml.Wordprocessing.SdtElement>(t => t.Descendants<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>().Any<DocumentFormat.OpenXml.Wordprocessing.SdtProperties>(u => u.Descendants<DocumentFormat.OpenXml.Wordprocessing.Tag>().Any<DocumentFormat.OpenXml.Wordprocessing.Tag>(v => (string)v.Val == binding.Tag))))
                                {
                                    DocumentFormat.OpenXml.OpenXmlAttribute attribute = openXmlElement.GetAttribute("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                                    // The binding's blip receives the new id mapped from the
                                    // element's old embed id. This must run before the final loop,
                                    // which overwrites the element's id and would break this
                                    // lookup.
                                    xelement.SetAttributeValue(name, idDictionary[attribute.Value]);
                                }
                            }
                        }
                    }
                }
                // The binding part is serialized and fed back whenever it was deserialized, even
                // if no blip changed.
                if (xmlDocument != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        XmlHelper.Serialize<JalneTroExtendedBindingPart>(memoryStream, xmlDocument);
                        memoryStream.Position = 0L;
                        customXmlPart.FeedData(memoryStream);
                    }
                }
            }
            // The element ids are rewritten last, with the same unknown-id handling as
            // ReplaceReferenceIds.
            foreach (DocumentFormat.OpenXml.OpenXmlElement reference in elements)
            {
                DocumentFormat.OpenXml.OpenXmlAttribute attribute = reference.GetAttribute(idAttribute, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                if (idDictionary.ContainsKey(attribute.Value))
                    attribute.Value = idDictionary[attribute.Value];
                else
                    System.Diagnostics.Trace.TraceError("Reference id '{0}' not found", attribute.Value);
                reference.SetAttribute(attribute);
            }
        }

        /// <summary>
        /// Overwrites the image behind the first blip of the first drawing in the content control
        /// with a 1x1 opaque white PNG, then saves the root of the owning part.
        /// CleanUpDocumentParts uses it to blank data-bound pictures in the template.
        /// </summary>
        private static void ReplaceImage(
          DocumentFormat.OpenXml.Packaging.OpenXmlPart openXmlPart,
          DocumentFormat.OpenXml.Wordprocessing.SdtElement sdtElement)
        {
            string itemId = null;
            if (sdtElement != null)
            {
                DocumentFormat.OpenXml.Wordprocessing.Drawing drawing = sdtElement.Descendants<DocumentFormat.OpenXml.Wordprocessing.Drawing>().FirstOrDefault<DocumentFormat.OpenXml.Wordprocessing.Drawing>();
                if (drawing != null)
                {
                    DocumentFormat.OpenXml.Drawing.Blip blip = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault<DocumentFormat.OpenXml.Drawing.Blip>();
                    if (blip != null)
                        itemId = (string)blip.Embed;
                }
            }
            if (itemId == null)
                return;
            // The blip's embed id is resolved only among the relationships of the given part, so
            // header and footer pictures must be passed together with their own parts.
            DocumentFormat.OpenXml.Packaging.IdPartPair idPartPair = openXmlPart.Parts.FirstOrDefault<DocumentFormat.OpenXml.Packaging.IdPartPair>(pa => pa.RelationshipId == itemId);
            if (idPartPair == null)
                return;
            // A relationship that does not point at an image part is left alone, but the owning
            // part is still saved below.
            DocumentFormat.OpenXml.Packaging.ImagePart imagePart = idPartPair.OpenXmlPart as DocumentFormat.OpenXml.Packaging.ImagePart;
            if (imagePart != null)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // All four ARGB channels are set to 255, which gives a single opaque white
                    // pixel.
                    Bitmap bitmap = new Bitmap(1, 1, PixelFormat.Format32bppPArgb);
                    bitmap.SetPixel(0, 0, Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
                    bitmap.Save(memoryStream, ImageFormat.Png);
                    memoryStream.Position = 0L;
                    imagePart.FeedData(memoryStream);
                }
            }
            // The root element is saved only for the main document, header and footer parts. For
            // any other part type the method returns without saving.
            if (openXmlPart is DocumentFormat.OpenXml.Packaging.MainDocumentPart mainPart)
                mainPart.Document.Save();
            else if (openXmlPart is DocumentFormat.OpenXml.Packaging.HeaderPart headerPart)
                headerPart.Header.Save();
            else
            {
                if (!(openXmlPart is DocumentFormat.OpenXml.Packaging.FooterPart footerPart))
                    return;
                footerPart.Footer.Save();
            }
        }

        /// <summary>
        /// Hook that CloneTemplatePage calls before each copy, with the shared section object and
        /// the zero-based page index, so that callers can adjust the section for each page.
        /// </summary>
        public delegate void PrepareSectionDelegate(WordTemplateSection section, int page);
    }
}
