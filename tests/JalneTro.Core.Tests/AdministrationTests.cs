using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Events;
using JalneTro.ToolboxData;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// What the client program's administration, settings and the service the add-ins call do through the client's
    /// repository (their controllers and views hold WPF types and do not run under Mono). The repository's own sync
    /// thread reads the user's settings, a class holding a WPF type, so its changes reach the web service's
    /// replacement through the offline tables of its cache, synchronized as that thread does.
    /// </summary>
    [Collection("JalneTro service")]
    public class AdministrationTests : IDisposable
    {
        private readonly ServiceFixture _fixture;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-admin-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectFileCache _cache;
        private readonly EventAggregator _events = new EventAggregator();
        private readonly RepositoryProxy _repository;

        static AdministrationTests() => WpfPlaceholders.Register();

        public AdministrationTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            ConnectivityManager.IdentityServerLoginInfo = new IdentityServerAuthenticatorResult();
            _cache = new ObjectFileCache(_folder, false);
            _repository = new RepositoryProxy(_events, null, _cache);
        }

        public void Dispose()
        {
            _cache.Dispose();
            Directory.Delete(_folder, true);
        }

        private void Sync()
        {
            var tables = new ProxyDataSet(_cache, null);
            tables.Load();
            Assert.True(ConnectivityManager.Connect());
            Assert.True(tables.Synchronize());
        }

        /// <summary>The user and profile administration: a new user with a profile, saved, read and deleted on the server.</summary>
        [Fact]
        public void UsersAndProfilesAreAdministeredOnTheServer()
        {
            var phone = new FieldDefinition { Id = Guid.NewGuid(), FieldId = "Phone", PartOf = FieldPartOfEnum.User, FieldType = FieldTypeEnum.Text };
            _fixture.Store.FieldDefinitions.Save(phone);
            var user = _repository.InitUserContainer();
            user.User.Title = "Hans Muster";
            user.User.LoginName = "hmuster";
            Field PhoneField(int lcid, bool inherited) => new Field { Id = Guid.NewGuid(), OwnerId = user.User.Id, FieldDefinitionId = phone.Id, LCID = lcid, Text = "044 000 00 0" + lcid, Inherited = inherited };
            user.Fields.Add(new FieldContainer(PhoneField(1031, false)));
            user.Fields.Add(new FieldContainer(PhoneField(1033, true)));
            _repository.AdminSave(user);
            var profile = _repository.InitProfileFieldContainer(user);
            profile.Profile.Title = "Hans Muster, Finance";
            _repository.AdminSave(profile);

            var saved = _repository.AdminGetUser(user.User.Id);
            Assert.Equal("hmuster", saved.User.LoginName);
            Assert.Equal("044 000 00 01031", Assert.Single(saved.Fields).Field.Text);
            Assert.Equal("Hans Muster, Finance", Assert.Single(_repository.AdminGetPermittedProfiles(user.User.Id)).Title);
            Assert.Equal(user.User.Id, _repository.AdminGetProfile(profile.Profile.Id).Profile.UserId);

            _repository.AdminDelete(profile);
            Assert.Null(_repository.AdminGetProfile(profile.Profile.Id));
        }

        /// <summary>The settings' document functions: a module's configuration and default flag saved as the list saves them.</summary>
        [Fact]
        public void ADocumentFunctionsSettingsReachTheServer()
        {
            var id = new ToolboxDataModule().Id;
            _repository.Save(new DocumentFunction { Id = id, Name = "Toolbox", IsActive = true });
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ToolboxDataModule).Assembly), new TypeCatalog(typeof(DocumentFunctionModuleRegister))));
            container.ComposeExportedValue<IRepositoryProxy>(_repository);
            var module = container.GetExportedValue<Shared.DocumentFunction.IDocumentFunctionModuleRegister>().GetFunctionModule(id);

            module.GlobalConfiguration = "<Toolbox />";
            module.IsDefault = true;
            module.Save();
            Sync();

            var stored = _fixture.Store.DocumentFunctions.Get(id);
            Assert.Equal(("<Toolbox />", true), (stored.Configuration, stored.IsDefault));
        }

        /// <summary>
        /// The global configuration editor's save: the stored entries looked up by id and by key (a key found by id is
        /// not looked up again, an unknown key gives null), then deleted and saved.
        /// </summary>
        [Fact]
        public async Task GlobalConfigurationIsFoundByIdOrKeyAndSaved()
        {
            GlobalConfiguration Entry(string key, string value) => new GlobalConfiguration { Id = Guid.NewGuid(), Key = key, Value = value };
            var name = Entry("Company.Name", "Muster AG");
            var phone = Entry("Company.Phone", "044 000 00 00");
            _repository.AddOrUpdate(new[] { name, phone });

            var found = await _repository.GetGlobalConfigurationAsync(new[] { name.Id, name.Id }, new[] { "Company.Name", "Company.Phone", "Company.Fax" });

            Assert.Equal(new[] { "Company.Name", "Company.Phone", null }, found.Select(x => x?.Key));
            _repository.Delete(new[] { name });
            _repository.AddOrUpdate(new[] { Entry("Company.Fax", "044 000 00 01") });
            Assert.Equal(new[] { "Company.Fax", "Company.Phone" }, (await _repository.GetAllGlobalConfigurationsAsync()).Select(x => x.Key).OrderBy(x => x));
        }

        /// <summary>
        /// The global configuration and translation editors' save after a stored row was deleted in the background: its
        /// id finds nothing (null), and the keys are still looked up.
        /// </summary>
        [Fact]
        public async Task AnUnknownIdBesideKeysGivesNullAndTheKeysAreStillFound()
        {
            _repository.AddOrUpdate(new[] { new GlobalConfiguration { Id = Guid.NewGuid(), Key = "Company.Name", Value = "Muster AG" } });
            _repository.AddOrUpdate(new[] { new GlobalTranslation { Id = Guid.NewGuid(), Key = "Title", LCID = 1031, Value = "Titel" } });

            var configurations = await _repository.GetGlobalConfigurationAsync(new[] { Guid.NewGuid() }, new[] { "Company.Name" });
            var translations = await _repository.GetGlobalTranslationsAsync(new[] { Guid.NewGuid() }, new[] { ("Title", 1031) });

            Assert.Equal(new[] { null, "Muster AG" }, configurations.Select(x => x?.Value));
            Assert.Equal(new[] { null, "Titel" }, translations.Select(x => x?.Value));
        }

        /// <summary>
        /// Snippet groups deleted for an add-in: with their subgroups, only where the user may write the parent (a
        /// private group always, a public one only as snippet administrator).
        /// </summary>
        [Fact]
        public void DeletedSnippetGroupsTakeTheirSubgroupsWhereTheParentMayBeWritten()
        {
            SnippetGroup Group(string usage, SnippetGroup parent = null) => new SnippetGroup { Id = Guid.NewGuid(), Usage = usage, ParentId = parent?.Id, Permissions = new List<SnippetGroupPermission>() };
            var mine = Group("Private");
            var letters = Group("Private", mine);
            var closings = Group("Private", letters);
            var company = Group("Public");
            var legal = Group("Public", company);
            _repository.Save(mine, letters, closings, company, legal);

            _repository.DeleteSnippetGroups(new[] { letters.Id, legal.Id });

            var left = _repository.GetSnippetContainer(true);
            Assert.Equal(new[] { true, false, false, true, true }, new[] { mine, letters, closings, company, legal }.Select(g => left.GetSnippetGroup(g.Id) != null));
        }

        /// <summary>
        /// The template list's "Delete template": each deleted version is announced with its Id and TemplateId, so the
        /// list reloads and the version's open editor closes.
        /// </summary>
        [Fact]
        public void DeletedTemplateVersionsAreAnnounced()
        {
            var templateId = Guid.NewGuid();
            Template Version(bool published) => new Template { Id = Guid.NewGuid(), TemplateId = templateId, IsPublished = published, IsDraft = !published, LocalizedText = { new TemplateLocalize { Lcid = 2055, Name = "Letter" } } };
            var versions = new[] { Version(true), Version(false) };
            Array.ForEach(versions, _repository.Save);
            var announced = new List<TemplateUpdateEventArgs>();
            _events.GetEvent<TemplateUpdateEvent>().Subscribe(announced.Add);

            _repository.DeleteTemplate(templateId);

            Assert.Equal(versions.Select(v => "Deleted " + v.Id + " " + templateId).OrderBy(x => x), announced.Select(a => a.Event + " " + a.Id + " " + a.TemplateId).OrderBy(x => x));
        }
    }
}
