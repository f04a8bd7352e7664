/*
 * Rebuilds content controls from the document's extended-binding part by running each binding's
 * XSLT over the flat WordprocessingML and splicing the result into every matching w:sdt.
 * BindScriptingControls reads the flat XML and deserializes the binding part. It replaces each
 * matching control's w:sdtContent with TransformBody's output and inserts the edited XML back into
 * Word. Any exception there falls back to inserting the unmodified XML after an error message.
 * TransformBody always transforms the original string, so every binding sees the document before
 * any replacement, and ValidateAllScriptingControls only traces bindings without a control.
 */
#region

using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.Core.Extensions;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using System.Diagnostics;

#endregion

namespace JalneTro.AddIn.Shared.Helper
{
    public static class ExtendedBindingHelper
    {
        public static void BindScriptingControls(Document document, Action opFinishedAction, string controlTag = null,
            string orginalDoc = null, bool setStyle = false, bool updateComObj = false)
        {
            // A supplied orginalDoc string takes precedence over reading the live document; the
            // same string is also the XSLT input and the fallback content.
            var wordMl = orginalDoc ?? document.WordDocument.WordOpenXMLSafe();

            // Parsing sits outside the try, so malformed input propagates to the caller instead of
            // reaching the fallback insert.
            var xml = XDocument.Parse(wordMl);

            try
            {
                var nsManager = XmlHelper.CreateNamespaceManager();

                var extendedBindingPartElement = xml.XPathSelectElement("//extPart:JalneTroExtendedBindingPart", nsManager);

                // Without the part nothing is replaced, but the XML is still inserted as read.
                var extendedBindingPart = extendedBindingPartElement != null ? document.ConvertJalneTroCustomXmlPart<JalneTroExtendedBindingPart>(extendedBindingPartElement.ToString()) : null;

                if (extendedBindingPart != null)
                {
                    // Collected once up front; only controls whose tag value is non-empty are
                    // candidates for replacement.
                    var extendedBindings = xml.XPathSelectElements("//w:sdt[w:sdtPr/w:tag/@w:val != '']", nsManager).ToList();

                    foreach (var localBinding in extendedBindingPart.ExtendedBindings)
                    {
                        // choose all bindings if controlTag is null, or just the specific binding, if controlTag is set
                        if (!string.IsNullOrWhiteSpace(controlTag) && localBinding.Tag != controlTag) continue;

                        // get elements with same tag and replace the element in the xml
                        var elementsWithTag = extendedBindings.Where(t =>
                            t.XPathSelectElement($"w:sdtPr[w:tag/@w:val = '{localBinding.Tag}']", nsManager) != null);

                        // Built lazily so the transform runs once per binding, and only if at
                        // least one control carries its tag.
                        XElement transform = null;

                        // replace all elements with same tags
                        foreach (var element in elementsWithTag.ToList())
                        {
                            // A control without w:sdtContent yields null here, so the ReplaceWith
                            // below throws and the whole operation drops to the fallback insert.
                            var elementContent = element.XPathSelectElement("w:sdtContent", nsManager);
                            if (transform == null)
                            {
                                // create new transformation/content
                                transform = TransformBody(wordMl, localBinding.Body, extendedBindingPart);
                            }

                            // LINQ to XML clones an element that already has a parent, so the
                            // first control receives the transform itself and later controls with
                            // the same tag receive copies.
                            elementContent.ReplaceWith(transform);
                        }
                    }

                    xml.UpdateIds();
                }

                // Receives both the edited XDocument and the original string.
                document.WordDocument.InsertFlatXml(xml, opFinishedAction, setStyle, updateComObj, wordMl);
            }
            catch (Exception e)
            {
                // Errors from deserializing, transforming, parsing the transform output or
                // inserting all end here. The user sees a message and the document still receives
                // the untouched XML.
                Trace.TraceError("Document::BindScriptingControlsAndResizePictures Exception: {0}", e);
                System.Windows.Forms.MessageBox.Show(Resource.ExtendedBindingScriptError, Resource.ExtendedBindingPasteError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                // insert non bounded wordml at least
                document.WordDocument.InsertFlatXml(wordMl, opFinishedAction, setStyle, updateComObj, wordMl);
            }
        }

        /// <summary>
        /// Reports the extended bindings of the document that no content control carries the tag of.
        /// </summary>
        public static void ValidateAllScriptingControls(Document document)
        {
            // A document without the part has nothing to check, so the method returns silently.
            var extendedBindingPart = document.GetJalneTroCustomXmlPart<JalneTroExtendedBindingPart>();
            if (extendedBindingPart == null)
            {
                return;
            }

            // Each binding costs one FindControlByTag lookup; the document itself is not changed.
            foreach (var binding in extendedBindingPart.ExtendedBindings.Where(binding => document.FindControlByTag(binding.Tag) == null))
            {
                Trace.TraceWarning("Extended binding '{0}' has no content control in the document", binding.Tag);
            }
        }

        /// <summary>
        /// Transform the xml from the given document part into the html-zone body
        /// </summary>
        private static XElement TransformBody(string wordMl, XElement body,
            JalneTroExtendedBindingPart dataPart)
        {
            // With no data part the binding body is returned unchanged.
            var finalBody = body;

            if (dataPart != null)
            {
                // Fragment conformance lets the reader accept input that is not a single
                // well-formed document, such as several top-level nodes.
                var xmlReaderSetting = new XmlReaderSettings
                    {ConformanceLevel = ConformanceLevel.Fragment};
                var outputXml = new System.Text.StringBuilder();

                using (var writer = XmlWriter.Create(outputXml))
                {
                    try
                    {
                        if (dataPart.StyleSheet != null)
                        {
                            // Escaped line-feed references in the stylesheet text are unescaped,
                            // and the body is substituted for its {0} placeholder. Any other
                            // unescaped brace makes string.Format throw, which the catch below
                            // only traces.
                            var styleSheet = new System.Text.StringBuilder(
                                string.Format(
                                    dataPart.StyleSheet.ToString().Replace("&amp;#x0A;", "&#x0A;"),
                                    body));

                            // quotepane messes up string format rules, see http://stackoverflow.com/a/21890887/278259
                            var xmlReader = XmlReader.Create(new System.IO.StringReader(styleSheet
                                .Replace("{", "{{").Replace("}", "}}")
                                .ToString()));
                            // The source read below is the original word string, not the partly
                            // edited XDocument of the caller.
                            var transform = new XslCompiledTransform();
                            XslCompiledTransformExtension.SafeLoadWithEmbeddedImportFiles(transform, xmlReader);
                            XmlReader xreader = XmlReader.Create(new System.IO.StringReader(wordMl), xmlReaderSetting);
                            transform.Transform(xreader, writer);
                        }
                        else
                        {
                            // With no stylesheet nothing is written, so the final parse below
                            // fails after this message.
                            Trace.TraceWarning("Document::TransformBody DocumentFunction 'ExtendedBinding' is missing");
                            System.Windows.Forms.MessageBox.Show(Resource.DocumentFunctionMissing, Resource.ExtendedBindingDocumentFunctionMissing, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures are only traced here, so the caller sees them as an unparsable
                        // result rather than as this exception.
                        Trace.TraceError("Document::TransformBody Exception: {0}", exception.ToMessageStack());
                    }
                }

                // Collapses the braces doubled in the stylesheet before loading. If no element was
                // written, XElement.Parse throws and BindScriptingControls falls back to the
                // unbound XML.
                finalBody = XElement.Parse(outputXml.Replace("{{", "{").Replace("}}", "}").ToString());
            }

            return finalBody;
        }
    }
}
