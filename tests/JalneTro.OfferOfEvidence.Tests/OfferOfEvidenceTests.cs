using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Xml.Linq;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.OfferOfEvidence.Tests
{
    /// <summary>
    /// Mono has no WPF: "EditLawConfiguration" and the configuration command open the add-in's settings window, and
    /// "InitialData" reads the add-in's language list, whose class makes WPF images first. The settings it makes
    /// beneath are checked here, and the refusals, which come before, through the pipeline.
    /// </summary>
    public class OfferOfEvidenceTests
    {
        static OfferOfEvidenceTests() => WpfPlaceholders.Register();

        private static readonly Guid DefaultProfile = Guid.NewGuid(), StampField = Guid.NewGuid();

        /// <summary>The client's repository: the default profile, with a stamp image (a JPEG) in one field.</summary>
        private class RepositoryProxy : RealProxy
        {
            public RepositoryProxy() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_DefaultProfileId": result = DefaultProfile; break;
                    case nameof(IRepositoryProxy.GetProfileContainer) when (Guid)call.InArgs[0] == DefaultProfile:
                        byte[] jpeg;
                        using (var image = new Bitmap(4, 2))
                        using (var stream = new MemoryStream())
                        {
                            image.Save(stream, ImageFormat.Jpeg);
                            jpeg = stream.ToArray();
                        }
                        result = new ProfileFieldContainer { Fields = new List<FieldContainer> { new FieldContainer(new Field { FieldDefinitionId = StampField }, new Blob { Content = jpeg }, null) } };
                        break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static OfferOfEvidenceModule Module()
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(OfferOfEvidenceModule).Assembly));
            container.ComposeExportedValue((IRepositoryProxy)new RepositoryProxy().GetTransparentProxy());
            return (OfferOfEvidenceModule)container.GetExportedValues<IFunctionModule>().Single();
        }

        /// <summary>
        /// The settings as "InitialData" makes them for a French document, short of the user interface language:
        /// the add-in's language list it checks that against builds WPF images when first read.
        /// </summary>
        private static DataContainer Process(string configuration, bool replaceImage = true) =>
            (DataContainer)typeof(OfferOfEvidenceModule).GetMethod("ProcessConfiguration", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Module(), new object[] { configuration, replaceImage, -1, 1036, new[] { 1036 } });

        private static XElement Root(DataContainer part) => XDocument.Parse(part.Data).Root;

        private static string Configuration(string version, string stampInfo = "") =>
            $"<?xml version=\"1.0\"?>{version}<OfferOfEvidenceDataRoot><LanguageIDs><int>1031</int><int>1033</int></LanguageIDs><DefaultLanguageID>1031</DefaultLanguageID><UILanguageID>1031</UILanguageID>{stampInfo}</OfferOfEvidenceDataRoot>";

        [Fact]
        public void TheDefaultSettingsAreMadeForTheDocumentsLanguageAndTheAddInReadsThem()
        {
            var part = Process(Module().DefaultConfiguration);

            Assert.Equal(DataContainer.CurrentDataVersion, part.DataVersion);
            var root = Root(part);
            Assert.Equal("1036", root.Element("DefaultLanguageID").Value);
            Assert.Equal(new[] { "1036" }, root.Element("LanguageIDs").Elements("int").Select(e => e.Value));

            var (culture, uiCulture) = (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);
            try
            {
                var data = Utilities.LoadFromDataContainer(part, null, IntPtr.Zero);
                Assert.Equal(new[] { 1036 }, data.LanguageIDs);
                Assert.Equal(1036, data.DefaultLanguageID);
                Assert.Equal(StampImageType.Embedded, data.StampInfo.StampImageType);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("<!--DATACONTAINER Version 1.2.0.1--><!--DATACONTAINER Version 1.2.0.1-->")]
        [InlineData("<!--DATACONTAINER Version 1.0.0.7-->")]
        public void SettingsWithoutOneVersionOrOlderThanVersion1_1AreRefused(string version)
        {
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(ClientPipeline.Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(Module(), Configuration(version)));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" }, DocumentLanguageId = 1036 });

            chain.Execute(context);

            Assert.Contains(nameof(NotSupportedException), context.Result.GetMessages(LogMessageType.Error).Single().Message);
            Assert.Null(ClientPipeline.Store(context).GetCustomXmlPart<DataContainer>().Data);
        }

        [Theory]
        [InlineData(true, true, "\n<StampImageBytes>b2xk</StampImageBytes>", "Embedded", "iVBORw")]
        [InlineData(true, true, "", "Embedded", "iVBORw")]
        [InlineData(true, false, "", "Embedded", "")]  // no such field: no image
        [InlineData(false, true, "", "Profile", null)]  // the configuration dialog keeps the reference
        public void AStampImageOfTheProfileIsEmbeddedAsPng(bool replaceImage, bool knownField, string bytes, string type, string image)
        {
            var stampInfo = $"<StampInfo>\n<ImagePath>{(knownField ? StampField : Guid.NewGuid())}</ImagePath>\n<StampImageType>Profile</StampImageType>{bytes}\n</StampInfo>";

            var stamp = Root(Process(Configuration("<!--DATACONTAINER Version 1.2.0.1-->", stampInfo), replaceImage)).Element("StampInfo");

            Assert.Equal(type, stamp.Element("StampImageType").Value);
            // A PNG's base64 starts "iVBORw", whatever the profile's image was.
            Assert.Equal(image, stamp.Elements("StampImageBytes").SingleOrDefault()?.Value.Substring(0, image?.Length ?? 0));
        }
    }
}
