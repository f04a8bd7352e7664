/*
 * Writes one Person element to the runtime's output and fills it with ten fields taken from a
 * person navigator: Title, LastName, FirstName, SecondName, NickName, Initials, Birthday,
 * Profession, Position and SalutationShort. Each field follows the same path. A label node is
 * built for the output field, and a fresh list from mapElements is scanned for entries whose
 * attribute value names that field, either plainly or behind the prefix from persPrefix. The
 * matches, a fixed set of argument sequences and the person navigator then go to k.
 * func_fullConversion runs last, and the Person element is closed only after all ten fields and
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;


public static partial class ContactMappingConverter {
    
    /// <summary>
    /// Fields are handled strictly in the order written here, one after another, all sharing the
    /// same runtime and person navigator. Each field uses only its own locals, so one field's scan
    /// cannot disturb another's. Reordering the blocks changes the order of the calls to k, and of
    /// anything they write, inside the Person element.
    /// </summary>
    private static void mapPerson(XmlQueryRuntime runtime, XPathNavigator person) {
        // Every local starts as null. Each field has its own group: a mapping list, one navigator
        // per attribute test, and four argument sequences. LastName has four navigators because it
        // accepts four spellings. Birthday's first sequence is a node sequence rather than an item
        // sequence, because its first argument is a built node instead of an atomic value.
        XmlQueryNodeSequence titleMappings = default(XmlQueryNodeSequence);
        XPathNavigator titleNav = default(XPathNavigator);
        XPathNavigator titlePrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence titleSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence titleSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence titleSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence titleSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence lastNameMappings = default(XmlQueryNodeSequence);
        XPathNavigator lastNameNameNav = default(XPathNavigator);
        XPathNavigator lastNamePrefixedNameNav = default(XPathNavigator);
        XPathNavigator lastNameNav = default(XPathNavigator);
        XPathNavigator lastNamePrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence lastNameSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence lastNameSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence lastNameSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence lastNameSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence firstNameMappings = default(XmlQueryNodeSequence);
        XPathNavigator firstNameNav = default(XPathNavigator);
        XPathNavigator firstNamePrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence firstNameSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence firstNameSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence firstNameSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence firstNameSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence secondNameMappings = default(XmlQueryNodeSequence);
        XPathNavigator secondNameNav = default(XPathNavigator);
        XPathNavigator secondNamePrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence secondNameSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence secondNameSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence secondNameSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence secondNameSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence nickNameMappings = default(XmlQueryNodeSequence);
        XPathNavigator nickNameNav = default(XPathNavigator);
        XPathNavigator nickNamePrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence nickNameSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence nickNameSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence nickNameSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence nickNameSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence initialsMappings = default(XmlQueryNodeSequence);
        XPathNavigator initialsNav = default(XPathNavigator);
        XPathNavigator initialsPrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence initialsSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence initialsSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence initialsSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence initialsSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence birthDateMappings = default(XmlQueryNodeSequence);
        XPathNavigator birthDateNav = default(XPathNavigator);
        XPathNavigator birthDatePrefixedNav = default(XPathNavigator);
        XmlQueryNodeSequence birthDateSeq1 = default(XmlQueryNodeSequence);
        XmlQueryItemSequence birthDateSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence birthDateSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence birthDateSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence professionMappings = default(XmlQueryNodeSequence);
        XPathNavigator professionNav = default(XPathNavigator);
        XPathNavigator professionPrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence professionSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence professionSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence professionSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence professionSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence positionMappings = default(XmlQueryNodeSequence);
        XPathNavigator positionNav = default(XPathNavigator);
        XPathNavigator positionPrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence positionSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence positionSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence positionSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence positionSeq4 = default(XmlQueryItemSequence);
        XmlQueryNodeSequence salutationMappings = default(XmlQueryNodeSequence);
        XPathNavigator salutationNav = default(XPathNavigator);
        XPathNavigator salutationPrefixedNav = default(XPathNavigator);
        XmlQueryItemSequence salutationSeq1 = default(XmlQueryItemSequence);
        XmlQueryItemSequence salutationSeq2 = default(XmlQueryItemSequence);
        XmlQueryItemSequence salutationSeq3 = default(XmlQueryItemSequence);
        XmlQueryItemSequence salutationSeq4 = default(XmlQueryItemSequence);
        // One output writer is taken once and shared by the whole method. The element opened next
        // is closed on the final line with this same writer.
        XmlQueryOutput output = runtime.Output;
        // Opens the Person element before any field is processed, so everything written to this
        // output until the matching WriteEndElement ends up nested inside it.
        output.WriteStartElementLocalName("Person");
        // The runtime reference is copied into a per-field local that is passed to k as its first
        // argument. Each later field repeats this pattern with its own copy.
        XmlQueryRuntime titleRuntime = runtime;
        // Builds a text node whose content is the output field name. It is passed to k as the
        // label for this field, so the string here decides the field's name in the result rather
        // than the attribute value matched below.
        XPathNavigator titleField = runtime.TextRtfConstruction("Title", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        // Because titleMappings is still null here, CreateOrReuse gives back an empty node
        // sequence. Matching entries are then appended to it by the loop that follows.
        titleMappings = XmlQueryNodeSequence.CreateOrReuse(titleMappings);
        XmlQueryNodeSequence titleTarget = titleMappings;
        int titleIndex;
        // mapElements is called again for every field instead of once for the whole method. Each
        // field therefore scans whatever list that call returns at that point, using its own index
        // and its own list reference.
        IList<XPathNavigator> titleElements = mapElements(runtime);
        // The index starts at -1 and is incremented before the bound check, so the first element
        // read is index 0. For a list of 3 entries, indexes 0, 1 and 2 are read, and the loop
        // breaks when the index reaches 3. An empty list breaks at once and leaves the mapping
        // list empty.
        titleIndex = -1;
        XPathNavigator titleElement;
        while (true) {
            // Incrementing at the top, before the bound test, is what lets the continue statements
            // further down move to the next entry without skipping the increment.
            titleIndex = (titleIndex + 1);
            if ((titleIndex < titleElements.Count)) {
            }
            else {
                break;
            }
            // Reads the current entry. The same navigator object stays in the list, and only
            // clones of it are stored, so the list itself is not changed by this method.
            titleElement = titleElements[titleIndex];
            // MoveToAttribute moves a navigator onto the attribute when it succeeds, so the
            // navigator is first synced to the current entry. Without this it could still sit on
            // the previous entry's attribute.
            titleNav = SyncToNavigator(titleNav, titleElement);
            // The first test moves to the attribute whose local name and namespace come from the
            // runtime's atomized name table at indexes 3 and 1, and compares its value ordinally
            // and case-sensitively with "Title". If the attribute is missing, MoveToAttribute
            // returns false and the value is never read.
            if ((titleNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(titleNav.Value, "Title"))) {
            }
            else {
                // A second navigator is used for the prefixed test, so the first navigator,
                // possibly left on the attribute, plays no part in it.
                titlePrefixedNav = SyncToNavigator(titlePrefixedNav, titleElement);
                // The prefixed form is the value of persPrefix joined to "_Title". For example, a
                // prefix value of "P" accepts "P_Title". persPrefix is evaluated only for entries
                // that failed the plain test, and it is evaluated again for each such entry.
                if ((titlePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(titlePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_Title")))) {
                }
                else {
                    // An entry that matches neither spelling is skipped, and the index is still
                    // advanced at the top of the loop.
                    continue;
                }
            }
            // A clone is stored instead of the navigator itself, so the stored node keeps its
            // position no matter how the list's navigator is used later. Entries keep the order of
            // the list, and an entry appears once even if it would match both tests.
            titleTarget.AddClone(titleElement);
            titleTarget = titleMappings;
        }
        // The matched list, possibly empty, is the third argument to k. Since nothing filters it
        // further, every matching entry is passed on, not only the first.
        XmlQueryNodeSequence titleMatched = titleMappings;
        // Builds the first argument as a one-item sequence holding an atomic value converted from
        // a string. The following three lines build the second, third and fourth in the same way,
        // each in its own local.
        titleSeq1 = XmlQueryItemSequence.CreateOrReuse(titleSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence titleArg1 = titleSeq1;
        titleSeq2 = XmlQueryItemSequence.CreateOrReuse(titleSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence titleArg2 = titleSeq2;
        titleSeq3 = XmlQueryItemSequence.CreateOrReuse(titleSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence titleArg3 = titleSeq3;
        titleSeq4 = XmlQueryItemSequence.CreateOrReuse(titleSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // Hands the runtime copy, the label node, the matches, the four sequences, three string
        // arguments and the unchanged person navigator to k. This call happens whether or not any
        // entry matched.
        k(titleRuntime, titleField, titleMatched, titleArg1, titleArg2, titleArg3, titleSeq4, "", "", "", person);
        XmlQueryRuntime lastNameRuntime = runtime;
        // The LastName block has the same shape as Title. It differs only in its label and in
        // accepting four attribute values instead of two.
        XPathNavigator lastNameField = runtime.TextRtfConstruction("LastName", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        lastNameMappings = XmlQueryNodeSequence.CreateOrReuse(lastNameMappings);
        XmlQueryNodeSequence lastNameTarget = lastNameMappings;
        int lastNameIndex;
        IList<XPathNavigator> lastNameElements = mapElements(runtime);
        lastNameIndex = -1;
        XPathNavigator lastNameElement;
        while (true) {
            lastNameIndex = (lastNameIndex + 1);
            if ((lastNameIndex < lastNameElements.Count)) {
            }
            else {
                break;
            }
            lastNameElement = lastNameElements[lastNameIndex];
            // LastName tests four spellings in a fixed order: "Name", the prefix joined to
            // "_Name", "LastName", then the prefix joined to "_LastName". Each test syncs its own
            // navigator to the entry.
            lastNameNameNav = SyncToNavigator(lastNameNameNav, lastNameElement);
            if ((lastNameNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(lastNameNameNav.Value, "Name"))) {
            }
            else {
                lastNamePrefixedNameNav = SyncToNavigator(lastNamePrefixedNameNav, lastNameElement);
                // Reached only when the plain "Name" test fails. With a prefix value of "P" this
                // accepts "P_Name".
                if ((lastNamePrefixedNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(lastNamePrefixedNameNav.Value, string.Concat(persPrefix(runtime).Value, "_Name")))) {
                }
                else {
                    lastNameNav = SyncToNavigator(lastNameNav, lastNameElement);
                    // Reached only after both Name forms fail. The first test that succeeds ends
                    // the chain, so an entry is added once even if several spellings would apply.
                    if ((lastNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(lastNameNav.Value, "LastName"))) {
                    }
                    else {
                        lastNamePrefixedNav = SyncToNavigator(lastNamePrefixedNav, lastNameElement);
                        // This is the last chance for an entry. If the prefixed LastName form also
                        // fails, the entry is skipped, so an entry with the attribute but another
                        // value never reaches the mapping list.
                        if ((lastNamePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(lastNamePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_LastName")))) {
                        }
                        else {
                            continue;
                        }
                    }
                }
            }
            // All four accepted spellings feed one list in the order of the entries. A "Name"
            // entry and a "LastName" entry can therefore both be passed to k for the same field.
            lastNameTarget.AddClone(lastNameElement);
            lastNameTarget = lastNameMappings;
        }
        XmlQueryNodeSequence lastNameMatched = lastNameMappings;
        lastNameSeq1 = XmlQueryItemSequence.CreateOrReuse(lastNameSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence lastNameArg1 = lastNameSeq1;
        lastNameSeq2 = XmlQueryItemSequence.CreateOrReuse(lastNameSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence lastNameArg2 = lastNameSeq2;
        lastNameSeq3 = XmlQueryItemSequence.CreateOrReuse(lastNameSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence lastNameArg3 = lastNameSeq3;
        lastNameSeq4 = XmlQueryItemSequence.CreateOrReuse(lastNameSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // Called with the same argument layout as for Title. Only the label and the matched list
        // differ.
        k(lastNameRuntime, lastNameField, lastNameMatched, lastNameArg1, lastNameArg2, lastNameArg3, lastNameSeq4, "", "", "", person);
        XmlQueryRuntime firstNameRuntime = runtime;
        // The FirstName block has the same shape as Title. It accepts "FirstName" or the prefix
        // joined to "_FirstName".
        XPathNavigator firstNameField = runtime.TextRtfConstruction("FirstName", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        firstNameMappings = XmlQueryNodeSequence.CreateOrReuse(firstNameMappings);
        XmlQueryNodeSequence firstNameTarget = firstNameMappings;
        int firstNameIndex;
        IList<XPathNavigator> firstNameElements = mapElements(runtime);
        firstNameIndex = -1;
        XPathNavigator firstNameElement;
        while (true) {
            firstNameIndex = (firstNameIndex + 1);
            if ((firstNameIndex < firstNameElements.Count)) {
            }
            else {
                break;
            }
            firstNameElement = firstNameElements[firstNameIndex];
            firstNameNav = SyncToNavigator(firstNameNav, firstNameElement);
            if ((firstNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(firstNameNav.Value, "FirstName"))) {
            }
            else {
                firstNamePrefixedNav = SyncToNavigator(firstNamePrefixedNav, firstNameElement);
                // A value such as "FirstName" with a different prefix, or with different letter
                // case, fails both tests, because both comparisons are exact.
                if ((firstNamePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(firstNamePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_FirstName")))) {
                }
                else {
                    continue;
                }
            }
            firstNameTarget.AddClone(firstNameElement);
            firstNameTarget = firstNameMappings;
        }
        XmlQueryNodeSequence firstNameMatched = firstNameMappings;
        firstNameSeq1 = XmlQueryItemSequence.CreateOrReuse(firstNameSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence firstNameArg1 = firstNameSeq1;
        firstNameSeq2 = XmlQueryItemSequence.CreateOrReuse(firstNameSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence firstNameArg2 = firstNameSeq2;
        firstNameSeq3 = XmlQueryItemSequence.CreateOrReuse(firstNameSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence firstNameArg3 = firstNameSeq3;
        firstNameSeq4 = XmlQueryItemSequence.CreateOrReuse(firstNameSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // The person navigator passed here is the same one given to every other field, so each
        // field reads from the same source node.
        k(firstNameRuntime, firstNameField, firstNameMatched, firstNameArg1, firstNameArg2, firstNameArg3, firstNameSeq4, "", "", "", person);
        XmlQueryRuntime secondNameRuntime = runtime;
        // The SecondName block follows the same pattern. It accepts "SecondName" or the prefix
        // joined to "_SecondName".
        XPathNavigator secondNameField = runtime.TextRtfConstruction("SecondName", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        secondNameMappings = XmlQueryNodeSequence.CreateOrReuse(secondNameMappings);
        XmlQueryNodeSequence secondNameTarget = secondNameMappings;
        int secondNameIndex;
        IList<XPathNavigator> secondNameElements = mapElements(runtime);
        secondNameIndex = -1;
        XPathNavigator secondNameElement;
        while (true) {
            secondNameIndex = (secondNameIndex + 1);
            if ((secondNameIndex < secondNameElements.Count)) {
            }
            else {
                break;
            }
            secondNameElement = secondNameElements[secondNameIndex];
            secondNameNav = SyncToNavigator(secondNameNav, secondNameElement);
            if ((secondNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(secondNameNav.Value, "SecondName"))) {
            }
            else {
                secondNamePrefixedNav = SyncToNavigator(secondNamePrefixedNav, secondNameElement);
                if ((secondNamePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(secondNamePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_SecondName")))) {
                }
                else {
                    continue;
                }
            }
            secondNameTarget.AddClone(secondNameElement);
            secondNameTarget = secondNameMappings;
        }
        XmlQueryNodeSequence secondNameMatched = secondNameMappings;
        secondNameSeq1 = XmlQueryItemSequence.CreateOrReuse(secondNameSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence secondNameArg1 = secondNameSeq1;
        secondNameSeq2 = XmlQueryItemSequence.CreateOrReuse(secondNameSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence secondNameArg2 = secondNameSeq2;
        secondNameSeq3 = XmlQueryItemSequence.CreateOrReuse(secondNameSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence secondNameArg3 = secondNameSeq3;
        secondNameSeq4 = XmlQueryItemSequence.CreateOrReuse(secondNameSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // Each field ends with its own call to k, so k is called exactly once per field, ten times
        // in all for each Person.
        k(secondNameRuntime, secondNameField, secondNameMatched, secondNameArg1, secondNameArg2, secondNameArg3, secondNameSeq4, "", "", "", person);
        XmlQueryRuntime nickNameRuntime = runtime;
        // The NickName block follows the same pattern. It accepts "NickName" or the prefix joined
        // to "_NickName".
        XPathNavigator nickNameField = runtime.TextRtfConstruction("NickName", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        nickNameMappings = XmlQueryNodeSequence.CreateOrReuse(nickNameMappings);
        XmlQueryNodeSequence nickNameTarget = nickNameMappings;
        int nickNameIndex;
        IList<XPathNavigator> nickNameElements = mapElements(runtime);
        nickNameIndex = -1;
        XPathNavigator nickNameElement;
        while (true) {
            nickNameIndex = (nickNameIndex + 1);
            if ((nickNameIndex < nickNameElements.Count)) {
            }
            else {
                break;
            }
            nickNameElement = nickNameElements[nickNameIndex];
            nickNameNav = SyncToNavigator(nickNameNav, nickNameElement);
            if ((nickNameNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nickNameNav.Value, "NickName"))) {
            }
            else {
                nickNamePrefixedNav = SyncToNavigator(nickNamePrefixedNav, nickNameElement);
                if ((nickNamePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(nickNamePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_NickName")))) {
                }
                else {
                    continue;
                }
            }
            nickNameTarget.AddClone(nickNameElement);
            nickNameTarget = nickNameMappings;
        }
        XmlQueryNodeSequence nickNameMatched = nickNameMappings;
        nickNameSeq1 = XmlQueryItemSequence.CreateOrReuse(nickNameSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence nickNameArg1 = nickNameSeq1;
        nickNameSeq2 = XmlQueryItemSequence.CreateOrReuse(nickNameSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence nickNameArg2 = nickNameSeq2;
        nickNameSeq3 = XmlQueryItemSequence.CreateOrReuse(nickNameSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence nickNameArg3 = nickNameSeq3;
        nickNameSeq4 = XmlQueryItemSequence.CreateOrReuse(nickNameSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        k(nickNameRuntime, nickNameField, nickNameMatched, nickNameArg1, nickNameArg2, nickNameArg3, nickNameSeq4, "", "", "", person);
        XmlQueryRuntime initialsRuntime = runtime;
        // The Initials block follows the same pattern. It accepts "Initials" or the prefix joined
        // to "_Initials".
        XPathNavigator initialsField = runtime.TextRtfConstruction("Initials", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        initialsMappings = XmlQueryNodeSequence.CreateOrReuse(initialsMappings);
        XmlQueryNodeSequence initialsTarget = initialsMappings;
        int initialsIndex;
        IList<XPathNavigator> initialsElements = mapElements(runtime);
        initialsIndex = -1;
        XPathNavigator initialsElement;
        while (true) {
            initialsIndex = (initialsIndex + 1);
            if ((initialsIndex < initialsElements.Count)) {
            }
            else {
                break;
            }
            initialsElement = initialsElements[initialsIndex];
            initialsNav = SyncToNavigator(initialsNav, initialsElement);
            if ((initialsNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(initialsNav.Value, "Initials"))) {
            }
            else {
                initialsPrefixedNav = SyncToNavigator(initialsPrefixedNav, initialsElement);
                if ((initialsPrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(initialsPrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_Initials")))) {
                }
                else {
                    continue;
                }
            }
            initialsTarget.AddClone(initialsElement);
            initialsTarget = initialsMappings;
        }
        XmlQueryNodeSequence initialsMatched = initialsMappings;
        initialsSeq1 = XmlQueryItemSequence.CreateOrReuse(initialsSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence initialsArg1 = initialsSeq1;
        initialsSeq2 = XmlQueryItemSequence.CreateOrReuse(initialsSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence initialsArg2 = initialsSeq2;
        initialsSeq3 = XmlQueryItemSequence.CreateOrReuse(initialsSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence initialsArg3 = initialsSeq3;
        initialsSeq4 = XmlQueryItemSequence.CreateOrReuse(initialsSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        k(initialsRuntime, initialsField, initialsMatched, initialsArg1, initialsArg2, initialsArg3, initialsSeq4, "", "", "", person);
        XmlQueryRuntime birthDateRuntime = runtime;
        // For this field the output label is "Birthday", while the attribute values accepted below
        // are "BirthDate" and the prefix joined to "_BirthDate". Changing either one leaves the
        // other as it is.
        XPathNavigator birthDateField = runtime.TextRtfConstruction("Birthday", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        birthDateMappings = XmlQueryNodeSequence.CreateOrReuse(birthDateMappings);
        XmlQueryNodeSequence birthDateTarget = birthDateMappings;
        int birthDateIndex;
        IList<XPathNavigator> birthDateElements = mapElements(runtime);
        birthDateIndex = -1;
        XPathNavigator birthDateElement;
        while (true) {
            birthDateIndex = (birthDateIndex + 1);
            if ((birthDateIndex < birthDateElements.Count)) {
            }
            else {
                break;
            }
            birthDateElement = birthDateElements[birthDateIndex];
            birthDateNav = SyncToNavigator(birthDateNav, birthDateElement);
            // The match here is on "BirthDate", not on the label built above. An entry whose value
            // is "Birthday" does not match.
            if ((birthDateNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(birthDateNav.Value, "BirthDate"))) {
            }
            else {
                birthDatePrefixedNav = SyncToNavigator(birthDatePrefixedNav, birthDateElement);
                if ((birthDatePrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(birthDatePrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_BirthDate")))) {
                }
                else {
                    continue;
                }
            }
            birthDateTarget.AddClone(birthDateElement);
            birthDateTarget = birthDateMappings;
        }
        XmlQueryNodeSequence birthDateMatched = birthDateMappings;
        // Unlike every other field, the first argument here is a node sequence holding a text node
        // built from "date", rather than an atomic value. That is why birthDateSeq1 is declared
        // with the node sequence type.
        birthDateSeq1 = XmlQueryNodeSequence.CreateOrReuse(birthDateSeq1, runtime.TextRtfConstruction("date", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
        XmlQueryNodeSequence birthDateArg1 = birthDateSeq1;
        birthDateSeq2 = XmlQueryItemSequence.CreateOrReuse(birthDateSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence birthDateArg2 = birthDateSeq2;
        birthDateSeq3 = XmlQueryItemSequence.CreateOrReuse(birthDateSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence birthDateArg3 = birthDateSeq3;
        birthDateSeq4 = XmlQueryItemSequence.CreateOrReuse(birthDateSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // The call passes the node-typed first argument in the same position that the other fields
        // fill with an atomic value.
        k(birthDateRuntime, birthDateField, birthDateMatched, birthDateArg1, birthDateArg2, birthDateArg3, birthDateSeq4, "", "", "", person);
        XmlQueryRuntime professionRuntime = runtime;
        // The Profession block follows the same pattern. It accepts "Profession" or the prefix
        // joined to "_Profession".
        XPathNavigator professionField = runtime.TextRtfConstruction("Profession", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        professionMappings = XmlQueryNodeSequence.CreateOrReuse(professionMappings);
        XmlQueryNodeSequence professionTarget = professionMappings;
        int professionIndex;
        IList<XPathNavigator> professionElements = mapElements(runtime);
        professionIndex = -1;
        XPathNavigator professionElement;
        while (true) {
            professionIndex = (professionIndex + 1);
            if ((professionIndex < professionElements.Count)) {
            }
            else {
                break;
            }
            professionElement = professionElements[professionIndex];
            professionNav = SyncToNavigator(professionNav, professionElement);
            if ((professionNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(professionNav.Value, "Profession"))) {
            }
            else {
                professionPrefixedNav = SyncToNavigator(professionPrefixedNav, professionElement);
                if ((professionPrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(professionPrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_Profession")))) {
                }
                else {
                    continue;
                }
            }
            professionTarget.AddClone(professionElement);
            professionTarget = professionMappings;
        }
        XmlQueryNodeSequence professionMatched = professionMappings;
        professionSeq1 = XmlQueryItemSequence.CreateOrReuse(professionSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence professionArg1 = professionSeq1;
        professionSeq2 = XmlQueryItemSequence.CreateOrReuse(professionSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence professionArg2 = professionSeq2;
        professionSeq3 = XmlQueryItemSequence.CreateOrReuse(professionSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence professionArg3 = professionSeq3;
        professionSeq4 = XmlQueryItemSequence.CreateOrReuse(professionSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        k(professionRuntime, professionField, professionMatched, professionArg1, professionArg2, professionArg3, professionSeq4, "", "", "", person);
        XmlQueryRuntime positionRuntime = runtime;
        // The Position block follows the same pattern. It accepts "Position" or the prefix joined
        // to "_Position".
        XPathNavigator positionField = runtime.TextRtfConstruction("Position", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        positionMappings = XmlQueryNodeSequence.CreateOrReuse(positionMappings);
        XmlQueryNodeSequence positionTarget = positionMappings;
        int positionIndex;
        IList<XPathNavigator> positionElements = mapElements(runtime);
        positionIndex = -1;
        XPathNavigator positionElement;
        while (true) {
            positionIndex = (positionIndex + 1);
            if ((positionIndex < positionElements.Count)) {
            }
            else {
                break;
            }
            positionElement = positionElements[positionIndex];
            positionNav = SyncToNavigator(positionNav, positionElement);
            if ((positionNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(positionNav.Value, "Position"))) {
            }
            else {
                positionPrefixedNav = SyncToNavigator(positionPrefixedNav, positionElement);
                if ((positionPrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(positionPrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_Position")))) {
                }
                else {
                    continue;
                }
            }
            positionTarget.AddClone(positionElement);
            positionTarget = positionMappings;
        }
        XmlQueryNodeSequence positionMatched = positionMappings;
        positionSeq1 = XmlQueryItemSequence.CreateOrReuse(positionSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence positionArg1 = positionSeq1;
        positionSeq2 = XmlQueryItemSequence.CreateOrReuse(positionSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence positionArg2 = positionSeq2;
        positionSeq3 = XmlQueryItemSequence.CreateOrReuse(positionSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence positionArg3 = positionSeq3;
        positionSeq4 = XmlQueryItemSequence.CreateOrReuse(positionSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        k(positionRuntime, positionField, positionMatched, positionArg1, positionArg2, positionArg3, positionSeq4, "", "", "", person);
        XmlQueryRuntime salutationRuntime = runtime;
        // The label and both accepted values all use "SalutationShort". The prefixed form is the
        // prefix joined to "_SalutationShort".
        XPathNavigator salutationField = runtime.TextRtfConstruction("SalutationShort", @"file:///c:/Users/BelvotorS/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        salutationMappings = XmlQueryNodeSequence.CreateOrReuse(salutationMappings);
        XmlQueryNodeSequence salutationTarget = salutationMappings;
        int salutationIndex;
        IList<XPathNavigator> salutationElements = mapElements(runtime);
        salutationIndex = -1;
        while (true) {
            salutationIndex = (salutationIndex + 1);
            if ((salutationIndex < salutationElements.Count)) {
            }
            else {
                break;
            }
            // Here the loop variable is declared inside the loop, unlike the other fields. It is
            // used only within one pass, so the behaviour is the same.
            XPathNavigator salutationElement = salutationElements[salutationIndex];
            salutationNav = SyncToNavigator(salutationNav, salutationElement);
            if ((salutationNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(salutationNav.Value, "SalutationShort"))) {
            }
            else {
                salutationPrefixedNav = SyncToNavigator(salutationPrefixedNav, salutationElement);
                if ((salutationPrefixedNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)) && string.Equals(salutationPrefixedNav.Value, string.Concat(persPrefix(runtime).Value, "_SalutationShort")))) {
                }
                else {
                    continue;
                }
            }
            salutationTarget.AddClone(salutationElement);
            salutationTarget = salutationMappings;
        }
        XmlQueryNodeSequence salutationMatched = salutationMappings;
        salutationSeq1 = XmlQueryItemSequence.CreateOrReuse(salutationSeq1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence salutationArg1 = salutationSeq1;
        salutationSeq2 = XmlQueryItemSequence.CreateOrReuse(salutationSeq2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence salutationArg2 = salutationSeq2;
        salutationSeq3 = XmlQueryItemSequence.CreateOrReuse(salutationSeq3, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        XmlQueryItemSequence salutationArg3 = salutationSeq3;
        salutationSeq4 = XmlQueryItemSequence.CreateOrReuse(salutationSeq4, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // This is the last per-field call. After it, all ten fields have been handed to k in the
        // fixed order of this method.
        k(salutationRuntime, salutationField, salutationMatched, salutationArg1, salutationArg2, salutationArg3, salutationSeq4, "", "", "", person);
        // Runs after every field and before the element is closed, so anything it writes to this
        // runtime's output appears inside Person, after the output of the ten fields.
        func_fullConversion(runtime, person);
        // Closes the Person element opened at the start. It must stay last; moving it earlier
        // would place the later output outside Person.
        output.WriteEndElement();
    }
}
