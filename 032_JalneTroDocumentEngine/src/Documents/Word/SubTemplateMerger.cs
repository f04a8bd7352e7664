/*
 * Rebuilds a Word document's body from the parent template and its sub templates, in a computed
 * order. Merge reads the document's three global custom XML parts through GetPart, places the
 * parent among the sub contents, clears the body, and then, for each section, merges that
 * section's parts into the global ones and writes its content through TemplateHelper. SavePart
 * writes the merged parts back. Ids are then renumbered and the package is flushed before the
 * container is handed back to the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.DocumentEngine;
using JalneTro.DocumentEngine.Helpers;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Helper;
using Document = DocumentFormat.OpenXml.Wordprocessing.Document;

namespace JalneTro.DocumentEngine.Documents.Word
{
    /// <summary>
    /// Merge sub templates to parent created docx
    /// </summary>
    public static class SubTemplateMerger
    {
        /// <summary>
        /// The order of subContents is kept, and the parent's own content is inserted into it once,
        /// as the lines below decide.
        /// </summary>
        public static void Merge(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer target, List<(string templateId, int parentNodeId, TemplatePipeline.ContentContainer content)> subContents)
        {
            var wpDocContainer = target.GetCurrentTemplateData<TemplatePipeline.Content.OpenXml.WordProcessingDocContainer>(true);
            var wordDoc = wpDocContainer.Document;
            var doc = wordDoc.MainDocumentPart.Document;

            //get the global JalneTro parts
            GetPart<JalneTroSnippetsPart>(wordDoc, "http://schema.jalnetro.com/JalneTroSnippetsPart/1",
                out var snippetsXmlPart, out var globalSnippetsPart);

            GetPart<JalneTroImageDefinitionPart>(wordDoc, "http://schema.jalnetro.com/JalneTroImageDefinitionPart/1",
                out var imgDefinitionXmlPart, out var globalImgDefinitionsParts);

            GetPart<JalneTroExtendedBindingPart>(wordDoc, "http://schema.jalnetro.com/JalneTroExtendedBindingPart/1",
                out var extendedBindingXmlPart, out var globalExendedBindingPart);
            //end get global Jalnetro parts

            WordTemplateSection sectionBeforeParent = null;

            var sections = new List<WordTemplateSection>();
            var subSections = new List<(Guid sectionId, TemplatePipeline.ContentContainer content)>();

            var indexFound = false;

            // Example: entries A(-1), B(3), C(5) give A, parent, B, C; entries that are all -1
            // give A, B, C, parent; a first entry with 0 puts the parent first.
            foreach (var (templateId, parentNodeId, content) in subContents)
            {
                // The parent goes just before the first entry with a parentNodeId of zero or more,
                // and indexFound keeps later such entries from adding it again.
                if (parentNodeId >= 0 && !indexFound)
                {
                    subSections.Add((Guid.Parse(context.SourceTemplate.Id), target));
                    indexFound = true;
                }
                subSections.Add((Guid.Parse(templateId), content));
            }
            // No entry had a non-negative parentNodeId, so the parent's content goes after all sub
            // contents.
            if (!indexFound)
            {
                subSections.Add((Guid.Parse(context.SourceTemplate.Id), target));
            }
            var sectionIds = WordTemplateSection.ParseAndEnsureUniqunessOfIdsFrom(subSections);
            sections.AddRange(sectionIds);
            // The section right before the parent's own section is the one placed before the main
            // document.
            var parentPosition = sections.FindIndex(s => s.TemplateId == Guid.Parse(context.SourceTemplate.Id));
            // If the parent is at index 0 or is not found (-1), this is null, so no section gets
            // the before-parent flag. For the order A, parent, B, C it picks A.
            sectionBeforeParent = parentPosition > 0 ? sections[parentPosition - 1] : null;
            //remove all the childs (to add then in right order again later)
            doc.Body.RemoveAllChildren();

            // remove all old existing parts, to make new ones
            if (globalSnippetsPart?.Snippets?.Any() == true)
                globalSnippetsPart.Snippets.Clear();
            if (globalImgDefinitionsParts?.ImageDefinitions?.Any() == true)
                globalImgDefinitionsParts.ImageDefinitions.Clear();

            foreach (var section in sections)
            {
                if (section.JalneTroSnippetsPart?.Snippets?.Any() == true)
                    TemplateHelper.MergeSnippetsPart(globalSnippetsPart, section.JalneTroSnippetsPart);
                if (section.JalneTroImageDefinitionPart?.ImageDefinitions?.Any() == true)
                    TemplateHelper.MergeImageDefintionPart(globalImgDefinitionsParts, section.JalneTroImageDefinitionPart);
                if (section.JalneTroExtendedBindingPart?.ExtendedBindings?.Any() == true)
                    TemplateHelper.MergeExtendedBindingPart(globalExendedBindingPart, section.JalneTroExtendedBindingPart);
                // The third argument marks the section just before the parent, and the fourth
                // marks the final section.
                TemplateHelper.WriteTemplateContent(wordDoc, section, (section == sectionBeforeParent), sections.Last() == section);
            }

            // A part that did not exist before is created only when it has merged entries. A part
            // that already exists is rewritten even when it is now empty.
            SavePart(wordDoc, snippetsXmlPart, globalSnippetsPart, globalSnippetsPart.Snippets.Count > 0);
            SavePart(wordDoc, imgDefinitionXmlPart, globalImgDefinitionsParts, globalImgDefinitionsParts.ImageDefinitions.Count > 0);
            SavePart(wordDoc, extendedBindingXmlPart, globalExendedBindingPart, globalExendedBindingPart.ExtendedBindings.Count > 0);


            //update the ids, to make sure there are no duplicates
            WordProcessing.UpdateIds(wordDoc, 1);

            // Save changes to the main document part.
            wordDoc.MainDocumentPart.Document.Save();
            // Flush writes the pending package changes before the container is stored back on the
            // target.
            wordDoc.Package.Flush();
            target.SetCurrentTemplateData(wpDocContainer);
        }

        private static void SavePart<T>(WordprocessingDocument wordDoc, CustomXmlPart snippetsXmlPart, T snippetsPart, bool hasData)
        {
            if (snippetsXmlPart == null && hasData)
                snippetsXmlPart = wordDoc.MainDocumentPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
            if (snippetsXmlPart != null)
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    XmlHelper.Serialize(ms, snippetsPart);
                    // The stream is rewound after serialization so that FeedData reads the XML
                    // from its start; FeedData replaces the part's content with what it reads.
                    ms.Position = 0;
                    snippetsXmlPart.FeedData(ms);
                }
            }
        }

        private static void GetPart<T>(WordprocessingDocument wordDoc, string partNamespace, out DocumentFormat.OpenXml.Packaging.CustomXmlPart xmlPart, out T part) where T : class, new()
        {
            var xmlFormatter = new XmlSerializer(typeof(T));
            // Each custom XML part is loaded and matched by the namespace of its root element, and
            // the first match is used.
            xmlPart = wordDoc.MainDocumentPart.CustomXmlParts.FirstOrDefault((t) =>
            {
                var root = System.Xml.Linq.XDocument.Load(t.GetStream()).Root;
                return root != null && root.Name.NamespaceName == partNamespace;
            });
            // A missing part, or a deserialized result that is not a T, yields a new empty T, so
            // the caller always gets a non-null part.
            part = xmlPart != null ? xmlFormatter.Deserialize(xmlPart.GetStream()) as T : new T();
            part = part ?? new T();
        }
    }
}
