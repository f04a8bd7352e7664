/*
 * Provides static XML helpers: typed serialization, Base64 image conversion, a prefilled namespace
 * manager, XSD validation, CDATA escaping, XmlWriter content helpers and restricted XSLT loading.
 * Every public deserialize overload only wraps its source (string, XElement or Stream) in a reader
 * factory and passes it to one of two private cores. The strict core returns an ExecutionResult
 * holding the object plus warnings for unknown content, or an error built from the exception. The
 * non-strict core returns the object or null. A new serializer is built on every call, so no state
 * is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.Helper
{
    public static class XmlHelper
    {
        /// <summary>
        /// Character checking is off, so characters not legal in XML do not stop the reader;
        /// malformed markup still ends as null in the core.
        /// </summary>
        public static T DeserializeNotStrict<T>(this string xml) where T : class
        {
            return DeserializeNotStrict<T>(
                () => XmlReader.Create(new StringReader(xml), new XmlReaderSettings { CheckCharacters = false })
            );
        }

        /// <summary>
        /// With CheckCharacters on, an illegal character raises an XmlException, which the strict
        /// core returns as an error result instead of throwing.
        /// </summary>
        public static ExecutionResult<T> Deserialize<T>(string xml) where T : class
        {
            return Deserialize<T>(
                () => XmlReader.Create(new StringReader(xml), new XmlReaderSettings { CheckCharacters = true })
            );
        }

        /// <summary>
        /// The element's own reader is used, so no reader settings apply to this overload.
        /// </summary>
        public static T DeserializeNotStrict<T>(XElement element) where T : class
        {
            return DeserializeNotStrict<T>(
                () => element.CreateReader()
            );
        }

        public static ExecutionResult<T> Deserialize<T>(XElement element) where T : class
        {
            return Deserialize<T>(
                () => element.CreateReader()
            );
        }

        /// <summary>
        /// Reading starts at the stream's current position; the core disposes the reader when it is
        /// done.
        /// </summary>
        public static T DeserializeNotStrict<T>(Stream stream) where T : class
        {
            return DeserializeNotStrict<T>(
                () => new XmlTextReader(stream)
            );
        }

        public static ExecutionResult<T> Deserialize<T>(Stream stream) where T : class
        {
            return Deserialize<T>(
                () => new XmlTextReader(stream)
            );
        }

        /// <summary>
        /// The reader is created inside the try, so a failing factory also becomes an error result
        /// rather than an exception.
        /// </summary>
        private static ExecutionResult<T> Deserialize<T>(Func<XmlReader> createXmlReader) where T : class
        {
            try
            {
                using (var reader = createXmlReader.Invoke())
                {
                    var serializer = new XmlSerializerWithWarnings<T>();
                    // Warnings are read only after Deserialize returns, because the serializer
                    // raises its unknown-content events during that call; each message is passed
                    // as both arguments of AddWarning.
                    var result = ExecutionResult.OK(serializer.Deserialize(reader) as T);
                    foreach (var message in serializer.WarningMessages)
                    {
                        result.AddWarning(message, message);
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // The long message with type, message stack and stack trace is meant for logs. The
                // display text appends the inner message because XmlSerializer wraps parse
                // failures, for example There is an error in XML document (2, 3). followed by the
                // XmlException text.
                var message =
                    $"Error when trying to deserialize.\nException: {ex.GetType().Name}\nMessage stack: {ex.ToMessageStack()}\nFull stack trace: {ex.ToFullStackTrace()}";
                var messageToDisplay = ex.Message;
                if (ex != null && ex.InnerException != null)
                {
                    messageToDisplay = $"{messageToDisplay} {ex.InnerException.Message}";
                }
                return ExecutionResult<T>.Error(message, messageToDisplay, null, ex);
            }
        }

        /// <summary>
        /// CanDeserialize checks whether the reader's current element is a root that the serializer
        /// for T accepts; if not, null is returned without an exception, so null means either a
        /// wrong root or unparsable XML.
        /// </summary>
        private static T DeserializeNotStrict<T>(Func<XmlReader> createXmlReader) where T : class
        {
            try
            {
                using (var reader = createXmlReader.Invoke())
                {
                    if (!GetXmlSerializerNotStrict<T>().CanDeserialize(reader))
                        return null;

                    return GetXmlSerializerNotStrict<T>().Deserialize(reader) as T;
                }
            }
            catch (XmlException)
            {
                // Only XML parse errors, thrown directly or wrapped by the serializer, are turned
                // into null; other exceptions from the serializer propagate to the caller.
                return null;
            }
            catch (InvalidOperationException ex) when (ex.InnerException is XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// An XmlSerializer built from a plain Type reuses its generated serialization code
        /// internally, so constructing one per call does not regenerate it each time.
        /// </summary>
        private static XmlSerializer GetXmlSerializerNotStrict<T>()
        {
            return new XmlSerializer(typeof(T));
        }

        /// <summary>
        /// StringWriter reports UTF-16 as its encoding, so the declaration in the returned string
        /// names utf-16 whatever encoding the text is later stored in.
        /// </summary>
        public static string Serialize<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                GetXmlSerializerNotStrict<T>().Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns only element markup: the declaration is omitted, and the namespace table holds
        /// just an empty prefix mapping, so no xsi or xsd declarations are written on the root.
        /// </summary>
        public static string SerializeWithoutXmlDecleration<T>(T obj)
        {
            var xmlWriterSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
            };
            var serializer = new XmlSerializer(typeof(T));
            var sw = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(sw, xmlWriterSettings))
            {
                // Remove the xmlns: attributes.
                var ns = new XmlSerializerNamespaces();
                ns.Add("", "");
                serializer.Serialize(writer, obj, ns);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Here the declaration and bytes follow settings.Encoding; null settings falls back to the
        /// string overload, with its UTF-16 declaration.
        /// </summary>
        public static string Serialize<T>(T obj, XmlWriterSettings settings)
        {
            if (settings == null)
                return Serialize(obj);

            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    GetXmlSerializerNotStrict<T>().Serialize(writer, obj);
                }
                // The inner using disposes the writer first, flushing it, so ms holds the whole
                // document before ToArray. Decoding keeps an encoding preamble as a leading U+FEFF
                // character, which the next line strips; an empty text is returned as is.
                var text = settings.Encoding.GetString(ms.ToArray());
                return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
            }
        }

        /// <summary>
        /// The stream, TextWriter or XmlWriter in these overloads stays owned by the caller and is
        /// not disposed here.
        /// </summary>
        public static void Serialize<T>(Stream stream, T obj)
        {
            GetXmlSerializerNotStrict<T>().Serialize(stream, obj);
        }

        public static void Serialize<T>(TextWriter writer, T obj)
        {
            GetXmlSerializerNotStrict<T>().Serialize(writer, obj);
        }

        public static void Serialize<T>(XmlWriter writer, T obj)
        {
            GetXmlSerializerNotStrict<T>().Serialize(writer, obj);
        }

        /// <summary>
        /// Only an XmlRoot attribute declared directly on T counts, since inherit is false; the
        /// result is null when T has none or its Namespace is unset.
        /// </summary>
        public static string GetNamespace<T>()
        {
            return typeof(T)
                .GetCustomAttributes(typeof(XmlRootAttribute), false)
                .Cast<XmlRootAttribute>()
                .Select(x => x.Namespace)
                .FirstOrDefault();
        }


        /// <summary>
        /// Each instance keeps its own WarningMessages list, filled by the handlers wired in the
        /// constructor while Deserialize runs; the strict core makes one per call, so messages
        /// never mix between calls.
        /// </summary>
        private class XmlSerializerWithWarnings<T> : XmlSerializer
        {
            public List<string> WarningMessages { get; } = new List<string>();

            public XmlSerializerWithWarnings() : base(typeof(T))
            {
                UnknownElement +=
                    (sender, e) =>
                        WarningMessages.Add($"Unknown element found at {e.LineNumber}:{e.LinePosition}. Name: {e.Element.LocalName}");
                UnknownAttribute +=
                    (sender, e) =>
                        WarningMessages.Add($"Unknown attribute found at {e.LineNumber}:{e.LinePosition}. Name: '{e.Attr.LocalName}', Value: '{e.Attr.Value}'");
                UnknownNode +=
                    (sender, e) =>
                        WarningMessages.Add($"Unknown node found at {e.LineNumber}:{e.LinePosition}. Name: '{e.LocalName}', Text: '{e.Text}'");
                UnreferencedObject +=
                    (sender, e) => 
                        WarningMessages.Add($"Unreferenced object found: {e.UnreferencedId}, {e.UnreferencedObject}");
            }
        }

        /// <summary>
        /// The whole image is encoded in the chosen format; InsertLineBreaks puts a line break
        /// after every 76 characters, which Convert.FromBase64String ignores, so Base64ToImage can
        /// read the output back.
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                        // Convert Image to byte[]
                image.Save(ms, format);
                var imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes, Base64FormattingOptions.InsertLineBreaks);
                return base64String;
             }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException for text that is not valid Base64;
        /// embedded color management is requested by passing true.
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream must stay open for the lifetime of the image, so it is not disposed here.
            var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            {
                // Convert byte[] to Image               
                return Image.FromStream(ms, true);
            }
        }

        /// <summary>
        /// A new NameTable and manager are built on every call, so a caller may add prefixes
        /// without affecting others. XPath 1.0 matches an unprefixed name only in no namespace, so
        /// queries on Office Open XML parts need these prefixes, such as w:body.
        /// </summary>
        public static XmlNamespaceManager CreateNamespaceManager()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            nsmgr.AddNamespace("m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
            nsmgr.AddNamespace("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            nsmgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nsmgr.AddNamespace("op", "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties");
            nsmgr.AddNamespace("openSearch", "http://a9.com/-/spec/opensearchrss/1.0/");
            nsmgr.AddNamespace("p", "http://schemas.openxmlformats.org/presentationml/2006/main");
            nsmgr.AddNamespace("pkg", "http://schemas.microsoft.com/office/2006/xmlPackage");
            nsmgr.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            nsmgr.AddNamespace("rel", "http://schemas.openxmlformats.org/package/2006/relationships");
            nsmgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            nsmgr.AddNamespace("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
            nsmgr.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            nsmgr.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
            nsmgr.AddNamespace("w14", "http://schemas.microsoft.com/office/word/2010/wordml");
            nsmgr.AddNamespace("wne", "http://schemas.microsoft.com/office/word/2006/wordml");
            nsmgr.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            nsmgr.AddNamespace("wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            nsmgr.AddNamespace("wpc", "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas");
            nsmgr.AddNamespace("wpg", "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup");
            nsmgr.AddNamespace("wpi", "http://schemas.microsoft.com/office/word/2010/wordprocessingInk");
            nsmgr.AddNamespace("wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            nsmgr.AddNamespace("x", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
            nsmgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");

            // Product-specific custom XML part namespaces follow, then the XML Schema and
            // schema-instance ones; queries must use exactly these prefix strings.
            nsmgr.AddNamespace("ctcPart", "http://schema.jalnetro.com/JalneTroContactsPart/1");
            nsmgr.AddNamespace("docPart", "http://schema.jalnetro.com/JalneTroDocumentPart/1");
            nsmgr.AddNamespace("extPart", "http://schema.jalnetro.com/JalneTroExtendedBindingPart/1");
            nsmgr.AddNamespace("imgPart", "http://schema.jalnetro.com/JalneTroImageDefinitionPart/1");
            nsmgr.AddNamespace("subPart", "http://schema.jalnetro.com/JalneTroDocumentSubDocumentPart/1");
            nsmgr.AddNamespace("fmtPart", "http://schema.jalnetro.com/JalneTroFormattingPart/1");
            nsmgr.AddNamespace("snippetsPart", "http://schema.jalnetro.com/JalneTroSnippetsPart/1");
            nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            return nsmgr;
        }

        /// <summary>
        /// Returns true with a null message only when the document loads and the validating reader
        /// reported nothing; otherwise returns false with the message set. Schema problems do not
        /// yield false: ValidationCallback throws, and XmlSchema.Read runs outside any try, so the
        /// exception reaches the caller.
        /// </summary>
        public static bool ValidateSchema(string configurationSchema, string configurationToValidate, out string warningAndErrorMessage)
        {
            warningAndErrorMessage = null;
            List<string> warningsAndErrors = new List<string>();
            var schema = default(XmlSchema);
            using (var reader = new StringReader(configurationSchema))
            {
                schema = XmlSchema.Read(reader, ValidationCallback);
            }

            var settings = new XmlReaderSettings();
            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;

            // With a handler attached, validation problems are reported here instead of being
            // thrown, and loading continues; each is kept with a Warning: or Error: prefix.
            settings.ValidationEventHandler += (sender, args) =>
            {
                if (args.Severity == XmlSeverityType.Warning)
                {
                    warningsAndErrors.Add("Warning: " + args.Message);
                }
                else if (args.Severity == XmlSeverityType.Error)
                {
                    warningsAndErrors.Add("Error: " + args.Message);
                }
            };
            using (var schemaReader = new StringReader(configurationToValidate))
            {
                var reader = XmlReader.Create(schemaReader, settings);
                var xmlDoc = new XmlDocument();
                try
                {
                    // Load drives the validating reader through the whole document; exceptions
                    // here come from other failures such as malformed XML and turn into false with
                    // the exception type and message.
                    xmlDoc.Load(reader);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning(
                        $"XmlHelper: Exception when trying to validate configuration with schema.\n{ex.ToMessageStack()}\n{ex.ToFullStackTrace()}");
                    warningAndErrorMessage = $"Exception occurred when trying to validate configuration with schema: {ex.GetType().Name}, {ex.Message}";
                    return false;
                }
            }

            if (warningsAndErrors.Any())
            {
                // Two errors give the first Error: line, a newline, then the second; any collected
                // entry, a warning included, makes the result false.
                warningAndErrorMessage = string.Join(Environment.NewLine, warningsAndErrors);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs for schema-reading events of every severity, warnings included, so any such event
        /// aborts the read.
        /// </summary>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            throw new InvalidOperationException($"XmlHelper: Exception when trying to load xsd schema:\n{args?.Exception?.ToMessageStack()}\n{args?.Exception?.ToFullStackTrace()}");
        }

        /// <summary>
        /// Prepares text for a CDATA section the caller writes: each ]]&gt; is split across two
        /// sections, so a]]&gt;b becomes a]]]]&gt;&lt;![CDATA[&gt;b, which reads back as a]]&gt;b
        /// once wrapped. Null gives an empty string.
        /// </summary>
        public static string EscapeCDATA(string content)
        {
            if (content != null)
            {
                return content.Replace("]]>", "]]]]><![CDATA[>");
            }

            return string.Empty;
        }
    }

    public static class XmlWriterExtensionMethods
    {
        /// <summary>
        /// Null or empty content writes nothing. Text with a leading or trailing space, or with any
        /// of &lt;, &gt; or &amp;, goes out as one CDATA section, so a&amp;b becomes
        /// &lt;![CDATA[a&amp;b]]&gt; rather than a&amp;amp;b; all other text is written as an
        /// escaped string.
        /// </summary>
        public static void WriteElementContent(this XmlWriter writer, string content)
        {
            if (string.IsNullOrEmpty(content))
                return;

            if (content.StartsWith(" ") || content.EndsWith(" ") || content.IndexOfAny("<>&".ToCharArray()) != -1)
                writer.WriteCData(content);
            else
                writer.WriteString(content);
        }

        /// <summary>
        /// Same rule as WriteElementContent; XmlWriter async methods need a writer created with
        /// Async set to true, otherwise they throw.
        /// </summary>
        public static async Task WriteElementContentAsync(this XmlWriter writer, string content)
        {
            if (string.IsNullOrEmpty(content))
                return;

            if (content.StartsWith(" ") || content.EndsWith(" ") || content.IndexOfAny("<>&".ToCharArray()) != -1)
                await writer.WriteCDataAsync(content);
            else
                await writer.WriteStringAsync(content);
        }

        /// <summary>
        /// With a null or empty value no content is written, so the element is written in its short
        /// self-closing form.
        /// </summary>
        public static async Task WriteElementStringContentAsync(this XmlWriter writer, string prefix, string localName, string ns, string value)
        {
            await writer.WriteStartElementAsync(prefix, localName, ns);
            await writer.WriteElementContentAsync(value);
            await writer.WriteEndElementAsync();
        }
    }

    public static class XslCompiledTransformExtension
    {
        /// <summary>
        /// Loads the stylesheet with the XSLT document() function and embedded script both turned
        /// off; external references such as xsl:import or xsl:include are resolved through a new
        /// EmbeddedResourceResolver.
        /// </summary>
        public static void SafeLoadWithEmbeddedImportFiles(this XslCompiledTransform transformer, XmlReader reader) 
        {
            EmbeddedResourceResolver resolver = new EmbeddedResourceResolver();
            XsltSettings settings = new XsltSettings(enableDocumentFunction: false, enableScript: false);
            transformer.Load(reader, settings, resolver);
        }
    }
}
