using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.DocumentFunction;
using System.Xml.Linq;

namespace JalneTro.DocumentParameter.Tests
{
    public class Probe
    {
        private readonly ITestOutputHelper o;
        public Probe(ITestOutputHelper o) { this.o = o; WpfPlaceholders.Register(); }
        [Fact]
        public void P()
        {
            var module = new DocumentParameterModule();
            var content = new ContentContainer(Docx(), "Word Template");
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "SilentInitialData" }, DocumentLanguageId = 1033 });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            context.AddService("Arguments_" + module.Id, XElement.Parse("<Arguments><Value key='Customer'>Muster AG</Value></Arguments>"));
            try { var r = module.Execute(context, content, "<Configuration><CustomContentSection><DataNodes><Text Id='Customer' Label='Customer' /></DataNodes></CustomContentSection></Configuration>"); o.WriteLine(r.ToString()); }
            catch (Exception e) { o.WriteLine(e.ToString()); }
            try {
            var d = new Designer.ViewModels.DesignerViewModel();
            var c = Designer.Providers.ConfigurationProvider.GenerateConfiguration("<Configuration><CustomContentSection Name='Offer'><DataNodes></DataNodes></CustomContentSection><Views><View Id='main' Label='Offer'><Row><TextBox Id='Customer' Value='Muster' /></Row></View></Views></Configuration>");
            o.WriteLine(c.ToString());
            o.WriteLine(JalneTro.Shared.Helper.XmlHelper.SerializeWithoutXmlDecleration(c.DataSources ?? c.CustomContentSection.DataSources) ?? "null");
            foreach (var v in c.AllViews) o.WriteLine(v.Rows.Count.ToString());
            var ctl = c.ViewControls[0]; o.WriteLine(ctl.IncludeCustomDataNode + " " + ctl.CustomDataNodeType);
            var n = Designer.Helpers.ControlFactory.Create(ctl, true); o.WriteLine(n.GetType() + " " + n.Value);
            d.GenerateViewFromXml(c.ToString()); o.WriteLine("vn " + d.ViewCustomDataNodes.Count);
            typeof(Designer.ViewModels.DesignerViewModel).GetMethod("GenerateViewFromConfiguration", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).Invoke(d, new object[]{c});
            } catch (Exception e) { o.WriteLine(e.ToString()); }
        }
        private static byte[] Docx()
        {
            using (var ms = new System.IO.MemoryStream())
            {
                using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new DocumentFormat.OpenXml.Wordprocessing.Body());
                return ms.ToArray();
            }
        }
    }
}
