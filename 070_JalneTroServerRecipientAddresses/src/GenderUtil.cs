namespace JalneTro.Server.RecipientAddresses
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Newtonsoft.Json.Linq;

    using JalneTro.Server.RecipientAddresses.ResourceProviders;
    using JalneTro.Shared.Contact;

    /// <summary>
    ///     Guesses a person's gender from the first name and picks the salutations and greeting
    ///     configured for it.
    /// </summary>
    public static class GenderUtil
    {
        /// <summary>
        ///     The gender (or group) a salutation addresses; Fancy prefers Mrs, Neutral prefers Ms.
        /// </summary>
        public enum GenderCombination
        {
            Unknown,
            Male,
            FemaleNeutral,
            FemaleFancy,
            MaleFemaleFancy,
            FemaleMaleNeutral,
            Family,
            CompanyNeutral
        }

        /// <summary>
        ///     Placeholders a letter salutation may hold, in the order of
        ///     LetterSalutationsProvider.GetLettersalutationRelevantPropertiesContent.
        /// </summary>
        private static readonly string[] LetterSalutationPlaceholders =
        {
            "{Title}", "{FirstName}", "{SecondName}", "{LastName}", "{Profession}", "{Position}"
        };

        /// <summary>
        ///     Forename entries of the FornameList resource: name (percent-escaped in "N"), gender
        ///     index "G" (0 = female, 1 = male) and an optional two-letter country "C" for which the
        ///     entry holds.
        /// </summary>
        private static readonly Lazy<List<Tuple<string, int, string>>> Forenames =
            new Lazy<List<Tuple<string, int, string>>>(
                () => JArray.Parse(Resources.Resources.FornameList)
                            .Cast<JObject>()
                            .Select(
                                e => Tuple.Create(
                                    Uri.UnescapeDataString(e["N"].Value<string>()).ToLowerInvariant(),
                                    e["G"]?.Value<int>() ?? -1,
                                    e["C"]?.Value<string>()))
                            .ToList());

        /// <summary>
        ///     Looks up the first word of the first name in the forename list. An entry for the given
        ///     country wins over one without country (e.g. "Andrea" is male in IT, female elsewhere);
        ///     female names give FemaleNeutral, male names Male, anything else Unknown.
        /// </summary>
        public static GenderCombination ResolveGender(string firstName, string countryCode)
        {
            var name = firstName?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            if (name == null)
            {
                return GenderCombination.Unknown;
            }

            var entries = Forenames.Value.Where(e => e.Item1 == name.ToLowerInvariant()).ToList();
            var entry = entries.FirstOrDefault(e => e.Item3 != null && string.Equals(e.Item3, countryCode, StringComparison.OrdinalIgnoreCase))
                        ?? entries.FirstOrDefault(e => e.Item3 == null);

            switch (entry?.Item2)
            {
                case 0:
                    return GenderCombination.FemaleNeutral;
                case 1:
                    return GenderCombination.Male;
                default:
                    return GenderCombination.Unknown;
            }
        }

        /// <summary>
        ///     Picks from each list the entry whose qualification fits the gender, entries marked
        ///     default for their qualification first. Where none fits (always for Unknown) the entry
        ///     marked IsDefault is taken if useDefaults is set, else null.
        /// </summary>
        public static (Salutation Salutation, Salutation LetterSalutation, GreetingFormula Greeting) GetSalutationsAndGreetingByGender(
            GenderCombination gender, IEnumerable<Salutation> salutations, IEnumerable<Salutation> letterSalutations,
            IEnumerable<GreetingFormula> greetingFormulas, bool femaleMaleIsConfigured, bool useDefaults)
        {
            var qualifications = GetQualifications(gender, femaleMaleIsConfigured);

            return (Pick(salutations, qualifications, useDefaults),
                    Pick(letterSalutations, qualifications, useDefaults),
                    Pick(greetingFormulas, qualifications, useDefaults));
        }

        /// <summary>
        ///     Fills the placeholders {Title}, {FirstName}, {SecondName}, {LastName}, {Profession} and
        ///     {Position} of a letter salutation with the person's values (empty without a person)
        ///     and closes the gaps left by empty values, e.g. "Sehr geehrter Herr {Title} {LastName},"
        ///     gives "Sehr geehrter Herr Muster,". The country code does not change the text.
        /// </summary>
        public static string ParseLetterSalutation(string displayName, Person person, string countryCode)
        {
            if (displayName == null)
            {
                return null;
            }

            var values = person == null
                             ? new string[LetterSalutationPlaceholders.Length]
                             : LetterSalutationsProvider.GetLettersalutationRelevantPropertiesContent(person);

            var text = displayName;
            for (var i = 0; i < LetterSalutationPlaceholders.Length; i++)
            {
                text = text.Replace(LetterSalutationPlaceholders[i], values[i] ?? string.Empty);
            }

            text = Regex.Replace(text, @"\s+", " ");
            return Regex.Replace(text, @" (?=[,.!;:])", string.Empty).Trim();
        }

        /// <summary>
        ///     Qualifications that address the gender, the preferred first. MrsAndMr is used only when
        ///     configured; otherwise MrAndMrs stands in for it.
        /// </summary>
        private static QualifId[] GetQualifications(GenderCombination gender, bool femaleMaleIsConfigured)
        {
            switch (gender)
            {
                case GenderCombination.Male:
                    return new[] { QualifId.Mr };
                case GenderCombination.FemaleNeutral:
                    return new[] { QualifId.Ms, QualifId.Mrs };
                case GenderCombination.FemaleFancy:
                    return new[] { QualifId.Mrs, QualifId.Ms };
                case GenderCombination.MaleFemaleFancy:
                    return new[] { QualifId.MrAndMrs };
                case GenderCombination.FemaleMaleNeutral:
                    return new[] { femaleMaleIsConfigured ? QualifId.MrsAndMr : QualifId.MrAndMrs };
                case GenderCombination.Family:
                    return new[] { QualifId.Family };
                case GenderCombination.CompanyNeutral:
                    return new[] { QualifId.Company };
                default:
                    return new QualifId[0];
            }
        }

        private static T Pick<T>(IEnumerable<T> fields, QualifId[] qualifications, bool useDefaults) where T : Field
        {
            if (fields == null)
            {
                return null;
            }

            var list = fields.ToList();
            var fitting = qualifications
                .SelectMany(q => list.Where(f => f.Qualification != null && f.Qualification.Id == q)
                                     .OrderBy(f => f.Qualification.IsDefault ? 0 : 1))
                .FirstOrDefault();

            return fitting ?? (useDefaults ? list.FirstOrDefault(f => f.IsDefault) : null);
        }
    }
}
