/*
 * Runs as a document-function module that, on the initial-data commands, adds snippet arguments to
 * a custom XML snippets part and, for Word documents, copies auto-text snippets into the
 * document's glossary. Execute first decides whether auto text is enabled, using the module
 * configuration and then the per-document settings. It then picks one language version of each
 * auto-text snippet with SelectLanguage and hands the results to InsertGlossary. InsertGlossary
 * opens each snippet as its own Word package and moves its images, hyperlinks, list numberings and
 * ActiveX parts into the glossary part. Doing so rewrites relationship and numbering ids in the
 * snippet body, and only afterwards is that body copied into a new doc part. Once all entries are
 * added, the main document's styles and any numberings they use are copied into the glossary, and
 * the glossary parts are saved.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Vml;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Drawing = DocumentFormat.OpenXml.Drawing;

namespace JalneTro.Server.Snippets.Resolver
{
    /// <summary>
    /// Exported through MEF under IServerFunctionModule and as a module named Server. followed by
    /// ModuleName; the base class supplies the shared module behaviour, and this class adds the
    /// initial-data snippet handling.
    /// </summary>
    [Export(typeof(IServerFunctionModule))]
    [ModuleExport("Server." + ModuleName, typeof(IServerFunctionModule))]
    public class SnippetsResolverModule : BaseDocumentFunctionModule, IServerFunctionModule, IDocumentFunction
    {
        /// <summary>
        /// Used both as Name and, with the Server. prefix, as the module export name.
        /// </summary>
        public const string ModuleName = "SnippetsResolver";

        /// <summary>
        /// Schema and default configuration text come from named resources, looked up relative to
        /// this module's type.
        /// </summary>
        public override string ConfigurationSchema { get => GetDefaultConfigurationFromResource("JalneTro.Server.Snippets.Resolver.Configuration.schema.xsd", false, typeof(SnippetsResolverModule)); }
        public override string DefaultConfiguration { get => GetDefaultConfigurationFromResource("JalneTro.Server.Snippets.Resolver.Configuration.defaultconfig.xml", true, typeof(SnippetsResolverModule)); }

        public override Guid Id => Guid.Parse("dd752747-733e-4175-9fc7-028ab7472742");
        /// <summary>
        /// The pipeline interface wants the id as a string, so the same Guid is exposed in its
        /// string form.
        /// </summary>
        string DocumentEngine.Pipeline.TemplatePipeline.IDocumentFunction.Id => Id.ToString();
        public override string Name => ModuleName;
        public override string DisplayName => Resources.Resources.DisplayName;
        public override int FontAwesomeIcon => 0xF24A;
        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";
        /// <summary>
        /// Word and Outlook template type ids this module declares itself for; auto text is still
        /// only inserted when the sender is Word.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] {
                DocumentEngine.Documents.Word.WordTemplate.ID,
                DocumentEngine.Documents.Word.WordVirtualTemplate.ID,
                DocumentEngine.Documents.Word.WordLayoutTemplate.ID,
                DocumentEngine.Documents.Word.WordCampaignTemplate.ID,
                DocumentEngine.Documents.Word.WordStyleTemplate.ID,
                DocumentEngine.Documents.Word.WordLabelTemplate.ID,
                DocumentEngine.Documents.Word.WordAddressCoverTemplate.ID,
                DocumentEngine.Documents.Outlook.OutlookMessageTemplate.ID,
                DocumentEngine.Documents.Outlook.OutlookSignatureTemplate.ID,
                DocumentEngine.Documents.Outlook.OutlookDisclaimerTemplate.ID,
                DocumentEngine.Documents.Outlook.OutlookCampaignTemplate.ID,
            };

        /// <summary>
        /// Reads the command from the context and acts only on InitialData and SilentInitialData;
        /// other commands are traced and ignored. The result starts as OK and only collects
        /// warnings, so a bad configuration or snippet never turns it into a failure here, while an
        /// exception thrown by InsertGlossary propagates to the caller.
        /// </summary>
        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            var result = ExecutionResult.OK();
            // The arguments supply the sender type and the language ids used to choose snippet
            // data.
            var arguments = ((ServiceContainer)context).GetService<IDocumentFunctionArgs>();
            var command = GetCommand(context);

            // Without a command there is nothing to do; a warning is traced but the returned
            // result stays OK.
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");
                return result;
            }

            switch (command)
            {
                case "InitialData":
                case "SilentInitialData":
                    // The store obtained here is written back at the end only when DoWork returns
                    // a part.
                    var snippetsPart = content.GetCurrentTemplateData<ICustomXmlStore>(true);
                    // Snippet arguments are looked up under a key that includes this module's Id;
                    // a missing element makes DoWork return null.
                    var snippetArgs = ((ServiceContainer)context).GetService<XElement>($"Arguments_{Id}");

                    // Auto text stays enabled unless the configuration or the document settings
                    // turn it off.
                    var autoTextDisabled = false;

                    if (!string.IsNullOrWhiteSpace(configuration))
                    {
                        try
                        {
                            // Any parse or lookup error inside this block is caught below and
                            // reported as a warning, leaving autoTextDisabled false.
                            var configDoc = XDocument.Parse(configuration);
                            if (configDoc.Root != null)
                            {
                                // The path is relative to the document node, so the root element
                                // must be named Configuration; with another root no AutoText
                                // element is found and the setting is ignored.
                                var autoTextConfig = configDoc.XPathSelectElement("./Configuration/AutoText");
                                if (autoTextConfig != null)
                                {
                                    if (autoTextConfig.HasAttributes)
                                    {
                                        string disabled = autoTextConfig.Attribute("Disabled")?.Value;
                                        if (disabled != null)
                                        {
                                            Trace.TraceInformation("SnippetResolver - AutoText Disabled-setting from configuration: " + disabled);
                                            // bool.TryParse accepts True or False in any letter
                                            // case and ignores surrounding white space; on failure
                                            // it sets autoTextDisabled to false, so an invalid
                                            // value keeps auto text enabled.
                                            if (!bool.TryParse(disabled, out autoTextDisabled))
                                            {
                                                result.AddWarning("AutoText/Disabled - Invalid value", "AutoText/Disabled - Invalid value");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // The whole configuration string is included in the warning text.
                            result.AddWarning($"Error while parsing SnippetResolver Config {configuration}", $"Error while parsing SnippetResolver Config {configuration}");
                        }
                    }

                    // Per-document settings are read after the configuration, so when they contain
                    // AutoTextDisabled they decide the outcome; for example, configuration
                    // Disabled=true with a setting of false enables auto text.
                    var docSettings = ((ServiceContainer)context).GetService<DocumentFunctionSettings>().GetViewFor(this);

                    if (docSettings.ContainsKey("AutoTextDisabled"))
                    {
                        string autoTextOverride = docSettings["AutoTextDisabled"];
                        Trace.TraceInformation("SnippetResolver - AutoText Disabled-setting from connect: " + autoTextOverride);
                        // As above, an invalid override leaves autoTextDisabled false, overwriting
                        // any true value taken from the configuration.
                        if (!bool.TryParse(autoTextOverride, out autoTextDisabled))
                        {
                            result.AddWarning("AutoTextDisabled - Invalid value", "AutoTextDisabled - Invalid value");
                        }
                    }

                    // Auto text goes only into Word documents; other senders skip straight to the
                    // snippet arguments.
                    if (!autoTextDisabled && arguments.Sender == SenderType.Word)
                    {
                        var container = Repository.SnippetRepository.GetSnippetContainer();
                        // Each auto-text snippet is paired with its group and one language version
                        // of its data; snippets with no data at all get null from SelectLanguage
                        // and are dropped here.
                        var autoTextEntries = container.GetAutoTextSnippets().Select(s => (SnippetGroup: container.GetSnippetGroup(s.SnippetGroupId), Snippet: s, SnippetData: SelectLanguage(container.GetDataForSnippet(s.Id), arguments.DocumentLanguageId, arguments.DefaultDocumentLcid))).Where(s => s.SnippetData != null).ToArray();

                        Trace.TraceInformation($"SnippetResolver - AutoText-Feature is enabled, try to insert '{autoTextEntries.Length}' with LCID '{arguments.DocumentLanguageId}'");

                        if (autoTextEntries.Length > 0)
                        {
                            // The Word document is changed in place through the container and then
                            // stored back as the current template data.
                            var wordDoc = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
                            var doc = wordDoc.Document;
                            InsertGlossary(doc, autoTextEntries);
                            // Flushing writes the changed parts into the package before the
                            // container is handed back.
                            doc.Package.Flush();

                            Trace.TraceInformation("SnippetResolver - AutoText entries inserted.");

                            content.SetCurrentTemplateData(wordDoc);
                        }
                    }

                    // Runs whether or not auto text was inserted; the snippet arguments are
                    // appended to the snippets custom XML part.
                    var updatedPart = DoWork(snippetsPart.GetCustomXmlPart<JalneTroSnippetsPart>(), snippetArgs, result);

                    if (updatedPart != null)
                    {
                        // The part is only written back when arguments were present.
                        snippetsPart.UpdateOrCreateCustomXmlPart(updatedPart);
                        content.SetCurrentTemplateData(snippetsPart);
                    }
                    break;
                default:
                    // Unhandled commands are logged at plain trace level and the result stays OK.
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the data whose LCID equals the document language. Otherwise it returns the entry
        /// matching the default document LCID, or failing that the one with the lowest LCID.
        /// Example: LCIDs 2057, 1031 and 1033, with document language 1036 and default 1033, are
        /// visited as 1031, 1033, 2057. 1031 becomes the candidate, 1033 replaces it as the
        /// default, and 2057 is ignored, so 1033 is returned. An empty sequence returns null.
        /// </summary>
        private ISnippetData SelectLanguage(IEnumerable<ISnippetData> enumerable, int documentLanguageId, int defaultDocumentLcid)
        {
            ISnippetData defaultCandidate = null;

            foreach(var data in enumerable.OrderBy(d => d.LCID))
            {
                if (data.LCID == documentLanguageId)
                {
                    return data;
                }

                // Once a candidate exists it is only replaced by the default-language entry, so
                // the lowest LCID wins when no entry matches the default.
                if (defaultCandidate == null || data.LCID == defaultDocumentLcid)
                {
                    defaultCandidate = data;
                }
            }

            return defaultCandidate;
        }

        /// <summary>
        /// Builds one auto-text doc part per OpenXml snippet in the glossary document part,
        /// creating that part with an empty DocParts list when the document has none. Names are
        /// made unique only among entries added in this call. Any exception while converting a
        /// snippet is traced and rethrown, so the remaining entries, the style copy and the saves
        /// do not run; skipped or unsupported entries only add warnings to the returned result.
        /// </summary>
        public ExecutionResult InsertGlossary(WordprocessingDocument wordDocument, IEnumerable<(ISnippetGroup SnippetGroup, ISnippet Snippet, ISnippetData SnippetData)> autoTextEntries)
        {
            var result = ExecutionResult.OK();

            // Handle the installed template
            if (wordDocument.MainDocumentPart.GlossaryDocumentPart == null)
            {
                // The glossary document needs a DocParts child because each entry is later
                // appended to GlossaryDocument.DocParts.
                wordDocument.MainDocumentPart.AddNewPart<GlossaryDocumentPart>();
                wordDocument.MainDocumentPart.GlossaryDocumentPart.GlossaryDocument = new GlossaryDocument();
                wordDocument.MainDocumentPart.GlossaryDocumentPart.GlossaryDocument.AppendChild(new DocParts());
            }

            // Collects the names given out during this call; GetUniqueName adds each new name to
            // it.
            var autoTextNameList = new HashSet<string>();
            foreach (var entry in autoTextEntries)
            {
                var snippetGroup = entry.SnippetGroup;
                var snippet = entry.Snippet;
                var data = entry.SnippetData;

                // Entries not flagged as auto text are skipped without a warning.
                if (!snippet.IsAutoText)
                {
                    continue;
                }

                try
                {
                    // Only OpenXml snippet data can be turned into a doc part; other types are
                    // reported and skipped.
                    if (data.Type != SnippetType.OpenXml)
                    {
                        result.AddWarning("AutoText", $"Snippet, id: {snippet.Id}, is marked as auto text but is not of type OpenXML and hence, not supported");
                        continue;
                    }

                    // Clean name
                    var name = string.Join("", snippet.AutoTextName.Split('\"', '\'', '<', '>', '&'));
                    // The removed characters are dropped, not replaced, so a name of A&B becomes
                    // AB; the result is then cut to at most 32 characters and made unique.
                    name = GetUniqueName(name, autoTextNameList);

                    // RunSync blocks until the asynchronous blob read completes.
                    var blob = AsyncHelpers.RunSync(() =>
                    {
                        return data.GetBlobBinaryDataAsync();
                    });
                    // The blob holds flat OPC XML in the encoding named by BlobEncoding; it is
                    // parsed and turned into a package, whose bytes are then passed through the
                    // style adjustment with the .dotx extension.
                    var doc = System.Xml.Linq.XDocument.Parse(Encoding.GetEncoding(data.BlobEncoding).GetString(blob)).FlatToOpc();
                    var bytes = doc.ToArray();
                    TemplateHelper.AdjustStyles(ref bytes, ".dotx");

                    // The package is opened editable from an expandable memory stream so the
                    // handler methods can change its body and relationships before the body is
                    // copied; nothing is written back to the snippet data.
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(bytes, 0, bytes.Length);
                        ms.Position = 0;
                        using (var snippetDoc = WordprocessingDocument.Open(ms, true))
                        {
                            // glossaryDocument > docParts > docPart > docPartProperties (name = unique name; category: Name = template name/usage, gallery = general)
                            //                                      > docPartBody
                            var autoText = new DocPart(
                                    new DocPartProperties()
                                    {
                                        DocPartName = new DocPartName() { Val = name },
                                        Category = new Category()
                                        {
                                            Name = new Name()
                                            {
                                                Val = snippetGroup.Usage
                                            },
                                            Gallery = new Gallery()
                                            {
                                                Val = DocPartGalleryValues.AutoText
                                            }
                                        }
                                    },
                                    new DocPartBody()
                                );

                            // These four steps must run before the body XML is copied, because
                            // each one rewrites relationship or numbering ids in the snippet body
                            // to ids valid in the glossary part; copying first would leave
                            // references to parts that exist only in the snippet package.
                            HandleImageInSnippet(wordDocument, snippetDoc);
                            HandleHyperlinksInSnippet(wordDocument, snippetDoc);
                            HandleParagraphNumberingsInSnippet(wordDocument, snippetDoc);
                            HandleActiveXControlsInSnippet(wordDocument, snippetDoc);

                            // doc parts must not have section properties
                            snippetDoc.MainDocumentPart.Document.Body.RemoveAllChildren<SectionProperties>();
                            // The body is copied as XML text, so the doc part keeps the rewritten
                            // ids, while the parts they refer to were copied by the handlers
                            // above.
                            autoText.DocPartBody.InnerXml = snippetDoc.MainDocumentPart.Document.Body.InnerXml;

                            wordDocument.MainDocumentPart.GlossaryDocumentPart.GlossaryDocument.DocParts.AppendChild(autoText);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The snippet id and raw auto-text name are traced before rethrowing; the bare
                    // throw keeps the original exception and stack.
                    Trace.TraceError($"SnippetResolver - Couldn't add the following snippet to Glossary: {snippet.Id} with AutoTextName '{snippet.AutoTextName}'. Exception: {ex.ToMessageStack()}");
                    throw;
                }
            }

            // Runs after every entry so the glossary gets the main document's styles; it does
            // nothing if the glossary already has a style part.
            CopyStyleDefinitionToGlossaryDocument(wordDocument);
            // The numbering part exists once any OpenXml snippet has been handled, because
            // HandleParagraphNumberingsInSnippet creates it; it is saved explicitly, like the
            // glossary document below.
            if (wordDocument.MainDocumentPart.GlossaryDocumentPart.NumberingDefinitionsPart?.Numbering != null)
            {
                wordDocument.MainDocumentPart.GlossaryDocumentPart.NumberingDefinitionsPart.Numbering.Save();
            }

            wordDocument.MainDocumentPart.GlossaryDocumentPart.GlossaryDocument.Save();
            return result;
        }

        /// <summary>
        /// Cuts the name to maxLength and claims it in nameList. On a clash it tries suffixes 2, 3
        /// and so on, shortening the base so that name, space and suffix still fit. Example: if
        /// Signature is taken, the result is Signature 2; a taken 32-character name becomes its
        /// first 30 characters plus a space and 2.
        /// </summary>
        private string GetUniqueName(string name, HashSet<string> nameList, int maxLength = 32)
        {
            name = name.Substring(0, Math.Min(name.Length, maxLength));
            var suffixNumber = 1;
            var uniqueName = name;
            // HashSet.Add returns false when the name is already present, so the loop ends on the
            // first free name and leaves it in the set.
            while (!nameList.Add(uniqueName))
            {
                suffixNumber += 1;
                var suffixString = suffixNumber.ToString();
                uniqueName = name.Substring(0, Math.Min(name.Length, maxLength - suffixString.Length - 1)) + " " + suffixString;
            }
            return uniqueName;
        }

        /// <summary>
        /// Does no script work and reports success for every command.
        /// </summary>
        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Deserializes every element that //Snippet selects in the arguments' XML tree and appends
        /// it to the part's Snippets list. Returns null when there are no arguments, which tells
        /// Execute to leave the stored part as it is; otherwise it returns the same part it was
        /// given.
        /// </summary>
        private JalneTroSnippetsPart DoWork(JalneTroSnippetsPart snippetsPart, XElement arguments, ExecutionResult executionResult)
        {
            if (arguments == null)
            {
                return null;
            }

            foreach (var snippetElement in arguments.XPathSelectElements("//Snippet"))
            {
                try
                {
                    var newSnippet = XmlHelper.DeserializeNotStrict<Snippet>(snippetElement.ToString());
                    // Snippets without a bookmark are dropped silently; duplicates are not
                    // checked, so the same snippet passed twice is added twice.
                    if (newSnippet == null || string.IsNullOrEmpty(newSnippet.Bookmark)) { continue; }

                    snippetsPart.Snippets.Add(newSnippet);
                }
                catch (Exception ex)
                {
                    // A snippet that fails to deserialize becomes a warning carrying the full
                    // exception text, and the loop moves on to the next element.
                    var warning = $"Invalid snippet: {ex}";
                    executionResult.AddWarning(warning, warning);
                }
            }
            return snippetsPart;
        }

        /// <summary>
        /// Handle paragraph numberings contains in a snippet.
        /// </summary>
        /// <param name="wordDocument">Document which holds and receives all glossary entries.</param>
        /// <param name="snippetDoc">Current snippet which should be added as GlossaryEntry.</param>
        /// <remarks>
        /// This method handles the following usecases:
        /// - numbering is defined in snippet
        /// - numbering style is taken from style in snippet
        /// - numberings uses pictures
        /// </remarks>
        private static void HandleParagraphNumberingsInSnippet(WordprocessingDocument wordDocument, WordprocessingDocument snippetDoc)
        {
            // Runs for every snippet, so the glossary gets a numbering part even when the snippet
            // has no lists.
            EnsureNumberingPartInGlossaryExists(wordDocument);

            var paragraphs = snippetDoc.MainDocumentPart.Document.Body.Descendants<Paragraph>();
            var glossaryNumbering = wordDocument.MainDocumentPart.GlossaryDocumentPart.NumberingDefinitionsPart.Numbering;
            // Without a numbering part in the snippet nothing else is done, and its paragraph
            // numbering ids are copied unchanged.
            var snippetNumbering = snippetDoc.MainDocumentPart.NumberingDefinitionsPart?.Numbering;
            if (snippetNumbering != null)
            {
                var snippetNumberingInstances = snippetNumbering.ChildElements.OfType<NumberingInstance>().ToList();
                var snippetAbstactNums = snippetNumbering.ChildElements.OfType<AbstractNum>().ToList();

                // Picture-bullet images are grouped by relationship id so each copied image can
                // repoint every bullet that uses it.
                var pictureBulletImageParts = snippetNumbering.Descendants<ImageData>()
                    .ToLookup(d => d.RelationshipId);
                var glossaryNumberingDefinitionsPart = wordDocument.MainDocumentPart.GlossaryDocumentPart.NumberingDefinitionsPart;

                // Copy all bullet pictures and due to changed id, ude the correct reference
                foreach(var imagePart in snippetDoc.MainDocumentPart.NumberingDefinitionsPart.ImageParts)
                {
                    // The old id is read from the snippet part before the copy, since the glossary
                    // part assigns its own relationship id.
                    var id = snippetDoc.MainDocumentPart.NumberingDefinitionsPart.GetIdOfPart(imagePart);
                    var newImagePart = glossaryNumberingDefinitionsPart.AddImagePart(imagePart.ContentType);

                    using (var stream = imagePart.GetStream())
                    {
                        newImagePart.FeedData(stream);
                    }

                    var newId = glossaryNumberingDefinitionsPart.GetIdOfPart(newImagePart);

                    // The ids are rewritten in the snippet's numbering before CopyBulletPictures
                    // clones its bullets, so the clones already point at images held by the
                    // glossary numbering part; indexing the lookup with an unused id yields
                    // nothing.
                    foreach (var imageData in pictureBulletImageParts[id])
                    {
                        imageData.RelationshipId = newId;
                    }
                }

                // Bullets are copied for the whole snippet numbering, not only for the lists its
                // paragraphs use.
                var pictureBulletTranslation = CopyBulletPictures(glossaryNumbering, snippetNumbering);
                // Maps a snippet numbering id to the id it got in the glossary, so paragraphs of
                // one list keep sharing one copied numbering; for example, three paragraphs with
                // numId 5 copy that numbering once, and the second and third get the same new id.
                var numberingIdTranslation = new Dictionary<int, int>();

                foreach (var paragraph in paragraphs)
                {
                    var paragraphNumberingId = paragraph.ParagraphProperties?.NumberingProperties?.NumberingId;

                    // Ignore ids with 0 or -1 - those means removing or inheriting
                    if(paragraphNumberingId != null && !paragraphNumberingId.NumberingIdMeansInterruptingInheritance())
                    {
                        var snippetNumberId = paragraphNumberingId.Val.Value;
                        if (numberingIdTranslation.TryGetValue(snippetNumberId, out var glossaryNumberId))
                        {
                            paragraphNumberingId.Val = glossaryNumberId;
                            continue;
                        }
                        // First throws when the paragraph refers to an id the snippet numbering
                        // does not define.
                        var snippetNumberingInstance = snippetNumberingInstances.First(x => x.NumberID.Value == paragraphNumberingId.Val.Value);
                        var snippetAbstractNum = snippetAbstactNums.First(x => x.AbstractNumberId.Value == snippetNumberingInstance.AbstractNumId.Val.Value);
                        AddNumberingToGlossary(glossaryNumbering, paragraph.ParagraphProperties.NumberingProperties, snippetNumberingInstance, snippetAbstractNum, pictureBulletTranslation);
                        // AddNumberingToGlossary has already set this paragraph's numbering id to
                        // the new glossary id, so Val now holds the id that later paragraphs
                        // reuse.
                        numberingIdTranslation.Add(snippetNumberId, paragraphNumberingId.Val.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Copy all bullet pictures of the <paramref name="snippetNumbering"/> into the <paramref name="glossaryNumbering"/>.
        /// </summary>
        /// <param name="glossaryNumbering">Definition of the glossary, must contain an referenced numbering part.</param>
        /// <param name="snippetNumbering">Current snippet which should be added as GlossaryEntry, must contain an referenced numbering part.</param>
        /// <returns>A lookup table mapping the id inside the <paramref name="snippetNumbering"/> into the copied id inside <paramref name="glossaryNumbering"/>.</returns>
        internal static Dictionary<int, int> CopyBulletPictures(Numbering glossaryNumbering, Numbering snippetNumbering)
        {
            // New ids start after the highest picture-bullet id already in the glossary, or at 0
            // when there is none; for example, glossary ids 0 and 3 with two snippet bullets give
            // those bullets 4 and 5.
            var newId = glossaryNumbering.Descendants<NumberingPictureBullet>().Any() ? glossaryNumbering.Descendants<NumberingPictureBullet>().Max(n => n.NumberingPictureBulletId.Value) : -1;
            var translationDictionary = new Dictionary<int, int>();

            foreach (var pictureBullet in snippetNumbering.Descendants<NumberingPictureBullet>())
            {
                newId++;
                translationDictionary.Add(pictureBullet.NumberingPictureBulletId, newId);
                var newPictureBullet = (NumberingPictureBullet)pictureBullet.Clone();
                newPictureBullet.NumberingPictureBulletId = newId;
                // Clones are prepended so picture bullets stay ahead of the abstract and concrete
                // numberings, which the WordprocessingML numbering schema lists after
                // numPicBullet.
                glossaryNumbering.PrependChild(newPictureBullet);
            }

            return translationDictionary;

        }

        /// <summary>
        /// Add a numbering into the glossary.
        /// </summary>
        /// <param name="glossaryNumbering">Numbering container of the glossary.</param>
        /// <param name="targetProperties">Description off the paragraph.</param>
        /// <param name="snippetNumberingInstance">Numbering instance of the snippet.</param>
        /// <param name="sippetAbstractNums">Abstract numbering of the snippet.</param>
        private static void AddNumberingToGlossary(Numbering glossaryNumbering, NumberingProperties targetProperties, NumberingInstance snippetNumberingInstance, AbstractNum sippetAbstractNums, Dictionary<int, int> pictureBulletTranslation)
        {
            // Copies one abstract numbering and its numbering instance with fresh ids and points
            // the given paragraph or style properties at the new instance.
            var glossaryNumberingInstances = glossaryNumbering.ChildElements.OfType<NumberingInstance>().ToList();
            var glossaryAbstractNums = glossaryNumbering.ChildElements.OfType<AbstractNum>().ToList();

            // The new ids are one above the current maximum of each kind, or abstract id 0 and
            // instance id 1 in an empty numbering; for example, abstract ids 0 and 1 with instance
            // ids 1 and 2 give abstract 2 and instance 3.
            int newAbstractNumberId = 0, newNumberInstanceId = 1;
            if (glossaryAbstractNums.Any())
            {
                newAbstractNumberId = glossaryAbstractNums.Select(x => x.AbstractNumberId).ToList().OrderByDescending(x => x.Value).First() + 1;
                newNumberInstanceId = glossaryNumberingInstances.Select(x => x.NumberID).ToList().OrderByDescending(x => x.Value).First() + 1;
            }

            // The deep clone leaves the source definitions untouched and only the copy gets the
            // new abstract id; every picture-bullet id used by its levels must be a key of the
            // translation table.
            var newAbstractNums = (AbstractNum)sippetAbstractNums.CloneNode(true);
            newAbstractNums.AbstractNumberId = newAbstractNumberId;
            // Each picture-bullet reference is remapped through the translation table.
            newAbstractNums.Descendants<LevelPictureBulletId>().ForEach(l => l.Val = pictureBulletTranslation[l.Val]);

            var newNumberInstance = (NumberingInstance)snippetNumberingInstance.CloneNode(true);
            // The copied instance is linked to the copied abstract numbering, not to the id it had
            // in its source.
            newNumberInstance.AbstractNumId.Val = newAbstractNumberId;
            newNumberInstance.NumberID = newNumberInstanceId;

            // This rewrites the caller's properties: a paragraph in the snippet body, or a cloned
            // style headed for the glossary styles.
            targetProperties.NumberingId.Val = newNumberInstanceId;

            // Inserting after the last existing element of each kind keeps all abstract numberings
            // before the numbering instances; in an empty numbering the two are appended in that
            // order.
            if (glossaryAbstractNums.Any())
            {
                var lastAbstractNum = glossaryAbstractNums.Last();
                glossaryNumbering.InsertAfter(newAbstractNums, lastAbstractNum);

                var lastNumberingInstance = glossaryNumberingInstances.Last();
                glossaryNumbering.InsertAfter(newNumberInstance, lastNumberingInstance);
            }
            else
            {
                glossaryNumbering.AppendChild(newAbstractNums);
                glossaryNumbering.AppendChild(newNumberInstance);
            }
        }

        /// <summary>
        /// Ensure that the NumberingDefinitionsPart is within the GlossaryDocumentPart.
        /// </summary>
        /// <param name="wordDocument"></param>
        private static void EnsureNumberingPartInGlossaryExists(WordprocessingDocument wordDocument)
        {
            // The part and its root are checked separately, so a part that exists without a
            // Numbering root also gets one.
            var glossaryPart = wordDocument.MainDocumentPart.GlossaryDocumentPart;

            if (glossaryPart.NumberingDefinitionsPart == null)
            {
                glossaryPart.AddNewPart<NumberingDefinitionsPart>();
            }

            if (glossaryPart.NumberingDefinitionsPart.Numbering == null)
            {
                glossaryPart.NumberingDefinitionsPart.Numbering = new Numbering();
            }
        }

        /// <summary>
        /// Copy the style definitions part containing only the styles used in the snippet so that automatic numbering works
        /// in merged documents.
        /// </summary>
        /// <param name="wordDocument">Destination document</param>
        private static void CopyStyleDefinitionToGlossaryDocument(WordprocessingDocument wordDocument)
        {
            // Every child element of the main document's Styles is cloned into a new glossary
            // style part, with no filtering by use. Nothing happens when the main document has no
            // styles or the glossary already has a style part, so after the first successful call
            // later calls change nothing.
            var styles = wordDocument.MainDocumentPart.StyleDefinitionsPart?.Styles?.ToList();

            if (styles == null)
            {
                return;
            }

            var glossaryPart = wordDocument.MainDocumentPart.GlossaryDocumentPart;

            if (glossaryPart.StyleDefinitionsPart == null)
            {
                var newStyleDefinitionsPart = glossaryPart.AddNewPart<StyleDefinitionsPart>();
                var newStyles = new Styles();
                // Main-document numberings are indexed by id for the styles that reference them;
                // both dictionaries stay empty when the main document has no numbering part.
                var mainDocumentNumInstanceList = new Dictionary<int, NumberingInstance>();
                var mainDocumentAbstractNumList = new Dictionary<int, AbstractNum>();
                // Filled on the first numbered style, so documents without numbered styles copy no
                // picture bullets.
                Dictionary<int, int> pictureBulletTranslation = null;
                var numberingIdTranslation = new Dictionary<int, int>();
                if (wordDocument.MainDocumentPart.NumberingDefinitionsPart?.Numbering != null)
                {
                    var mainNumbering = wordDocument.MainDocumentPart.NumberingDefinitionsPart.Numbering;
                    // ToDictionary requires unique ids; entries without an id are skipped.
                    mainDocumentNumInstanceList = mainNumbering.ChildElements.OfType<NumberingInstance>().Where(x => x.NumberID != null).ToDictionary(x => x.NumberID.Value);
                    mainDocumentAbstractNumList = mainNumbering.ChildElements.OfType<AbstractNum>().Where(x => x.AbstractNumberId != null).ToDictionary(x => x.AbstractNumberId.Value);
                }

                foreach (var style in styles)
                {
                    // Work is done on the clone, so the main document's styles keep their original
                    // numbering ids.
                    var newStyle = (OpenXmlElement)style.CloneNode(true);

                    // copy styleparagraphproperty numbering

                    // Check for numbering styles
                    if (newStyle is Style newStyleType)
                    {
                        var paragrahNumberingId = newStyleType.StyleParagraphProperties?.NumberingProperties?.NumberingId;
                        if (paragrahNumberingId != null && !paragrahNumberingId.NumberingIdMeansInterruptingInheritance())
                        {
                            // The glossary numbering part is only needed once a style uses
                            // numbering.
                            EnsureNumberingPartInGlossaryExists(wordDocument);
                            var mainNumberId = paragrahNumberingId.Val.Value;
                            // Styles sharing one numbering (e.g. the headings of one multilevel
                            // list) share its single copy in the glossary.
                            if (numberingIdTranslation.TryGetValue(mainNumberId, out var glossaryNumberId))
                            {
                                paragrahNumberingId.Val = glossaryNumberId;
                            }
                            else
                            {
                                // The style's numbering id and its abstract numbering must exist
                                // in the main document; a missing key throws KeyNotFoundException.
                                var numInstance = mainDocumentNumInstanceList[mainNumberId];
                                var numAbstract = mainDocumentAbstractNumList[numInstance.AbstractNumId.Val.Value];
                                // The main document's picture bullets and their images are copied
                                // once, so the copied levels can be remapped to them.
                                if (pictureBulletTranslation == null)
                                {
                                    var mainNumberingPart = wordDocument.MainDocumentPart.NumberingDefinitionsPart;
                                    var glossaryNumberingPart = glossaryPart.NumberingDefinitionsPart;
                                    // All main-document picture bullets are cloned. The loop below
                                    // copies images only for those clones, found because their new
                                    // ids are values of the translation table; bullets already in
                                    // the glossary have lower ids and are left alone.
                                    pictureBulletTranslation = CopyBulletPictures(glossaryNumberingPart.Numbering, mainNumberingPart.Numbering);
                                    foreach (var imageData in glossaryNumberingPart.Numbering.Elements<NumberingPictureBullet>().Where(b => pictureBulletTranslation.ContainsValue(b.NumberingPictureBulletId.Value)).SelectMany(b => b.Descendants<ImageData>()))
                                    {
                                        var imagePart = mainNumberingPart.GetPartById(imageData.RelationshipId);
                                        var newImagePart = glossaryNumberingPart.AddImagePart(imagePart.ContentType);

                                        using (var stream = imagePart.GetStream())
                                        {
                                            newImagePart.FeedData(stream);
                                        }

                                        // The clone's relationship id is switched from the main
                                        // numbering part's id to the glossary part's id for the
                                        // copied image.
                                        imageData.RelationshipId = glossaryNumberingPart.GetIdOfPart(newImagePart);
                                    }
                                }
                                AddNumberingToGlossary(glossaryPart.NumberingDefinitionsPart.Numbering, newStyleType.StyleParagraphProperties.NumberingProperties, numInstance, numAbstract, pictureBulletTranslation);
                                // Val already holds the new glossary id here, set by
                                // AddNumberingToGlossary.
                                numberingIdTranslation.Add(mainNumberId, paragrahNumberingId.Val.Value);
                            }
                        }
                    }

                    newStyles.AppendChild(newStyle);
                }
                // Saves the collected styles into the new part; every child was appended whether
                // or not it had numbering.
                newStyles.Save(newStyleDefinitionsPart);
            }
        }

        /// <summary>
        /// Handle hyperlinks in a snippet.
        /// </summary>
        /// <param name="wordDocument">Document which holds and receives all glossary entries.</param>
        /// <param name="snippetDoc">Current snippet which should be added as GlossaryEntry.</param>
        private static void HandleHyperlinksInSnippet(WordprocessingDocument wordDocument, WordprocessingDocument snippetDoc)
        {
            // Each hyperlink relationship of the snippet's main part is recreated on the glossary
            // part with the same target and external flag, and body references are moved to the
            // new id; only hyperlinks in the body are rewritten.
            var snippetHyperlinks = snippetDoc.MainDocumentPart.HyperlinkRelationships.ToList();
            // Body hyperlinks and picture links are grouped by their relationship id so they can be
            // repointed to the relationship added on the glossary part.
            var hyperlinkList = snippetDoc.MainDocumentPart.Document.Body.Descendants<Hyperlink>().Where(x => x.Id != null).ToLookup(x => x.Id.Value);
            var pictureLinkList = snippetDoc.MainDocumentPart.Document.Body.Descendants<Drawing.HyperlinkOnClick>().Where(x => x.Id != null).ToLookup(x => x.Id.Value);
            foreach (var relation in snippetHyperlinks)
            {
                var relationship = wordDocument.MainDocumentPart.GlossaryDocumentPart
                    .AddHyperlinkRelationship(relation.Uri, relation.IsExternal);
                // Looking up an id that no element uses returns an empty sequence, so unused
                // relationships are still copied but change nothing.
                foreach (var hyperlink in hyperlinkList[relation.Id])
                {
                    hyperlink.Id = relationship.Id;
                }
                foreach (var pictureLink in pictureLinkList[relation.Id])
                {
                    pictureLink.Id = relationship.Id;
                }
            }
        }

        /// <summary>
        /// Handle embedded images in a snippet.
        /// </summary>
        /// <param name="wordDocument">Document which holds and receives all glossary entries.</param>
        /// <param name="snippetDoc">Current snippet which should be added as GlossaryEntry.</param>
        private static void HandleImageInSnippet(WordprocessingDocument wordDocument, WordprocessingDocument snippetDoc)
        {
            // Every image part of the snippet's main part is copied into the glossary part, and
            // each blip or VML imagedata in the body that used the old id is switched to the id
            // the glossary part assigned.
            var snippetImages = snippetDoc.MainDocumentPart.ImageParts.ToList();
            // DrawingML blips and VML imagedata are grouped, because several pictures or shapes
            // may share one image.
            var imageList = snippetDoc.MainDocumentPart.Document.Body.Descendants<Drawing.Blip>().Where(x => x.Embed != null).ToLookup(x => x.Embed.Value);
            var vmlImages = snippetDoc.MainDocumentPart.Document.Body.Descendants<ImageData>().Where(x => x.RelationshipId != null).ToLookup(x => x.RelationshipId.Value);
            foreach (var part in snippetImages)
            {
                var id = snippetDoc.MainDocumentPart.GetIdOfPart(part);
                var imagePart = wordDocument.MainDocumentPart.GlossaryDocumentPart.AddImagePart(part.ContentType);
                imagePart.FeedData(part.GetStream());
                var newId = wordDocument.MainDocumentPart.GlossaryDocumentPart.GetIdOfPart(imagePart);
                foreach (var blip in imageList[id])
                {
                    blip.Embed = newId;
                }
                if (vmlImages[id] != null)
                {
                    foreach (var imageData in vmlImages[id])
                    {
                        imageData.RelationshipId.Value = newId;
                    }
                }
            }
        }

        /// <summary>
        /// Handle active x in a snippet.
        /// </summary>
        /// <param name="wordDocument">Document which holds and receives all glossary entries.</param>
        /// <param name="snippetDoc">Current snippet which should be added as GlossaryEntry.</param>
        private static void HandleActiveXControlsInSnippet(WordprocessingDocument wordDocument, WordprocessingDocument snippetDoc)
        {
            // Controls in the body are indexed by relationship id. Each persistence part of the
            // snippet's main part is copied to the glossary part, the matching control is pointed
            // at the new id, and the first binary data part, if any, is copied under the new part.
            var ctrlList = snippetDoc.MainDocumentPart.Document.Body.Descendants<Control>().Where(x => x.Id != null).ToDictionary(x => x.Id.Value);
            foreach (var part in snippetDoc.MainDocumentPart.EmbeddedControlPersistenceParts.ToList())
            {
                var id = snippetDoc.MainDocumentPart.GetIdOfPart(part);
                var persistencePart = wordDocument.MainDocumentPart.GlossaryDocumentPart.AddEmbeddedControlPersistencePart(part.ContentType);
                persistencePart.FeedData(part.GetStream());
                var newId = wordDocument.MainDocumentPart.GlossaryDocumentPart.GetIdOfPart(persistencePart);

                // A control in the body must carry the old id; otherwise the dictionary indexer
                // throws KeyNotFoundException.
                ctrlList[id].Id.Value = newId;

                // if there is any binary data part, copy it into the new part
                var binPart = part.EmbeddedControlPersistenceBinaryDataParts.FirstOrDefault();
                if (binPart != null)
                {
                    var newPart = persistencePart.AddEmbeddedControlPersistenceBinaryDataPart(binPart.ContentType, "rId1");
                    newPart.FeedData(binPart.GetStream());
                }
            }
        }
    }
}
