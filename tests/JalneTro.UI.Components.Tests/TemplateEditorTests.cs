using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Events;
using JalneTro.UI.Components.TemplateEditor;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using Xunit;

namespace JalneTro.UI.Components.Tests
{
    /// <summary>
    /// The template editor beneath its views: a repository of Word templates, the editor's view models and the
    /// version commands.
    /// </summary>
    public class TemplateEditorTests
    {
        private const string Admin = "DOMAIN\\admin";

        private readonly Repository _data = new Repository();
        private readonly IRepositoryProxy _repository;
        private readonly EventAggregator _events = new EventAggregator();

        public TemplateEditorTests()
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
                key.SetValue("Features", "Word");
            _repository = (IRepositoryProxy)_data.GetTransparentProxy();
            var services = new Dictionary<Type, object>
            {
                [typeof(IRepositoryProxy)] = _repository,
                [typeof(IDocumentFunctionModuleRegister)] = new ModuleRegister().GetTransparentProxy()
            };
            ServiceLocator.SetLocatorProvider(() => new Locator(services));
        }

        private Template Add(string name, Guid? templateId = null, bool published = true, bool draft = false, Guid? branchedFrom = null)
        {
            var template = new Template
            {
                Id = Guid.NewGuid(), TemplateId = templateId ?? Guid.NewGuid(), MetaTemplateId = WordTemplate.ID, IsPublished = published, IsDraft = draft,
                BranchedFrom = branchedFrom, IsSubDocument = true, Label = name, CreatedOn = DateTime.UtcNow,
                LocalizedText = new List<TemplateLocalize> { new TemplateLocalize { Lcid = CultureInfo.CurrentUICulture.LCID, Name = name } }
            };
            _data.Templates.Add(template);
            return template;
        }

        [Fact]
        public void RelationsAreLoadedAroundTheMainTemplateAndRenumberedWhenOneIsAdded()
        {
            var main = Add("Letter");
            var header = Add("Header");
            var footer = Add("Footer");
            var logo = Add("Logo");
            _data.Relations.Add(new TemplateRelation { TemplateId = main.Id, TargetTemplateId = footer.TemplateId, RelationType = "Composition", Sort = 1, IsActive = true, Condition = "data.x" });
            _data.Relations.Add(new TemplateRelation { TemplateId = main.Id, TargetTemplateId = header.TemplateId, RelationType = "Composition", Sort = -1, IsActive = true });
            _data.Relations.Add(new TemplateRelation { TemplateId = main.Id, TargetTemplateId = logo.TemplateId, RelationType = "AdditionalContent", Sort = 0, IsActive = true });

            var relations = new EditorTabRelationsViewModel { MainTemplate = SimpleTemplateViewModel.MapFrom(main, MetaTemplateDirectory.Instance) };
            relations.InitSubTemplateViewModel();
            relations.ResetChanged();

            Assert.Equal(new[] { "Header", "Letter", "Footer" }, relations.Relations.Select(r => r.Name));
            Assert.Equal(TemplateRelationViewModelInsertOption.WithCondition, relations.Relations.Last().InsertOption);
            Assert.Equal(new[] { "Logo" }, relations.StaticRelations.Select(r => r.Name));
            Assert.Equal(4, relations.AvailableSubDocuments.Count);
            Assert.False(relations.AddStaticRelation.CanExecute(relations.AvailableSubDocuments.Single(t => t.Name == "Logo")));

            // Removing the main template's own entry is refused; an added sub template goes to the end, and every
            // composition keeps its distance to the main template as Sort.
            relations.RemoveRelation.Execute(relations.MainRelation);
            Assert.False(relations.Changed);
            relations.AddRelation.Execute(relations.AvailableSubDocuments.Single(t => t.Name == "Logo"));

            Assert.Equal(new[] { -1, 0, 1, 2 }, relations.Relations.Select(r => r.Sort));
            Assert.True(relations.Changed);
        }

