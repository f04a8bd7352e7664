using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using JalneTro.Core.DialogService;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace JalneTro.ProfileData.Tests
{
    public class ProfileDataTests
    {
        private static readonly Guid User = Guid.NewGuid(), Author = Guid.NewGuid(), Signer = Guid.NewGuid(), Missing = Guid.NewGuid();
        private static readonly byte[] Logo = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1 }, NewLogo = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 2 };

        private const string Configuration = "<ProfileData><IncludeSignatures withImage='false'>1</IncludeSignatures><IncludeImages><Image id='Logo' /></IncludeImages></ProfileData>";

        private static FieldContainer Text(string id, string text, int lcid = 1031) => new FieldContainer(new Field { FieldId = id, FieldType = FieldTypeEnum.Text, Text = text, LCID = lcid });

        /// <summary>The client's repository: the author's profile (signed by the signer's), both of the current user, the empty profile, and no container for a missing one.</summary>
        private class RepositoryProxy : RealProxy
        {
            public RepositoryProxy() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_CurrentUserId": result = User; break;
                    case nameof(IRepositoryProxy.GetProfileContainer):
                        var id = (Guid)call.InArgs[0];
                        var logo = new FieldContainer(new Field { FieldId = "Logo", FieldType = FieldTypeEnum.Image, LCID = 1031 }, new Blob { Content = Logo }, null);
                        result = id == Missing ? null : id == Author
                            ? new ProfileFieldContainer { Profile = new Core.JalneTroService.Profile { Id = Author, UserId = User, Signer = new List<Signature> { new Signature { SignerId = Signer } } }, Fields = new List<FieldContainer> { Text("Name", "Anna"), Text("Name", "Anne", 1036), logo } }
                            : new ProfileFieldContainer { Profile = new Core.JalneTroService.Profile { Id = Signer, UserId = User, Signer = new List<Signature>() }, Fields = new List<FieldContainer> { Text("Name", "Sven") } };
                        break;
                    case nameof(IRepositoryProxy.EmptyProfileFieldContainer):
                        result = new ProfileFieldContainer { Profile = new Core.JalneTroService.Profile(), Fields = new List<FieldContainer> { Text("Name", null) } };
                        break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Locator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key) => Repository;

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { Repository };
        }

        private static readonly IRepositoryProxy Repository = (IRepositoryProxy)new RepositoryProxy().GetTransparentProxy();

        /// <summary>Runs the module as the client composes it (repository and dialog service imported) in one document-function step.</summary>
        private static (ExecutionResult Result, byte[] Docx) Run(byte[] docx, string command, XElement arguments = null, Guid? profile = null)
        {
            ServiceLocator.SetLocatorProvider(() => new Locator());
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ProfileDataModule).Assembly));
            container.ComposeExportedValue(Repository);
            container.ComposeExportedValue<IDialogService>(null);
            var module = (IDocumentFunction)container.GetExportedValues<IFunctionModule>().Single();

            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, Configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command }, Profile = new Shared.DocumentFunction.Profile(profile ?? Author), DocumentLanguageId = 1031 });
            if (arguments != null)
                context.AddService("Arguments_" + module.Id, arguments);
            chain.Execute(context);
            return (context.Result, context.ResultData.Data.GetCurrentTemplateData<byte[]>());
        }

        private static byte[] Docx()
        {
            var container = new WordProcessingDocContainer(ClientPipeline.Docx());
            container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart { LCID = 1031 });
            return container.ToArray();
        }

        private static Dictionary<string, string> Values(byte[] docx)
        {
            var part = new WordProcessingDocContainer(docx).GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part.Sections.Where(s => s.Name != "ProfileOverwrittinData").SelectMany(s => s.DataNodes).ToDictionary(n => n.Id, n => n.GetValue()?.ToString());
        }

        [Fact]
        public void InitialDataWritesTheProfileTheAuthorAndTheSignerInTheDocumentLanguage()
        {
            var (result, docx) = Run(Docx(), "InitialData");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            var logo = Convert.ToBase64String(Logo);
            Assert.Equal(new Dictionary<string, string>
            {
                ["Profile.Name"] = "Anna", ["Profile.Logo"] = logo, ["Profile.Id"] = Author.ToString(),
                ["Author.Name"] = "Anna", ["Author.Logo"] = logo,
                ["Signer_0.Name"] = "Sven", ["Signer_0.Id"] = Signer.ToString()
            }, Values(docx));
        }

        [Fact]
        public void AProfileTheRepositoryLacksGivesEmptyProfileFields()
        {
            var (result, docx) = Run(Docx(), "InitialData", profile: Missing);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            var values = Values(docx);
            Assert.Equal(("", "", Guid.Empty.ToString()), (values["Profile.Name"], values["Author.Name"], values["Profile.Id"]));
        }

        [Fact]
        public void ConnectValuesOverrideTheFieldsAndAreKeptOnRefresh()
        {
            var arguments = new XElement("Arguments",
                new XElement("Value", new XAttribute("key", "Profile.Name"), "Bea"),
                new XElement("Value", new XAttribute("key", "Profile.Logo"), Convert.ToBase64String(NewLogo)),
                new XElement("Value", new XAttribute("key", "Signer_0.Name"), "Sara"));

            var (_, created) = Run(Docx(), "InitialData", arguments);
            var (result, refreshed) = Run(created, "RefreshData");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            foreach (var values in new[] { Values(created), Values(refreshed) })
            {
                Assert.Equal(("Bea", "Bea", "Sara"), (values["Profile.Name"], values["Author.Name"], values["Signer_0.Name"]));
                Assert.Equal(Convert.ToBase64String(NewLogo), values["Profile.Logo"]);
            }
        }

        [Theory]
        [InlineData("Signer_1.Name", 1, "new")]
        [InlineData("Signer_2.Name", 1, "old")]    // another signer's number
        [InlineData("Profile.Name", 1, "old")]     // profile values never reach a signer
        [InlineData("Signer_1.Name", null, "old")] // nor signer values the profile
        public void AValueReachesOnlyItsOwnSection(string key, int? signer, string expected)
        {
            var fields = new List<FieldContainer> { Text("Name", "old") };

            ConnectProfileMerger.MergeFieldsWithIncommingArgs(fields, new List<XElement> { new XElement("Value", new XAttribute("key", key), "new") }, signer);

            Assert.Equal(expected, fields[0].Field.Text);
        }
    }
}
