using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.Designer.ViewModels;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using JalneTro.Server.GlobalConfigurationProvider;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Jint;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.DocumentParameter.Tests
{
    public class DocumentParameterTests
    {
        private const string Configuration =
            "<Configuration><CustomContentSection><DataNodes><Text Id='Customer' Label='Customer' /><XPath Id='Reference' XPath='' />" +
            "</DataNodes></CustomContentSection></Configuration>";

        static DocumentParameterTests()
        {
            WpfPlaceholders.Register();
        }

        private static byte[] Docx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Offer")))));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// One step of the client module over the content, as the pipeline runs it, with the command, the
        /// module's settings and the Connect arguments.
        /// </summary>
        private static ContentContainer Run(ContentContainer content, string command, IDictionary<string, string> settings, XElement arguments = null)
        {
            var module = new DocumentParameterModule();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", content) };
            chain.Steps.Add(new DocumentFunctionStep(module, Configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command }, DocumentLanguageId = 1033 });
            var functionSettings = new DocumentFunctionSettings();
            foreach (var setting in settings)
                functionSettings.GetViewFor(module)[setting.Key] = setting.Value;
            context.AddService<DocumentFunctionSettings>(functionSettings);
            if (arguments != null)
                context.AddService("Arguments_" + module.Id, arguments);
            chain.Execute(context);
            foreach (var setting in functionSettings.GetViewFor(module))
                settings[setting.Key] = setting.Value;
            return new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template");
        }

        /// <summary>The global configuration with the given keywords and their values.</summary>
        private class GlobalKeywords : GlobalConfigurationProviderModule
        {
            public GlobalKeywords(IDictionary<string, string> keywords)
            {
                KeywordMap = keywords;
            }
        }

        /// <summary>The register of the loaded function modules, holding the given global modules.</summary>
        private class ModuleRegister : RealProxy
        {
            private readonly IFunctionModule[] _globalModules;

            public ModuleRegister(params IFunctionModule[] globalModules) : base(typeof(IDocumentFunctionModuleRegister))
            {
                _globalModules = globalModules;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var result = call.MethodName == nameof(IDocumentFunctionModuleRegister.GetGlobalFunctionModules) ? _globalModules : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static JalneTroDocumentPart Part(ContentContainer content)
        {
            var part = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part;
        }

        [Theory]
        [InlineData("SilentInitialData", null)]
        [InlineData("InitialData", "false")]
        public void InitialDataWithoutDialogWritesTheParameterSectionAndItsDocumentContext(string command, string showDialog)
        {
            var settings = new Dictionary<string, string>();
            if (showDialog != null)
                settings["ShowDialog"] = showDialog;

            var content = Run(new ContentContainer(Docx(), "Word Template"), command, settings,
                XElement.Parse("<Arguments><Value key='Customer'>Muster AG</Value><Value key='Reference'>R-17</Value></Arguments>"));

            var nodes = Part(content).Sections.Single(s => s.Name == "Parameter").DataNodes;
            Assert.Equal(new[] { "Muster AG", "R-17" }, nodes.Select(n => n.GetValue()));
            Assert.Null(settings["DocumentContext"]);

            // A new document made from the template hands its XPath parameters on as its context.
            var store = content.GetCurrentTemplateData<ICustomXmlStore>();
            var part = store.GetCustomXmlPart<JalneTroDocumentPart>();
            part.BindingMode = JalneTroDocumentModeEnum.NewDocument;
            store.UpdateOrCreateCustomXmlPart(part);
            content.SetCurrentTemplateData(store);
            Run(content, "DocumentContext", settings);
            Assert.Equal("Reference=R-17", settings["DocumentContext"]);
        }

        [Theory]
        [InlineData("<DataNodes>{[Customer]}</DataNodes>", new[] { "Customer" })]
        [InlineData("<DataNodes><Text Id='Subject' />{[Customer]}<Text Id='Remark' />{[Date]}</DataNodes>", new[] { "Customer", "Date" })]
        public void TheDesignerResolvesEachGlobalPlaceholderOfALine(string dataNodes, string[] keys)
        {
            var module = new DocumentParameterModule();
            var register = new ModuleRegister(new GlobalKeywords(new Dictionary<string, string> { ["Customer"] = "<Text Id='Customer' />", ["Date"] = "<DateTime Id='Date' />" }));
            typeof(DocumentParameterModule).GetField("_moduleRegister", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, register.GetTransparentProxy());

            // As the designer prepares a configuration before it opens.
            var prepared = (string)typeof(DocumentParameterModule).GetMethod("PreprocessDesignerConfiguration", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(module, new object[] { "<Configuration><CustomContentSection>" + dataNodes + "</CustomContentSection></Configuration>" });

            var nodes = XElement.Parse(prepared).Descendants().Where(n => n.Attribute("ReferenceKey") != null);
            Assert.Equal(keys, nodes.Select(n => (string)n.Attribute("Id")));
            Assert.Equal(keys, nodes.Select(n => (string)n.Attribute("ReferenceKey")));
        }

        [Theory]
        [InlineData("IsVisible: $('Type')=='B'", "B", "0", true)]
        [InlineData("IsVisible: $('Type')=='B'", "A", "0", false)]
        [InlineData("IsEnabled: $('Type')=='A' || $('Count') > 2", "B", "3", true)]
        [InlineData("IsEnabled: $('Type')=='A' && $('Count') > 2", "A", "2", false)]
        [InlineData("IsVisible: $('Count')", "B", "0", false)]
        public void BindingConditionsReadTheDialogValues(string binding, string type, string count, bool expected)
        {
            var bag = new ViewContainer();
            bag.AddOrUpdateBag("Type", type);
            bag.AddOrUpdateBag("Count", count);

            var result = new BindingEvaluator(1033).Eval(binding, bag.Bag).Single();

            Assert.Equal(expected, result.AsConditionFullExpressionDoesMatch());
        }

        [Theory]
        [InlineData(1031, "Value: Calc('$('Price')*$('Quantity')';'N2')", "12,5", "3", "'37,50'")]
        [InlineData(1033, "Value: Calc('$('Price')*$('Quantity')';'')", "12.5", "", "'0.00'")]
        [InlineData(1033, "Value: Calc('rnd($('Price')/$('Quantity'))';'N0')", "12.5", "5", "'2'")]
        [InlineData(1033, "Value: Calc('$('Price')+1';'N0')", "twelve", "1", "NaN")]
        public void CalculationsAreWrittenInTheDocumentLanguage(int lcid, string binding, string price, string quantity, string expected)
        {
            var bag = new ViewContainer();
            bag.AddOrUpdateBag("Price", price);
            bag.AddOrUpdateBag("Quantity", quantity);

            var result = new BindingEvaluator(lcid).Eval(binding, bag.Bag, new CultureInfo(lcid)).Single();

            Assert.Equal(Binding.KnownBindingProperty.Value, result.BindingProperty);
            Assert.Equal(expected, result.BindingParts.Single().Expression.InjectedValue);
        }

        [Theory]
        [InlineData("Muster AG", true, "Dear Muster AG")]
        [InlineData("", false, null)]
        public void SubmitScriptValidatesAndSetsTheDialogValues(string customer, bool submitted, string greeting)
        {
            var viewContainer = new ViewContainer
            {
                Script = "function submit() { var c = OO.getValue('Customer'); if (c == '') { OO.addValidationMessage('Customer', 'Customer missing'); return false; } OO.setValue('Greeting', 'Dear ' + c); return true; }",
                OnSubmit = "submit()"
            };
            viewContainer.AddOrUpdateBag("Customer", customer);

            // As the dialog runs the configured script and, on submit, its OnSubmit expression.
            var engine = new Engine().SetValue("OO", new JavascriptV1Api(viewContainer));
            engine.Execute(viewContainer.Script);
            var result = engine.Execute(viewContainer.OnSubmit).GetCompletionValue();

            Assert.Equal(submitted, result.AsBoolean());
            Assert.Equal(submitted, viewContainer.Bag["customer"].IsValid);
            Assert.Equal(greeting, viewContainer.Bag.TryGetValue("greeting", out var item) ? item.Value : null);
            Assert.Equal(submitted ? new string[0] : new[] { "Customer missing" }, viewContainer.ValidationSummaryMessages.Select(m => m.Value));
        }

        [Fact]
        public void DesignerLinksTheViewControlsWithTheirNodesAndWritesTheDefinition()
        {
            var designer = new DesignerViewModel();
            designer.GenerateViewFromXml(@"<Configuration xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <CustomContentSection Name=""Offer"">
    <DataNodes>
      <CustomDataNode xsi:type=""TextNode"" Id=""Customer"" Label=""Customer"" />
      <CustomDataNode xsi:type=""TextNode"" Id=""Internal"" />
    </DataNodes>
  </CustomContentSection>
  <Views>
    <View Id=""main"" Label=""Offer""><Row><TextBox Id=""Customer"" Value=""Muster"" /><CheckBox Id=""Urgent"" Label=""Urgent"" /></Row></View>
  </Views>
</Configuration>");

            Assert.Equal(new[] { "Internal" }, designer.ConfigCustomDataNodes.Select(n => n.Id));
            Assert.Equal(new[] { "Customer", "Urgent" }, designer.ViewCustomDataNodes.Select(n => n.Id));
            var urgent = Assert.IsType<DesignerCheckBoxNode>(designer.ViewCustomDataNodes[1]);
            Assert.Equal("False", urgent.Value);
            // The definition is written with the node elements the module reads.
            Assert.Contains("<Text Id=\"Customer\" Label=\"Customer\" />", ConfigurationProvider.CurrentConfiguration.ToString());

            // A control's node takes its value, and a change of either in the designer sets the other.
            var textBox = new TextBox { Id = "Subject", InitialValue = "Offer" };
            var subject = ControlFactory.Create(textBox, true);
            Assert.Equal(("Subject", "Offer"), (subject.Id, subject.Value));
            textBox.Properties.Single(p => p.Name == "InitialValue").Value = "Order";
            Assert.Equal("Order", subject.Value);
            subject.Properties.Single(p => p.Name == "Value").Value = "Invoice";
            Assert.Equal("Invoice", textBox.InitialValue);

            // A node added in the designer can be deleted; one tied to a control cannot.
            designer.AddCustomDataNode(typeof(DesignerTextNode).FullName);
            Assert.StartsWith("DocParam.DesignerTextNode.", designer.ConfigCustomDataNodes[1].Id);
            designer.DeleteSelectedElement();
            designer.SelectedControl = designer.ViewCustomDataNodes[0];
            designer.DeleteSelectedElement();
            Assert.Equal(new[] { "Internal" }, designer.ConfigCustomDataNodes.Select(n => n.Id));
            Assert.Equal(2, designer.ViewCustomDataNodes.Count);
        }

        [Fact]
        public void DesignerNodesOfTheConfigPartLoadedFromXmlCanBeEditedAndDeleted()
        {
            var designer = new DesignerViewModel();
            designer.GenerateViewFromXml(@"<Configuration xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <CustomContentSection Name=""Offer""><DataNodes><CustomDataNode xsi:type=""TextNode"" Id=""Internal"" /></DataNodes></CustomContentSection>
  <Views><View Id=""main"" Label=""Offer""><Row><TextBox Id=""Customer"" /></Row></View></Views>
</Configuration>");
            var changed = new List<string>();
            designer.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            var node = designer.ConfigCustomDataNodes.Single();
            node.Properties.Single(p => p.Name == "Label").Value = "Remark";
            Assert.Contains(nameof(DesignerViewModel.ConfigCustomDataNodes), changed);

            designer.SelectedControl = node;
            designer.DeleteSelectedElement();
            Assert.Empty(designer.ConfigCustomDataNodes);
        }

        [Fact]
        public void DesignerReportsAConfigurationItCannotBuildAndKeepsTheHistory()
        {
            ConfigurationProvider.InitHistory();
            var designer = new DesignerViewModel();
            var errors = new List<string>();
            designer.ShowErrorMessage += message => errors.Add(message);
            designer.GenerateViewFromXml("<Configuration><CustomContentSection Name='Offer' /><Views><View Id='main' Label='Offer'><Row><TextBox Id='Customer' /></Row></View></Views></Configuration>");
            var loaded = ConfigurationProvider.CurrentConfiguration;
            Assert.NotNull(loaded);

            // A configuration without its custom content section cannot be shown.
            designer.GenerateViewFromXml("<Configuration><Views><View Id='main' Label='Order'><Row><TextBox Id='Customer' /></Row></View></Views></Configuration>");

            Assert.Single(errors);
            Assert.Same(loaded, ConfigurationProvider.CurrentConfiguration);
        }

        [Fact]
        public void AnEditAfterUndoReplacesTheUndoneStates()
        {
            Designer.Models.Configuration Layout(string label) => ConfigurationProvider.GenerateConfiguration(
                $"<Configuration><CustomContentSection Name='Offer' /><Views><View Id='main' Label='{label}'><Row><TextBox Id='Customer' /></Row></View></Views></Configuration>");

            ConfigurationProvider.InitHistory();
            foreach (var label in new[] { "A", "B", "C" })
                ConfigurationProvider.PopulateHistory(Layout(label));
            ConfigurationProvider.Undo();
            ConfigurationProvider.Undo();
            ConfigurationProvider.PopulateHistory(Layout("D"));

            Assert.False(ConfigurationProvider.CanRedo);
            ConfigurationProvider.Undo();
            Assert.Equal("A", ConfigurationProvider.CurrentConfiguration.AllViews.Single().Label);
        }
    }
}
