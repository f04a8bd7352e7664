/*
 * Fills the data-bound content controls of a Word package with values from an embedded custom XML
 * part. BindToBindingMarkup(Stream) opens the package for editing and looks for a custom XML part
 * whose root is in the JalneTroDocumentPart namespace. It deserializes that part and runs
 * BindAllSdtElements over the body of each content wrapper, including XML alt chunks. For each
 * bound control, the DataBinding XPath is evaluated against the part's Content, the value is
 * mapped through a combo box list if there is one, and the control's runs are rewritten line by
 * line with date and checkbox formatting. Embedded Word alt chunks are then bound recursively, and
 * failures there become warnings.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.DocumentEngine.Documents.Word
{
    /// <summary>
    ///     Binds a Word Document to content XML
    /// </summary>
    public class WordBinder : IWantToBindExistingCustomXml
    {
        /// <summary>
        ///     Binds the given content to a Word Document file
        /// </summary>
        public ExecutionResult<byte[]> BindToBindingMarkup(byte[] data)
        {
            // The bytes are copied into an expandable stream so the package can grow while it is
            // edited. A MemoryStream built directly on the array could not be resized.
            using (var stream = new MemoryStream())
            {
                stream.Write(data, 0, data.Length);
                // Rewinds after the write so the package is read from its start.
                stream.Position = 0;

                var result = BindToBindingMarkup(stream);

                stream.Position = 0;

                // ToArray copies the whole stream content regardless of Position, so the edited
                // package is returned as the value attached to result.
                return result.WithValue(stream.ToArray());
            }
        }

        /// <summary>
        /// Edits the package held in the given stream in place. It is also reached recursively for
        /// each Word alt chunk, so a chunk that carries its own document part is bound against that
        /// part.
        /// </summary>
        public ExecutionResult BindToBindingMarkup(Stream stream)
        {
            var result = ExecutionResult.OK();

            using (var wordDocument = WordprocessingDocument.Open(stream, true))
            {
                // Custom XML parts are parsed in package order until one has a root element in the
                // JalneTroDocumentPart namespace. If several match, only the first is used.
                var documentPartCustomXmlPart = wordDocument
                    .MainDocumentPart
                    .CustomXmlParts.FirstOrDefault(
                        t =>
                        {
                            var root = XDocument.Load(t.GetStream()).Root;
                            return root != null && root.Name.NamespaceName == "http://schema.jalnetro.com/JalneTroDocumentPart/1";
                        });

                // Without such a part no content is bound, but alt chunks are still processed
                // below.
                var documentPart = documentPartCustomXmlPart == null
                    ? null
                    : XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(documentPartCustomXmlPart.GetStream());

                if (documentPart != null)
                {
                    // The callback runs for each content wrapper the extension yields, and its
                    // outcome is added into result.
                    result += wordDocument.MainDocumentPart.UpdateAllContentsIncludingXmlAltChunks(
                        wrapper =>
                            BindAllSdtElements(wrapper.BodyRoot, documentPart));
                }

                // Only alt chunks whose content type is a main Word document are kept. A null
                // collection becomes an empty sequence, so the loop below does nothing.
                var altChunkAlternativeFormatImportParts = wordDocument.MainDocumentPart.AlternativeFormatImportParts?.Where(part => part.ContentType.Equals("application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml")) ?? Enumerable.Empty<AlternativeFormatImportPart>();

                UpdateWordAltChunks(altChunkAlternativeFormatImportParts, result);

                // Saving the main document and flushing the package writes the edits back into the
                // stream before it is returned to the caller.
                wordDocument.MainDocumentPart.Document.Save();
                wordDocument.Package.Flush();
                wordDocument.Close();

                return result;
            }
        }

        /// <summary>
        /// Binds every Word alt chunk by calling BindToBindingMarkup on the chunk's own part
        /// stream. Any failure for one chunk is recorded as a warning on executionResult.
        /// </summary>
        private void UpdateWordAltChunks(IEnumerable<AlternativeFormatImportPart> altChunkAlternativeFormatImportParts, ExecutionResult executionResult)
        {
            foreach (AlternativeFormatImportPart altChunkAlternativeFormatImportPart in altChunkAlternativeFormatImportParts)
            {
                try
                {
                    using (var altStream = altChunkAlternativeFormatImportPart.GetStream())
                    {
                        // Opening the part read-only first means a stream that is not a valid Word
                        // package throws here, before any edit. That exception ends up as a
                        // warning rather than a failed bind.
                        using (var wordAltChunkDocument = WordprocessingDocument.Open(altStream, false))
                        {
                        }

                        // The check above read from the stream, so it is rewound before the
                        // package is opened again for editing.
                        altStream.Position = 0;
                        executionResult += BindToBindingMarkup(altStream);
                    }
                }
                catch (Exception ex)
                {
                    // The warning names the part URI, and the loop continues with the remaining
                    // chunks.
                    var warning = $"Error trying to manipulate potential Word AltChunk '{altChunkAlternativeFormatImportPart.Uri}' as WordprocessingDocument.\nMessage: {ex.Message}";
                    executionResult.AddWarning(warning, warning);
                }
            }
        }

        /// <summary>
        ///     Replaces contentXML if possible
        /// </summary>
        private static void BindAllSdtElements(OpenXmlElement content, JalneTroDocumentPart documentPart)
        {
            // Candidates are collected into a list first because the loop below removes and
            // appends runs. That must not happen while the Descendants sequence is still being
            // enumerated.
            List<SdtElement> sdtElements = new List<SdtElement>();
            sdtElements.AddRange(content.Descendants<SdtElement>().Where(FindDataboundSdtElements));

            foreach (var sdtElement in sdtElements)
            {
                // The binding is searched among all descendants, so the control must hold exactly
                // one DataBinding. SingleOrDefault throws if nested controls contribute more than
                // one.
                var dataBinding = sdtElement.Descendants<DataBinding>().SingleOrDefault();
                // An XPath such as /Customer/Name is prefixed with '.' below, becoming
                // ./Customer/Name. It is therefore evaluated relative to the document part's
                // Content node rather than from the document root.
                string xPath = dataBinding.XPath;

                // Extract with XPath
                // ReSharper disable once PossibleNullReferenceException
                var xPathEvaluatedString = XPathGetStringFromElementOrAttribute(
                    documentPart.Content,
                    $".{xPath}");

                // If the control is a combo box with a list item whose Value equals the evaluated
                // string, that item's DisplayText is shown. For example, value 1 with an item of
                // Value 1 and DisplayText Yes yields Yes. Otherwise the raw value is used, which
                // stays null when the XPath matched nothing.
                var matchingListItemDisplayText = GetMatchingListItemDisplayTextOfComboBox(sdtElement, xPathEvaluatedString) ?? xPathEvaluatedString;

                OpenXmlElement insertionElement = null;
                // Text is written into the parent of the first run, the container that holds the
                // control's runs.
                insertionElement = sdtElement.Descendants<Run>().FirstOrDefault()?.Parent;

                // Controls without a run or without a value are left untouched, so their existing
                // text remains.
                if (insertionElement != null && matchingListItemDisplayText != null)
                {
                    // For date controls, the culture and format are read from the attribute form
                    // first and then from the child element form. If either one is still missing,
                    // the whole bind is aborted with an ArgumentException.
                    var contentDate = dataBinding.Parent.Descendants<SdtContentDate>().FirstOrDefault();
                    string languageId = String.Empty;
                    string dateFormat = String.Empty;
                    if (contentDate != null)
                    {
                        languageId = contentDate.LanguageId?.Val;
                        if (String.IsNullOrEmpty(languageId))
                        {
                            LanguageId langAttrInChild =
                                contentDate.GetFirstChild<LanguageId>();
                            if (langAttrInChild != null)
                            {
                                languageId = langAttrInChild.Val;
                            }
                        }

                        dateFormat = contentDate.DateFormat?.Val;
                        if (String.IsNullOrEmpty(dateFormat))
                        {
                            DateFormat dateFormatInChild =
                                contentDate.GetFirstChild<DateFormat>();
                            if (dateFormatInChild != null)
                            {
                                dateFormat = dateFormatInChild.Val;
                            }
                        }

                        if (String.IsNullOrWhiteSpace(dateFormat) ||
                            String.IsNullOrWhiteSpace(languageId))
                        {
                            throw new ArgumentException($"DateFormat or Language on <sdtContentDate /> not found: {contentDate.OuterXml}");
                        }
                    }

                    // Checkbox state lives in the Office 2010 extension element, which the loop
                    // below updates together with the displayed symbol.
                    var checkboxContent = dataBinding.Parent.Descendants<DocumentFormat.OpenXml.Office2010.Word.SdtContentCheckBox>().FirstOrDefault();
                    // Each line of the value becomes its own run. For example, "Street 1\nTown"
                    // gives two runs, the first followed by a Break, so the line break appears
                    // inside the same container.
                    var lines = matchingListItemDisplayText.Split('\n').ToList();
                    // The formatting of the first existing run is captured before the runs are
                    // removed, then cloned onto every new run so the bound text keeps the
                    // control's look.
                    var lastRunProperties = insertionElement.Descendants<RunProperties>().FirstOrDefault();


                    // Clear all child Elements of our Run
                    insertionElement.RemoveAllChildren<Run>();

                    // insert some mechanisms to handle new lines and indentation
                    for (int i = 0; i < lines.Count; i++)
                    {
                        var lastLine = i == lines.Count - 1;
                        var newRun = new Run();
                        RunProperties cloned = (RunProperties)lastRunProperties?.Clone();
                        newRun.PrependChild(cloned);

                        var resultLine = lines[i];
                        // Only lines that DateTime.TryParse accepts under the current culture are
                        // reformatted with dateFormat in the culture named by languageId. Other
                        // lines pass through unchanged.
                        if (contentDate != null && DateTime.TryParse(lines[i], out DateTime dateTimeValue))
                        {
                            resultLine = dateTimeValue.ToString(dateFormat, CultureInfo.GetCultureInfo(languageId));
                        }

                        // A line that parses as true or false becomes a checked or unchecked box
                        // symbol, and the checkbox's Checked value is set to match. With several
                        // boolean lines, the last one decides the state.
                        if (checkboxContent != null && bool.TryParse(resultLine, out bool booleanValue))
                        {
                            resultLine = (booleanValue ? "☒" : "☐");
                            checkboxContent.Checked.Val = (booleanValue ? DocumentFormat.OpenXml.Office2010.Word.OnOffValues.One : DocumentFormat.OpenXml.Office2010.Word.OnOffValues.Zero);
                        }

                        var lineText = new Text(resultLine);
                        // Preserve keeps leading and trailing spaces in the inserted text.
                        lineText.Space = SpaceProcessingModeValues.Preserve;
                        newRun.Append(lineText);

                        if (!lastLine)
                        {
                            newRun.Append(new Break());
                        }

                        insertionElement.Append(newRun);
                    }
                }
            }
        }

        /// <summary>
        /// The method accepts any XPath Expression that points to elements or attributes
        /// </summary>
        private static string XPathGetStringFromElementOrAttribute(XNode content, string xPathExpression)
        {
            // XPathEvaluate returns node results as an enumerable sequence. Numeric or boolean
            // results are not enumerable and lead to null.
            var evaluated = (content.XPathEvaluate(xPathExpression) as IEnumerable)?.Cast<object>()?.SingleOrDefault(true);

            // An element yields its concatenated text content, including the text of its child
            // elements.
            if (evaluated is XElement element)
                return element.Value;

            if (evaluated is XAttribute attribute)
                return attribute.Value;

            return null;
        }

        /// <summary>
        /// This works only if the Data Binding is done via Combobox. We need to find the chosen item to let it's label be displayed
        /// </summary>
        private static string GetMatchingListItemDisplayTextOfComboBox(SdtElement sdtElement, string xPathEvaluatedString)
        {
            // Every step is null-conditional, so a control without properties, without a combo box
            // or without a matching item returns null, and the caller falls back to the raw value.
            return sdtElement.SdtProperties?.ChildElements
                ?.OfType<SdtContentComboBox>()
                ?.SingleOrDefault(true)
                ?.OfType<ListItem>()
                ?.Where(x => x.Value == xPathEvaluatedString)
                ?.SingleOrDefault(true)
                ?.DisplayText;
        }

        /// <summary>
        ///     Finds SdtElements that are databound to an xml part
        /// </summary>
        private static bool FindDataboundSdtElements(SdtElement sdtElement)
        {
            // Only a DataBinding that is a direct child of the control's own properties counts.
            // Bindings deeper inside nested controls do not make the outer control qualify.
            var sdtProperties = sdtElement.Elements<SdtProperties>().FirstOrDefault();
            if (sdtProperties != null)
            {
                var dataBinding = sdtProperties.Elements<DataBinding>().FirstOrDefault();

                if (dataBinding != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
