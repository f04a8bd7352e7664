using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Looks up a part's resources by their names, e.g. for ribbon callbacks. The dictionaries are
    /// built on the first lookup, and again when a lookup asks for another culture.
    /// </summary>
    public abstract class ResourceByStringLookupBase
    {
        private CultureInfo _culture;

        protected Dictionary<string, string> StringDictionary { get; set; }

        protected Dictionary<string, Image> ImageDictionary { get; set; }

        /// <summary>
        /// Sets the culture the part's resources are read in.
        /// </summary>
        protected abstract void SetResourcesCulture(CultureInfo culture);

        /// <summary>
        /// Fills StringDictionary and ImageDictionary from the part's resources.
        /// </summary>
        protected abstract void CreateDictionaries();

        /// <summary>
        /// Null for an unknown name. Without a culture the dictionaries keep the language they have.
        /// </summary>
        public string GetStringOrNull(string key, CultureInfo culture = null)
        {
            EnsureDictionaries(culture);
            return StringDictionary.TryGetValue(key, out var value) ? value : null;
        }

        public Image GetImageOrNull(string key)
        {
            EnsureDictionaries(null);
            return ImageDictionary.TryGetValue(key, out var image) ? image : null;
        }

        private void EnsureDictionaries(CultureInfo culture)
        {
            if (StringDictionary != null && (culture == null || culture.Equals(_culture)))
            {
                return;
            }

            if (culture != null)
            {
                SetResourcesCulture(culture);
                _culture = culture;
            }
            CreateDictionaries();
        }
    }
}
