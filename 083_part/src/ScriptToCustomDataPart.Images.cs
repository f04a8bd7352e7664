public static partial class ScriptToCustomDataPart {
    private static void p(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator imageElement, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> relativUrl) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence ancestorIds = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator ancestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.XPath.XPathNavigator ancestorNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XPathPrecedingDocOrderIterator precedingImages = default(System.Xml.Xsl.Runtime.XPathPrecedingDocOrderIterator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator precedingAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.XPath.XPathNavigator precedingAncestorNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenSeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator whenNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondarySeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator secondaryNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator groupAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence groupWhenSeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator groupWhenNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence groupSecondarySeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator groupSecondaryNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.DescendantIterator groupImages = default(System.Xml.Xsl.Runtime.DescendantIterator);
        System.Xml.XPath.XPathNavigator groupRootNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator groupImageIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator groupImageSelfNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator groupImageAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.DescendantIterator groupEmptyImages = default(System.Xml.Xsl.Runtime.DescendantIterator);
        System.Xml.XPath.XPathNavigator groupEmptyRootNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator groupEmptyIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator groupEmptySelfNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator groupEmptyAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator groupCheck = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.DescendantIterator images = default(System.Xml.Xsl.Runtime.DescendantIterator);
        System.Xml.XPath.XPathNavigator rootNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator imageIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator imageSelfNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator imageAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.DescendantIterator emptyImages = default(System.Xml.Xsl.Runtime.DescendantIterator);
        System.Xml.XPath.XPathNavigator emptyRootNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator emptyIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator emptySelfNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator emptyAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.XPathPrecedingDocOrderIterator otherPrecedingImages = default(System.Xml.Xsl.Runtime.XPathPrecedingDocOrderIterator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator otherAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.XPath.XPathNavigator otherAncestorNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        ancestorIds = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ancestorIds);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence ancestorIdsBuilder = ancestorIds;
        ancestors.Create(imageElement, runtime.GetNameFilter(0), false);
        while (true) {
            if (!ancestors.MoveNext()) {
                break;
            }
            ancestorNav = SyncToNavigator(ancestorNav, ancestors.Current);
            if (ancestorNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                ancestorIdsBuilder.AddClone(ancestorNav);
                ancestorIdsBuilder = ancestorIds;
            }
        }
        precedingImages.Create(imageElement, runtime.GetNameFilter(6));
        while (true) {
            if (!precedingImages.MoveNext()) {
                break;
            }
            precedingAncestors.Create(precedingImages.Current, runtime.GetNameFilter(0), false);
            bool sharesAncestor = false;
            while (precedingAncestors.MoveNext()) {
                precedingAncestorNav = SyncToNavigator(precedingAncestorNav, precedingAncestors.Current);
                if (!precedingAncestorNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                    continue;
                }
                for (int index = 0; index < ((System.Collections.Generic.ICollection<System.Xml.XPath.XPathNavigator>)(ancestorIds)).Count; index++) {
                    System.Xml.XPath.XPathNavigator ancestorId = ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(ancestorIds))[index];
                    if (string.Equals(precedingAncestorNav.Value, ancestorId.Value)) {
                        sharesAncestor = true;
                        break;
                    }
                }
                if (sharesAncestor) {
                    break;
                }
            }
            if (!sharesAncestor) {
                continue;
            }
            // The candidate's when attribute (atomized name 11) is evaluated by evaluateConditions
            // inside a temporary result tree. Its string value is compared with "true" further
            // down, and the capture keeps this text out of the caller's output.
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime whenRuntime = runtime;
            System.Xml.XPath.XPathNavigator whenContext = precedingImages.Current;
            whenSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(whenSeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenBuilder = whenSeq;
            whenNav = SyncToNavigator(whenNav, precedingImages.Current);
            // When the attribute is absent, whenSeq stays empty but evaluateConditions is still
            // called with the empty sequence.
            if (whenNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                whenBuilder.AddClone(whenNav);
                whenBuilder = whenSeq;
            }
            evaluateConditions(whenRuntime, whenContext, whenSeq, relativUrl, "", "", "");
            // EndRtfConstruction returns the captured tree and hands back, through the out
            // parameter, the writer that was active before StartRtfConstruction.
            System.Xml.XPath.XPathNavigator whenResult = runtime.EndRtfConstruction(out output);
            // The second attribute (atomized name 12) goes through evaluateConditionsIfNotEmpty in
            // the same way. A result of exactly "true" here vetoes the candidate, because each
            // verdict below needs it not to equal "true".
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime secondaryRuntime = runtime;
            System.Xml.XPath.XPathNavigator secondaryContext = precedingImages.Current;
            secondarySeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(secondarySeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondaryBuilder = secondarySeq;
            secondaryNav = SyncToNavigator(secondaryNav, precedingImages.Current);
            if (secondaryNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                secondaryBuilder.AddClone(secondaryNav);
                secondaryBuilder = secondarySeq;
            }
            evaluateConditionsIfNotEmpty(secondaryRuntime, secondaryContext, secondarySeq, relativUrl, "", "", "");
            System.Xml.XPath.XPathNavigator secondaryResult = runtime.EndRtfConstruction(out output);
            // Visits every filter-3 ancestor of the candidate, outermost first in document order.
            // It evaluates both condition attributes on that ancestor as well, and writes one
            // verdict per ancestor.
            groupAncestors.Create(precedingImages.Current, runtime.GetNameFilter(3), false);
            while (true) {
                if (!groupAncestors.MoveNext()) {
                    break;
                }
                // Holds the writer that is active when the iteration starts, so that the verdict
                // goes there and not into one of the two temporary trees built next.
                System.Xml.Xsl.Runtime.XmlQueryOutput groupOutput = output;
                runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime groupWhenRuntime = runtime;
                System.Xml.XPath.XPathNavigator groupWhenContext = groupAncestors.Current;
                groupWhenSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(groupWhenSeq);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence groupWhenBuilder = groupWhenSeq;
                groupWhenNav = SyncToNavigator(groupWhenNav, groupAncestors.Current);
                if (groupWhenNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    groupWhenBuilder.AddClone(groupWhenNav);
                    groupWhenBuilder = groupWhenSeq;
                }
                // The group's conditions are evaluated with the ancestor itself as context, just
                // as the candidate's were evaluated with the candidate as context.
                evaluateConditions(groupWhenRuntime, groupWhenContext, groupWhenSeq, relativUrl, "", "", "");
                System.Xml.XPath.XPathNavigator groupWhenResult = runtime.EndRtfConstruction(out output);
                runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime groupSecondaryRuntime = runtime;
                System.Xml.XPath.XPathNavigator groupSecondaryContext = groupAncestors.Current;
                groupSecondarySeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(groupSecondarySeq);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence groupSecondaryBuilder = groupSecondarySeq;
                groupSecondaryNav = SyncToNavigator(groupSecondaryNav, groupAncestors.Current);
                if (groupSecondaryNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                    groupSecondaryBuilder.AddClone(groupSecondaryNav);
                    groupSecondaryBuilder = groupSecondarySeq;
                }
                evaluateConditionsIfNotEmpty(groupSecondaryRuntime, groupSecondaryContext, groupSecondarySeq, relativUrl, "", "", "");
                System.Xml.XPath.XPathNavigator groupSecondaryResult = runtime.EndRtfConstruction(out output);
                // This is the default verdict. It becomes "true" only if all four condition tests
                // pass, a matching image exists, and no matching image carries the empty-image
                // value.
                string groupResult = "false";
                // All four tests compare whole string values: both when results must be exactly
                // "true" and neither secondary result may be exactly "true". For example, a
                // secondary result of "true " with a trailing space does not veto.
                if (string.Equals(whenResult.Value, "true") && !string.Equals(secondaryResult.Value, "true") && string.Equals(groupWhenResult.Value, "true") && !string.Equals(groupSecondaryResult.Value, "true")) {
                    bool imageFound = false;
                    // The search covers the whole document. The navigator is moved to the root,
                    // and every descendant matching filter 6 is scanned, not only those inside
                    // this group.
                    groupRootNav = SyncToNavigator(groupRootNav, groupAncestors.Current);
                    groupRootNav.MoveToRoot();
                    groupImages.Create(groupRootNav, runtime.GetNameFilter(6), false);
                    while (groupImages.MoveNext()) {
                        groupImageIdNav = SyncToNavigator(groupImageIdNav, groupImages.Current);
                        if (groupImageIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                            string imageId = groupImageIdNav.Value;
                            groupImageSelfNav = SyncToNavigator(groupImageSelfNav, groupImages.Current);
                            // Keeps an image whose attribute 2 equals the whitespace-normalized
                            // form of the same attribute on the same node. For example, "img1" and
                            // "img 1" pass, while " img1" (normalized to "img1") and "img  1"
                            // (normalized to "img 1") fail.
                            if (string.Equals(imageId, System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!groupImageSelfNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : groupImageSelfNav.Value))) {
                                // The image must also have at least one ancestor matching filter
                                // 7. MoveNext returning true is enough; the ancestor itself is
                                // never read.
                                groupImageAncestors.Create(groupImages.Current, runtime.GetNameFilter(7), false);
                                if (groupImageAncestors.MoveNext()) {
                                    imageFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    // A second document-wide scan, using the same filters, looks for any such
                    // image whose full text equals custompart_emptyImage's value. A single such
                    // image anywhere in the document keeps the verdict "false".
                    if (imageFound) {
                        bool emptyImageFound = false;
                        groupEmptyRootNav = SyncToNavigator(groupEmptyRootNav, groupAncestors.Current);
                        groupEmptyRootNav.MoveToRoot();
                        groupEmptyImages.Create(groupEmptyRootNav, runtime.GetNameFilter(6), false);
                        while (groupEmptyImages.MoveNext()) {
                            groupEmptyIdNav = SyncToNavigator(groupEmptyIdNav, groupEmptyImages.Current);
                            if (groupEmptyIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                                string emptyImageId = groupEmptyIdNav.Value;
                                groupEmptySelfNav = SyncToNavigator(groupEmptySelfNav, groupEmptyImages.Current);
                                if (string.Equals(emptyImageId, System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!groupEmptySelfNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : groupEmptySelfNav.Value))) {
                                    groupEmptyAncestors.Create(groupEmptyImages.Current, runtime.GetNameFilter(7), false);
                                    // custompart_emptyImage is read again for each candidate, and
                                    // the comparison is exact string equality on the element's
                                    // concatenated text.
                                    if (groupEmptyAncestors.MoveNext() && string.Equals(groupEmptyImages.Current.Value, custompart_emptyImage(runtime).Value)) {
                                        emptyImageFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!emptyImageFound) {
                            groupResult = "true";
                        }
                    }
                }
                // The verdict is written as plain text, so successive verdicts run together. For
                // example, two group ancestors that give "false" and then "true" produce
                // "falsetrue".
                groupOutput.WriteStringUnchecked(groupResult);
            }
            // When the candidate has no filter-3 ancestor at all, exactly one verdict is written
            // for it. That verdict is based on its own two condition results and the same two
            // document-wide scans.
            groupCheck.Create(precedingImages.Current, runtime.GetNameFilter(3), false);
            if (!groupCheck.MoveNext()) {
                System.Xml.Xsl.Runtime.XmlQueryOutput imageOutput = output;
                string imageResult = "false";
                // This is the same test as the group case, minus the two group-level conditions.
                if (string.Equals(whenResult.Value, "true") && !string.Equals(secondaryResult.Value, "true")) {
                    bool imageFound = false;
                    rootNav = SyncToNavigator(rootNav, precedingImages.Current);
                    rootNav.MoveToRoot();
                    // This scan and the empty-image scan below start from the root of the
                    // candidate's document and use the same filters 6 and 7 as the group branch.
                    images.Create(rootNav, runtime.GetNameFilter(6), false);
                    while (images.MoveNext()) {
                        imageIdNav = SyncToNavigator(imageIdNav, images.Current);
                        if (imageIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                            string imageId = imageIdNav.Value;
                            imageSelfNav = SyncToNavigator(imageSelfNav, images.Current);
                            if (string.Equals(imageId, System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!imageSelfNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : imageSelfNav.Value))) {
                                imageAncestors.Create(images.Current, runtime.GetNameFilter(7), false);
                                if (imageAncestors.MoveNext()) {
                                    imageFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (imageFound) {
                        bool emptyImageFound = false;
                        emptyRootNav = SyncToNavigator(emptyRootNav, precedingImages.Current);
                        emptyRootNav.MoveToRoot();
                        emptyImages.Create(emptyRootNav, runtime.GetNameFilter(6), false);
                        while (emptyImages.MoveNext()) {
                            emptyIdNav = SyncToNavigator(emptyIdNav, emptyImages.Current);
                            if (emptyIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                                string emptyImageId = emptyIdNav.Value;
                                emptySelfNav = SyncToNavigator(emptySelfNav, emptyImages.Current);
                                if (string.Equals(emptyImageId, System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!emptySelfNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : emptySelfNav.Value))) {
                                    emptyAncestors.Create(emptyImages.Current, runtime.GetNameFilter(7), false);
                                    if (emptyAncestors.MoveNext() && string.Equals(emptyImages.Current.Value, custompart_emptyImage(runtime).Value)) {
                                        emptyImageFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!emptyImageFound) {
                            imageResult = "true";
                        }
                    }
                }
                imageOutput.WriteStringUnchecked(imageResult);
            }
        }
        // Repeats the shared-value search from the first loop, stopping at the first preceding
        // filter-6 node that shares a value. Its only purpose is to decide whether the closing
        // "false" is written.
        bool sharedImageFound = false;
        otherPrecedingImages.Create(imageElement, runtime.GetNameFilter(6));
        while (!sharedImageFound && otherPrecedingImages.MoveNext()) {
            otherAncestors.Create(otherPrecedingImages.Current, runtime.GetNameFilter(0), false);
            while (otherAncestors.MoveNext()) {
                otherAncestorNav = SyncToNavigator(otherAncestorNav, otherAncestors.Current);
                if (!otherAncestorNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                    continue;
                }
                for (int index = 0; index < ((System.Collections.Generic.ICollection<System.Xml.XPath.XPathNavigator>)(ancestorIds)).Count; index++) {
                    System.Xml.XPath.XPathNavigator ancestorId = ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(ancestorIds))[index];
                    if (string.Equals(otherAncestorNav.Value, ancestorId.Value)) {
                        sharedImageFound = true;
                        break;
                    }
                }
                if (sharedImageFound) {
                    break;
                }
            }
        }
        // If no candidate shares a value, nothing has been written yet, so this single "false" is
        // the whole result and q goes on.
        if (!sharedImageFound) {
            output.WriteStringUnchecked("false");
        }
    }

    /// <summary>
    /// For an element whose qualified name is exactly "Image", writes the value of the image it
    /// points to, the empty-image value, or nothing. It first captures p's verdicts and does
    /// nothing further if they contain "true". Otherwise it evaluates the element's two condition
    /// attributes against contextNode. On success it writes the text of the first document image
    /// with the same normalized attribute 2; on failure it may write the empty-image value,
    /// depending on withEmptyImageDefault and r. It finally writes an error text when the when
    /// attribute contains both the OR and the AND marker.
    /// </summary>
    private static void q(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator contextNode, System.Xml.XPath.XPathNavigator imageElement, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> relativUrl, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> withEmptyImageDefault) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenSeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator whenNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondarySeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator secondaryNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.DescendantIterator images = default(System.Xml.Xsl.Runtime.DescendantIterator);
        System.Xml.XPath.XPathNavigator rootNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator imageIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator elementIdNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.AncestorDocOrderIterator imageAncestors = default(System.Xml.Xsl.Runtime.AncestorDocOrderIterator);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence falseSeq = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        System.Xml.XPath.XPathNavigator orNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator andNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator errorNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        string prefix = imageElement.Prefix;
        string localName = imageElement.LocalName;
        // The name is compared as prefix:local, so a prefixed element such as x:Image does not
        // match and the method writes nothing.
        if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "Image")) {
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            // p's verdicts are captured into a temporary tree, so none of its "true"/"false" text
            // reaches the caller's output.
            p(runtime, imageElement, relativUrl);
            System.Xml.XPath.XPathNavigator alreadyShown = runtime.EndRtfConstruction(out output);
            // This is a substring test on the concatenated verdicts. For example, "falsefalse"
            // continues, while "falsetruefalse" skips everything below, including the OR/AND error
            // check.
            if (!System.Xml.Xsl.Runtime.XsltFunctions.Contains(alreadyShown.Value, "true")) {
                runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime whenRuntime = runtime;
                // The attributes are read from imageElement but evaluated with contextNode as
                // context, whereas p uses the candidate node for both.
                System.Xml.XPath.XPathNavigator whenContext = contextNode;
                whenSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(whenSeq);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenBuilder = whenSeq;
                whenNav = SyncToNavigator(whenNav, imageElement);
                if (whenNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    whenBuilder.AddClone(whenNav);
                    whenBuilder = whenSeq;
                }
                evaluateConditions(whenRuntime, whenContext, whenSeq, relativUrl, "", "", "");
                System.Xml.XPath.XPathNavigator whenResult = runtime.EndRtfConstruction(out output);
                runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime secondaryRuntime = runtime;
                System.Xml.XPath.XPathNavigator secondaryContext = contextNode;
                secondarySeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(secondarySeq);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondaryBuilder = secondarySeq;
                secondaryNav = SyncToNavigator(secondaryNav, imageElement);
                if (secondaryNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                    secondaryBuilder.AddClone(secondaryNav);
                    secondaryBuilder = secondarySeq;
                }
                evaluateConditionsIfNotEmpty(secondaryRuntime, secondaryContext, secondarySeq, relativUrl, "", "", "");
                System.Xml.XPath.XPathNavigator secondaryResult = runtime.EndRtfConstruction(out output);
                // Both captured results are compared as whole strings; only a when result of
                // exactly "true" with a secondary result other than "true" selects the lookup
                // branch.
                if (string.Equals(whenResult.Value, "true") && !string.Equals(secondaryResult.Value, "true")) {
                    // Holds the writer that receives the image value, which is either the
                    // looked-up text or the empty string.
                    System.Xml.Xsl.Runtime.XmlQueryOutput imageOutput = output;
                    bool imageFound = false;
                    // The lookup runs over the document that contains contextNode, starting from
                    // its root and visiting every descendant that matches filter 6.
                    rootNav = SyncToNavigator(rootNav, contextNode);
                    rootNav.MoveToRoot();
                    images.Create(rootNav, runtime.GetNameFilter(6), false);
                    while (images.MoveNext()) {
                        imageIdNav = SyncToNavigator(imageIdNav, images.Current);
                        if (imageIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                            string imageId = imageIdNav.Value;
                            elementIdNav = SyncToNavigator(elementIdNav, imageElement);
                            // Each document image's attribute 2 is compared with imageElement's
                            // attribute 2 after whitespace normalization. For example, " logo " on
                            // imageElement becomes "logo" and matches an image whose attribute is
                            // "logo". A missing attribute on imageElement becomes "" and matches
                            // only images with an empty attribute.
                            if (string.Equals(imageId, System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!elementIdNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : elementIdNav.Value))) {
                                imageAncestors.Create(images.Current, runtime.GetNameFilter(7), false);
                                // A match also needs some ancestor matching filter 7. The first
                                // image that meets both tests ends the scan.
                                if (imageAncestors.MoveNext()) {
                                    imageFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    // After the break, images.Current still sits on the matching image. If the
                    // scan runs out without a match, an empty string is written instead.
                    string imageValue = imageFound ? images.Current.Value : "";
                    imageOutput.WriteString(imageValue);
                } else {
                    System.Xml.Xsl.Runtime.XsltLibrary library = runtime.XsltFunctions;
                    double equalityOperator = 1d;
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> emptyImageDefault = withEmptyImageDefault;
                    // The default is compared with the atomized string "false" through the
                    // runtime's XPath equality operator, not through a plain string comparison.
                    falseSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(falseSeq, (System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("false", 1, runtime)));
                    if (library.EqualityOperator(equalityOperator, emptyImageDefault, (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>)(falseSeq))) {
                        runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                        // r's output is captured. Only text exactly equal to "false" lets the
                        // empty-image value be written; any other text, including an empty result,
                        // writes nothing.
                        r(runtime, imageElement, relativUrl);
                        System.Xml.XPath.XPathNavigator otherImageResult = runtime.EndRtfConstruction(out output);
                        if (string.Equals(otherImageResult.Value, "false")) {
                            output.WriteString(custompart_emptyImage(runtime).Value);
                        }
                    }
                }
                // The OR/AND check runs whether or not the when condition held, but only for Image
                // elements that got past the p check.
                orNav = SyncToNavigator(orNav, imageElement);
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(!orNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : orNav.Value, orCondition(runtime).Value)) {
                    andNav = SyncToNavigator(andNav, imageElement);
                    // The error is reported only when the when attribute contains both
                    // orCondition's value and andCondition's value as substrings. The message then
                    // ends with the attribute's raw value in square brackets.
                    if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(!andNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : andNav.Value, andCondition(runtime).Value)) {
                        System.Xml.Xsl.Runtime.XmlQueryOutput errorOutput = output;
                        string errorText = "ERROR:When-Condition with OR- and AND-Condition is not allowed [";
                        errorNav = SyncToNavigator(errorNav, imageElement);
                        errorOutput.WriteString(string.Concat(errorText, !errorNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : errorNav.Value, "]"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// For an element whose qualified name is exactly "Snippet", evaluates its when attribute and
    /// second attribute with contextNode as context. If the first result is exactly "true" and the
    /// second is not, it writes one delimited record made of attribute 2, attribute 23 and the
    /// element's full text. In every other case it writes nothing.
    /// </summary>
    private static void s(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator contextNode, System.Xml.XPath.XPathNavigator snippet, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> relativUrl) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        string prefix = snippet.Prefix;
        string localName = snippet.LocalName;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenSeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator whenNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondarySeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator secondaryNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator secondaryResult = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator idNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator typeNav = default(System.Xml.XPath.XPathNavigator);
        // Prefixed names such as x:Snippet do not match.
        if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "Snippet")) {
            // Both condition results are captured first and compared as whole strings before any
            // output is written.
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime whenRuntime = runtime;
            System.Xml.XPath.XPathNavigator whenContext = contextNode;
            whenSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(whenSeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenBuilder = whenSeq;
            whenNav = SyncToNavigator(whenNav, snippet);
            if (whenNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                whenBuilder.AddClone(whenNav);
                whenBuilder = whenSeq;
            }
            evaluateConditions(whenRuntime, whenContext, whenSeq, relativUrl, "", "", "");
            System.Xml.XPath.XPathNavigator whenResult = runtime.EndRtfConstruction(out output);
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime secondaryRuntime = runtime;
            System.Xml.XPath.XPathNavigator secondaryContext = contextNode;
            secondarySeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(secondarySeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondaryBuilder = secondarySeq;
            secondaryNav = SyncToNavigator(secondaryNav, snippet);
            if (secondaryNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                secondaryBuilder.AddClone(secondaryNav);
                secondaryBuilder = secondarySeq;
            }
            evaluateConditionsIfNotEmpty(secondaryRuntime, secondaryContext, secondarySeq, relativUrl, "", "", "");
            secondaryResult = runtime.EndRtfConstruction(out output);
            // For example, attribute 2 "S1", attribute 23 "html" and text "Hi" produce
            // "##StartSnippet::#ID:S1#TYPE:html#CONTENT:Hi#EndSnippet##". A missing attribute
            // leaves its field empty, but its marker is still written.
            if (string.Equals(whenResult.Value, "true") && !string.Equals(secondaryResult.Value, "true")) {
                output.WriteString("##StartSnippet::");
                output.WriteString("#ID:");
                System.Xml.Xsl.Runtime.XmlQueryOutput idOutput = output;
                idNav = SyncToNavigator(idNav, snippet);
                idOutput.WriteString(!idNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? "" : idNav.Value);
                output.WriteString("#TYPE:");
                System.Xml.Xsl.Runtime.XmlQueryOutput typeOutput = output;
                typeNav = SyncToNavigator(typeNav, snippet);
                typeOutput.WriteString(!typeNav.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) ? "" : typeNav.Value);
                output.WriteString("#CONTENT:");
                // snippet.Value concatenates all descendant text, so nested elements add their
                // text without their tags.
                output.WriteString(snippet.Value);
                output.WriteString("#EndSnippet##");
            }
        }
    }
    /// <summary>
    /// Writes one localized text for element, chosen among its direct child elements with atomized
    /// name 38. With no such child, it writes the element's own string value. If no child carries
    /// attribute 39, or none carries one equal to lcid_norm's value, it writes the first child's
    /// text; otherwise it writes the text of the first child whose attribute 39 equals that value.
    /// For example, children A (39="x") and B (39="y") give B's text when lcid_norm is "y" and A's
    /// text when it is "z".
    /// </summary>
    private static void t(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator element) {
        System.Xml.Xsl.Runtime.ElementContentIterator textItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.ElementContentIterator lcidItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator lcidNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator firstItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.ElementContentIterator matchingItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator matchingNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator fallbackItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.ElementContentIterator selectedItems = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator selectedNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // The writer is taken before the text is chosen, and exactly one string, possibly empty,
        // is written to it at the end.
        System.Xml.Xsl.Runtime.XmlQueryOutput textOutput = output;
        // ElementContentIterator visits only direct child elements with this local name and
        // namespace; deeper descendants are ignored.
        textItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
        string text;
        // With no matching child, the element's full string value is written, which includes the
        // text of any other children.
        if (!textItems.MoveNext()) {
            text = element.Value;
        } else {
            bool hasLcid = false;
            // This first pass only checks whether any child has attribute 39 at all, whatever its
            // value.
            lcidItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
            while (lcidItems.MoveNext()) {
                lcidNav = SyncToNavigator(lcidNav, lcidItems.Current);
                if (lcidNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
                    hasLcid = true;
                    break;
                }
            }
            if (!hasLcid) {
                firstItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                // Both fallback branches take the first matching child's text, whatever its
                // attribute 39 holds.
                text = firstItems.MoveNext() ? firstItems.Current.Value : "";
            } else {
                bool hasMatchingLcid = false;
                matchingItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                while (matchingItems.MoveNext()) {
                    matchingNav = SyncToNavigator(matchingNav, matchingItems.Current);
                    // lcid_norm is evaluated again for each child, and the comparison is exact
                    // string equality without normalization.
                    if (matchingNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1)) && string.Equals(matchingNav.Value, lcid_norm(runtime).Value)) {
                        hasMatchingLcid = true;
                        break;
                    }
                }
                if (!hasMatchingLcid) {
                    fallbackItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    text = fallbackItems.MoveNext() ? fallbackItems.Current.Value : "";
                } else {
                    // Pre-set to "" so that text is definitely assigned. The scan below reaches a
                    // match, because the previous loop found one using the same test on the same
                    // children.
                    text = "";
                    selectedItems.Create(element, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    while (selectedItems.MoveNext()) {
                        selectedNav = SyncToNavigator(selectedNav, selectedItems.Current);
                        if (selectedNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1)) && string.Equals(selectedNav.Value, lcid_norm(runtime).Value)) {
                            text = selectedItems.Current.Value;
                            break;
                        }
                    }
                }
            }
        }
        textOutput.WriteString(text);
    }
    /// <summary>
    /// For an element whose qualified name is exactly "Condition", evaluates its when attribute and
    /// second attribute with contextNode as context. It calls h with the element when the first
    /// result is exactly "true" and the second is not. The OR/AND error check then runs regardless
    /// of that outcome, writing the error text when the when attribute contains both the
    /// orCondition value and the andCondition value.
    /// </summary>
    private static void u(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator contextNode, System.Xml.XPath.XPathNavigator condition, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> relativUrl) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        string prefix = condition.Prefix;
        string localName = condition.LocalName;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenSeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator whenNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondarySeq = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator secondaryNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator secondaryResult = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator orNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator andNav = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator errorNav = default(System.Xml.XPath.XPathNavigator);
        // Prefixed names such as x:Condition do not match, and nothing is written for them.
        if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "Condition")) {
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime whenRuntime = runtime;
            System.Xml.XPath.XPathNavigator whenContext = contextNode;
            whenSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(whenSeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence whenBuilder = whenSeq;
            whenNav = SyncToNavigator(whenNav, condition);
            if (whenNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                whenBuilder.AddClone(whenNav);
                whenBuilder = whenSeq;
            }
            evaluateConditions(whenRuntime, whenContext, whenSeq, relativUrl, "", "", "");
            System.Xml.XPath.XPathNavigator whenResult = runtime.EndRtfConstruction(out output);
            // The second attribute (atomized name 12) goes through evaluateConditionsIfNotEmpty,
            // and a result of exactly "true" blocks the call to h.
            runtime.StartRtfConstruction("file:///c:/Users/DevUser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            System.Xml.Xsl.Runtime.XmlQueryRuntime secondaryRuntime = runtime;
            System.Xml.XPath.XPathNavigator secondaryContext = contextNode;
            secondarySeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(secondarySeq);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence secondaryBuilder = secondarySeq;
            secondaryNav = SyncToNavigator(secondaryNav, condition);
            if (secondaryNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                secondaryBuilder.AddClone(secondaryNav);
                secondaryBuilder = secondarySeq;
            }
            evaluateConditionsIfNotEmpty(secondaryRuntime, secondaryContext, secondarySeq, relativUrl, "", "", "");
            secondaryResult = runtime.EndRtfConstruction(out output);
            if (string.Equals(whenResult.Value, "true") && !string.Equals(secondaryResult.Value, "true")) {
                // No capture is open at this point, so whatever h writes goes straight to this
                // method's current output.
                h(runtime, condition, relativUrl);
            }
            // Unlike in q, this check is reached for every Condition element, because there is no
            // earlier gate like p.
            orNav = SyncToNavigator(orNav, condition);
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(!orNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : orNav.Value, orCondition(runtime).Value)) {
                andNav = SyncToNavigator(andNav, condition);
                // The message is written after any output from h, with the when attribute's raw
                // value inside the square brackets.
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(!andNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : andNav.Value, andCondition(runtime).Value)) {
                    System.Xml.Xsl.Runtime.XmlQueryOutput errorOutput = output;
                    string errorText = "ERROR:When-Condition with OR- and AND-Condition is not allowed [";
                    errorNav = SyncToNavigator(errorNav, condition);
                    errorOutput.WriteString(string.Concat(errorText, !errorNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : errorNav.Value, "]"));
                }
            }
        }
    }
}
