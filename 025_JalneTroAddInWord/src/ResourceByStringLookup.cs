/*
 * Word-specific resource lookup for the shared base. It points the Resource class at the requested
 * culture and fills a dictionary that maps ribbon and dialog label ids to localized strings read
 * from that class.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// JalneTroWordAddIn passes an instance of this to its base constructor; the image dictionary
    /// it builds is left empty.
    /// </summary>
    internal class ResourceByStringLookup : JalneTro.Shared.Helper.ResourceByStringLookupBase
    {
        /// <summary>
        /// Setting Resource.Culture makes later Resource property reads return that culture's
        /// strings.
        /// </summary>
        protected override void SetResourcesCulture(CultureInfo culture)
        {
            Resource.Culture = culture;
        }

        /// <summary>
        /// Each string is read from Resource when the dictionary is built, so text already in it
        /// keeps the culture in effect at that moment until the dictionaries are created again.
        /// </summary>
        protected override void CreateDictionaries()
        {
            // --- Text Lookup --- //
            StringDictionary = new Dictionary<string, string>
            {
                ["tabJalneTroWordLabel"] = Resource.tabJalneTroWordLabel,
                ["DesignBindingTaskPanelLabel"] = Resource.DesignBindingTaskPanelLabel,
                ["tabJalneTroWordDesignLabel"] = Resource.tabJalneTroWordDesignLabel,
                ["SnippetTitle"] = Resource.SnippetTitle,
                ["SaveDocumentPreviewLabel"] = Resource.SaveDocumentPreviewLabel,
                ["SubDocumentsTitle"] = Resource.SubDocumentsTitle,
                ["ExtendedBindingTitle"] = Resource.ExtendedBindingTitle,
                ["MessageBoxTextSaveMultiLetter"] = Resource.MessageBoxTextSaveMultiLetter,
                ["MessageBoxTitleSaveMultiLetter"] = Resource.MessageBoxTitleSaveMultiLetter,
                ["DocumentFunctionsGalleryLabel"] = Resource.DocumentFunctionsGalleryLabel,
                ["tabJalneTroMinimalWordLabel"] = Resource.tabJalneTroMinimalWordLabel,
                ["InputFieldsTaskPanelLabel"] = Resource.InputFieldsTaskPanelLabel,
                ["ButtonCancel"] = Resource.ButtonCancel,
                ["ButtonYes"] = Resource.ButtonYes,
                ["CheckBoxCombine"] = Resource.CheckBoxCombine,
                ["CheckBoxOpen"] = Resource.CheckBoxOpen,
                ["ComboboxItemAll"] = Resource.ComboboxItemAll,
                ["ComboboxItemSelected"] = Resource.ComboboxItemSelected,
                ["CreateDocumentPreviewLabel"] = Resource.CreateDocumentPreviewLabel
            };

            // --- Image Lookup --- //                   
            ImageDictionary = new Dictionary<string, Image>();
        }
    }
}
