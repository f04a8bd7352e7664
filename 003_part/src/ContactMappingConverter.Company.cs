/*
 * Writes a Company element for the given company node and fills it from map elements chosen by an
 * attribute value. Each field follows one pattern: scan the list from mapElements, keep in order
 * the entries whose attribute equals a fixed field name or the compPrefix value joined to that
 * name with an underscore, and pass the kept entries to a helper. The company name is first built
 * into a temporary tree through l, and only a non-empty result becomes a CompanyName/Line pair.
 * Supplement and Department go to k with empty-string defaults, then e and f each receive the text
 * "business". The shared output reference is swapped while the temporary tree is built, so the
 * start, build and end calls must stay in the order shown.
 */
#pragma warning disable 1591

public static partial class ContactMappingConverter {
    
    /// <summary>
    /// The company navigator is only passed on to l, k, e and f and is never moved here. Nothing is
    /// returned: the result is whatever reaches runtime's output between the Company start and end
    /// calls.
    /// </summary>
    private static void d(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator company) {
        // All locals start as default, so each CreateOrReuse call below gets null and yields a
        // fresh sequence.
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence companyNameMaps = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.XPath.XPathNavigator companyNameNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.XPath.XPathNavigator prefixedCompanyNameNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.XPath.XPathNavigator prefixedNameNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence companyNameDefault = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence supplementMaps = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.XPath.XPathNavigator supplementNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.XPath.XPathNavigator prefixedSupplementNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementValue1 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementValue2 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementValue3 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementValue4 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence departmentMaps = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.XPath.XPathNavigator departmentNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.XPath.XPathNavigator prefixedDepartmentNav = default(global::System.Xml.XPath.XPathNavigator);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentValue1 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentValue2 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentValue3 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentValue4 = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // This reference is overwritten through the out parameters of StartRtfConstruction and
        // EndRtfConstruction, so the later writes depend on which output it holds at that moment.
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        
        output.WriteStartElementLocalName("Company");
        
        // From here until EndRtfConstruction, output points into a temporary tree, so anything
        // written in between, including l's writes, is captured rather than emitted.
        runtime.StartRtfConstruction(@"file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime companyNameRuntime = runtime;
        
        companyNameMaps =  global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(companyNameMaps);
        
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence companyNameTarget = companyNameMaps;
        
        int companyNameIndex;
        // The list is fetched again for each field, and its order decides the order of the kept
        // entries. An empty list breaks out at once and leaves the sequence empty.
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> companyNameMapList = mapElements(runtime);
        // Starting at -1 with the increment at the top of the loop makes the first visited index
        // 0.
        companyNameIndex = -1;
        global::System.Xml.XPath.XPathNavigator companyNameMap;
        for (;;) {
            companyNameIndex = companyNameIndex + 1;
            if ((companyNameIndex >= companyNameMapList.Count)) {
                break;
            }
            companyNameMap = companyNameMapList[companyNameIndex];
            companyNameNav = SyncToNavigator(companyNameNav, companyNameMap);
            // The empty then-branches mean a match falls through to AddClone, while the else
            // branches try the next accepted value. If compPrefix yields "c2", the accepted values
            // are "CompanyName", "c2_CompanyName" and "c2_Name".
            if ((companyNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(companyNameNav.Value, "CompanyName"))) {
            }
            else {
                // A separate navigator is synced from the map element again. A successful
                // MoveToAttribute with a mismatched value leaves the first navigator on the
                // attribute, so that navigator cannot be reused here.
                prefixedCompanyNameNav = SyncToNavigator(prefixedCompanyNameNav, companyNameMap);
                // compPrefix is evaluated per element, and only when the unprefixed check has
                // failed.
                if ((prefixedCompanyNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedCompanyNameNav.Value, ((string)(string.Concat(compPrefix(runtime).Value, "_CompanyName")))))) {
                }
                else {
                    prefixedNameNav = SyncToNavigator(prefixedNameNav, companyNameMap);
                    if ((prefixedNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedNameNav.Value, ((string)(string.Concat(compPrefix(runtime).Value, "_Name")))))) {
                    }
                    else {
                        // Reached only when none of the three values match, so the element is
                        // skipped.
                        continue;
                    }

                }

            }

            // Because the checks are chained through else, a matching element is added once
            // however many of the values it could satisfy.
            companyNameTarget.AddClone(companyNameMap);
            companyNameTarget = companyNameMaps;
        }

        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence companyNameMapSequence = companyNameMaps;
        
        global::System.Xml.XPath.XPathNavigator companyNode = company;
        
