using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using JalneTro.UI.Components.GlobalProviderViewer;
using Xunit;

namespace JalneTro.UI.Components.Tests
{
    public class ChangeTrackingTests
    {
        private static GlobalConfigurationViewModel Entry(string key, string value) =>
            new GlobalConfigurationViewModel(Guid.NewGuid(), 1) { Key = key, LocalKey = key.Split('.').Last(), Value = value };

        [Fact]
        public void EditsMarkEntryAndGroupUntilResetAndSuppressedOnesDoNot()
        {
            var sender = Entry("Mail.Sender", "info@example.org");
            var group = new GroupViewModel("Mail", new[] { sender, Entry("Mail.Server", "smtp") });
            group.ResetChanged();
            var raised = 0;
            group.React(nameof(group.Changed), () => raised++);

            sender.LocalSearchTerm = "info";
            Assert.False(sender.Changed || group.Changed);

            sender.Value = "office@example.org";
            Assert.True(sender.Changed);
            Assert.True(group.Changed);
            Assert.True(raised > 0);

            group.ResetChanged();
            Assert.False(sender.Changed || group.Changed);

            group.SuppressChangeTracking(() => group.EntriesAll.RemoveAt(1));
            Assert.False(group.Changed);

            group.EntriesAll.Add(Entry("Mail.Port", "25"));
            Assert.True(group.Changed);
        }

        [Fact]
        public void OwnerIsMarkedAgainAfterOnlyItsOwnFlagWasCleared()
        {
            var sender = Entry("Mail.Sender", "a");
            var group = new GroupViewModel("Mail", new[] { sender });
            sender.Value = "b";
            group.Changed = false;

            sender.Value = "c";

            Assert.True(group.Changed);
        }

        [Fact]
        public void DeleteTogglesTheWholeGroupAndRestoresAPartlyDeletedOne()
        {
            var first = Entry("Mail.Sender", "a");
            var group = new GroupViewModel("Mail", new[] { first, Entry("Mail.Server", "b") });

            ((ICommand)group.DeleteCommand).Execute(null);
            Assert.True(group.Deleted);
            Assert.True(group.EntriesAll.All(e => e.Deleted));

            first.Deleted = false;
            ((ICommand)group.DeleteCommand).Execute(null);
            Assert.True(group.EntriesAll.All(e => !e.Deleted));
        }

        [Fact]
        public void ClearingTheLastTranslationLeavesTheDefaultLanguageDeliberatelyEmpty()
        {
            var deCh = new LanguageViewModel(new CultureInfo("de-CH"), new LanguageViewModel[0], false, false, true, false, false);
            var de = new LanguageViewModel(new CultureInfo("de"), new[] { deCh }, true, true, true, true, false);
            var fr = new LanguageViewModel(new CultureInfo("fr"), new LanguageViewModel[0], false, false, true, false, false);
            GlobalTranslationLanguageEntryViewModel New(LanguageViewModel l, string value) =>
                new GlobalTranslationLanguageEntryViewModel(Guid.NewGuid(), 1, l) { Value = value };
            var translation = new GlobalTranslationViewModel("Greeting.Hello", "Hello", new[] { New(de, "Hallo"), New(deCh, null), New(fr, "Bonjour") });
            var deEntry = translation.Entries.Single(e => e.Language == de);
            var frEntry = translation.Entries.Single(e => e.Language == fr);

            Assert.False(translation.Changed);
            Assert.All(translation.Entries, e => Assert.Equal("Greeting.Hello", e.Key));
            Assert.Same(deEntry, translation.Entries.Single(e => e.Language == deCh).GetEntryToInheritFromDocumentLanguageThatIsSet());
            Assert.Equal(2, translation.DefinedLanguagesCount);

            deEntry.Value = null;
            Assert.False(deEntry.IsSet());
            frEntry.Value = "";

            Assert.True(deEntry.IsActivelySetEmpty);
            Assert.True(deEntry.IsSet());
            Assert.Equal(1, translation.DefinedLanguagesCount);
            Assert.True(translation.Changed);
        }

        [Fact]
        public void AStoredInvariantLanguageIsShownByItsName()
        {
            var invariant = new LanguageViewModel(CultureInfo.InvariantCulture, new LanguageViewModel[0], false, false, false, false, true);

            Assert.Equal(CultureInfo.InvariantCulture.DisplayName, invariant.DisplayText);
        }
    }
}
