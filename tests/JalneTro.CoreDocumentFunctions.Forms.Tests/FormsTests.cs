using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using System.Xml.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels;
using JalneTro.CoreDocumentFunctions.Forms.View;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.UI.Components.Infrastructure;
using Microsoft.Practices.Prism.Events;
using MorseCode.ITask;
using Xunit;

namespace JalneTro.CoreDocumentFunctions.Forms.Tests
{
    /// <summary>
    /// "InitialData", "ConnectUpdate" and "ChangeDocumentParameter" open the WPF form dialog, which Mono cannot
    /// load: the dialog's view model with its validation script, the stored values it is opened with, and the
    /// commands that open no dialog are tested.
    /// </summary>
    public class FormsTests
    {
        private const string Form = "<FormsConfiguration><Elements>" +
                                    "<Text Id=\"Customer.Name\" Label=\"Name\" Required=\"true\"><ValidationMessage>Name is needed</ValidationMessage></Text>" +
                                    "<Group Title=\"Terms\"><YesNo Id=\"Accept\" Label=\"Accept\" RequiredValue=\"true\"><ValidationMessage>Must accept</ValidationMessage></YesNo>" +
                                    "<Choice Id=\"Size\" Label=\"Size\" Required=\"true\"><ValidationMessage>Pick a size</ValidationMessage><Option Label=\"Small\" Value=\"S\" /><Option Label=\"Medium\" Value=\"M\" /></Choice></Group>" +
                                    "</Elements></FormsConfiguration>";

        static FormsTests() => WpfPlaceholders.Register();

        /// <summary>The window the OK command closes.</summary>
        private class Window : IWindowWithDialogResult
        {
            public bool? DialogResult { get; set; }
        }

