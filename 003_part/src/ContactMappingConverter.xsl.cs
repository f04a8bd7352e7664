public static partial class ContactMappingConverter
{
    /// <summary>
    /// Builds the contact record for companyOrPerson in three stages: a captured fragment built
    /// from the company name map entries, one WriteCommunication call per communication kind, and a
    /// final call to bf. The type value decides both the prefix used to look up map entries and
    /// which kinds are written. The private branch writes six kinds, and the other branch writes
    /// nine. Each kind is collected by a full pass over mapElements(rt).
    /// </summary>
    private static void f(System.Xml.Xsl.Runtime.XmlQueryRuntime rt, System.Xml.XPath.XPathNavigator companyOrPerson, System.Xml.XPath.XPathNavigator type)
    {
        // Each lookup below gets its own sequence and navigator. A list filled for one kind is
        // therefore never reused or overwritten by the search for the next kind.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t = default(System.Xml.XPath.XPathNavigator), t_1 = default(System.Xml.XPath.XPathNavigator), t_2 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence cachedT_1 = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_1 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_3 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_2 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_4 = default(System.Xml.XPath.XPathNavigator), t_5 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_3 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_6 = default(System.Xml.XPath.XPathNavigator), t_7 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_4 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_8 = default(System.Xml.XPath.XPathNavigator), t_9 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_5 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_10 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_6 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_11 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_7 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_12 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_8 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_13 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_9 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_14 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_10 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_15 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_11 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_16 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_12 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_17 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_13 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_18 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_14 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_19 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_15 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator t_20 = default(System.Xml.XPath.XPathNavigator);
        // This is only the starting value. The out arguments of StartRtfConstruction and
        // EndRtfConstruction rebind output, so writes between those two calls go into a captured
        // fragment instead of the caller's output.
        System.Xml.Xsl.Runtime.XmlQueryOutput output = rt.Output;
        // Starts capturing output into a result tree fragment. Everything l writes below ends up
        // in nav when EndRtfConstruction runs, and nothing reaches the real output at this stage.
        rt.StartRtfConstruction(@"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        System.Xml.Xsl.Runtime.XmlQueryRuntime rt_1 = rt;
        // seqMatches is still default here, so CreateOrReuse supplies an empty sequence that the
        // loop fills with matching map elements.
        seqMatches = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_31 = seqMatches;
        int i = 0;
        // The element count is read once as the loop bound. mapElements(rt) is called again on
        // each pass only to fetch the element at index i.
        int i_1 = mapElements(rt).Count;
        for (; i < i_1; i = checked(i + 1))
        {
            System.Xml.XPath.XPathNavigator item = mapElements(rt)[i];
            // The attribute test runs on the synced navigator t rather than on item. Moving t to
            // an attribute therefore leaves item on its element, and AddClone can still store the
            // element itself.
            t = SyncToNavigator(t, item);
            // An element matches on any one of three attribute values, tried in order and stopping
            // at the first hit: the literal "CompanyName", then the compPrefix value plus
            // "_CompanyName", then that value plus "_Name". With a prefix value of "X", the values
            // "CompanyName", "X_CompanyName" and "X_Name" all match. An element without the
            // attribute never matches.
            bool isMatch = t.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t.Value, "CompanyName");
            if (!isMatch)
            {
                t_1 = SyncToNavigator(t_1, item);
                isMatch = t_1.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_1.Value, compPrefix(rt).Value + "_CompanyName");
            }
            if (!isMatch)
            {
                t_2 = SyncToNavigator(t_2, item);
                isMatch = t_2.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_2.Value, compPrefix(rt).Value + "_Name");
            }
            if (isMatch)
            {
                // A clone is stored, so later moves of the shared navigators cannot change what
                // the sequence holds. Matches keep the order of mapElements.
                seqMatches_31.AddClone(item);
                seqMatches_31 = seqMatches;
            }
        }
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_32 = seqMatches;
        System.Xml.XPath.XPathNavigator contextNav = companyOrPerson;
        // cachedT_1 becomes a one-item sequence holding an empty-string atomic value. It is passed
        // to l as its last argument.
        cachedT_1 = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cachedT_1, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, rt));
        // l receives every company name match, with companyOrPerson as its context node. Its
        // output goes into the fragment opened above, not to the document.
        l(rt_1, seqMatches_32, contextNav, cachedT_1);
        // Ends the capture and restores the previous writer through output. nav holds the captured
        // fragment and is passed to bf at the very end, after all communication output.
        System.Xml.XPath.XPathNavigator nav = rt.EndRtfConstruction(out output);
        // nav_1 holds the text "Person" only when type's value is exactly "private", which is
        // case-sensitive. Any other value, including empty, gives "Company". Its value is the
        // prefix for every lookup below; for example, in the private branch the language entry is
        // found under "Person_Language".
        System.Xml.XPath.XPathNavigator nav_1 = rt.TextRtfConstruction((string.Equals(type.Value, "private") ? "Person" : "Company"), @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        // The same test as nav_1 picks the list of kinds. Only the private branch accepts plain
        // "_Phone", "_Email" and "_Fax" names as fallbacks. Only the other branch writes the
        // central phone, email and fax kinds.
        if (string.Equals(type.Value, "private"))
        {
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_2 = rt;
            // nav_2 is the label text passed to WriteCommunication as its second argument,
            // together with the matches and the contact node. The order of the WriteCommunication
            // calls in this branch sets the order of their output.
            System.Xml.XPath.XPathNavigator nav_2 = rt.TextRtfConstruction("Language", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_1 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_1);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_33 = seqMatches_1;
            int i_2 = 0;
            int i_3 = mapElements(rt).Count;
            for (; i_2 < i_3; i_2 = checked(i_2 + 1))
            {
                System.Xml.XPath.XPathNavigator item_1 = mapElements(rt)[i_2];
                t_3 = SyncToNavigator(t_3, item_1);
                // A single exact name is accepted here, nav_1's value plus "_Language". If no
                // element matches, WriteCommunication still runs, with an empty sequence.
                if (t_3.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_3.Value, nav_1.Value + "_Language"))
                {
                    seqMatches_33.AddClone(item_1);
                    seqMatches_33 = seqMatches_1;
                }
            }
            WriteCommunication(rt_2, nav_2, seqMatches_1, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_3 = rt;
            System.Xml.XPath.XPathNavigator nav_3 = rt.TextRtfConstruction("Phone_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_2 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_2);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_34 = seqMatches_2;
            int i_4 = 0;
            int i_5 = mapElements(rt).Count;
            for (; i_4 < i_5; i_4 = checked(i_4 + 1))
            {
                System.Xml.XPath.XPathNavigator item_2 = mapElements(rt)[i_4];
                t_4 = SyncToNavigator(t_4, item_2);
                // The double negation sends an element to continue only when it carries neither
                // name. With nav_1 "Person", elements named "Person_PhoneDirect" or "Person_Phone"
                // both land in the same sequence, in map order. An element lacking the attribute
                // fails both tests and is skipped.
                if (!t_4.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_4.Value, nav_1.Value + "_PhoneDirect"))
                {
                    t_5 = SyncToNavigator(t_5, item_2);
                    if (!t_5.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_5.Value, nav_1.Value + "_Phone"))
                    {
                        continue;
                    }
                }
                // Reached when either the direct or the plain phone name matched, because the
                // inner continue was not taken.
                seqMatches_34.AddClone(item_2);
                seqMatches_34 = seqMatches_2;
            }
            // Both accepted phone name forms arrive in one sequence under the single label
            // "Phone_direct".
            WriteCommunication(rt_3, nav_3, seqMatches_2, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_4 = rt;
            System.Xml.XPath.XPathNavigator nav_4 = rt.TextRtfConstruction("Email_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_3 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_3);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_35 = seqMatches_3;
            int i_6 = 0;
            int i_7 = mapElements(rt).Count;
            for (; i_6 < i_7; i_6 = checked(i_6 + 1))
            {
                System.Xml.XPath.XPathNavigator item_3 = mapElements(rt)[i_6];
                t_6 = SyncToNavigator(t_6, item_3);
                // The same two-name rule as for phone: "_EmailDirect" is tried first, then
                // "_Email", and either one admits the element.
                if (!t_6.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_6.Value, nav_1.Value + "_EmailDirect"))
                {
                    t_7 = SyncToNavigator(t_7, item_3);
                    if (!t_7.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_7.Value, nav_1.Value + "_Email"))
                    {
                        continue;
                    }
                }
                seqMatches_35.AddClone(item_3);
                seqMatches_35 = seqMatches_3;
            }
            // Email entries of both name forms are written under the label "Email_direct".
            WriteCommunication(rt_4, nav_4, seqMatches_3, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_5 = rt;
            System.Xml.XPath.XPathNavigator nav_5 = rt.TextRtfConstruction("Fax_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_4 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_4);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_36 = seqMatches_4;
            int i_8 = 0;
            int i_9 = mapElements(rt).Count;
            for (; i_8 < i_9; i_8 = checked(i_8 + 1))
            {
                System.Xml.XPath.XPathNavigator item_4 = mapElements(rt)[i_8];
                t_8 = SyncToNavigator(t_8, item_4);
                // The same rule again for fax, first "_FaxDirect", then "_Fax".
                if (!t_8.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_8.Value, nav_1.Value + "_FaxDirect"))
                {
                    t_9 = SyncToNavigator(t_9, item_4);
                    if (!t_9.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) || !string.Equals(t_9.Value, nav_1.Value + "_Fax"))
                    {
                        continue;
                    }
                }
                seqMatches_36.AddClone(item_4);
                seqMatches_36 = seqMatches_4;
            }
            // Fax entries of both name forms are written under the label "Fax_direct".
            WriteCommunication(rt_5, nav_5, seqMatches_4, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_6 = rt;
            System.Xml.XPath.XPathNavigator nav_6 = rt.TextRtfConstruction("Mobile", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_5 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_5);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_37 = seqMatches_5;
            int i_10 = 0;
            int i_11 = mapElements(rt).Count;
            for (; i_10 < i_11; i_10 = checked(i_10 + 1))
            {
                System.Xml.XPath.XPathNavigator item_5 = mapElements(rt)[i_10];
                t_10 = SyncToNavigator(t_10, item_5);
                // Mobile has no fallback, so only the exact name nav_1 plus "_Mobile" matches.
                if (t_10.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_10.Value, nav_1.Value + "_Mobile"))
                {
                    seqMatches_37.AddClone(item_5);
                    seqMatches_37 = seqMatches_5;
                }
            }
            // The mobile label "Mobile" is written after the fax entries in the private branch.
            WriteCommunication(rt_6, nav_6, seqMatches_5, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_7 = rt;
            System.Xml.XPath.XPathNavigator nav_7 = rt.TextRtfConstruction("Homepage", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_6 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_6);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_38 = seqMatches_6;
            int i_12 = 0;
            int i_13 = mapElements(rt).Count;
            for (; i_12 < i_13; i_12 = checked(i_12 + 1))
            {
                System.Xml.XPath.XPathNavigator item_6 = mapElements(rt)[i_12];
                t_11 = SyncToNavigator(t_11, item_6);
                // Homepage also matches one exact name only, nav_1 plus "_Homepage".
                if (t_11.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_11.Value, nav_1.Value + "_Homepage"))
                {
                    seqMatches_38.AddClone(item_6);
                    seqMatches_38 = seqMatches_6;
                }
            }
            // The homepage call is the last of the six calls in the private branch.
            WriteCommunication(rt_7, nav_7, seqMatches_6, companyOrPerson);
        }
        else
        {
            // Reached for every type value other than "private", so nav_1 is "Company" here and
            // names look like "Company_Language".
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_8 = rt;
            System.Xml.XPath.XPathNavigator nav_8 = rt.TextRtfConstruction("Language", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_7 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_7);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_39 = seqMatches_7;
            int i_14 = 0;
            int i_15 = mapElements(rt).Count;
            for (; i_14 < i_15; i_14 = checked(i_14 + 1))
            {
                System.Xml.XPath.XPathNavigator item_7 = mapElements(rt)[i_14];
                t_12 = SyncToNavigator(t_12, item_7);
                // Every kind in this branch matches exactly one name, with no fallback. Direct and
                // central variants are therefore collected separately.
                if (t_12.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_12.Value, nav_1.Value + "_Language"))
                {
                    seqMatches_39.AddClone(item_7);
                    seqMatches_39 = seqMatches_7;
                }
            }
            WriteCommunication(rt_8, nav_8, seqMatches_7, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_9 = rt;
            System.Xml.XPath.XPathNavigator nav_9 = rt.TextRtfConstruction("Phone_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_8 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_8);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_40 = seqMatches_8;
            int i_16 = 0;
            int i_17 = mapElements(rt).Count;
            for (; i_16 < i_17; i_16 = checked(i_16 + 1))
            {
                System.Xml.XPath.XPathNavigator item_8 = mapElements(rt)[i_16];
                t_13 = SyncToNavigator(t_13, item_8);
                // Only "_PhoneDirect" is accepted here. A plain "_Phone" entry, which the private
                // branch would take, is ignored in this branch.
                if (t_13.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_13.Value, nav_1.Value + "_PhoneDirect"))
                {
                    seqMatches_40.AddClone(item_8);
                    seqMatches_40 = seqMatches_8;
                }
            }
            WriteCommunication(rt_9, nav_9, seqMatches_8, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_10 = rt;
            System.Xml.XPath.XPathNavigator nav_10 = rt.TextRtfConstruction("Phone_central", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_9 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_9);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_41 = seqMatches_9;
            int i_18 = 0;
            int i_19 = mapElements(rt).Count;
            for (; i_18 < i_19; i_18 = checked(i_18 + 1))
            {
                System.Xml.XPath.XPathNavigator item_9 = mapElements(rt)[i_18];
                t_14 = SyncToNavigator(t_14, item_9);
                // Central phone entries are a separate kind, written under the label
                // "Phone_central".
                if (t_14.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_14.Value, nav_1.Value + "_PhoneCentral"))
                {
                    seqMatches_41.AddClone(item_9);
                    seqMatches_41 = seqMatches_9;
                }
            }
            WriteCommunication(rt_10, nav_10, seqMatches_9, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_11 = rt;
            System.Xml.XPath.XPathNavigator nav_11 = rt.TextRtfConstruction("Email_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_10 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_10);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_42 = seqMatches_10;
            int i_20 = 0;
            int i_21 = mapElements(rt).Count;
            for (; i_20 < i_21; i_20 = checked(i_20 + 1))
            {
                System.Xml.XPath.XPathNavigator item_10 = mapElements(rt)[i_20];
                t_15 = SyncToNavigator(t_15, item_10);
                // Only "_EmailDirect" is accepted. A plain "_Email" entry is not picked up in this
                // branch.
                if (t_15.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_15.Value, nav_1.Value + "_EmailDirect"))
                {
                    seqMatches_42.AddClone(item_10);
                    seqMatches_42 = seqMatches_10;
                }
            }
            WriteCommunication(rt_11, nav_11, seqMatches_10, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_12 = rt;
            System.Xml.XPath.XPathNavigator nav_12 = rt.TextRtfConstruction("Email_central", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_11 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_11);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_43 = seqMatches_11;
            int i_22 = 0;
            int i_23 = mapElements(rt).Count;
            for (; i_22 < i_23; i_22 = checked(i_22 + 1))
            {
                System.Xml.XPath.XPathNavigator item_11 = mapElements(rt)[i_22];
                t_16 = SyncToNavigator(t_16, item_11);
                // Central email entries are collected under nav_1 plus "_EmailCentral".
                if (t_16.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_16.Value, nav_1.Value + "_EmailCentral"))
                {
                    seqMatches_43.AddClone(item_11);
                    seqMatches_43 = seqMatches_11;
                }
            }
            WriteCommunication(rt_12, nav_12, seqMatches_11, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_13 = rt;
            System.Xml.XPath.XPathNavigator nav_13 = rt.TextRtfConstruction("Fax_direct", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_12 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_12);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_44 = seqMatches_12;
            int i_24 = 0;
            int i_25 = mapElements(rt).Count;
            for (; i_24 < i_25; i_24 = checked(i_24 + 1))
            {
                System.Xml.XPath.XPathNavigator item_12 = mapElements(rt)[i_24];
                t_17 = SyncToNavigator(t_17, item_12);
                // Only "_FaxDirect" is accepted. A plain "_Fax" entry is not picked up in this
                // branch.
                if (t_17.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_17.Value, nav_1.Value + "_FaxDirect"))
                {
                    seqMatches_44.AddClone(item_12);
                    seqMatches_44 = seqMatches_12;
                }
            }
            WriteCommunication(rt_13, nav_13, seqMatches_12, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_14 = rt;
            System.Xml.XPath.XPathNavigator nav_14 = rt.TextRtfConstruction("Fax_central", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_13 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_13);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_45 = seqMatches_13;
            int i_26 = 0;
            int i_27 = mapElements(rt).Count;
            for (; i_26 < i_27; i_26 = checked(i_26 + 1))
            {
                System.Xml.XPath.XPathNavigator item_13 = mapElements(rt)[i_26];
                t_18 = SyncToNavigator(t_18, item_13);
                // Central fax entries are collected under nav_1 plus "_FaxCentral".
                if (t_18.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_18.Value, nav_1.Value + "_FaxCentral"))
                {
                    seqMatches_45.AddClone(item_13);
                    seqMatches_45 = seqMatches_13;
                }
            }
            WriteCommunication(rt_14, nav_14, seqMatches_13, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_15 = rt;
            System.Xml.XPath.XPathNavigator nav_15 = rt.TextRtfConstruction("Mobile", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_14 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_14);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_46 = seqMatches_14;
            int i_28 = 0;
            int i_29 = mapElements(rt).Count;
            for (; i_28 < i_29; i_28 = checked(i_28 + 1))
            {
                System.Xml.XPath.XPathNavigator item_14 = mapElements(rt)[i_28];
                t_19 = SyncToNavigator(t_19, item_14);
                // Mobile uses the same single-name rule as in the private branch.
                if (t_19.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_19.Value, nav_1.Value + "_Mobile"))
                {
                    seqMatches_46.AddClone(item_14);
                    seqMatches_46 = seqMatches_14;
                }
            }
            WriteCommunication(rt_15, nav_15, seqMatches_14, companyOrPerson);
            System.Xml.Xsl.Runtime.XmlQueryRuntime rt_16 = rt;
            System.Xml.XPath.XPathNavigator nav_16 = rt.TextRtfConstruction("Homepage", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
            seqMatches_15 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_15);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_47 = seqMatches_15;
            int i_30 = 0;
            int i_31 = mapElements(rt).Count;
            for (; i_30 < i_31; i_30 = checked(i_30 + 1))
            {
                System.Xml.XPath.XPathNavigator item_15 = mapElements(rt)[i_30];
                t_20 = SyncToNavigator(t_20, item_15);
                // Homepage uses the same single-name rule as in the private branch.
                if (t_20.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)) && string.Equals(t_20.Value, nav_1.Value + "_Homepage"))
                {
                    seqMatches_47.AddClone(item_15);
                    seqMatches_47 = seqMatches_15;
                }
            }
            // This is the ninth and last WriteCommunication call in this branch.
            WriteCommunication(rt_16, nav_16, seqMatches_15, companyOrPerson);
        }
        // Runs after both branches. bf receives the "Person" or "Company" text, the captured
        // company name fragment, the original type and the contact node.
        bf(rt, nav_1, nav, type, companyOrPerson);
    }

    /// <summary>
    /// Writes one ExtendentFields element, filled from every map element whose attribute value
    /// starts with "ExtendedField_". For each such element it captures the output of l and passes
    /// it to ab, together with the rest of the attribute value after the prefix.
    /// </summary>
    private static void g(System.Xml.Xsl.Runtime.XmlQueryRuntime rt, System.Xml.XPath.XPathNavigator extendentFields)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = rt.Output;
        // The prefix is held as a text fragment, and its Value is used for both the StartsWith
        // test and SubstringAfter.
        System.Xml.XPath.XPathNavigator nav_19 = rt.TextRtfConstruction("ExtendedField_", @"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        // Opened on the caller's output before the loop, so the element is written even when no
        // map entry matches. In that case it stays empty.
        output.WriteStartElementLocalName("ExtendentFields");
        System.Xml.XPath.XPathNavigator t_21 = default(System.Xml.XPath.XPathNavigator), t_22 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_16 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence cachedT_1 = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        int i_32 = 0;
        // The loop bound is read once, and each element is fetched again by index on every pass.
        int i_33 = mapElements(rt).Count;
        for (; i_32 < i_33; i_32 = checked(i_32 + 1))
        {
            System.Xml.XPath.XPathNavigator item_16 = mapElements(rt)[i_32];
            t_22 = SyncToNavigator(t_22, item_16);
            string nav_20;
            // A missing attribute becomes the empty string. StartsWith then fails against the
            // non-empty prefix, so such elements are skipped.
            if (!t_22.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)))
            {
                nav_20 = "";
            }
            else
            {
                nav_20 = t_22.Value;
            }
            // The test is case-sensitive and anchored at the start. "ExtendedField_Color" passes,
            // while "MyExtendedField_Color" does not.
            if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(nav_20, nav_19.Value))
            {
                System.Xml.Xsl.Runtime.XmlQueryRuntime rt_18 = rt;
                // The attribute is read again through a second navigator. item_16 is left on its
                // element, so it can still be placed in the sequence handed to l.
                t_21 = SyncToNavigator(t_21, item_16);
                System.Xml.XPath.XPathNavigator nav_21 = t_21;
                string nav_22;
                if (!nav_21.MoveToAttribute(rt.GetAtomizedName(3), rt.GetAtomizedName(1)))
                {
                    nav_22 = "";
                }
                else
                {
                    nav_22 = nav_21.Value;
                }
                // Strips the prefix. "ExtendedField_Color" gives "Color", and an attribute equal
                // to the bare prefix gives the empty string.
                string text = System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(nav_22, nav_19.Value);
                // Redirects output into a fresh fragment for this element only. The out argument
                // rebinds output until EndRtfConstruction restores it.
                rt.StartRtfConstruction(@"file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime rt_19 = rt;
                // Unlike the loops in f, this sequence holds just the current element, replacing
                // what the previous pass left in it.
                seqMatches_16 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqMatches_16, item_16);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqMatches_48 = seqMatches_16;
                // l gets extendentFields as its context node, not the contact node that f passes.
                System.Xml.XPath.XPathNavigator contextNav_2 = extendentFields;
                // As in f, the last argument to l is a one-item sequence holding an empty string.
                cachedT_1 = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cachedT_1, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, rt));
                l(rt_19, seqMatches_48, contextNav_2, cachedT_1);
                // The arguments are evaluated before ab runs, so EndRtfConstruction has already
                // restored output. ab then receives the suffix text and the captured fragment
                // while the writer is back on the main output.
                ab(rt_18, text, rt.EndRtfConstruction(out output));
            }
        }
        // Closes ExtendentFields on the writer restored by the last EndRtfConstruction, or on the
        // original writer when no element matched.
        output.WriteEndElement();
    }
}
