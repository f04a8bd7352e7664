/*
 * Before rendering a "Word Template", rewrites the list items of combo box content controls and
 * the date format and language of date picker content controls from the JalneTro custom XML part.
 * UpdateContentControls(ContentContainer, int) collects the combo box and date-time nodes of every
 * section, keyed by id, and then hands them to a per-body callback. That callback matches each
 * data-bound control to a node through the id that IsJalneTroContentControl extracts from the
 * binding XPath. Controls without a recognised binding or a matching node are left as they are.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using ExecutionResult = JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    ///     Helper class for content controls.
    /// </summary>
    public static class ContentControlsHelper
    {
        /// <summary>
        ///     Updates all Combo Box and Date Picker content controls based on their content prior to the rendering.
        /// </summary>
        /// <param name="content">
        ///     content to update
        /// </param>
        /// <param name="documentLcid">
        ///     lcid of the rendered document
        /// </param>
        /// <returns>
        ///     ExecutionResult
        /// </returns>
        /// <remarks>
        ///     Public static for testing purposes only!
        /// </remarks>
        public static ExecutionResult UpdateContentControls(ContentContainer content, int documentLcid)
        {
            // Any other content type is returned untouched with an OK result.
            if (content.ContentType != "Word Template")
                return ExecutionResult.OK();
            
            ExecutionResult executionResult = ExecutionResult.OK();
            
            WordProcessingDocContainer currentContent = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);

            JalneTroDocumentPart cxmlPart = currentContent.Document.GetCxml<JalneTroDocumentPart>();
            // Sections is read only after CreateSections has been called on the part.
            cxmlPart.CreateSections();
            IEnumerable<CustomDataNode> nodes = cxmlPart.Sections.SelectMany(x => x.GetNodes());
            // ToDictionary throws if two combo box nodes share an id; the same holds for date-time
            // nodes on the next line.
            Dictionary<string, ComboBoxNode> comboBoxNodesById = nodes.OfType<ComboBoxNode>().ToDictionary(x => x.Id, x => x);
            Dictionary<string, DateTimeNode> dateTimeNodesById = nodes.OfType<DateTimeNode>().ToDictionary(x => x.Id, x => x);
            
            // With no nodes of either kind there is nothing to match, so the document body is not
            // visited at all.
            if (comboBoxNodesById.Any() || dateTimeNodesById.Any())
            {
                MainDocumentPart documentPart = currentContent.Document.MainDocumentPart;
                // The lambda runs once for each body root wrapper the extension passes in, and the
                // result of that call is combined into executionResult.
                executionResult += documentPart.UpdateAllContentsIncludingXmlAltChunks(wrapper =>
                                                                                       {
                                                                                           UpdateContentControls(wrapper, comboBoxNodesById, dateTimeNodesById, documentLcid);
                                                                                       });
            }

            return executionResult;
        }

        private static void UpdateContentControls(WordDocumentExtensions.BodyRootWrapper wrapper,
                                                  Dictionary<string, ComboBoxNode> comboBoxNodesById,
                                                  Dictionary<string, DateTimeNode> dateTimeNodesById,
                                                  int documentLcid)
        {
            OpenXmlElement bodyRoot = wrapper.BodyRoot;
            IEnumerable<SdtContentComboBox> sdtContentComboBoxs = bodyRoot.Descendants<SdtContentComboBox>();
            IEnumerable<SdtContentDate> sdtContentDates = bodyRoot.Descendants<SdtContentDate>();

            foreach (SdtContentComboBox sdtContentComboBox in sdtContentComboBoxs)
            {
                // The combo box element sits inside the control's properties, so its parent is
                // cast to SdtProperties to read the data binding.
                if (!IsJalneTroContentControl((SdtProperties)sdtContentComboBox.Parent, out string id))
                    continue;

                if (!comboBoxNodesById.TryGetValue(id, out ComboBoxNode comboBoxNode))
                {
                    Trace.TraceInformation($"Cannot find ComboBoxNode with ID {id} in document part. ComboBox Content Control is not updated.");
                    continue;
                }

                // Existing items are cleared first so the list mirrors the node exactly rather
                // than accumulating duplicates.
                sdtContentComboBox.RemoveAllChildren<ListItem>();

                foreach (KeyValuePair<string, string> keyValuePair in comboBoxNode.ListItems)
                {
                    StringValue value;
                    StringValue displayText;

                    // An empty key means the entry has only a value, for example "" → "Yes" gives
                    // Value "Yes" with no display text, while "Y" → "Yes" gives Value "Y" and
                    // DisplayText "Yes".
                    if (keyValuePair.Key == string.Empty)
                    {
                        value = keyValuePair.Value;
                        displayText = null;
                    }
                    else
                    {
                        value = keyValuePair.Key;
                        displayText = keyValuePair.Value;
                    }

                    sdtContentComboBox.Append(new ListItem
                    {
                        DisplayText = displayText, 
                        Value = value
                    });
                }
            }

            foreach (SdtContentDate sdtContentDate in sdtContentDates)
            {
                if (!IsJalneTroContentControl((SdtProperties)sdtContentDate.Parent, out string id))
                    continue;

                if (!dateTimeNodesById.TryGetValue(id, out DateTimeNode dateTimeNode))
                {
                    Trace.TraceInformation($"Cannot find DateTimeNode with ID {id} in document part. Date Picker Content Control is not updated.");
                    continue;
                }

                // Format and language are each removed before being appended, so a control keeps
                // exactly one of each.
                sdtContentDate.RemoveAllChildren<DateFormat>();
                sdtContentDate.Append(new DateFormat
                {
                    Val = dateTimeNode.DateFormat
                });

                sdtContentDate.RemoveAllChildren<LanguageId>();
                // The LCID becomes a culture name, for example 1031 gives "de-DE"; an LCID the
                // runtime does not know throws CultureNotFoundException.
                sdtContentDate.Append(new LanguageId
                {
                    Val = new CultureInfo(documentLcid).Name
                });
            }
        }

        /// <summary>
        /// Returns true only when the control has a data binding whose XPath yields a JalneTro node
        /// id; that id is passed out.
        /// </summary>
        private static bool IsJalneTroContentControl(SdtProperties sdtProperties, out string id)
        {
            id = null;
            // SingleOrDefault yields null when there is no DataBinding and throws when there is
            // more than one; a missing XPath also ends as null.
            string xPath = sdtProperties.OfType<DataBinding>().SingleOrDefault()?.XPath?.Value;

            if (xPath == null)
                return false;

            id = CustomDataNode.GetIdFromXPath(xPath);
            if (id == null)
                Trace.TraceInformation($"Content control with XPath '{xPath}' and is ignored because the XPath is not recognized as a JalneTro XPath.");

            return id != null;
        }
    }
}
