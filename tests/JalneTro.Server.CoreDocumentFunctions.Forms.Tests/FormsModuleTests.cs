using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Tests
{
    public class FormsModuleTests
    {
        private const string Form = "<FormsConfiguration><Elements>" +
                                    "<Text Id=\"Customer.Name\" Label=\"Name\" Required=\"true\"><ValidationMessage>Name is needed</ValidationMessage></Text>" +
                                    "<Group Title=\"Terms\"><YesNo Id=\"Accept\" Label=\"Accept\" RequiredValue=\"true\"><ValidationMessage>Must accept</ValidationMessage></YesNo></Group>" +
                                    "</Elements></FormsConfiguration>";

        private static XElement Args(params (string Key, string Value)[] values)
            => new XElement("Arguments", values.Select(v => new XElement("Value", new XAttribute("key", v.Key), v.Value)));

        private static CustomContentSection FormsSection(CreationContext run)
        {
            var part = ServerPipeline.Store(run).GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part.Sections.SingleOrDefault(s => s.Name == "Forms");
        }

        private static CreationContext Run(XElement args, string command = "InitialData", string form = Form)
            => ServerPipeline.Run(form, args, command);

        [Fact]
        public void ValidFormValuesAreWrittenToTheFormsSection()
        {
            var run = Run(Args(("Customer.Name", "Anna"), ("Accept", "true")));

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            var section = FormsSection(run);
            Assert.Equal("Anna", section.DataNodes.Single(n => n.Id == "Forms.Customer.Name").GetValue());
            Assert.Equal("true", section.DataNodes.Single(n => n.Id == "Forms.Accept").GetValue());
        }

        [Theory]
        [InlineData("Customer.Name", " ", "true")]
        [InlineData("Accept", "Anna", "false")]
        public void FormFailingValidationReportsTheFieldAndLeavesTheDocument(string failingField, string name, string accept)
        {
            var run = Run(Args(("Customer.Name", name), ("Accept", accept)));

            Assert.True(run.Result.HasError("Forms.Validation.Overall"));
            var fieldError = run.Result.GetMessages(LogMessageType.Error).Single(m => m.InternalMessage == "Forms.Validation.Field");
            Assert.Contains($"'{failingField}'", fieldError.Message);
            Assert.Null(FormsSection(run));
        }

        [Fact]
        public void DesignDataWritesTheFormWithoutScriptValidation()
        {
            var run = Run(Args(("Customer.Name", " "), ("Accept", "false")), "DesignData");

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal(" ", FormsSection(run).DataNodes.Single(n => n.Id == "Forms.Customer.Name").GetValue());
        }

        [Fact]
        public void AnUnpassedFieldKeepsItsConfiguredValue()
        {
            var run = Run(Args(("Accept", "true")), form: Form.Replace(" Required=\"true\"", ""));

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal("true", FormsSection(run).DataNodes.Single(n => n.Id == "Forms.Accept").GetValue());
        }

        [Fact]
        public void BadOrUnknownConnectValuesAreErrors()
        {
            var run = Run(Args(("Customer.Name", "Anna"), ("Accept", "yes"), ("Other", "x")));

            Assert.True(run.Result.HasError("Forms.Connect.FormatException"));
            var invalidKey = run.Result.GetMessages(LogMessageType.Error).Single(m => m.InternalMessage == "Forms.Connect.InvalidKey");
            Assert.EndsWith(": Other", invalidKey.Message);
            Assert.Null(FormsSection(run));
        }

        [Fact]
        public void InvalidFormDefinitionStopsBeforeTheDocument()
        {
            var duplicate = Form.Replace("Id=\"Accept\"", "Id=\"Customer.Name\"");

            var run = Run(Args(("Customer.Name", "Anna")), form: duplicate);

            Assert.Contains(run.Result.GetMessages(LogMessageType.Error), m => m.Message == "ID 'Customer.Name' occurs 2 times. IDs must be unique.");
            Assert.Null(FormsSection(run));
        }
    }
}
