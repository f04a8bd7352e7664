/*
 * Turns an XML configuration of barcode entries into a section of base64 image nodes and adds it
 * to a document part. CreateCustomSection is the entry point: ConfigToQRCodes reads and checks the
 * entries, then QrCodesToCustomSection resolves each entry's value and renders it through
 * QRCodeImageGenerator. A value comes from literal text, from one XPath or id lookup against the
 * part's Content (GetJalneTroData), or from a template whose braced placeholders are each resolved
 * that way (GetQrValueDynamic). Lookup and rendering problems become warnings on the returned
 * ExecutionResult instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.QRCodeGenerator.Data;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using QRCode = JalneTro.QRCodeGenerator.Data.QRCode;

namespace JalneTro.QRCodeGenerator
{
    public class CustomSectionGenerator
    {
        /// <summary>
        /// Prefixes all trace output of this class and some warnings, and becomes the section name
        /// when at least one image node is produced.
        /// </summary>
        private readonly string moduleName;

        public CustomSectionGenerator(string name)
        {
            moduleName = name;
        }

        /// <summary>
        /// With no valid entries the part is left untouched and OK is returned; otherwise the
        /// section is appended even if every value resolves blank and it holds no nodes.
        /// </summary>
        public ExecutionResult CreateCustomSection(JalneTroDocumentPart documentPart, XDocument configuration)
        {
            var subResult = ExecutionResult.OK();

            var qrCodes = ConfigToQRCodes(configuration);

            if (qrCodes == null || qrCodes.Count == 0)
            {
                return subResult;
            }

            var customContentSection = subResult.MergeAndReturnValue(QrCodesToCustomSection(qrCodes, documentPart));
            documentPart.Sections.Add(customContentSection);

            return subResult;
        }

        /// <summary>
        /// An entry whose value resolves to empty or whitespace gets no node. A rendering failure
        /// still yields a node, with a fixed fallback image and a warning, so that id stays present
        /// in the output.
        /// </summary>
        public ExecutionResult<CustomContentSection> QrCodesToCustomSection(List<QRCode> qrCodes, JalneTroDocumentPart documentPart)
        {
            var subResult = ExecutionResult.OK();
            var customContentSection = new CustomContentSection();

            foreach (var qrCode in qrCodes)
            {
                var imageNode = new ImageNode
                {
                    Id = qrCode.Id
                };

                // Stays empty for a type with no case below, such as Empty, so the blank check
                // further down skips the entry.
                var qrValue = "";

                switch (qrCode.Type)
                {
                    case QRCodeType.Text:
                        qrValue = qrCode.Value;
                        break;

                    // The whole value is a single lookup; surrounding braces are optional because
                    // GetJalneTroData strips them.
                    case QRCodeType.Data:
                        qrValue = subResult.MergeAndReturnValue(GetJalneTroData(qrCode.Value, documentPart));
                        break;

                    case QRCodeType.Dynamic:
                        qrValue = subResult.MergeAndReturnValue(GetQrValueDynamic(qrCode.Value, documentPart));
                        break;

                    default:
                        Trace.TraceInformation(moduleName + ": not valid QrCode type.");
                        break;
                }

                Trace.TraceInformation(moduleName + ": Create QR-Code with value => '" + qrValue + "'");

                if (!string.IsNullOrWhiteSpace(qrValue))
                {
                    try
                    {
                        imageNode.ImageBase64 = QRCodeImageGenerator.GenerateBarcodeBase64(qrCode.Format, qrValue, qrCode.Height);
                    }
                    catch (Exception exception)
                    {
                        var warningMsg = moduleName + ": Could not create QR Code the value => '" + qrValue + "' Exception Message => '" + exception.Message + "'";
                        subResult.AddWarning(warningMsg, warningMsg);

                        // Fixed fallback image used in place of the barcode so the node is still
                        // emitted.
                        imageNode.ImageBase64 =
                            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=";
                    }

                    var xElement = XElement.Parse(imageNode + "");
                    customContentSection.AddDataNodeOrNodeGroup(xElement);
                }
            }

            if (customContentSection.GetNodes().Any())
            {
                customContentSection.Name = this.moduleName;
            }

            return ExecutionResult<CustomContentSection>.OK(customContentSection).Merge(subResult);
        }

        /// <summary>
        /// Every descendant element of the root, at any depth, is read as one entry. Entries
        /// without an id or value, or with a type that fails to parse, are traced and dropped, and
        /// a repeated id keeps the first entry, compared case-sensitively. A missing id or type
        /// attribute throws inside the loop; the outer catch traces it and returns the entries
        /// collected before that element.
        /// </summary>
        public List<QRCode> ConfigToQRCodes(XDocument configuration)
        {
            var qrCodes = new List<QRCode>();
            if (string.IsNullOrWhiteSpace(configuration.ToString()))
            {
                return new List<QRCode>();
            }

            try
            {
                var crawler = configuration.Root;
                if (crawler == null)
                {
                    return qrCodes;
                }

                var elementsQr = crawler.Descendants();

                foreach (var element in elementsQr)
                {
                    var qrCode = new QRCode
                    {
                        Id = element.Attribute(XName.Get("id")).Value,
                    };

                    // Type names match case-insensitively, so type="dynamic" gives Dynamic; a
                    // failed parse sets Empty, which the check below rejects.
                    if (Enum.TryParse(element.Attribute(XName.Get("type")).Value, true, out QRCodeType itemType) == false)
                    {
                        itemType = QRCodeType.Empty;
                        Trace.TraceWarning(moduleName + ": Could not convert the enum => '" + element.Attribute(XName.Get("type")) + "'");
                    }

                    var height = element.Attribute(XName.Get("height"));
                    // Example: height="150" sets 150, while a missing attribute or "abc" leaves 0
                    // and the QRCode default of 100 stays.
                    var size = 0;
                    if (height != null && !string.IsNullOrWhiteSpace(height.Value))
                    {
                        int.TryParse(height.Value, out size);
                    }

                    if (size == 0)
                    {
                        Trace.TraceInformation(moduleName + ": Could not find a defined height. Will take standard defined height");
                    }
                    else
                    {
                        qrCode.Height = size;
                    }

                    qrCode.Type = itemType;
                    qrCode.Value = element.Value;

                    // A missing or unknown format falls back to QR_CODE; a known ZXing name such
                    // as code_128 is matched case-insensitively.
                    qrCode.Format = ZXing.BarcodeFormat.QR_CODE;
                    if (!string.IsNullOrEmpty((string)(element.Attribute(XName.Get("format")))))
                    {
                        if (!Enum.TryParse(element.Attribute(XName.Get("format")).Value, true, out ZXing.BarcodeFormat barcodeFormat))
                        {
                            barcodeFormat = ZXing.BarcodeFormat.QR_CODE;
                        }

                        qrCode.Format = barcodeFormat;
                    }

                    if (string.IsNullOrWhiteSpace(qrCode.Id) || qrCode.Type == QRCodeType.Empty || string.IsNullOrWhiteSpace(qrCode.Value))
                    {
                        Trace.TraceWarning(moduleName + ": Could not convert config to data model. Id => '" + qrCode.Id + "'");
                    }
                    else if (qrCodes.Exists(x => x.Id.Equals(qrCode.Id)))
                    {
                        Trace.TraceWarning(moduleName + ": Could not add QrCode because one with the same id already exists. Id => '" + qrCode.Id + "'");
                    }
                    else
                    {
                        qrCodes.Add(qrCode);
                        Trace.WriteLine(new System.Text.StringBuilder(moduleName).Append(": Add QR-Code from config: ").Append("Id => '").Append(qrCode.Id).Append("', Type => '").Append(qrCode.Type).Append("', Value => '").Append(qrCode.Value).Append("'")
                            .ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceWarning(moduleName + ": Could not convert config to data model. Perhaps a attribute is missing. Exception => '" + exception.Message + "'");
            }

            return qrCodes;
        }

        /// <summary>
        ///     Handles the conversion from auto generated values. Using the w3 xPath selector.
        /// </summary>
        /// <param name="qrValue">The value which can contain an attribute id to select the element or the select string.</param>
        /// <param name="documentPart">The current document part to select the element from.</param>
        public ExecutionResult<string> GetQrValueDynamic(string qrValue, JalneTroDocumentPart documentPart)
        {
            var subResult = ExecutionResult.OK();

            var matches = Regex.Matches(qrValue, @"{([^{]*?)}", RegexOptions.Compiled);
            Trace.TraceInformation(moduleName + ": " + matches.Count + " matches in dynamic Value");

            foreach (Match match in matches)
            {
                // Replace swaps every occurrence, so a repeated placeholder is resolved by its
                // first match, and later identical matches repeat the lookup without changing the
                // string.
                qrValue = qrValue.Replace(match.Value, subResult.MergeAndReturnValue(GetJalneTroData(match.Value, documentPart)));
            }

            // Runs after substitution, so the two characters backslash and n, typed in the
            // template or returned by a lookup, become a real line break; actual tab characters
            // are then removed.
            qrValue = qrValue.Replace(@"\n", Environment.NewLine);
            qrValue = qrValue.Replace("\t", string.Empty);

            return ExecutionResult<string>.OK(qrValue).Merge(subResult);
        }

        /// <summary>
        ///     Accesses the value by xpath.
        /// </summary>
        /// <param name="select">The xpath select string. Format {/*/* / elementName}.</param>
        /// <param name="documentPart">The document part to select from.</param>
        public ExecutionResult<string> GetJalneTroData(string select, JalneTroDocumentPart documentPart)
        {
            // TrimStart and TrimEnd remove all leading '{' and trailing '}', so both Data entries
            // and dynamic placeholders can call this.
            select = select.TrimStart('{').TrimEnd('}');

            string dataValue;
            var subResult = ExecutionResult.OK();

            try
            {
                XElement element;
                try
                {
                    // An invalid XPath such as "123", which evaluates to a number, not elements,
                    // is swallowed here so the id lookup below still runs.
                    element = documentPart.Content.XPathSelectElement(select);
                }
                catch (Exception)
                {
                    element = null;
                }

                if (element != null)
                {
                    // Non-blank text wins; otherwise the selectedValue attribute is used, and if
                    // that is also absent the result is empty with a warning.
                    if (!string.IsNullOrWhiteSpace(element.Value))
                    {
                        dataValue = element.Value;
                    }
                    else
                    {
                        dataValue = element.Attribute(XName.Get("selectedValue"))?.Value;
                    }

                    if (dataValue == null)
                    {
                        var warningMsg = "Could not find a value or 'selctedValue' attribute in element.";
                        subResult.AddWarning(warningMsg, warningMsg);
                        dataValue = string.Empty;
                    }
                }
                else
                {
                    // Gets the data element by id.
                    element = documentPart.Content.XPathSelectElement(string.Format("*/*[@id='{0}']", select));
                    // The id query looks exactly two element levels below Content, so "customerId"
                    // finds such an element with id="customerId"; unlike a path hit, its text is
                    // returned even when blank.
                    if (element == null)
                    {
                        dataValue = string.Empty;

                        var warningMsg = "Could not find an element.";
                        subResult.AddWarning(warningMsg, warningMsg);
                    }
                    else
                    {
                        dataValue = element.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                // Reached when the id query itself fails, for example when select contains a
                // single quote that breaks the quoted predicate.
                var warningMsg = moduleName + ": Failure in xPath select. Perhaps a wrong xPath selection path, returning string.empty. Exception => '" + exception.Message + "'";
                subResult.AddWarning(warningMsg, warningMsg);
                dataValue = string.Empty;
            }

            return ExecutionResult<string>.OK(dataValue).Merge(subResult);
        }
    }
}