        [Fact]
        public void EditingARelationOrTheStaleOptionsMarksTheTabButSelectingDoesNot()
        {
            var main = Add("Letter");
            var footer = Add("Footer");
            _data.Relations.Add(new TemplateRelation { TemplateId = main.Id, TargetTemplateId = footer.TemplateId, RelationType = "Composition", Sort = 1, IsActive = true });
            var relations = new EditorTabRelationsViewModel { MainTemplate = SimpleTemplateViewModel.MapFrom(main, MetaTemplateDirectory.Instance) };
            relations.InitSubTemplateViewModel();
            relations.ResetChanged();

            relations.SelectedRelation = relations.Relations.Last();
            Assert.Same(relations.SubTemplateViewModel, relations.SelectedViewModel);
            Assert.Equal(footer.Id, relations.SubTemplateViewModel.Id);
            Assert.False(relations.Changed);

            relations.SubTemplateViewModel.RelationToEdit.Condition = "data.Country == 'CH'";
            Assert.True(relations.Changed);

            // Switching the stale watch off drops its text.
            var staleOptions = new EditorTabDocumentStaleOptionsViewModel();
            staleOptions.IsStaleWatchEnabled = EditorTabDocumentStaleOptionsViewModelOptions.Enabled;
            staleOptions.StaleInformation = "replaced by the 2024 letter";
            staleOptions.ResetChanged();
            staleOptions.ResetToDisabled();
            Assert.Null(staleOptions.StaleInformation);
            Assert.True(staleOptions.Changed);
        }

        [Fact]
        public void TheVersionLineLeadsFromTheSelectedVersionBackThroughItsOrigins()
        {
            var templateId = Guid.NewGuid();
            var v1 = Add("v1", templateId);
            var v2 = Add("v2", templateId, false, branchedFrom: v1.Id);
            var v3 = Add("v3", templateId, false, branchedFrom: v1.Id);
            var v4 = Add("v4", templateId, false, true, v2.Id);
            var versioning = new EditorTabVersioningViewModel
            {
                Branches = new[] { v4, v3, v2, v1 }.Select(t => new JalneTro.UI.Components.Infrastructure.ConnectedListItem<SimpleTemplateViewModel>(SimpleTemplateViewModel.MapFrom(t, MetaTemplateDirectory.Instance))).ToList()
            };

            versioning.SelectedBranch = versioning.Branches[0];

            Assert.Equal(new[] { true, false, true, true }, versioning.Branches.Select(b => b.ShowPoint));
            Assert.Equal(new[] { false, true, true, true }, versioning.Branches.Select(b => b.ShowUpperLine));
            Assert.Equal(new[] { true, true, true, false }, versioning.Branches.Select(b => b.ShowBottomLine));
            // Only versions no other one was branched from are current.
            Assert.Equal(new[] { true, true, false, false }, versioning.Branches.Select(b => b.Item.CurrentVersion));
        }

        [Fact]
        public void ASelectionFromAReplacedVersionListDrawsNoLine()
        {
            var branches = new[] { Add("v1"), Add("v2") }.Select(t => new JalneTro.UI.Components.Infrastructure.ConnectedListItem<SimpleTemplateViewModel>(SimpleTemplateViewModel.MapFrom(t, MetaTemplateDirectory.Instance))).ToList();
            var versioning = new EditorTabVersioningViewModel { Branches = branches.Take(1).ToList() };

            versioning.SelectedBranch = branches[1];

            Assert.False(versioning.Branches.Single().ShowPoint);
        }

