using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.Core.Helper;
using System;
using System.IO;
using System.Text;
using System.Xml;
using Version = System.Version;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{
    /// <summary>
    /// Migration step that turns the stored style names in the XML data into a built-in style index
    /// or an explicit custom-style record.
    /// </summary>
    public class Version1_1_3_0To1_1_4_0 : MigrationStep
    {
        public Version1_1_3_0To1_1_4_0() : base(new Version(1, 1, 3, 0), new Version(1, 1, 4, 0)) { }

        /// <summary>
        /// Rewrites container.Data in place. Every style node must already exist in the XML,
        /// because ConvertStyle reads InnerText without a null check.
        /// </summary>
        public override void Transform(JalneTro.Shared.Document.DataContainer container, object wordDoc)
        {
            // Build XmlContainer
            var xmlString = Utilities.CheckForCDATA(container.Data);
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            // Cast WordDoc
            var doc = wordDoc as Document;

            // Convert Evidence Base Style
            ConvertStyle(xmlDoc.SelectSingleNode("OfferOfEvidenceDataRoot/EvidenceBaseStyle"), doc, 1, "JalneTroLAW.EvidenceBaseStyle");

            // Convert Evidence IntroStyle
            ConvertStyle(xmlDoc.SelectSingleNode("OfferOfEvidenceDataRoot/EvidenceIntroStyle"), doc, 1, "JalneTroLAW.EvidencePrefixStyle");
   
            // Convert Evidence NumberStyle
            ConvertStyle(xmlDoc.SelectSingleNode("OfferOfEvidenceDataRoot/EvidenceNumberStyle"), doc, 1, "JalneTroLAW.EvidenceSuffixStyle");

            // Convert Evidence TextStyle
            ConvertStyle(xmlDoc.SelectSingleNode("OfferOfEvidenceDataRoot/EvidenceTextStyle"), doc, 1, "JalneTroLAW.EvidenceTextStyle");

            // For each Table
            foreach (var table in xmlDoc.SelectNodes("OfferOfEvidenceDataRoot/Tables/Table"))
            {
                // Convert TableTitle Style
                ConvertStyle((table as XmlNode).SelectSingleNode("TitleStyle"), doc, -2);

                // Convert PreTableText Style
                ConvertStyle((table as XmlNode).SelectSingleNode("PreTableTextStyle"), doc, -1);

                // Convert PostTableText Style
                ConvertStyle((table as XmlNode).SelectSingleNode("PostTableTextStyle"), doc, -1);

                // Convert TableStyle
                ConvertStyle((table as XmlNode).SelectSingleNode("TableStyle"), doc, 1, "JalneTroLAW.TableStyle");
            }

            // Save to Container
            var sb = new StringBuilder();
            // XmlDocument.Save to a StringWriter writes a UTF-16 declaration into the string
            // stored back in the container.
            var sw = new StringWriter(sb);
            xmlDoc.Save(sw);
            container.Data = sb.ToString();
        }

        /// <summary>
        /// Replaces the node's text with child elements. A name known as built-in is stored as its
        /// index; a name that exists in the document stays custom; an unknown name becomes
        /// defaultStyle if one is given, otherwise the index defaultBuiltInStyle.
        /// </summary>
        private void ConvertStyle(XmlNode xmlNode, Document doc, int defaultBuiltInStyle, string defaultStyle = null)
        {
            // Get old style name
            var styleName = xmlNode.InnerText;

            // Check if style is a built in style
            var style = BuiltInStyleDictionary.GetStyleByNameLocal(styleName);
            var foundStyle = false;
            var builtInValue = 0;
            if (style == null)
            {
                //Check using document
                if (doc != null)
                {
                    try
                    {
                        // Any exception here means the name is not a built-in style for this
                        // document, so the custom-style checks run next.
                        builtInValue = BuiltInStyleDictionary.GetBuiltInStyleIndexDynamic(styleName, doc);
                        foundStyle = true;
                    }
                    catch
                    {
                        foundStyle = false;
                    }
                }
            }
            else
            {
                foundStyle = true;
                builtInValue = (int)style.WdBuiltinStyle;
            }

            // The built-in result is written at once so the custom-style existence check below is
            // skipped.
            if (foundStyle)
            {
                // Save as builtin style

                // Save new style to xml
                xmlNode.InnerXml = $"<IsBuiltInStyle>true</IsBuiltInStyle><BuiltInStyle>{builtInValue}</BuiltInStyle>";

                return;
            }

            // So we couldn't find a built in style, if we got the document, try to load the style name, if it is custom
            if (doc != null)
            {
                // Only failures to resolve the name matter here. A name that resolves keeps
                // foundStyle false and is stored unchanged as custom.
                try
                {
                    // This will cause an exception if the style does not exist
                    doc.Styles[styleName].ToString();
                }
                catch
                {
                    // If we have a default style, assign it

                    if (defaultStyle == null)
                    {
                        // Assign default builtin
                        foundStyle = true;
                        builtInValue = defaultBuiltInStyle;
                        SingletonProvider.Logger.Warn("Migration step 1.1.3.0 to 1.1.4.0 replaced style {0} with built in style {1}", styleName, Enum.GetName(typeof(NetOffice.WordApi.Enums.WdBuiltinStyle),builtInValue));
                    }
                    else
                    {
                        // Assign default custom
                        SingletonProvider.Logger.Warn("Migration step 1.1.3.0 to 1.1.4.0 replaced style {0} with style {1}", styleName, defaultStyle);

                        // The fallback custom style is not checked for existence; it is expected
                        // to come from the earlier rename step.
                        styleName = defaultStyle;
                    }
                }
            }

            if (foundStyle)
            {
                // Handle style identified by default assign
                // Save as builtin style

                // Save new style to xml
                xmlNode.InnerXml = $"<IsBuiltInStyle>true</IsBuiltInStyle><BuiltInStyle>{builtInValue}</BuiltInStyle>";
            }
            else
            {
                // Save as custom style

                // Save new style to xml
                xmlNode.InnerXml = $"<NameLocal>{styleName}</NameLocal><IsBuiltInStyle>false</IsBuiltInStyle><BuiltInStyle>0</BuiltInStyle>";
            }
        }
    }
}
