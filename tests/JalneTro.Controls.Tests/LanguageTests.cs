using System.Globalization;
using System.Linq;
using JalneTro.Controls.Helper;
using Xunit;

namespace JalneTro.Controls.Tests
{
    public class LanguageTests
    {
        private static string Name(string culture) => new CultureInfo(culture).DisplayName;

        [Fact]
        public void CulturesAreNamedWithRegionOnlyBesideAnotherOfTheSameLanguage()
        {
            var named = CultureInfoNamed.CreateCollectionAccountingForMultipleWithSameParent(
                new[] { "de-CH", "fr-CH", "de-DE", "en-US" }.Select(c => new CultureInfo(c))).ToList();

            Assert.Equal(new[] { "de-CH", "fr-CH", "de-DE", "en-US" }, named.Select(c => c.Name));
            Assert.Equal(new[] { Name("de-CH"), Name("fr"), Name("de-DE"), Name("en") }, named.Select(c => c.DisplayNameExtended));
            Assert.Equal(new[] { true, false, true, false }, named.Select(c => c.OtherWithSameParentExists));
        }

        [Fact]
        public void ConverterGivesTheKnownLanguagesInListOrder()
        {
            var named = CultureInfoNamed.CreateCollectionAccountingForMultipleWithSameParent(
                new[] { "de-CH", "fr-CH", "it-CH" }.Select(c => new CultureInfo(c)));
            var converter = new CultureInfoNamed.LcidsToOrderedDisplayNamesConverter(named);

            var names = converter.GetOrderedDisplayNames(new[] { new CultureInfo("it-CH").LCID, new CultureInfo("en-US").LCID, new CultureInfo("de-CH").LCID });

            Assert.Equal(new[] { Name("de"), Name("it") }, names);
        }

        [Theory]
        [InlineData(false, new[] { "de-CH", "fr-CH" }, "de")]
        [InlineData(true, new[] { "de", "de-CH", "fr-CH" }, "de-CH")]
        public void LanguageItemsLeaveOutOrNameApartNeutralCultures(bool includeNeutralCultures, string[] expected, string nameOfSwissGerman)
        {
            var languages = new[] { ("de", false), ("de-CH", true), ("fr-CH", false) }.Select(l => (new CultureInfo(l.Item1), l.Item2));

            var items = LanguageItem.CreateLanguageItems(languages, LanguageItem.LanguageType.User, includeNeutralCultures).ToList();

            Assert.Equal(expected, items.Select(i => i.Culture.Name));
            var swissGerman = items.Single(i => i.Culture.Name == "de-CH");
            Assert.True(swissGerman.IsDefault);
            Assert.Equal(Name(nameOfSwissGerman), swissGerman.ToString());
            Assert.All(items, i => Assert.False(i.IsSingle));
        }
    }
}
