/*
 * Supplies localized text for three template states, keyed by resource property name. Setting the
 * culture changes what the resource properties return, and building the dictionaries captures
 * those values at that moment.
 */
using JalneTro.Shared.Helper;

namespace JalneTro.UI.Components
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;

    using JalneTro.UI.Components.Localization;

    /// <summary>Maintains the string resources for the library's localization and provides string localization for the WPF Binding system.</summary>
    internal class ResourceByStringLookup : ResourceByStringLookupBase
    {

        /// <inheritdoc />
        protected override void SetResourcesCulture(CultureInfo culture)
        {
            // Dictionaries already built keep the strings read earlier, so they reflect a new
            // culture only once rebuilt.
            Resource.Culture = culture;
        }

        /// <inheritdoc />
        protected override void CreateDictionaries()
        {
            // Each key is the property's own name.
            base.StringDictionary = new Dictionary<string, string>
            {
                [$"{nameof(Resource.EnumTemplateState_InProgress)}"] = Resource.EnumTemplateState_InProgress
                , [$"{nameof(Resource.EnumTemplateState_ReadyForExamination)}"] = Resource.
                    EnumTemplateState_ReadyForExamination
                , [$"{nameof(Resource.EnumTemplateState_Released)}"] = Resource.
                    EnumTemplateState_Released,
            };
            // Holds no image entries.
            base.ImageDictionary = new Dictionary<string, Image>();
        }
    }
}
