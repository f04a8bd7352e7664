/*
 * Gathers a set of contact display options from the mapped elements, passes them on in one call,
 * and separately writes a single Communication element when its computed text is non-empty.
 * WriteContactOptions repeats one step per option: open a result tree fragment, collect the
 * elements from mapElements whose attribute (found through atomized names 3 and 1) equals a key or
 * a prefixed form of it, pass them with the options node to l, and close the fragment to get that
 * option's value. A few values then get defaults from the type node. All ten named values plus one
 * last fragment go to ae in a fixed order. WriteCommunication runs the same fragment step once and
 * then writes to the restored output.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

static public partial class ContactMappingConverter {

    /// <summary>
    /// Each open fragment must be closed before the next one opens, because output is swapped by
    /// StartRtfConstruction and only swapped back by EndRtfConstruction. The type node's string
    /// value is compared with "Person" and "Company" to choose defaults, so any other value takes
    /// the non-Person and non-Company branches.
    /// </summary>
    static private void WriteContactOptions(XmlQueryRuntime runtime, XPathNavigator options, XPathNavigator type) {
        XmlQueryOutput output = runtime.Output;
        // prefix is a fragment whose text is "Options", so every prefixed key in the blocks that
        // use it becomes "Options_" plus the key, for example "Options_SelectedAddress".
        XPathNavigator prefix = runtime.TextRtfConstruction("Options", "file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");

        // From here until EndRtfConstruction, whatever l writes goes into a new fragment rather
        // than the caller's output; that fragment becomes selectedAddress.
        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence1 = XmlQueryNodeSequence.CreateOrReuse(null);
        // Each block asks mapElements again for its element list and filters it on its own key, so
        // the blocks share no filtered results.
        IList<XPathNavigator> elements1 = mapElements(runtime);
        XPathNavigator nameAttribute1 = null, prefixedAttribute1 = null;
        for (int counter1 = 0; counter1 < elements1.Count; counter1++) {
            XPathNavigator element1 = elements1[counter1];
            // The attribute navigators live outside the loop and are handed back to
            // SyncToNavigator for each element, so one navigator per test is reused across
            // iterations.
            nameAttribute1 = SyncToNavigator(nameAttribute1, element1);
            // An element is kept when its attribute equals "SelectedAddress"; if that test fails,
            // the prefixed test runs, and only when both fail does continue skip it. Every
            // matching element is kept in list order, so duplicates all reach l together.
            if (!(nameAttribute1.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute1.Value, "SelectedAddress"))) {
                prefixedAttribute1 = SyncToNavigator(prefixedAttribute1, element1);
                if (!prefixedAttribute1.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute1.Value, string.Concat(prefix.Value, "_SelectedAddress")))
                    continue;
            }
            nodeSequence1.AddClone(element1);
        }
        // The last argument is a one-item sequence holding the empty string. When no element
        // matched, nodeSequence1 is empty and l still runs with it.
        l(runtime, nodeSequence1, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator selectedAddress = runtime.EndRtfConstruction(out output);
        // An empty selectedAddress is replaced by a default from the type: "Person" gives
        // "Private" and any other type, such as "Company", gives "Business". A non-empty value
        // like "Private" is used as is.
        XPathNavigator addressType = runtime.TextRtfConstruction(string.Equals(selectedAddress.Value, "") ? (!string.Equals(type.Value, "Person") ? "Business" : "Private") : selectedAddress.Value, "file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence2 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements2 = mapElements(runtime);
        XPathNavigator nameAttribute2 = null, prefixedAttribute2 = null;
        for (int counter2 = 0; counter2 < elements2.Count; counter2++) {
            XPathNavigator element2 = elements2[counter2];
            nameAttribute2 = SyncToNavigator(nameAttribute2, element2);
            // Same filter with the key "AddressingType" or "Options_AddressingType"; its fragment
            // gets no default and goes to ae unchanged.
            if (!(nameAttribute2.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute2.Value, "AddressingType"))) {
                prefixedAttribute2 = SyncToNavigator(prefixedAttribute2, element2);
                if (!prefixedAttribute2.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute2.Value, string.Concat(prefix.Value, "_AddressingType")))
                    continue;
            }
            nodeSequence2.AddClone(element2);
        }
        l(runtime, nodeSequence2, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator addressingType = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence3 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements3 = mapElements(runtime);
        XPathNavigator nameAttribute3 = null, prefixedAttribute3 = null;
        for (int counter3 = 0; counter3 < elements3.Count; counter3++) {
            XPathNavigator element3 = elements3[counter3];
            nameAttribute3 = SyncToNavigator(nameAttribute3, element3);
            // Repeats the SelectedAddress filter in a fresh fragment. Its raw text is kept as
            // selectedAddressFlag for the useLabel test, apart from addressType, which may already
            // hold a default instead of the raw text.
            if (!(nameAttribute3.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute3.Value, "SelectedAddress"))) {
                prefixedAttribute3 = SyncToNavigator(prefixedAttribute3, element3);
                if (!prefixedAttribute3.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute3.Value, string.Concat(prefix.Value, "_SelectedAddress")))
                    continue;
            }
            nodeSequence3.AddClone(element3);
        }
        l(runtime, nodeSequence3, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator selectedAddressFlag = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence4 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements4 = mapElements(runtime);
        // Four navigators serve four tests that run in order on each element; a later test runs
        // only if every earlier one failed.
        XPathNavigator labelAttribute = null, prefixedLabelAttribute = null, addressLabelAttribute = null, prefixedAddressLabelAttribute = null;
        for (int counter4 = 0; counter4 < elements4.Count; counter4++) {
            XPathNavigator element4 = elements4[counter4];
            labelAttribute = SyncToNavigator(labelAttribute, element4);
            // The first test is the plain key "Label", read from the same attribute the other
            // blocks use.
            bool matches = labelAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(labelAttribute.Value, "Label");
            if (!matches) {
                prefixedLabelAttribute = SyncToNavigator(prefixedLabelAttribute, element4);
                // Unlike the other blocks, the prefixed keys here are built from
                // provPrefix(runtime).Value rather than the "Options" prefix, giving that value
                // followed by "_Label".
                matches = prefixedLabelAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedLabelAttribute.Value, string.Concat(provPrefix(runtime).Value, "_Label"));
            }
            if (!matches) {
                addressLabelAttribute = SyncToNavigator(addressLabelAttribute, element4);
                // "AddressLabel" and its prefixed form are accepted as well, so an element
                // matching any one of the four keys is kept.
                matches = addressLabelAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(addressLabelAttribute.Value, "AddressLabel");
            }
            if (!matches) {
                prefixedAddressLabelAttribute = SyncToNavigator(prefixedAddressLabelAttribute, element4);
                matches = prefixedAddressLabelAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedAddressLabelAttribute.Value, string.Concat(provPrefix(runtime).Value, "_AddressLabel"));
            }
            if (!matches)
                continue;
            nodeSequence4.AddClone(element4);
        }
        l(runtime, nodeSequence4, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator label = runtime.EndRtfConstruction(out output);
        // useLabel is "false" when the label text is empty. Otherwise Contains checks whether the
        // flag text occurs within "1|true|True|TRUE". For example, label "Home" with flag "1"
        // gives "true", and label "Home" with flag "false" gives "false".
        XPathNavigator useLabel = runtime.TextRtfConstruction(string.Equals(label.Value, "") || !XsltFunctions.Contains("1|true|True|TRUE", selectedAddressFlag.Value) ? "false" : "true", "file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence5 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements5 = mapElements(runtime);
        XPathNavigator nameAttribute5 = null, prefixedAttribute5 = null;
        for (int counter5 = 0; counter5 < elements5.Count; counter5++) {
            XPathNavigator element5 = elements5[counter5];
            nameAttribute5 = SyncToNavigator(nameAttribute5, element5);
            // PersonOverFirm, plain or prefixed with "Options_", gets no default; an empty
            // fragment is passed when nothing matches.
            if (!(nameAttribute5.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute5.Value, "PersonOverFirm"))) {
                prefixedAttribute5 = SyncToNavigator(prefixedAttribute5, element5);
                if (!prefixedAttribute5.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute5.Value, string.Concat(prefix.Value, "_PersonOverFirm")))
                    continue;
            }
            nodeSequence5.AddClone(element5);
        }
        l(runtime, nodeSequence5, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator personOverFirm = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence6 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements6 = mapElements(runtime);
        XPathNavigator nameAttribute6 = null, prefixedAttribute6 = null;
        for (int counter6 = 0; counter6 < elements6.Count; counter6++) {
            XPathNavigator element6 = elements6[counter6];
            nameAttribute6 = SyncToNavigator(nameAttribute6, element6);
            // CountryView has no default. When no element carries the key, countryView is an empty
            // fragment.
            if (!(nameAttribute6.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute6.Value, "CountryView"))) {
                prefixedAttribute6 = SyncToNavigator(prefixedAttribute6, element6);
                if (!prefixedAttribute6.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute6.Value, string.Concat(prefix.Value, "_CountryView")))
                    continue;
            }
            nodeSequence6.AddClone(element6);
        }
        l(runtime, nodeSequence6, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator countryView = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence7 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements7 = mapElements(runtime);
        XPathNavigator nameAttribute7 = null, prefixedAttribute7 = null;
        for (int counter7 = 0; counter7 < elements7.Count; counter7++) {
            XPathNavigator element7 = elements7[counter7];
            nameAttribute7 = SyncToNavigator(nameAttribute7, element7);
            // CountryCodeView follows the same pattern and likewise gets no default.
            if (!(nameAttribute7.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute7.Value, "CountryCodeView"))) {
                prefixedAttribute7 = SyncToNavigator(prefixedAttribute7, element7);
                if (!prefixedAttribute7.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute7.Value, string.Concat(prefix.Value, "_CountryCodeView")))
                    continue;
            }
            nodeSequence7.AddClone(element7);
        }
        l(runtime, nodeSequence7, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator countryCodeView = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence8 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements8 = mapElements(runtime);
        XPathNavigator nameAttribute8 = null, prefixedAttribute8 = null;
        for (int counter8 = 0; counter8 < elements8.Count; counter8++) {
            XPathNavigator element8 = elements8[counter8];
            nameAttribute8 = SyncToNavigator(nameAttribute8, element8);
            // The raw SalutationView text is read first; the default is applied after the fragment
            // is closed.
            if (!(nameAttribute8.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute8.Value, "SalutationView"))) {
                prefixedAttribute8 = SyncToNavigator(prefixedAttribute8, element8);
                if (!prefixedAttribute8.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute8.Value, string.Concat(prefix.Value, "_SalutationView")))
                    continue;
            }
            nodeSequence8.AddClone(element8);
        }
        l(runtime, nodeSequence8, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator salutationViewValue = runtime.EndRtfConstruction(out output);
        // A non-empty salutation value is used as is. Otherwise a type of "Company" gives "false"
        // and every other type, including "Person", gives "true".
        XPathNavigator salutationView = runtime.TextRtfConstruction(!string.Equals(salutationViewValue.Value, "") ? salutationViewValue.Value : (!string.Equals(type.Value, "Company") ? "true" : "false"), "file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence9 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements9 = mapElements(runtime);
        XPathNavigator nameAttribute9 = null, prefixedAttribute9 = null;
        for (int counter9 = 0; counter9 < elements9.Count; counter9++) {
            XPathNavigator element9 = elements9[counter9];
            nameAttribute9 = SyncToNavigator(nameAttribute9, element9);
            // The key must match the input's attribute text exactly as written here,
            // "SalutationSeparatetLine", or no element is kept.
            if (!(nameAttribute9.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute9.Value, "SalutationSeparatetLine"))) {
                prefixedAttribute9 = SyncToNavigator(prefixedAttribute9, element9);
                if (!prefixedAttribute9.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute9.Value, string.Concat(prefix.Value, "_SalutationSeparatetLine")))
                    continue;
            }
            nodeSequence9.AddClone(element9);
        }
        l(runtime, nodeSequence9, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator salutationSeparateLine = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence10 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements10 = mapElements(runtime);
        XPathNavigator nameAttribute10 = null, prefixedAttribute10 = null;
        for (int counter10 = 0; counter10 < elements10.Count; counter10++) {
            XPathNavigator element10 = elements10[counter10];
            nameAttribute10 = SyncToNavigator(nameAttribute10, element10);
            // SecondNameView has no default and is passed on as read.
            if (!(nameAttribute10.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute10.Value, "SecondNameView"))) {
                prefixedAttribute10 = SyncToNavigator(prefixedAttribute10, element10);
                if (!prefixedAttribute10.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute10.Value, string.Concat(prefix.Value, "_SecondNameView")))
                    continue;
            }
            nodeSequence10.AddClone(element10);
        }
        l(runtime, nodeSequence10, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator secondNameView = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence11 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements11 = mapElements(runtime);
        XPathNavigator nameAttribute11 = null, prefixedAttribute11 = null;
        for (int counter11 = 0; counter11 < elements11.Count; counter11++) {
            XPathNavigator element11 = elements11[counter11];
            nameAttribute11 = SyncToNavigator(nameAttribute11, element11);
            // PositionView is read the same way and goes to ae as the tenth value.
            if (!(nameAttribute11.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute11.Value, "PositionView"))) {
                prefixedAttribute11 = SyncToNavigator(prefixedAttribute11, element11);
                if (!prefixedAttribute11.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute11.Value, string.Concat(prefix.Value, "_PositionView")))
                    continue;
            }
            nodeSequence11.AddClone(element11);
        }
        l(runtime, nodeSequence11, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator positionView = runtime.EndRtfConstruction(out output);

        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        XmlQueryNodeSequence nodeSequence12 = XmlQueryNodeSequence.CreateOrReuse(null);
        IList<XPathNavigator> elements12 = mapElements(runtime);
        XPathNavigator nameAttribute12 = null, prefixedAttribute12 = null;
        for (int counter12 = 0; counter12 < elements12.Count; counter12++) {
            XPathNavigator element12 = elements12[counter12];
            nameAttribute12 = SyncToNavigator(nameAttribute12, element12);
            // The key "InterneAddress" is also matched exactly as spelled; its fragment is not
            // stored in a variable.
            if (!(nameAttribute12.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nameAttribute12.Value, "InterneAddress"))) {
                prefixedAttribute12 = SyncToNavigator(prefixedAttribute12, element12);
                if (!prefixedAttribute12.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) || !string.Equals(prefixedAttribute12.Value, string.Concat(prefix.Value, "_InterneAddress")))
                    continue;
            }
            nodeSequence12.AddClone(element12);
        }
        l(runtime, nodeSequence12, options, XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        // The arguments are evaluated left to right, so EndRtfConstruction closes the
        // InterneAddress fragment and restores output before ae is called. The order of the values
        // must match ae's parameter order, because they are passed by position.
        ae(runtime, addressType, addressingType, useLabel, personOverFirm, countryView, countryCodeView, salutationView, salutationSeparateLine, secondNameView, positionView, runtime.EndRtfConstruction(out output));
    }

    /// <summary>
    /// Writes one Communication element built from the xpath nodes and data, or nothing when the
    /// computed text is empty.
    /// </summary>
    static private void WriteCommunication(XmlQueryRuntime runtime, XPathNavigator name, IList<XPathNavigator> xpath, XPathNavigator data) {
        XmlQueryOutput output = runtime.Output;
        // The value is computed into a fragment first, so the decision whether to write anything
        // depends on its full text.
        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        // l receives the nodes as items, together with data and the same one-item empty-string
        // sequence used in WriteContactOptions.
        IList<XPathItem> navigatorsToItems = XmlILStorageConverter.NavigatorsToItems(xpath);
        XPathNavigator expr = data;
        XmlQueryItemSequence output1 = XmlQueryItemSequence.CreateOrReuse(null, (XPathItem) XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        l(runtime, navigatorsToItems, expr, output1);
        // EndRtfConstruction hands back the caller's writer through output, so the element written
        // below lands in the real output and not in the fragment.
        XPathNavigator expr1 = runtime.EndRtfConstruction(out output);
        // With empty text nothing is written at all, not even an empty element.
        if (!string.Equals(expr1.Value, "")) {
            output.WriteStartElementLocalName("Communication");
            // The Type attribute is added only for a non-empty name. For example, name "Phone" and
            // text "123" give <Communication Type="Phone">123</Communication>, and an empty name
            // gives <Communication>123</Communication>.
            if (!string.Equals(name.Value, "")) {
                output.WriteStartAttributeUnchecked("Type");
                output.WriteStringUnchecked(name.Value);
                output.WriteEndAttributeUnchecked();
            }
            // Content can be written only after this call ends the attribute part of the element,
            // so any attribute must come before it.
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(expr1.Value);
            output.WriteEndElement();
        }
    }
}
