using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Document.ViewModels;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JalneTro.Tests
{
    /// <summary>
    /// A template group browsed as the template list fills it: the repository's filter, asked as TemplateFilter asks it
    /// with nothing restricted, and a row for each template found; and the campaign templates the client service offers
    /// an add-in from the same repository.
    /// </summary>
    public class TemplateBrowsingTests : IDisposable
    {
        private const int SwissGerman = 2055, English = 1033;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-browse-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectFileCache _cache;

        public TemplateBrowsingTests()
        {
            _cache = new ObjectFileCache(_folder, false);
        }

        public void Dispose()
        {
            _cache.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The client's repository; the default UI language, which it takes from the user's settings (a class holding a
        /// WPF type, which Mono cannot load), is given here.
        /// </summary>
        private class Repository : RealProxy
        {
            public readonly RepositoryProxy Real;

            public Repository(ObjectFileCache cache) : base(typeof(IRepositoryProxy))
            {
                Real = new RepositoryProxy(new EventAggregator(), null, cache);
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var result = call.MethodName == nameof(IRepositoryProxy.GetDefaultUiLanguage) ? new Language { LCID = SwissGerman } : call.MethodBase.Invoke(Real, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void TheGroupShowsWhatTheUserMayUseAndTellsTheAdministratorWhyTheOthersAreHidden()
        {
            var proxy = new Repository(_cache);
            var user = new User { Id = Guid.NewGuid(), IsPrimary = true, SID = "S-1-5-21-7" };
            proxy.Real.Save(new UserContainer { User = user, Fields = new List<FieldContainer>() });
            var group = new TemplateGroup { Id = Guid.NewGuid(), LocalizedText = { new TemplateLocalize { Lcid = SwissGerman, Name = "Briefe" } } };
            proxy.Real.SaveTemplateGroups(new List<TemplateGroup> { group });
            Template NewTemplate(string name, int lcid, TemplateState state) => new Template
            {
                Id = Guid.NewGuid(), TemplateId = Guid.NewGuid(), TemplateGroup_Id = group.Id, MetaTemplateId = WordTemplate.ID, IsPublished = true,
                TemplateState = (int)state, WindowsClientVisibility = (int)WindowsClientVisibility.Always, SupportedLanguages = { lcid },
                LocalizedText = { new TemplateLocalize { Lcid = SwissGerman, Name = name } },
                Permissions = { new TemplatePermission { HasUsingPermission = true, Account = new SecurityAccount { SID = user.SID, AccountType = AccountTypeEnum.User } } }
            };
            var templates = new[] { NewTemplate("Brief", SwissGerman, TemplateState.Released), NewTemplate("Entwurf", SwissGerman, TemplateState.InProgress), NewTemplate("Memo", English, TemplateState.InProgress) };
            List<TemplateViewModel> Browse() => proxy.Real.GetFilteredTemplatesByTemplateGroup(group, templates, SwissGerman, Guid.Empty,
                    MetaTemplateDirectory.Instance.MetaTemplates.Select(x => x.Application).Distinct(), Enum.GetValues(typeof(TemplateState)).Cast<TemplateState>(),
                    Enum.GetValues(typeof(WindowsClientVisibility)).Cast<WindowsClientVisibility>(), out _)
                .Select(x => new TemplateViewModel(x, (IRepositoryProxy)proxy.GetTransparentProxy())).ToList();

            var letter = Assert.Single(Browse());
            Assert.Equal(("Brief", "//Briefe/Brief", false), (letter.Name, letter.FullName, letter.InvisibleOutsideOfAdminMode));

            proxy.Real.TemplateAdminMode = true;
            var rows = Browse();

            Assert.Equal(new[] { "Brief", "Entwurf", "Memo" }, rows.Select(x => x.Name));
            Assert.Null(rows[0].InvisibleOutsideOfAdminModeReasonsString);
            var nl = Environment.NewLine;
            Assert.Equal(Resources.TemplateInvisibleOutsideOfAdminMode + nl + Resources.TemplateInvisibleOutsideOfAdminModeReason + " " + Resources.TemplateInvisibleOutsideOfAdminModeReason_StateIsNotReleased,
                rows[1].InvisibleOutsideOfAdminModeReasonsString);
            Assert.Equal(Resources.TemplateInvisibleOutsideOfAdminMode + nl + Resources.TemplateInvisibleOutsideOfAdminModeReasons
                + nl + "– " + Resources.TemplateInvisibleOutsideOfAdminModeReason_NotAvailableInDocumentLanguage + nl + "– " + Resources.TemplateInvisibleOutsideOfAdminModeReason_StateIsNotReleased,
                rows[2].InvisibleOutsideOfAdminModeReasonsString);
        }

        [Theory]
        [InlineData(SenderType.Word, "Word-Kampagne")]
        [InlineData(SenderType.Outlook, "Outlook-Kampagne")]
        public void TheCampaignsOfTheAskingSenderAreOffered(SenderType sender, string expected)
        {
            var proxy = new Repository(_cache);
            proxy.Real.TemplateAdminMode = true;
            proxy.Real.Save(new UserContainer { User = new User { Id = Guid.NewGuid(), IsPrimary = true, SID = "S-1-5-21-7" }, Fields = new List<FieldContainer>() });
            foreach (var (metaTemplateId, name) in new[] { (WordCampaignTemplate.ID, "Word-Kampagne"), (OutlookCampaignTemplate.ID, "Outlook-Kampagne") })
                proxy.Real.Save(new Template
                {
                    Id = Guid.NewGuid(), TemplateId = Guid.NewGuid(), MetaTemplateId = metaTemplateId, IsPublished = true, SupportedLanguages = { SwissGerman },
                    LocalizedText = { new TemplateLocalize { Lcid = SwissGerman, Name = name } }
                });
            var service = new JalneTroClientService();
            typeof(JalneTroClientService).GetField("repositoryProxy", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, proxy.GetTransparentProxy());

            Assert.Equal(new[] { expected }, service.GetCurrentCampaignTemplates(sender, SwissGerman, Guid.Empty).Values.ToArray());
        }
    }
}
