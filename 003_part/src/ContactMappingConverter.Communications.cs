/*
 * Writes a contact's communication entries through WriteCommunication, one channel at a time in a
 * fixed order: Language, Phone_direct, Phone_central, Email_direct, Email_central, Fax_direct,
 * Fax_central, Mobile, Homepage. For each channel the code filters the list returned by
 * mapElements down to elements whose attribute, found by the runtime's atomized names, equals a
 * channel keyword. It then passes that node sequence, a text fragment naming the channel, and com
 * to WriteCommunication. The three central channels are written only when typ is not "private".
 * Nothing is written when typ is "private" and compName is non-empty. Channels share no state
 * beyond runtime, and each one calls mapElements again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.CodeDom.Compiler;

using DT_I1 = System.SByte;
using DT_UI1 = System.Byte;
using DT_I2 = System.Int16;
using DT_UI2 = System.UInt16;
using DT_I4 = System.Int32;
using DT_UI4 = System.UInt32;
using DT_I8 = System.Int64;
using DT_UI8 = System.UInt64;
using DT_R4 = System.Single;
using DT_R8 = System.Double;
using DT_BOOL = System.Boolean;

public static partial class ContactMappingConverter {
    /// <summary>
    /// typ, compName and comPrefix are read only through their Value strings, while com is passed
    /// unchanged to each WriteCommunication call.
    /// </summary>
    static void bf(XmlQueryRuntime runtime, XPathNavigator comPrefix, XPathNavigator compName, XPathNavigator typ, XPathNavigator com) {
      XmlQueryOutput output = runtime.Output;
      XmlQueryNodeSequence languageNodes = default(XmlQueryNodeSequence);
      DT_I4 languageIndex;
      IList<XPathNavigator> languageElements;
      XPathNavigator languageElement;
      // Declared outside the loop, so SyncToNavigator gets the navigator from the previous
      // iteration each time; the later channel loops start from a default navigator for every
      // element instead.
      XPathNavigator languageNavigator = default(XPathNavigator);
      // Gate for the whole method: typ "private" needs an empty compName, and any other typ always
      // passes. Example: typ "private" with compName "X" makes both clauses false, so nothing is
      // written; typ "company" passes through the second clause whatever compName holds.
      if ((string.Equals(typ.Value, (string) "private")) && (string.Equals(compName.Value, (string) ""))
        || (!(string.Equals(typ.Value, (string) "private"))))
      {
        XmlQueryRuntime languageRuntime = runtime;
        // Builds a text result-tree fragment holding the literal "Language", which
        // WriteCommunication receives as the channel name; the second argument is the base URI the
        // runtime attaches to that fragment.
        XPathNavigator languageName = runtime.TextRtfConstruction("Language", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        // languageNodes is still default here, so CreateOrReuse produces a fresh, empty sequence
        // for this channel.
        languageNodes = XmlQueryNodeSequence.CreateOrReuse(languageNodes);
        XmlQueryNodeSequence languageTarget = languageNodes;
        languageElements = mapElements(runtime);
        // The index starts at -1 and is incremented before the bounds test, so positions 0 through
        // Count-1 are visited, and an empty list exits on the first pass.
        languageIndex = -1;
        while (true)
        {
          languageIndex++;
          if (languageIndex >= (languageElements.Count)) break;
          languageElement = languageElements[languageIndex];
          languageNavigator = SyncToNavigator(languageNavigator, languageElement);
          // Elements without the attribute named by the two atomized names are skipped;
          // MoveToAttribute leaves the navigator on that attribute, so Value then reads the
          // attribute's text.
          if (languageNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
          {
            if (string.Equals(languageNavigator.Value, (string) "Language"))
            {
              // Adds a clone of the list element itself, not of the navigator moved onto its
              // attribute, so the collected node stays an element in list order.
              languageTarget.AddClone(languageElement);
              languageTarget = languageNodes;
            }
          }
        }
        // Called even when nothing matched, in which case an empty sequence is passed for this
        // channel.
        WriteCommunication(languageRuntime, languageName, languageNodes, com);
        XmlQueryRuntime phoneDirectRuntime = runtime;
        XPathNavigator phoneDirectName = runtime.TextRtfConstruction("Phone_direct", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        XmlQueryNodeSequence phoneDirectNodes = default(XmlQueryNodeSequence);
        phoneDirectNodes = XmlQueryNodeSequence.CreateOrReuse(phoneDirectNodes);
        XmlQueryNodeSequence phoneDirectTarget = phoneDirectNodes;
        IList<XPathNavigator> phoneDirectElements;
        DT_I4 phoneDirectIndex;
        // The list is fetched again instead of reusing the one from the Language pass, so each
        // channel filters its own result from mapElements.
        phoneDirectElements = mapElements(runtime);
        phoneDirectIndex = -1;
        while (true)
        {
          phoneDirectIndex++;
          if (phoneDirectIndex >= (phoneDirectElements.Count)) break;
          XPathNavigator phoneDirectElement;
          phoneDirectElement = phoneDirectElements[phoneDirectIndex];
          XPathNavigator phoneDirectNavigator = default(XPathNavigator);
          phoneDirectNavigator = SyncToNavigator(phoneDirectNavigator, phoneDirectElement);
          // An exact "PhoneDirect" is accepted through the empty then-branch; anything else falls
          // into the else-branch to be tested for plain "Phone". Example: attribute "Phone" fails
          // here, passes the else tests and is kept; attribute "Mobile" fails both and is skipped.
          if ((phoneDirectNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))) && (string.Equals(phoneDirectNavigator.Value, (string) "PhoneDirect")))
          {
          }
          else
          {
            XPathNavigator phoneNavigator = default(XPathNavigator);
            // Synced again from the element so the fallback test does not depend on where the
            // first navigator was left after a failed or non-matching move.
            phoneNavigator = SyncToNavigator(phoneNavigator, phoneDirectElement);
            if (!(phoneNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))))
            {
              // Elements with no such attribute never reach AddClone.
              continue;
            }
            if (!(string.Equals(phoneNavigator.Value, (string) "Phone")))
            {
              continue;
            }
          }
          // Reached either through the empty then-branch or after both fallback checks passed, so
          // elements of both keywords end up in one sequence in list order.
          phoneDirectTarget.AddClone(phoneDirectElement);
          phoneDirectTarget = phoneDirectNodes;
        }
        WriteCommunication(phoneDirectRuntime, phoneDirectName, phoneDirectNodes, com);
        // Central channels are skipped for typ "private"; typ can only be "private" here when
        // compName was empty.
        if (!(string.Equals(typ.Value, (string) "private")))
        {
          XmlQueryRuntime phoneCentralRuntime = runtime;
          XPathNavigator phoneCentralName = runtime.TextRtfConstruction("Phone_central", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
          XmlQueryNodeSequence phoneCentralNodes = default(XmlQueryNodeSequence);
          phoneCentralNodes = XmlQueryNodeSequence.CreateOrReuse(phoneCentralNodes);
          XmlQueryNodeSequence phoneCentralTarget = phoneCentralNodes;
          IList<XPathNavigator> phoneCentralElements;
          DT_I4 phoneCentralIndex;
          phoneCentralElements = mapElements(runtime);
          phoneCentralIndex = -1;
          while (true)
          {
            phoneCentralIndex++;
            if (phoneCentralIndex >= (phoneCentralElements.Count)) break;
            XPathNavigator phoneCentralElement;
            phoneCentralElement = phoneCentralElements[phoneCentralIndex];
            XPathNavigator phoneCentralNavigator = default(XPathNavigator);
            phoneCentralNavigator = SyncToNavigator(phoneCentralNavigator, phoneCentralElement);
            // Unlike the direct channels, this channel has no fallback keyword, so only an exact
            // "PhoneCentral" attribute is collected.
            if (phoneCentralNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
            {
              if (string.Equals(phoneCentralNavigator.Value, (string) "PhoneCentral"))
              {
                phoneCentralTarget.AddClone(phoneCentralElement);
                phoneCentralTarget = phoneCentralNodes;
              }
            }
          }
          // Written immediately after Phone_direct, so the phone channels reach WriteCommunication
          // as adjacent calls.
          WriteCommunication(phoneCentralRuntime, phoneCentralName, phoneCentralNodes, com);
        }
        XmlQueryRuntime emailDirectRuntime = runtime;
        XPathNavigator emailDirectName = runtime.TextRtfConstruction("Email_direct", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        XmlQueryNodeSequence emailDirectNodes = default(XmlQueryNodeSequence);
        emailDirectNodes = XmlQueryNodeSequence.CreateOrReuse(emailDirectNodes);
        XmlQueryNodeSequence emailDirectTarget = emailDirectNodes;
        IList<XPathNavigator> emailDirectElements;
        DT_I4 emailDirectIndex;
        emailDirectElements = mapElements(runtime);
        emailDirectIndex = -1;
        while (true)
        {
          emailDirectIndex++;
          if (emailDirectIndex >= (emailDirectElements.Count)) break;
          XPathNavigator emailDirectElement;
          emailDirectElement = emailDirectElements[emailDirectIndex];
          XPathNavigator emailDirectNavigator = default(XPathNavigator);
          emailDirectNavigator = SyncToNavigator(emailDirectNavigator, emailDirectElement);
          // Same two-keyword pattern as the phone pass: "EmailDirect" is accepted directly, and
          // anything else must equal "Email" to be kept.
          if ((emailDirectNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))) && (string.Equals(emailDirectNavigator.Value, (string) "EmailDirect")))
          {
          }
          else
          {
            XPathNavigator emailNavigator = default(XPathNavigator);
            emailNavigator = SyncToNavigator(emailNavigator, emailDirectElement);
            // The same navigator re-sync and double continue apply as in the phone fallback.
            if (!(emailNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))))
            {
              continue;
            }
            if (!(string.Equals(emailNavigator.Value, (string) "Email")))
            {
              continue;
            }
          }
          emailDirectTarget.AddClone(emailDirectElement);
          emailDirectTarget = emailDirectNodes;
        }
        // The Email_direct write happens for every typ that passed the entry gate, private
        // included.
        WriteCommunication(emailDirectRuntime, emailDirectName, emailDirectNodes, com);
        // Same non-private gate as Phone_central.
        if (!(string.Equals(typ.Value, (string) "private")))
        {
          XmlQueryRuntime emailCentralRuntime = runtime;
          XPathNavigator emailCentralName = runtime.TextRtfConstruction("Email_central", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
          XmlQueryNodeSequence emailCentralNodes = default(XmlQueryNodeSequence);
          emailCentralNodes = XmlQueryNodeSequence.CreateOrReuse(emailCentralNodes);
          XmlQueryNodeSequence emailCentralTarget = emailCentralNodes;
          IList<XPathNavigator> emailCentralElements;
          DT_I4 emailCentralIndex;
          emailCentralElements = mapElements(runtime);
          emailCentralIndex = -1;
          while (true)
          {
            emailCentralIndex++;
            if (emailCentralIndex >= (emailCentralElements.Count)) break;
            XPathNavigator emailCentralElement;
            emailCentralElement = emailCentralElements[emailCentralIndex];
            XPathNavigator emailCentralNavigator = default(XPathNavigator);
            emailCentralNavigator = SyncToNavigator(emailCentralNavigator, emailCentralElement);
            if (emailCentralNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
            {
              // Only an exact "EmailCentral" is collected; there is no fallback.
              if (string.Equals(emailCentralNavigator.Value, (string) "EmailCentral"))
              {
                emailCentralTarget.AddClone(emailCentralElement);
                emailCentralTarget = emailCentralNodes;
              }
            }
          }
          WriteCommunication(emailCentralRuntime, emailCentralName, emailCentralNodes, com);
        }
        XmlQueryRuntime faxDirectRuntime = runtime;
        XPathNavigator faxDirectName = runtime.TextRtfConstruction("Fax_direct", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        XmlQueryNodeSequence faxDirectNodes = default(XmlQueryNodeSequence);
        faxDirectNodes = XmlQueryNodeSequence.CreateOrReuse(faxDirectNodes);
        XmlQueryNodeSequence faxDirectTarget = faxDirectNodes;
        IList<XPathNavigator> faxDirectElements;
        DT_I4 faxDirectIndex;
        faxDirectElements = mapElements(runtime);
        faxDirectIndex = -1;
        while (true)
        {
          faxDirectIndex++;
          if (faxDirectIndex >= (faxDirectElements.Count)) break;
          XPathNavigator faxDirectElement;
          faxDirectElement = faxDirectElements[faxDirectIndex];
          XPathNavigator faxDirectNavigator = default(XPathNavigator);
          faxDirectNavigator = SyncToNavigator(faxDirectNavigator, faxDirectElement);
          // "FaxDirect" is accepted directly; otherwise the else-branch requires the attribute to
          // equal "Fax".
          if ((faxDirectNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))) && (string.Equals(faxDirectNavigator.Value, (string) "FaxDirect")))
          {
          }
          else
          {
            XPathNavigator faxNavigator = default(XPathNavigator);
            faxNavigator = SyncToNavigator(faxNavigator, faxDirectElement);
            if (!(faxNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))))
            {
              continue;
            }
            if (!(string.Equals(faxNavigator.Value, (string) "Fax")))
            {
              continue;
            }
          }
          faxDirectTarget.AddClone(faxDirectElement);
          faxDirectTarget = faxDirectNodes;
        }
        WriteCommunication(faxDirectRuntime, faxDirectName, faxDirectNodes, com);
        // Same non-private gate, wrapping the only pass whose fallback keyword depends on a
        // parameter.
        if (!(string.Equals(typ.Value, (string) "private")))
        {
          XmlQueryRuntime faxCentralRuntime = runtime;
          XPathNavigator faxCentralName = runtime.TextRtfConstruction("Fax_central", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
          XmlQueryNodeSequence faxCentralNodes = default(XmlQueryNodeSequence);
          faxCentralNodes = XmlQueryNodeSequence.CreateOrReuse(faxCentralNodes);
          XmlQueryNodeSequence faxCentralTarget = faxCentralNodes;
          IList<XPathNavigator> faxCentralElements;
          DT_I4 faxCentralIndex;
          faxCentralElements = mapElements(runtime);
          faxCentralIndex = -1;
          while (true)
          {
            faxCentralIndex++;
            if (faxCentralIndex >= (faxCentralElements.Count)) break;
            XPathNavigator faxCentralElement;
            faxCentralElement = faxCentralElements[faxCentralIndex];
            XPathNavigator faxCentralNavigator = default(XPathNavigator);
            faxCentralNavigator = SyncToNavigator(faxCentralNavigator, faxCentralElement);
            // "FaxCentral" is accepted directly; otherwise the attribute must equal comPrefix's
            // value followed by "_FaxCentral".
            if ((faxCentralNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))) && (string.Equals(faxCentralNavigator.Value, (string) "FaxCentral")))
            {
            }
            else
            {
              XPathNavigator prefixedFaxCentralNavigator = default(XPathNavigator);
              prefixedFaxCentralNavigator = SyncToNavigator(prefixedFaxCentralNavigator, faxCentralElement);
              if (!(prefixedFaxCentralNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))))
              {
                continue;
              }
              // Example: comPrefix value "Sales" gives "Sales_FaxCentral". The leading default
              // string adds nothing to the concatenation. The comparison is exact, so a different
              // prefix or letter case is skipped.
              if (!(string.Equals(prefixedFaxCentralNavigator.Value, string.Concat(default(string), comPrefix.Value, (string) "_FaxCentral"))))
              {
                continue;
              }
            }
            faxCentralTarget.AddClone(faxCentralElement);
            faxCentralTarget = faxCentralNodes;
          }
          // Both kinds of match are handed over together as one sequence under the Fax_central
          // name.
          WriteCommunication(faxCentralRuntime, faxCentralName, faxCentralNodes, com);
        }
        // Mobile is written for every typ that passed the entry gate, with no direct/central
        // split.
        XmlQueryRuntime mobileRuntime = runtime;
        XPathNavigator mobileName = runtime.TextRtfConstruction("Mobile", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        XmlQueryNodeSequence mobileNodes = default(XmlQueryNodeSequence);
        mobileNodes = XmlQueryNodeSequence.CreateOrReuse(mobileNodes);
        XmlQueryNodeSequence mobileTarget = mobileNodes;
        IList<XPathNavigator> mobileElements;
        DT_I4 mobileIndex;
        mobileElements = mapElements(runtime);
        mobileIndex = -1;
        while (true)
        {
          mobileIndex++;
          if (mobileIndex >= (mobileElements.Count)) break;
          XPathNavigator mobileElement;
          mobileElement = mobileElements[mobileIndex];
          XPathNavigator mobileNavigator = default(XPathNavigator);
          mobileNavigator = SyncToNavigator(mobileNavigator, mobileElement);
          if (mobileNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
          {
            // Only an exact "Mobile" attribute is collected.
            if (string.Equals(mobileNavigator.Value, (string) "Mobile"))
            {
              mobileTarget.AddClone(mobileElement);
              mobileTarget = mobileNodes;
            }
          }
        }
        WriteCommunication(mobileRuntime, mobileName, mobileNodes, com);
        XmlQueryRuntime homepageRuntime = runtime;
        // Homepage is the final channel, again written regardless of typ once the gate is passed.
        XPathNavigator homepageName = runtime.TextRtfConstruction("Homepage", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        XmlQueryNodeSequence homepageNodes = default(XmlQueryNodeSequence);
        homepageNodes = XmlQueryNodeSequence.CreateOrReuse(homepageNodes);
        XmlQueryNodeSequence homepageTarget = homepageNodes;
        IList<XPathNavigator> homepageElements;
        DT_I4 homepageIndex;
        homepageElements = mapElements(runtime);
        homepageIndex = -1;
        while (true)
        {
          homepageIndex++;
          if (homepageIndex >= (homepageElements.Count)) break;
          XPathNavigator homepageElement;
          homepageElement = homepageElements[homepageIndex];
          XPathNavigator homepageNavigator = default(XPathNavigator);
          homepageNavigator = SyncToNavigator(homepageNavigator, homepageElement);
          if (homepageNavigator.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1)))
          {
            // Exact match on "Homepage" with no fallback keyword.
            if (string.Equals(homepageNavigator.Value, (string) "Homepage"))
            {
              homepageTarget.AddClone(homepageElement);
              homepageTarget = homepageNodes;
            }
          }
        }
        // The last write; each earlier channel has already been passed to WriteCommunication in
        // order.
        WriteCommunication(homepageRuntime, homepageName, homepageNodes, com);
        // Returns from inside the gated block; when the entry condition fails, control skips the
        // block and the method ends without writing anything.
        return;
      }
    }
}
