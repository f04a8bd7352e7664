/*
 * Binds the shared lookup base to the Excel resource class: culture changes go to
 * Resource.Culture, and two labels are keyed by their property names.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Excel.RibbonFactory
{
    class ResourceByStringLookup : ResourceByStringLookupBase
    {
        protected override void SetResourcesCulture(CultureInfo culture)
        {
            Resource.Culture = culture;
        }

        protected override void CreateDictionaries()
        {
            StringDictionary = new Dictionary<string, string>()
            {
                    { nameof(Resource.DesignBindingTaskPanelLabel), Resource.DesignBindingTaskPanelLabel },
                    { nameof(Resource.SaveDocumentPreviewLabel), Resource.SaveDocumentPreviewLabel }
            };

            // No images are provided, so the image dictionary is empty.
            ImageDictionary = new Dictionary<string, Image>()
            {
            };
        }
    }
}
