using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Themes.Tests
{
    public class ThemesTests
    {
        // Organization units: C under B under A.
        private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

        /// <summary>The client's repository proxy: the author's profile sits in unit C; units know their parents.</summary>
        private class RepositoryProxy : RealProxy
        {
            public RepositoryProxy() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_DefaultProfileId": result = Guid.Empty; break;
                    case nameof(IRepositoryProxy.GetProfileContainer):
                        result = new ProfileFieldContainer { Profile = new Core.JalneTroService.Profile { Id = Guid.NewGuid(), OrganizationUnitId = C }, Fields = new List<FieldContainer>() };
                        break;
                    case nameof(IRepositoryProxy.GetOrganizationUnit):
                        var id = (Guid)call.InArgs[0];
                        result = new OrganizationUnit { Id = id, ParentId = id == C ? B : id == B ? A : (Guid?)null };
                        break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static readonly IRepositoryProxy Repository = (IRepositoryProxy)new RepositoryProxy().GetTransparentProxy();

        private static string Configuration(string colorUnits, string grayUnits) =>
            $"<Configuration><Themes type='Color' default='true'><Theme id='{Guid.Empty}' organizationUnitId='{colorUnits}' /></Themes>" +
            $"<Themes type='GrayScale'><Theme id='{Guid.Empty}' organizationUnitId='{grayUnits}' /></Themes></Configuration>";

        /// <summary>Runs the module as the client does: its IFunctionModule export, composed with the repository, in one document-function step over a bound .docx.</summary>
        private static (ExecutionResult Result, JalneTroDocumentPart Part) Run(string configuration, string command, DocumentColorMode mode)
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                docx = stream.ToArray();
            }
            var container = new WordProcessingDocContainer(docx);
            container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart { ColorMode = mode });

            var catalog = new CompositionContainer(new TypeCatalog(typeof(ThemesModule)));
            catalog.ComposeExportedValue(Repository);
            var module = (IDocumentFunction)catalog.GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            chain.Execute(context);
            return (context.Result, context.ResultData.Data.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>());
        }

        [Fact]
        public void InitialDataTakesTheColourModeOfTheDefaultGroup()
        {
            var (result, part) = Run(Configuration(B.ToString(), A.ToString()), "InitialData", DocumentColorMode.GrayScale);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(DocumentColorMode.Color, part.ColorMode);
        }

        [Theory]
        [InlineData("InitialData", DocumentColorMode.None)]
        [InlineData("RefreshData", DocumentColorMode.GrayScale)]
        public void NoThemeForTheUnitChainGivesAWarning(string command, DocumentColorMode mode)
        {
            // Neither group maps a unit of the chain C, B, A.
            var (result, part) = Run(Configuration(Guid.NewGuid().ToString(), Guid.NewGuid().ToString()), command, mode);

            // A warning only: OK unless warnings count as errors.
            Assert.Equal((ExecutionResultType.OK, ExecutionResultType.Error), (result.GetResultType(false), result.GetResultType(true)));
            Assert.Equal(mode, part.ColorMode);
        }

        [Theory]
        [InlineData(null, "Color")]       // C -> B: the nearest mapped unit wins over A
        [InlineData(DocumentColorMode.GrayScale, "Gray")]   // only the stored mode's group is searched
        [InlineData(DocumentColorMode.BlackWhite, "Global")] // nothing in the chain: the Guid.Empty default
        public void TheNearestUnitOfTheColourModeDecides(DocumentColorMode? mode, string expected)
        {
            var configuration = XDocument.Parse(
                $"<Configuration><Themes type='Color' default='true'><Theme id='Color' organizationUnitId='{B}' /><Theme id='Far' organizationUnitId='{A}' /></Themes>" +
                $"<Themes type='GrayScale'><Theme id='Gray' organizationUnitId='{Guid.NewGuid()};{A}' /></Themes>" +
                $"<Themes type='BlackWhite'><Theme id='Global' organizationUnitId='{Guid.Empty}' /></Themes></Configuration>");

            Assert.Equal(expected, ThemesModule.FindApplicableThemeConfig(configuration, C, Repository, mode).Attribute("id").Value);
        }
    }
}
