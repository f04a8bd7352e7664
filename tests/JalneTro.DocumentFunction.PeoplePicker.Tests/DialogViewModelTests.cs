using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentFunction.PeoplePicker.Configuration;
using JalneTro.DocumentFunction.PeoplePicker.ViewModel;
using JalneTro.Shared.Document;
using Xunit;

namespace JalneTro.DocumentFunction.PeoplePicker.Tests
{
    public class DialogViewModelTests
    {
        private const string Configuration =
            "<Configuration><Provider><Ldap><PropertiesToLoad>displayName; givenName,mail</PropertiesToLoad></Ldap></Provider>" +
            "<FieldMapping><ContactElement id='FirstName'>GIVENNAME</ContactElement><ContactElement id='Email'>mail</ContactElement>" +
            "<ContactElement id='Country' isText='true'>CH</ContactElement></FieldMapping>" +
            "<FieldsToProfileMapping><Map Source='firstname' Target='PROFILE.FirstName' /><Map Source='Country' Target='Profile.Country' />" +
            "<Map Source='Phone' Target='Profile.Phone' /></FieldsToProfileMapping></Configuration>";

        private static PeopleEntryViewModel Person(params string[] pairs)
        {
            var person = new PeopleEntryViewModel();
            for (var i = 0; i < pairs.Length; i += 2)
                person.Properties.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            return person;
        }

        /// <summary>The dialog as the people picker opens it: configuration read from XML, the document's profile fields.</summary>
        private static DialogViewModel Dialog()
        {
            XNamespace ns = JalneTroDocumentPart.Namespace;
            return new DialogViewModel
            {
                Config = (Config)new XmlSerializer(typeof(Config)).Deserialize(new StringReader(Configuration)),
                DocumentPart = new JalneTroDocumentPart
                {
                    Content = new XElement(ns + "DataModel", new XElement(ns + "Profile",
                        new XElement(ns + "Text", new XAttribute("id", "Profile.FirstName"), "old"),
                        new XElement(ns + "Text", new XAttribute("id", "Profile.Country"), "old"),
                        new XElement(ns + "Text", new XAttribute("id", "Profile.Phone"), "old")))
                }
            };
        }

        private static string[] Fields(DialogViewModel dialog) => dialog.DocumentPart.Sections.Single().DataNodes.Select(n => n.GetValue()).ToArray();

        [Fact]
        public void OkCopiesTheMappedFieldsOfTheSelectedPersonIntoTheProfile()
        {
            var dialog = Dialog();
            var closed = false;
            dialog.ClosingRequest += (s, e) => closed = true;
            dialog.SelectedEntry = Person("displayName", "Anna Muster", "givenName", "Anna", "mail", "anna@example.org");

            dialog.OkCommand.Execute(null);

            Assert.Equal(new[] { "Anna", "CH", "old" }, Fields(dialog));
            Assert.True(dialog.DialogResult);
            Assert.True(closed);
        }

        [Fact]
        public void OkWithoutASelectionChangesNoField()
        {
            var dialog = Dialog();

            dialog.OkCommand.Execute(null);

            Assert.Empty(dialog.DocumentPart.Sections);
            Assert.True(dialog.DialogResult);
        }

        [Fact]
        public void TheFilterMatchesAnyValueIgnoringCaseAndStarShowsEveryone()
        {
            var dialog = new DialogViewModel();
            dialog.AllPeople.Add(Person("displayName", "Anna Muster"));
            dialog.AllPeople.Add(Person("displayName", "Beat Frei", "mail", "BEAT@example.org"));

            dialog.Filter = "beat@";
            Assert.Equal("Beat Frei", dialog.FilteredPeople.Single().PrimaryPropertyValue);

            dialog.Filter = "*";
            Assert.Same(dialog.AllPeople, dialog.FilteredPeople);
        }
    }
}
