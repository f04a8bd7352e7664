/*
 * Supplies the base lookup with PowerPoint ribbon resources. Labels are found by their resource
 * name as a string key, and the culture is set on the Resource class. No images are registered.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.PowerPoint.RibbonFactory
{
    internal class ResourceByStringLookup : ResourceByStringLookupBase
    {
        protected override void SetResourcesCulture(CultureInfo culture)
        {
            // Affects strings that are read from Resource after this call.
            Resource.Culture = culture;
        }

        protected override void CreateDictionaries()
        {
            // Values are read from Resource when this method runs, so they follow whatever
            // Resource.Culture is at that moment.
            StringDictionary = new Dictionary<string, string> {
{"DesignBindingPaneSlideMasterLabel", Resource.DesignBindingPaneSlideMasterLabel},{"DesignBindingTaskPanelLabel", Resource.DesignBindingTaskPanelLabel},{"groupJalneTroHomeSlideMasterLabel", Resource.groupJalneTroHomeSlideMasterLabel},{"OpenJalneTroHomeSlideMasterLabel", Resource.OpenJalneTroHomeSlideMasterLabel},{"SaveDocumentPreviewLabel", Resource.SaveDocumentPreviewLabel},{"SaveDocumentPreviewSlideMasterLabel", Resource.SaveDocumentPreviewSlideMasterLabel}};
            // Left empty, so any image lookup by name finds nothing here.
            ImageDictionary = new Dictionary<string, Image> {
};        
        }
    }
}
