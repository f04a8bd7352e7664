using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.Document;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JalneTro.Tests
{
    /// <summary>
    /// The campaign templates the client service offers an add-in, taken from the client's repository.
    /// </summary>
    public class CampaignTemplateTests : IDisposable
    {
        private const int English = 1033;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-campaign-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectFileCache _cache;

        static CampaignTemplateTests() => WpfPlaceholders.Register();

        public CampaignTemplateTests()
        {
            _cache = new ObjectFileCache(_folder, false);
        }

        public void Dispose()
        {
            _cache.Dispose();
            Directory.Delete(_folder, true);
        }

        [Theory]
        [InlineData(SenderType.Word, "Word-Kampagne")]
        [InlineData(SenderType.Outlook, "Outlook-Kampagne")]
        public void TheCampaignsOfTheAskingSenderAreOffered(SenderType sender, string expected)
        {
            var repository = new RepositoryProxy(new EventAggregator(), null, _cache) { TemplateAdminMode = true };
            repository.Save(new UserContainer { User = new User { Id = Guid.NewGuid(), IsPrimary = true, SID = "S-1-5-21-7" }, Fields = new List<FieldContainer>() });
            foreach (var (metaTemplateId, name) in new[] { (WordCampaignTemplate.ID, "Word-Kampagne"), (OutlookCampaignTemplate.ID, "Outlook-Kampagne") })
                repository.Save(new Template
                {
                    Id = Guid.NewGuid(), TemplateId = Guid.NewGuid(), MetaTemplateId = metaTemplateId, IsPublished = true, SupportedLanguages = { English },
                    LocalizedText = { new TemplateLocalize { Lcid = English, Name = name } }
                });
            var service = new JalneTroClientService();
            typeof(JalneTroClientService).GetField("repositoryProxy", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, repository);

            Assert.Equal(new[] { expected }, service.GetCurrentCampaignTemplates(sender, English, Guid.Empty).Values.ToArray());
        }
    }
}
