/*
 * Builds the extended display name of one language, measured against the whole set of languages it
 * is shown among.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Controls.Helper;

namespace JalneTro.Core.JalneTroService
{
    public static class LanguageExtension
    {
        public static string GetDisplayName(this IEnumerable<Language> languages, Language language)
        {
            if (language == null || languages == null)
            {
                throw new System.ArgumentNullException(string.Format("language is null: {0}, languages is null: {1}", language == null, languages == null));
            }
            
            // Groups each language's culture by its parent culture's LCID, so languages sharing a
            // parent end up under one key.
            var languagesOfLanguage = languages.Select(x => x.GetCultureInfo()).ToLookup(x => x.Parent.LCID);
            return CultureInfoNamed.CreateAccountingForMultipleWithSameParent(language.GetCultureInfo(), languagesOfLanguage, false).DisplayNameExtended;
        }
    }
}