        [Fact]
        public void PublishingBranchingAndDraftingStoreTheVersionAndAnnounceIt()
        {
            var announced = new List<TemplateUpdateEventArgs>();
            _events.GetEvent<TemplateUpdateEvent>().Subscribe(announced.Add);
            var versions = new TemplateVersions(_repository, _events);
            var basis = Add("Basis", published: false, draft: true);
            Add("Basis", basis.TemplateId);
            var footer = Add("Footer", published: false, draft: true);
            var publishedDraft = Add("Header", draft: true);
            var letter = Add("Letter", published: false);
            letter.BaseTemplateId = basis.TemplateId;
            _data.Relations.Add(new TemplateRelation { TemplateId = letter.Id, TargetTemplateId = footer.TemplateId, RelationType = "Composition" });
            _data.Relations.Add(new TemplateRelation { TemplateId = letter.Id, TargetTemplateId = publishedDraft.TemplateId, RelationType = "Composition" });

            Assert.Equal(new[] { footer, basis }, versions.GetDraftsNotPublished(letter));

            versions.Publish(letter);
            Assert.True(letter.IsPublished);
            Assert.Equal(Admin, letter.IsPublishedChangedBy);
            Assert.Contains(letter, _data.Saved);

            var branch = versions.Branch(letter, "v2", "new layout", true);
            Assert.Equal(letter.TemplateId, branch.TemplateId);
            Assert.Equal(letter.Id, branch.BranchedFrom);
            Assert.False(branch.IsPublished);
            Assert.True(branch.IsDraft && branch.IsDirectlyBranchedFrom);
            Assert.Equal(("v2", "new layout", Admin), (branch.Label, branch.Information, branch.CreatedBy));

            versions.MarkAsDraft(letter);
            Assert.True(letter.IsDraft);
            Assert.Equal(new[] { letter.Id, branch.Id, letter.Id }, announced.Select(a => a.Id));
            Assert.All(announced, a => Assert.Equal(TemplateUpdateEventArgs.EventType.InsertedOrUpdated, a.Event));
        }

        /// <summary>
        /// The repository proxy over its own templates and relations; saved templates are recorded.
        /// </summary>
        private class Repository : RealProxy
        {
            public readonly List<Template> Templates = new List<Template>();
            public readonly List<TemplateRelation> Relations = new List<TemplateRelation>();
            public readonly List<Template> Saved = new List<Template>();

            public Repository() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var args = call.InArgs;
                object result = null;
                switch (call.MethodName)
                {
                    case "get_CurrentUser": result = new User { LoginName = Admin }; break;
                    case nameof(IRepositoryProxy.GetSubDocuments): result = Templates.Where(t => t.IsSubDocument && t.IsPublished).ToList(); break;
                    case nameof(IRepositoryProxy.GetAttachedTemplateRelations): result = Relations.Where(r => r.TemplateId == (Guid)args[0]).ToList(); break;
                    case nameof(IRepositoryProxy.GetTemplateData): result = null; break;
                    case nameof(IRepositoryProxy.GetAllVersions): result = Templates.Where(t => t.TemplateId == (Guid)args[0]).ToList(); break;
                    case nameof(IRepositoryProxy.GetTemplate):
                        var ids = (TemplateIds)args[0];
                        result = ids.InternalTemplateId != null ? Templates.Single(t => t.Id == ids.InternalTemplateId) : Templates.Single(t => t.TemplateId == ids.TemplateId && t.IsPublished);
                        break;
                    case nameof(IRepositoryProxy.BranchTemplateInternal):
                        var source = Templates.Single(t => t.Id == (Guid)args[0]);
                        var copy = new Template { Id = Guid.NewGuid(), TemplateId = Guid.NewGuid(), MetaTemplateId = source.MetaTemplateId, LocalizedText = source.LocalizedText };
                        Templates.Add(copy);
                        result = copy.Id;
                        break;
                    case nameof(IRepositoryProxy.Save): Saved.Add((Template)args[0]); break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class ModuleRegister : RealProxy
        {
            public ModuleRegister() : base(typeof(IDocumentFunctionModuleRegister)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Locator : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _services;

            public Locator(Dictionary<Type, object> services)
            {
                _services = services;
            }

            protected override object DoGetInstance(Type serviceType, string key) => _services[serviceType];

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { _services[serviceType] };
        }
    }
}
