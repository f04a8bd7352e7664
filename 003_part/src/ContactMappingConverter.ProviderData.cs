/*
 * Writes one AddressProviderData element for a provider node, filling it from the elements that
 * mapElements returns. Every field is chosen by the same scan: an element is kept when its
 * attribute named by atomized names 3 and 1 equals either the plain field name or the value of
 * provPrefix followed by an underscore suffix. For Id and Name, the output of l is captured into a
 * temporary fragment, and the value of Provider_ID or Provider_Name is used when that captured
 * text is empty. Updated, Published, Label and Link are each handed to k with their matched nodes
 * and a set of fixed text or empty-string arguments. Id and Name are written first because an
 * element's attributes must come before anything else is added to it.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class ContactMappingConverter
{
    /// <summary>
    /// The provider navigator is not read here directly; it is passed through unchanged to every l
    /// and k call.
    /// </summary>
    private static void Execute0(XmlQueryRuntime runtime, XPathNavigator provider)
    {
        XmlQueryOutput output = runtime.Output;
        // The element stays open until the WriteEndElement at the end, so everything written in
        // between is attached to it.
        output.WriteStartElementLocalName("AddressProviderData");

        // Redirects output into a result tree fragment. The out parameter replaces output with the
        // fragment writer, so whatever l writes goes into the fragment and not into the element.
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        {
            // Collects the matching elements in document order. Duplicates are not removed, so an
            // element matching both tests is still added only once because the test
            // short-circuits.
            XmlQueryNodeSequence idNodes = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator plainNameNavigator = null;
            XPathNavigator prefixedNameNavigator = null;
            // mapElements is called again for each field, so each scan runs over a new list rather
            // than sharing a cursor with the other blocks.
            IList<XPathNavigator> elements = mapElements(runtime);
            for (int index = 0; index < elements.Count; index++)
            {
                XPathNavigator element = elements[index];
                // These navigators are reassigned on each pass, and SyncToNavigator's result is
                // the one moved onto the attribute. The list element itself is then added unmoved.
                plainNameNavigator = SyncToNavigator(plainNameNavigator, element);
                // First test: the attribute exists and equals "ID". If the attribute is missing or
                // differs, the prefixed form is tried next.
                if (!(plainNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(plainNameNavigator.Value, "ID")))
                {
                    prefixedNameNavigator = SyncToNavigator(prefixedNameNavigator, element);
                    // An element without the attribute can never match, so it is skipped outright.
                    if (!prefixedNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                        continue;

                    // Second test: with a prefix value of "P", only an attribute equal to "P_ID"
                    // is accepted. The prefix is re-read for each element that reaches this point.
                    if (!string.Equals(prefixedNameNavigator.Value, string.Concat(provPrefix(runtime).Value, "_ID")))
                        continue;
                }

                // AddClone stores a copy of the navigator, so later moves of the navigators used
                // for testing do not change what was collected.
                idNodes.AddClone(element);
            }

            // Supplies l with a one-item sequence holding an empty string as its last argument.
            // The same empty value is built fresh for each field.
            XmlQueryItemSequence replacement = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            l(runtime, idNodes, provider, replacement);
        }
        // Ends the capture and restores output to the element writer. The returned navigator's
        // Value is the concatenated text l produced.
        XPathNavigator idNavigator = runtime.EndRtfConstruction(out output);
        // An empty capture, for example when no element matched and l wrote nothing, falls through
        // to the provider's own ID.
        if (!string.Equals(idNavigator.Value, ""))
        {
            output.WriteStartAttributeLocalName("Id");
            output.WriteStringUnchecked(idNavigator.Value);
            output.WriteEndAttribute();
        }
        else
        {
            output.WriteStartAttributeLocalName("Id");
            // Provider_ID's value is converted to a string by XsltConvert.ToString before it is
            // written as the attribute text.
            output.WriteStringUnchecked(XsltConvert.ToString(Provider_ID(runtime)));
            output.WriteEndAttribute();
        }

        if (!string.Equals(idNavigator.Value, ""))
        {
            output.WriteStartAttributeLocalName("Id");
            output.WriteStringUnchecked(idNavigator.Value);
            output.WriteEndAttribute();
        }

        // The Name attribute is opened on the element writer before output is redirected, so its
        // text must later be written through the saved writer.
        output.WriteStartAttributeLocalName("Name");
        {
            // Keeps the element writer, because StartRtfConstruction will overwrite output with
            // the fragment writer while the attribute is still open.
            XmlQueryOutput attributeOutput = output;
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
            {
                XmlQueryNodeSequence nameNodes = XmlQueryNodeSequence.CreateOrReuse(null);
                XPathNavigator plainNameNavigator = null;
                XPathNavigator prefixedNameNavigator = null;
                IList<XPathNavigator> elements = mapElements(runtime);
                for (int index = 0; index < elements.Count; index++)
                {
                    XPathNavigator element = elements[index];
                    plainNameNavigator = SyncToNavigator(plainNameNavigator, element);
                    // Same two-step test as for Id, but the plain value is "Provider" while the
                    // prefixed value uses "_Name". With prefix "P" that is "P_Name", so the two
                    // forms do not share a suffix.
                    if (!(plainNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(plainNameNavigator.Value, "Provider")))
                    {
                        prefixedNameNavigator = SyncToNavigator(prefixedNameNavigator, element);
                        if (!prefixedNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                            continue;

                        if (!string.Equals(prefixedNameNavigator.Value, string.Concat(provPrefix(runtime).Value, "_Name")))
                            continue;
                    }

                    nameNodes.AddClone(element);
                }

                XmlQueryItemSequence replacement = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
                l(runtime, nameNodes, provider, replacement);
            }
            // After this, output again refers to the element writer, which is the same writer
            // attributeOutput holds.
            XPathNavigator nameNavigator = runtime.EndRtfConstruction(out output);
            // Captured text wins when it is non-empty; otherwise Provider_Name converted to a
            // string is written. Either way it goes into the still-open Name attribute.
            attributeOutput.WriteStringUnchecked(string.Equals(nameNavigator.Value, "") ? XsltConvert.ToString(Provider_Name(runtime)) : nameNavigator.Value);
        }

        // Closes Name on the restored writer. Both attributes are complete here, before any k call
        // can add content to the element.
        output.WriteEndAttribute();
        {
            // A small text fragment holding only the field name, which is passed to k as its
            // second argument.
            XPathNavigator updatedName = runtime.TextRtfConstruction("Updated", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            XmlQueryNodeSequence updatedNodes = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator plainNameNavigator = null;
            XPathNavigator prefixedNameNavigator = null;
            IList<XPathNavigator> elements = mapElements(runtime);
            for (int index = 0; index < elements.Count; index++)
            {
                XPathNavigator element = elements[index];
                plainNameNavigator = SyncToNavigator(plainNameNavigator, element);
                // Matches "Updated" or, with prefix "P", "P_Updated".
                if (!(plainNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(plainNameNavigator.Value, "Updated")))
                {
                    prefixedNameNavigator = SyncToNavigator(prefixedNameNavigator, element);
                    if (!prefixedNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                        continue;

                    if (!string.Equals(prefixedNameNavigator.Value, string.Concat(provPrefix(runtime).Value, "_Updated")))
                        continue;
                }

                updatedNodes.AddClone(element);
            }

            // Updated and Published both pass the text "date" as the format argument and empty
            // strings for the next three values.
            XmlQueryNodeSequence format = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("date", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            XmlQueryItemSequence secondValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryItemSequence thirdValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryItemSequence fourthValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            // No capture is set up around k, so whatever it writes goes straight into the open
            // AddressProviderData element. The three trailing empty strings and the provider are
            // the same for every field.
            k(runtime, updatedName, updatedNodes, format, secondValue, thirdValue, fourthValue, "", "", "", provider);
        }
        {
            // Same pattern as Updated, with "Published" as the name fragment.
            XPathNavigator publishedName = runtime.TextRtfConstruction("Published", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            XmlQueryNodeSequence publishedNodes = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator plainNameNavigator = null;
            XPathNavigator prefixedNameNavigator = null;
            IList<XPathNavigator> elements = mapElements(runtime);
            for (int index = 0; index < elements.Count; index++)
            {
                XPathNavigator element = elements[index];
                plainNameNavigator = SyncToNavigator(plainNameNavigator, element);
                if (!(plainNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(plainNameNavigator.Value, "Published")))
                {
                    prefixedNameNavigator = SyncToNavigator(prefixedNameNavigator, element);
                    if (!prefixedNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                        continue;

                    // With prefix "P", the accepted prefixed value here is "P_Published".
                    if (!string.Equals(prefixedNameNavigator.Value, string.Concat(provPrefix(runtime).Value, "_Published")))
                        continue;
                }

                publishedNodes.AddClone(element);
            }

            XmlQueryNodeSequence format = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("date", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            XmlQueryItemSequence secondValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryItemSequence thirdValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryItemSequence fourthValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            k(runtime, publishedName, publishedNodes, format, secondValue, thirdValue, fourthValue, "", "", "", provider);
        }
        {
            // Label accepts four attribute values, so it keeps a separate navigator for each
            // alternative rather than two.
            XPathNavigator labelName = runtime.TextRtfConstruction("Label", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            XmlQueryNodeSequence labelNodes = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator labelNavigator = null;
            XPathNavigator prefixedLabelNavigator = null;
            XPathNavigator addressLabelNavigator = null;
            XPathNavigator prefixedAddressLabelNavigator = null;
            IList<XPathNavigator> elements = mapElements(runtime);
            for (int index = 0; index < elements.Count; index++)
            {
                XPathNavigator element = elements[index];
                labelNavigator = SyncToNavigator(labelNavigator, element);
                // The alternatives are tried in order: "Label", then the prefixed "_Label", then
                // "AddressLabel", then the prefixed "_AddressLabel". The first one that matches
                // stops the tests.
                if (!(labelNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(labelNavigator.Value, "Label")))
                {
                    prefixedLabelNavigator = SyncToNavigator(prefixedLabelNavigator, element);
                    // A missing attribute leaves matches false here instead of skipping the
                    // element, so the AddressLabel tests still run.
                    bool matches = prefixedLabelNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedLabelNavigator.Value, string.Concat(provPrefix(runtime).Value, "_Label"));

                    if (!matches)
                    {
                        addressLabelNavigator = SyncToNavigator(addressLabelNavigator, element);
                        matches = addressLabelNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(addressLabelNavigator.Value, "AddressLabel");
                    }

                    if (!matches)
                    {
                        prefixedAddressLabelNavigator = SyncToNavigator(prefixedAddressLabelNavigator, element);
                        // Only the last alternative skips the element, either because the
                        // attribute is missing or because it fails the final comparison.
                        if (!prefixedAddressLabelNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                            continue;

                        if (!string.Equals(prefixedAddressLabelNavigator.Value, string.Concat(provPrefix(runtime).Value, "_AddressLabel")))
                            continue;
                    }
                }

                // With prefix "P", an element whose attribute is "Label", "P_Label",
                // "AddressLabel" or "P_AddressLabel" reaches this line.
                labelNodes.AddClone(element);
            }

            // Label passes the text fragments "multiline", "Type" and "text" as the format, second
            // and fourth values, with an empty string as the third.
            XmlQueryNodeSequence format = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("multiline", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            XmlQueryNodeSequence secondValue = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("Type", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            XmlQueryItemSequence thirdValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryNodeSequence fourthValue = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("text", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            k(runtime, labelName, labelNodes, format, secondValue, thirdValue, fourthValue, "", "", "", provider);
        }
        {
            // Link is named "Link" for k, but the elements it collects are matched on "URL".
            XPathNavigator linkName = runtime.TextRtfConstruction("Link", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            XmlQueryNodeSequence urlNodes = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator plainNameNavigator = null;
            XPathNavigator prefixedNameNavigator = null;
            IList<XPathNavigator> elements = mapElements(runtime);
            for (int index = 0; index < elements.Count; index++)
            {
                XPathNavigator element = elements[index];
                plainNameNavigator = SyncToNavigator(plainNameNavigator, element);
                // Matches "URL" or, with prefix "P", "P_URL".
                if (!(plainNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(plainNameNavigator.Value, "URL")))
                {
                    prefixedNameNavigator = SyncToNavigator(prefixedNameNavigator, element);
                    if (!prefixedNameNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
                        continue;

                    if (!string.Equals(prefixedNameNavigator.Value, string.Concat(provPrefix(runtime).Value, "_URL")))
                        continue;
                }

                urlNodes.AddClone(element);
            }

            // Unlike the other fields, the format argument here is an empty string. The second and
            // fourth values are the texts "Type" and "WebPage".
            XmlQueryItemSequence format = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryNodeSequence secondValue = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("Type", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            XmlQueryItemSequence thirdValue = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem)XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            XmlQueryNodeSequence fourthValue = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("WebPage", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
            k(runtime, linkName, urlNodes, format, secondValue, thirdValue, fourthValue, "", "", "", provider);
        }

        // Closes AddressProviderData once all four k calls have written their content.
        output.WriteEndElement();
    }
}
