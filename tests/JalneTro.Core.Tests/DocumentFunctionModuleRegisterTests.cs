using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Core.Connect;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.MetaData;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using JalneTro.ToolboxData;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using DocumentFunction = JalneTro.Core.JalneTroService.DocumentFunction;
using Template = JalneTro.Core.JalneTroService.Template;

namespace JalneTro.Core.Tests
{
    public class DocumentFunctionModuleRegisterTests
    {
        private static readonly Guid ToolboxId = new ToolboxDataModule().Id;
        private static readonly Guid MetaDataId = new MetaDataModule().Id;

        /// <summary>The database records of the document functions.</summary>
        private class Functions : IDocumentFunctionRepository<IDocumentFunctionData>
        {
            public DocumentFunction[] Records { get; set; }
            public IEnumerable<IDocumentFunctionData> GetDocumentFunctions() => Records;
            public void Save(IDocumentFunctionData documentFunction) => throw new NotSupportedException();
            public bool IsDocumentFunctionActive(Guid documentFunctionId) => Records.SingleOrDefault(x => x.Id == documentFunctionId)?.IsActive ?? true;
        }

        /// <summary>
        /// The client's repository proxy: the records of the document functions, and one published Word template with
        /// the toolbox function attached.
        /// </summary>
        private class RepositoryProxy : RealProxy
        {
            private readonly Functions _functions;

            public RepositoryProxy(params DocumentFunction[] records) : base(typeof(IRepositoryProxy))
            {
                _functions = new Functions { Records = records };
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_DocumentFunctionRepository": result = _functions; break;
                    case nameof(IRepositoryProxy.IsDocumentFunctionActive): result = _functions.IsDocumentFunctionActive((Guid)call.InArgs[0]); break;
                    case nameof(IRepositoryProxy.CacheGet): result = null; break;
                    case "get_SettingsRepository": result = GetTransparentProxy(); break;
                    case "get_DefaultDocumentLcid": result = 1031; break;
                    case nameof(IRepositoryProxy.GetTemplateData): result = Docx(); break;
                    case nameof(IRepositoryProxy.GetTemplate):
                        var id = Guid.NewGuid();
                        result = new Template
                        {
                            Id = id, TemplateId = id, MetaTemplateId = WordTemplate.ID, IsPublished = true, SupportedLanguages = new List<int> { 1031 },
                            DocumentFunctions = new List<TemplateDocumentFunction>
                            {
                                new TemplateDocumentFunction { Id = Guid.NewGuid(), TemplateId = id, DocumentFunctionId = ToolboxId, IsActive = true },
                                new TemplateDocumentFunction { Id = Guid.NewGuid(), TemplateId = id, DocumentFunctionId = MetaDataId, IsActive = true, Sort = 1, Configuration = "<Configuration><Core><Subject>Offer</Subject></Core></Configuration>" }
                            }
                        };
                        break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The service locator over the MEF container, as the bootstrapper sets it.</summary>

        internal static byte[] Docx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                return ms.ToArray();
            }
        }

        [Theory]
        [InlineData(true, true, true)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        public void PipelineRunsTheComposedModuleWhenItsRecordIsThereAndActive(bool hasRecord, bool isActive, bool runs)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
                key.SetValue("Features", "Word");
            var repository = (IRepositoryProxy)new RepositoryProxy(hasRecord ? new[] { new DocumentFunction { Id = ToolboxId, IsActive = isActive } } : new DocumentFunction[0]).GetTransparentProxy();
            // The client module from its assembly and the register from 030, composed as the bootstrapper does.
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ToolboxDataModule).Assembly), new TypeCatalog(typeof(DocumentFunctionModuleRegister))));
            container.ComposeExportedValue(repository);
            ServiceLocator.SetLocatorProvider(() => new MefLocator(container));

            var args = new DocumentFunctionArgs { Commands = new[] { "InitialData" }, TemplateId = TemplateIds.Published(Guid.NewGuid()), MetaTemplateId = WordTemplate.ID };
            var context = new ClientSideJalneTroPipeline(repository).ExecuteDocumentFunctions(new ContentContainer(Docx(), "Word Template"), args, null);

            var part = new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(true), "Word Template").GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part?.CreateSections();
            Assert.Equal(runs, part?.Sections.Any(s => s.Name == "Toolbox") == true);
            Assert.Equal(hasRecord, ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>().GetDocumentFunctionModules().Any(x => x.Id == ToolboxId));
        }

        /// <summary>
        /// A new document as 019's Template.CreateDocument makes it: a Connect request through the client's executer, over
        /// a Word template with no initial data, so that the chain ends in the legacy steps, then ConvertToDocument.
        /// </summary>
        [Fact]
        public void ConnectMakesANewDocumentWithTheModulesOutput()
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
                key.SetValue("Features", "Word");
            var repository = (IRepositoryProxy)new RepositoryProxy(new DocumentFunction { Id = ToolboxId, IsActive = true }, new DocumentFunction { Id = MetaDataId, IsActive = true }).GetTransparentProxy();
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ToolboxDataModule).Assembly), new AssemblyCatalog(typeof(MetaDataModule).Assembly), new TypeCatalog(typeof(DocumentFunctionModuleRegister))));
            container.ComposeExportedValue(repository);
            ServiceLocator.SetLocatorProvider(() => new MefLocator(container));

            var analysis = new JalneTroConnectAnalyser((HttpClient)null).FromXml($"<JalneTroConnect><Arguments><TemplateId>{Guid.NewGuid()}</TemplateId><LanguageLcid>1031</LanguageLcid></Arguments><Commands><Command Name='ConvertToDocument' /></Commands></JalneTroConnect>", 1031);
            var executer = new ClientSideConnectExecuter(repository, IntPtr.Zero);
            var context = executer.HandleConnectAsync(analysis).GetAwaiter().GetResult();

            Assert.Equal(JalneTroConnectResult.ResultType.Success, executer.CreateResult(context).Result);
            var document = context.Data.GetCurrentTemplateData<byte[]>();
            using (var doc = WordprocessingDocument.Open(new MemoryStream(document), false))
            {
                Assert.Equal(DocumentFormat.OpenXml.WordprocessingDocumentType.Document, doc.DocumentType);
                Assert.Equal("Offer", doc.PackageProperties.Subject);
            }
            var part = new ContentContainer(document, "Word Template").GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            Assert.Contains(part.Sections, s => s.Name == "Toolbox");
        }
    }
}
