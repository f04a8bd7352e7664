using System;
using System.Reflection;
using System.Runtime.Serialization;
using JalneTro.UI.Components.GlobalProviderViewer;
using Xunit;

namespace JalneTro.UI.Components.Tests
{
    /// <summary>
    /// The search of the shared settings editor, on the entry's own match; the editor around it needs WPF.
    /// </summary>
    public class GlobalProviderSearchTests
    {
        /// <summary>
        /// The query as its constructor leaves a "changedby:" term; the constructor itself reads the editor's
        /// statics, which need WPF.
        /// </summary>
        private static bool IsSearchMatch(EntryViewModel entry, string user)
        {
            var queryType = typeof(EntryViewModel).Assembly.GetType("JalneTro.UI.Components.GlobalProviderViewer.GlobalProviderConfigurationViewModel+SearchQuery", true);
            var query = FormatterServices.GetUninitializedObject(queryType);
            queryType.GetField("<SearchTerm>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(query, "changedby:" + user);
            queryType.GetField("<ChangedBySearchStringOrNull>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(query, user);
            return (bool)typeof(EntryViewModel).GetMethod("IsSearchMatch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(entry, new[] { query });
        }

        [Theory]
        [InlineData("anna")]
        [InlineData("Anna")]
        public void AChangedByFilterFindsTheUserWhateverTheCase(string user)
        {
            var entry = new GlobalConfigurationViewModel(Guid.NewGuid(), 1) { Key = "Mail.Sender", LocalKey = "Sender", Value = "info", ModifiedBy = "Anna" };

            Assert.True(IsSearchMatch(entry, user));
            Assert.False(IsSearchMatch(entry, user.Replace("nna", "nton")));
        }
    }
}
