using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Repository;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using DocumentFunction = JalneTro.Core.JalneTroService.DocumentFunction;
using Template = JalneTro.Core.JalneTroService.Template;

namespace JalneTro.DocumentProtection.Tests
{
    public class DocumentProtectionTests
    {
        private class Functions : IDocumentFunctionRepository<IDocumentFunctionData>
        {
            public DocumentFunction[] Records { get; set; }
            public IEnumerable<IDocumentFunctionData> GetDocumentFunctions() => Records;
            public void Save(IDocumentFunctionData documentFunction) => throw new NotSupportedException();
            public bool IsDocumentFunctionActive(Guid documentFunctionId) => true;
        }

        /// <summary>The client's repository proxy: the module's record and one published Word template with the module attached.</summary>
        private class RepositoryProxy : RealProxy
        {
            private readonly Functions _functions;
            private readonly Guid _moduleId;
            private readonly string _configuration;

            public RepositoryProxy(Guid moduleId, string configuration) : base(typeof(IRepositoryProxy))
            {
                _functions = new Functions { Records = new[] { new DocumentFunction { Id = moduleId, IsActive = true } } };
                _moduleId = moduleId;
                _configuration = configuration;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_DocumentFunctionRepository": result = _functions; break;
                    case nameof(IRepositoryProxy.IsDocumentFunctionActive): result = true; break;
                    case nameof(IRepositoryProxy.CacheGet): result = null; break;
                    case nameof(IRepositoryProxy.GetTemplateData): result = ClientPipeline.Docx(); break;
                    case nameof(IRepositoryProxy.GetTemplate):
                        var id = Guid.NewGuid();
                        result = new Template
                        {
                            Id = id, TemplateId = id, MetaTemplateId = WordTemplate.ID, IsPublished = true,
                            DocumentFunctions = new List<TemplateDocumentFunction> { new TemplateDocumentFunction { Id = Guid.NewGuid(), TemplateId = id, DocumentFunctionId = _moduleId, Configuration = _configuration, IsActive = true } }
                        };
                        break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }


        private const string Configured = "<DocumentProtectionSettings><ProtectionType>wdAllowOnlyFormFields</ProtectionType><NoReset>true</NoReset><Password>secret</Password><RevisionsMarkup>wdRevisionsMarkupSimple</RevisionsMarkup><EnforceStyleLock>true</EnforceStyleLock></DocumentProtectionSettings>";

        /// <summary>
        /// The client's RetrieveDocumentProtection (019): the client pipeline with the one command over the
        /// document, then the "protection" setting read as 019 reads it.
        /// </summary>
        [Theory]
        [InlineData(Configured, "wdAllowOnlyFormFields", "secret", true)]
        [InlineData(null, "wdNoProtection", "", false)]
        public void TheClientGetsTheConfiguredProtectionSettings(string configuration, string protectionType, string password, bool enforceStyleLock)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
                key.SetValue("Features", "Word");
            var repository = (IRepositoryProxy)new RepositoryProxy(ClientPipeline.Module.Id, configuration).GetTransparentProxy();
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(DocumentProtectionModule).Assembly), new TypeCatalog(typeof(DocumentFunctionModuleRegister))));
            container.ComposeExportedValue(repository);
            ServiceLocator.SetLocatorProvider(() => new MefLocator(container));

            var args = new DocumentFunctionArgs { DocumentData = ClientPipeline.Docx(), TemplateId = TemplateIds.Published(Guid.NewGuid()), MetaTemplateId = WordTemplate.ID };
            args.Commands = new[] { DocumentFunctionCommands.RetrieveDocumentProtectionSettings };
            var pipeline = new ClientSideJalneTroPipeline(repository);
            var content = new ContentContainer(args.DocumentData, pipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
            args.DocumentData = pipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>(true);

            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:DocumentProtection", "Microsoft.Practices.Prism.Modularity.IModule:DocumentProtection" }, ClientPipeline.Exports);
            var settings = XmlHelper.DeserializeNotStrict<DocumentProtectionSettings>(args.Settings["protection"]);
            Assert.Equal(protectionType, settings.ProtectionType);
            Assert.True(settings.NoReset);
            Assert.Equal(password, settings.Password);
            Assert.Equal(enforceStyleLock, settings.EnforceStyleLock);
        }
    }
}
