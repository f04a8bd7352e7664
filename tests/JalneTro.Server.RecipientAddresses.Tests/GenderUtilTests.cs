using JalneTro.Shared.Contact;
using Xunit;
using static JalneTro.Server.RecipientAddresses.GenderUtil;

namespace JalneTro.Server.RecipientAddresses.Tests
{
    public class GenderUtilTests
    {
        private static Salutation Entry(string text, QualifId id, bool isDefault = false) =>
            new Salutation { DisplayName = text, IsDefault = isDefault, Qualification = new Qualification { Id = id } };

        [Theory]
        [InlineData("Andrea", "IT", GenderCombination.Male)]
        [InlineData("Andrea Maria", "CH", GenderCombination.FemaleNeutral)]
        [InlineData("Quirin", "CH", GenderCombination.Unknown)]
        public void ResolveGenderPrefersTheEntryOfTheCountry(string firstName, string country, GenderCombination expected)
        {
            Assert.Equal(expected, ResolveGender(firstName, country));
        }

        [Fact]
        public void AFemaleWithoutMsConfiguredGetsTheMrsEntries()
        {
            var salutations = new[] { Entry("Herr", QualifId.Mr), Entry("Frau", QualifId.Mrs), Entry("Firma", QualifId.Company, true) };
            var letters = new[] { Entry("Sehr geehrte Frau {LastName}", QualifId.Mrs) };
            var greetings = new[] { new GreetingFormula { DisplayName = "Freundliche Grüsse", IsDefault = true } };

            var (salutation, letter, greeting) = GetSalutationsAndGreetingByGender(GenderCombination.FemaleNeutral, salutations, letters, greetings, false, true);

            Assert.Equal("Frau", salutation.DisplayName);
            Assert.Equal("Sehr geehrte Frau {LastName}", letter.DisplayName);
            Assert.Equal("Freundliche Grüsse", greeting.DisplayName);
        }

        [Theory]
        [InlineData(true, "Firma")]
        [InlineData(false, null)]
        public void AnUnknownGenderTakesTheDefaultsOnlyWhenAsked(bool useDefaults, string expected)
        {
            var salutations = new[] { Entry("Herr", QualifId.Mr), Entry("Firma", QualifId.Company, true) };

            var (salutation, _, _) = GetSalutationsAndGreetingByGender(GenderCombination.Unknown, salutations, new Salutation[0], new GreetingFormula[0], false, useDefaults);

            Assert.Equal(expected, salutation?.DisplayName);
        }

        [Theory]
        [InlineData("Vogel", "Sehr geehrter Herr Vogel,")]
        [InlineData(null, "Sehr geehrter Herr,")]
        public void ParseLetterSalutationFillsThePersonAndClosesTheGaps(string lastName, string expected)
        {
            var person = lastName == null ? null : new Person { LastName = lastName };

            Assert.Equal(expected, ParseLetterSalutation("Sehr geehrter Herr {Title} {LastName},", person, "CH"));
        }
    }
}
