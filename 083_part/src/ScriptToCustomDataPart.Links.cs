/*
 * Writes a link as an anchor element, inside a CDATA section, to the query output. o picks the
 * href: when the type list holds a known mail or profile kind, BuildProfileLink builds the address
 * from the uri value through nested result-tree fragments. Otherwise o uses the uri value
 * unchanged. HasNonEmptyValue and ContainsAnyValue test the node lists passed in as parameters.
 * output is passed by reference, so BuildProfileLink can hand back the writer that was active
 * before its fragments.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class ScriptToCustomDataPart {
    private static void o(XmlQueryRuntime runtime, IList<XPathNavigator> type, XPathNavigator uri, XPathNavigator text, IList<XPathNavigator> imageName, IList<XPathNavigator> imageURL, IList<XPathNavigator> imageWidth, IList<XPathNavigator> imageHeight, IList<XPathNavigator> bindingImage, IList<XPathNavigator> imageSize, IList<XPathNavigator> imageDataBase64, IList<XPathNavigator> imageAltText, IList<XPathNavigator> style, IList<XPathNavigator> styleName) {
        const string stylesheetUri = "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl";
        XmlQueryOutput output = runtime.Output;
        string href;
        // Profile handling needs a non-empty type item and a non-empty uri; otherwise href is the
        // uri value, and an empty uri writes nothing at all.
        if (HasNonEmptyValue(type) && !string.Equals(uri.Value, "")) {
            // Matches are exact and case-sensitive, and the first matching branch wins, so a type
            // list holding both a mail value and a profile kind takes the mail path.
            if (ContainsAnyValue(type, "Mail", "mail", "mailto", "Mailto")) {
                // No protocol is passed here, and an empty replacement makes translate drop
                // spaces, so "a b" becomes "mailto:ab".
                href = BuildProfileLink(runtime, ref output, "mailto:", uri.Value, "", "mailto:", null);
            }
            else if (ContainsAnyValue(type, "Xing", "XingProfile")) {
                // Spaces in the uri become underscores here, so "a b" gives the prefix followed by
                // "a_b".
                href = BuildProfileLink(runtime, ref output, "http://www.xing.com/profiles/", uri.Value, "_", "www.xing.com/profiles/", "http://");
            }
            else if (ContainsAnyValue(type, "Twitter", "TwitterProfile")) {
                href = BuildProfileLink(runtime, ref output, "https://twitter.com/", uri.Value, "", "twitter.com/", "https://");
            }
            else if (ContainsAnyValue(type, "LinkedIn", "LinkedInProfile")) {
                href = BuildProfileLink(runtime, ref output, "http://www.linkedin.com/in/", uri.Value, "", "www.linkedin.com/in/", "http://");
            }
            else if (ContainsAnyValue(type, "Google+", "Google+Profile")) {
                href = BuildProfileLink(runtime, ref output, "https://plus.google.com/", uri.Value, "", "plus.google.com/", "https://");
            }
            else if (ContainsAnyValue(type, "Facebook", "FacebookProfile")) {
                href = BuildProfileLink(runtime, ref output, "https://www.facebook.com/", uri.Value, "", "www.facebook.com/", "https://");
            }
            else {
                href = uri.Value;
            }
        }
        else {
            href = uri.Value;
        }

        // The href is wrapped as a text fragment, and its value decides whether anything is
        // written.
        XPathNavigator link = runtime.TextRtfConstruction(href, stylesheetUri);
        if (!string.Equals(link.Value, "")) {
            // Raw writes are not escaped, so these markers enclose the anchor as a CDATA section
            // in the serialized text.
            output.WriteRaw("<![CDATA[");
            output.WriteStartElementLocalName("a");
            output.WriteStartAttributeUnchecked("target");
            output.WriteStringUnchecked("_blank");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("href");
            output.WriteStringUnchecked(link.Value);
            output.WriteEndAttributeUnchecked();
            output.WriteStartElementLocalName("span");
            // Style and class come from the first item of each list, and each attribute is written
            // only when some item in its list is non-empty.
            if (HasNonEmptyValue(style)) {
                output.WriteStartAttributeUnchecked("style");
                output.WriteStringUnchecked(style[0].Value);
                output.WriteEndAttributeUnchecked();
            }
            if (HasNonEmptyValue(styleName)) {
                output.WriteStartAttributeUnchecked("class");
                output.WriteStringUnchecked(styleName[0].Value);
                output.WriteEndAttributeUnchecked();
            }
            // Without text the span is closed with no content.
            if (!string.Equals(text.Value, "")) {
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked(text.Value);
            }
            output.WriteEndElement();
            // Called after the span is closed but while the anchor is still open, with the link
            // fragment and the parameters in reverse order.
            bw(runtime, link, styleName, style, imageAltText, imageDataBase64, imageSize, bindingImage, imageHeight, imageWidth, imageURL, imageName, text, uri, type);
            output.WriteEndElement();
            output.WriteRaw("]]>");
        }
    }

    /// <summary>
    /// Closes three nested fragments, innermost first. av fills the first with the translated uri.
    /// aw joins that with the host text into the second, then with the protocol text into the
    /// third. An empty string replaces the protocol text when protocolText is null. The prefix is
    /// prepended to the outermost value.
    /// </summary>
    private static string BuildProfileLink(XmlQueryRuntime runtime, ref XmlQueryOutput output, string prefix, string profileUri, string spaceReplacement, string hostText, string protocolText) {
        const string stylesheetUri = "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl";
        runtime.StartRtfConstruction(stylesheetUri, out output);
        // The three starts must stay in step with the three EndRtfConstruction calls, since each
        // end closes the most recently opened fragment.
        runtime.StartRtfConstruction(stylesheetUri, out output);
        runtime.StartRtfConstruction(stylesheetUri, out output);
        XmlQueryItemSequence profileName = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(XsltFunctions.Translate(profileUri, " ", spaceReplacement), 1, runtime));
        av(runtime, profileName);
        XmlQueryNodeSequence profileRtf = XmlQueryNodeSequence.CreateOrReuse(null, runtime.EndRtfConstruction(out output));
        XmlQueryNodeSequence hostRtf = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction(hostText, stylesheetUri));
        XmlQueryItemSequence emptyInner = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        aw(runtime, profileRtf, hostRtf, emptyInner);
        XmlQueryNodeSequence withoutHost = XmlQueryNodeSequence.CreateOrReuse(null, runtime.EndRtfConstruction(out output));
        XmlQueryItemSequence emptyOuter = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        if (protocolText == null) {
            XmlQueryItemSequence emptyProtocol = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            aw(runtime, withoutHost, emptyProtocol, emptyOuter);
        }
        else {
            XmlQueryNodeSequence protocolRtf = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction(protocolText, stylesheetUri));
            aw(runtime, withoutHost, protocolRtf, emptyOuter);
        }
        return string.Concat(prefix, runtime.EndRtfConstruction(out output).Value);
    }

    /// <summary>
    /// An empty list gives false; one non-empty item anywhere is enough for true.
    /// </summary>
    private static bool HasNonEmptyValue(IList<XPathNavigator> values) {
        for (int i = 0; i < values.Count; i++) {
            if (!string.Equals(values[i].Value, "")) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An empty list or no candidates gives false.
    /// </summary>
    private static bool ContainsAnyValue(IList<XPathNavigator> values, params string[] candidates) {
        foreach (string candidate in candidates) {
            for (int i = 0; i < values.Count; i++) {
                if (string.Equals(values[i].Value, candidate)) {
                    return true;
                }
            }
        }
        return false;
    }
}