        // An empty string is passed to l as its fourth argument.
        companyNameDefault =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(companyNameDefault, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        l(companyNameRuntime, companyNameMapSequence, companyNode, companyNameDefault);
        
        // Returns a navigator over the captured tree and puts output back to the writer that holds
        // the open Company element.
        global::System.Xml.XPath.XPathNavigator companyNameRtf = runtime.EndRtfConstruction(out output);
        
        // The string value is the concatenated text of the captured tree. If l wrote nothing, or
        // only empty text, no CompanyName element appears; text "Example" yields CompanyName
        // containing Line with "Example".
        if (!string.Equals(companyNameRtf.Value, "")) {
            output.WriteStartElementLocalName("CompanyName");
            
            output.StartElementContentUnchecked();
            
            output.WriteStartElementUnchecked("Line");
            
            output.StartElementContentUnchecked();
            
            // Writes the same string value that was tested above, so the emitted line is never
            // empty.
            output.WriteStringUnchecked(companyNameRtf.Value);
            
            output.WriteEndElementUnchecked("Line");
            
            // Line is closed by name first and this call then closes CompanyName, keeping the
            // nesting balanced.
            output.WriteEndElement();
        }

        global::System.Xml.Xsl.Runtime.XmlQueryRuntime supplementRuntime = runtime;
        
        // A text-only tree holding "Supplement" is passed to k as its second argument.
        global::System.Xml.XPath.XPathNavigator supplementName = runtime.TextRtfConstruction("Supplement", @"file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        
        supplementMaps =  global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(supplementMaps);
        
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence supplementTarget = supplementMaps;
        
        int supplementIndex;
        // Same filter as the company name, but only two values are accepted here: "Supplement" and
        // the prefixed "_Supplement" form.
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> supplementMapList = mapElements(runtime);
        supplementIndex = -1;
        global::System.Xml.XPath.XPathNavigator supplementMap;
        for (;;) {
            supplementIndex = supplementIndex + 1;
            if ((supplementIndex >= supplementMapList.Count)) {
                break;
            }
            supplementMap = supplementMapList[supplementIndex];
            supplementNav = SyncToNavigator(supplementNav, supplementMap);
            if ((supplementNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(supplementNav.Value, "Supplement"))) {
            }
            else {
                prefixedSupplementNav = SyncToNavigator(prefixedSupplementNav, supplementMap);
                if ((prefixedSupplementNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedSupplementNav.Value, ((string)(string.Concat(compPrefix(runtime).Value, "_Supplement")))))) {
                }
                else {
                    continue;
                }

            }

            supplementTarget.AddClone(supplementMap);
            supplementTarget = supplementMaps;
        }

        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence supplementMapSequence = supplementMaps;
        
        // Four empty-string sequences are built for k. The fourth is passed directly rather than
        // through an alias, with the same effect.
        supplementValue1 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(supplementValue1, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementArg1 = supplementValue1;
        
        supplementValue2 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(supplementValue2, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementArg2 = supplementValue2;
        
        supplementValue3 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(supplementValue3, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence supplementArg3 = supplementValue3;
        
        supplementValue4 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(supplementValue4, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        // No temporary tree is open here, so whatever k writes goes straight into Company after
        // any CompanyName element.
        k(supplementRuntime, supplementName, supplementMapSequence, supplementArg1, supplementArg2, supplementArg3, supplementValue4, "", "", "", company);
        
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime departmentRuntime = runtime;
        
        // Department repeats the Supplement steps with its own sequences, so neither field's kept
        // entries leak into the other.
        global::System.Xml.XPath.XPathNavigator departmentName = runtime.TextRtfConstruction("Department", @"file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        
        departmentMaps =  global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(departmentMaps);
        
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence departmentTarget = departmentMaps;
        
        int departmentIndex;
        // The Department filter accepts "Department" or the prefixed "_Department" form.
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> departmentMapList = mapElements(runtime);
        departmentIndex = -1;
        for (;;) {
            departmentIndex = departmentIndex + 1;
            if ((departmentIndex >= departmentMapList.Count)) {
                break;
            }
            global::System.Xml.XPath.XPathNavigator departmentMap = departmentMapList[departmentIndex];
            departmentNav = SyncToNavigator(departmentNav, departmentMap);
            if ((departmentNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(departmentNav.Value, "Department"))) {
            }
            else {
                prefixedDepartmentNav = SyncToNavigator(prefixedDepartmentNav, departmentMap);
                if ((prefixedDepartmentNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(prefixedDepartmentNav.Value, ((string)(string.Concat(compPrefix(runtime).Value, "_Department")))))) {
                }
                else {
                    continue;
                }

            }

            departmentTarget.AddClone(departmentMap);
            departmentTarget = departmentMaps;
        }

        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence departmentMapSequence = departmentMaps;
        
        departmentValue1 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(departmentValue1, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentArg1 = departmentValue1;
        
        departmentValue2 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(departmentValue2, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentArg2 = departmentValue2;
        
        departmentValue3 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(departmentValue3, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence departmentArg3 = departmentValue3;
        
        departmentValue4 =  global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(departmentValue4, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        
        // Runs after the Supplement call, so its output follows Supplement's inside Company.
        // Swapping the two calls would swap their order.
        k(departmentRuntime, departmentName, departmentMapSequence, departmentArg1, departmentArg2, departmentArg3, departmentValue4, "", "", "", company);
        
        // Each call gets its own fresh "business" text tree. Swapping the e and f calls changes
        // the order of what they write.
        e(runtime, company, runtime.TextRtfConstruction("business", @"file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
        
        f(runtime, company, runtime.TextRtfConstruction("business", @"file:///c:/Users/DevUser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
        
        output.WriteEndElement();
    }
}
#pragma warning restore 1591
