/*
 * Supplies localized ribbon strings and images by name from the add-in's Resource class.
 * SetResourcesCulture switches Resource.Culture, and CreateDictionaries reads each Resource
 * property when it runs, so the dictionaries hold text for whatever culture was set before that
 * call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Outlook.RibbonFactory {
  internal class ResourceByStringLookup : ResourceByStringLookupBase {
    protected override void SetResourcesCulture(CultureInfo culture) {
      Resource.Culture = culture;
    }

    protected override void CreateDictionaries() {
      // Each key equals its Resource property name, so a new ribbon string needs an entry here
      // under the same name.
      StringDictionary = new Dictionary<string, string> {
        {"groupSectionLabel", Resource.groupSectionLabel},
        {"tabJalneTroMailLabel", Resource.tabJalneTroMailLabel},
        {"AskDeleteMailSection", Resource.AskDeleteMailSection},
        {"AskDeleteMailSectionTitle", Resource.AskDeleteMailSectionTitle},
        {"CustomControlSignature", Resource.CustomControlSignature},
        {"SectionSignature", Resource.SectionSignature},
        {"SectionAdvertising", Resource.SectionAdvertising},
        {"SectionDisclaimer", Resource.SectionDisclaimer},
        {"ThisAddInStartupAddInUpdated", Resource.ThisAddInStartupAddInUpdated},
        {"SaveDocumentPreviewLabel", Resource.SaveDocumentPreviewLabel},
        {"SnippetTitle", Resource.SnippetTitle},
        {"ChkAutoSigLabel", Resource.ChkAutoSigLabel },
        {"ChkAutoSigScreentip", Resource.ChkAutoSigScreentip },
        {"ChkAutoSigSupertip", Resource.ChkAutoSigSupertip },
        {"JalneTroMailTemplatesLabel", Resource.JalneTroMailTemplatesLabel }
      };

      ImageDictionary = new Dictionary<string, Image> {
        { "JalneTroMailTemplatesImage", Resource.JalneTroMailTemplatesImage }
      };
    }
  }
}