        /// <summary>Runs the module as the client composes it, in one document-function step over a .docx.</summary>
        private static CreationContext Run(string command, string configuration, params (string Key, string Value)[] arguments)
        {
            var module = (IDocumentFunction)new CompositionContainer(new TypeCatalog(typeof(FormsModule))).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(ClientPipeline.Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            if (arguments.Length > 0)
                context.AddService("Arguments_" + module.Id, new XElement("Arguments", arguments.Select(a => new XElement("Value", new XAttribute("key", a.Key), a.Value))));
            return chain.Execute(context);
        }

        private static CustomContentSection FormsSection(CreationContext context)
        {
            var part = ClientPipeline.Store(context).GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part.Sections.SingleOrDefault(s => s.Name == "Forms");
        }

        /// <summary>The editor's repository: no shared translations, one language (English).</summary>
        private class Repository : RealProxy
        {
            public Repository() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                if (call.MethodName == nameof(IRepositoryProxy.GetAllGlobalTranslationsAsync))
                    result = Task.FromResult((IEnumerable<GlobalTranslation>)new GlobalTranslation[0]).AsITask();
                else if (call.MethodName == "get_" + nameof(IRepositoryProxy.Languages))
                    result = new List<Language>();
                else if (call.MethodName.StartsWith("Get") && call.MethodName.EndsWith("Language"))
                    result = new Language { LCID = 1033 };
                else
                    throw new NotSupportedException(call.MethodName);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static FormsViewModel Dialog(FormsConfiguration configuration) => FormsViewModel.CreateFromConfig(FormsWizardPageFactory.FromConfig(configuration));

        private static T Field<T>(FormsViewModel dialog, string id) where T : FieldElementViewModel
            => dialog.GetAllBaseElementViewModels().OfType<T>().Single(f => f.FieldId == id);

        [Fact]
        public void ValuesTheFormStoredInTheDocumentOpenTheDialogAgain()
        {
            var run = Run("DesignData", Form, ("Customer.Name", "Anna"), ("Accept", "true"), ("Size", "M"));
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType(true));

            var configuration = XmlHelper.Deserialize<FormsConfiguration>(Form).Value;
            FormsModule.PutValuesFromDocumentPartIntoFormsConfiguration(configuration, FormsSection(run));
            var dialog = Dialog(configuration);

            Assert.Equal(new[] { null, "Terms" }, dialog.GroupsToDisplay.Select(g => g.GroupTitle));
            Assert.Equal("Anna", Field<TextElementViewModel>(dialog, "Customer.Name").Value);
            Assert.Equal(true, Field<YesNoElementViewModel>(dialog, "Accept").Value);
            Assert.Equal("Medium", Field<ChoiceElementViewModel>(dialog, "Size").SelectedOption.DisplayText);
        }

        [Fact]
        public void TheDialogClosesOnlyWhenTheScriptFindsEveryFieldValidAndShowsItsMessagesAfterTheFirstTry()
        {
            var dialog = Dialog(XmlHelper.Deserialize<FormsConfiguration>(Form).Value);
            var name = Field<TextElementViewModel>(dialog, "Customer.Name");
            var accept = Field<YesNoElementViewModel>(dialog, "Accept");
            var size = Field<ChoiceElementViewModel>(dialog, "Size");
            var window = new Window();

            Assert.False(name.ValidationResult);
            Assert.Equal(string.Empty, name[nameof(name.Value)]);

            dialog.OkCommand.Execute(window);
            Assert.Null(window.DialogResult);
            Assert.False(dialog.Initial);
            Assert.Equal("Name is needed", name[nameof(name.Value)]);
            Assert.Equal("Must accept", accept[nameof(accept.Value)]);
            Assert.Equal("Pick a size", size[nameof(size.SelectedOption)]);

            name.Value = "Anna";
            accept.Value = true;
            size.SelectedOption = size.Options.Single(o => o.Value == "S");
            Assert.Equal(string.Empty, size[nameof(size.SelectedOption)]);
            Assert.True(name.IsValid && accept.IsValid && size.IsValid);

            dialog.OkCommand.Execute(window);
            Assert.True(window.DialogResult);
            Assert.True(dialog.IsValid);
            Assert.Equal(string.Empty, dialog.Error);
        }

        [Fact]
        public void EditingATextFieldsValueInTheEditorMarksTheFormChanged()
        {
            var editor = new EditorMainViewModel(XmlHelper.Deserialize<FormsConfiguration>(Form).Value, (IRepositoryProxy)new Repository().GetTransparentProxy(), new EventAggregator(), null);
            var name = editor.Elements.OfType<BaseFieldViewModel>().Single(f => f.Id == "Customer.Name");
            editor.ResetChanged();

            ((TranslatableText)name.GetType().GetProperty("Value").GetValue(name)).Text = "Anna";

            Assert.True(name.Changed);
            Assert.True(editor.Changed);
        }

        [Theory]
        [InlineData("RefreshData", Form, ExecutionResultType.OK)]
        [InlineData("DesignData", "<FormsConfiguration>", ExecutionResultType.Error)]
        public void CommandsWithoutTheDialogWriteNoForm(string command, string configuration, ExecutionResultType expected)
        {
            var run = Run(command, configuration);

            Assert.Equal(expected, run.Result.GetResultType());
            Assert.Null(FormsSection(run));
        }

        [Theory]
        [InlineData("", true)]
        [InlineData(Form, true)]
        [InlineData("<FormsConfiguration><Elements><Text Id=\"a\" Label=\"{[Company.Name]}\" /></Elements></FormsConfiguration>", false)]
        [InlineData("<FormsConfiguration><Elements><HiddenText Id=\"a\" /></Elements></FormsConfiguration>", false)]
        [InlineData("<FormsConfiguration><Elements><Text Id=\"1a\" Label=\"a\" /></Elements></FormsConfiguration>", false)]
        public void TheEditorTakesOnlyValidFormsWithoutGlobalValuesOrHiddenFields(string configuration, bool expected)
        {
            Assert.Equal(expected, new FormsModule().CanShowEditor(configuration));
        }
    }
}
