using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Shared.Tests
{
    public class DocumentPartTests
    {
        private static JalneTroDocumentPart NewPart()
        {
            return new JalneTroDocumentPart
            {
                LCID = 2055,
                Content = XElement.Parse("<DataModel><Contact><Text id=\"Contact.Name\" label=\"Name\">Anna</Text>" +
                                         "<CheckBox id=\"Contact.Vip\" tracked=\"true\">true</CheckBox></Contact></DataModel>")
            };
        }

        [Fact]
        public void DocumentPartRoundTripsThroughXmlHelper()
        {
            var part = NewPart();

            var read = JalneTroDocumentPart.Parse(XmlHelper.Serialize(part));

            Assert.Equal(part.Id, read.Id);
            Assert.Equal(2055, read.LCID);
            Assert.Equal("Anna", read.FindNode("Contact.Name").GetValue());
            Assert.Equal(new[] { "Contact.Vip" }, read.GetTrackedNodes().Keys);
            Assert.Null(XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>("<Other />"));
            Assert.Null(XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>($"<JalneTroDocumentPart xmlns=\"{JalneTroDocumentPart.Namespace}\"><LCID>2055</JalneTroDocumentPart>"));
        }

        [Fact]
        public void FinalizeMovesTheDataModelIntoTheFinalizedNamespaceAndBack()
        {
            var part = NewPart();

            part.FinalizeDocument();
            Assert.True(part.IsFinalized);
            Assert.Equal(SharedNamespaces.DocumentPartNamespaceInnerDataModelFinalized, part.Content.Elements().Single().Name.NamespaceName);

            part.DeFinalizeDocument();
            Assert.False(part.IsFinalized);
            Assert.Equal("Anna", part.FindNode("Contact.Name").GetValue());
            Assert.Equal(XNamespace.None, part.Content.Name.Namespace);
        }

        [Fact]
        public void StrictDeserializeReportsErrorsAndUnknownNodes()
        {
            var warned = XmlHelper.Deserialize<JalneTroDocumentPart>($"<JalneTroDocumentPart xmlns=\"{JalneTroDocumentPart.Namespace}\"><Unknown /></JalneTroDocumentPart>");
            Assert.Equal(ExecutionResultType.OK, warned.GetResultType());
            Assert.Contains(warned.GetAllMessages(), m => m.Message.Contains("Unknown element"));

            var broken = XmlHelper.Deserialize<JalneTroDocumentPart>("<JalneTroDocumentPart");
            Assert.Equal(ExecutionResultType.Error, broken.GetResultType());
            Assert.Contains("XmlException", broken.GetAllMessages().Single().InternalMessage);
        }

        [Fact]
        public void NodeMarkupKeepsTheDayOffsetAndEscapesTheValidation()
        {
            var date = new DateTimeNode(XElement.Parse("<DateTime id='d' offset='-2' />"));
            var text = XElement.Parse(new TextNode(XElement.Parse("<Text id='t' regex='^[^&lt;]*$' validationmessage='No \"&lt;\"' />")).ToString());

            Assert.Equal("-2", (string)XElement.Parse(date.ToString()).Attribute("offset"));
            Assert.Equal("^[^<]*$", (string)text.Attribute("regex"));
            Assert.Equal("No \"<\"", (string)text.Attribute("validationmessage"));
        }

        [Fact]
        public void EveryNamedControlTakesTheNextNumber()
        {
            XNamespace pkg = "http://schemas.microsoft.com/office/2006/xmlPackage", w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            var document = new XDocument(new XElement(pkg + "package", new XElement(pkg + "part", new XAttribute(pkg + "name", "/word/document.xml"),
                new XElement(w + "control", new XAttribute(w + "name", "Control1")), new XElement(w + "control", new XAttribute(w + "name", "Other")))));

            Assert.Equal(3u, document.UpdateControlNames(1));
            Assert.Equal(new[] { "Control1", "Control2" }, document.Descendants(w + "control").Select(c => (string)c.Attribute(w + "name")));
        }

        [Theory]
        [InlineData("Draft", false, true, CreationMode.Draft)]
        [InlineData("SpecificDraft", false, false, CreationMode.SpecificDraft)]
        [InlineData("SpecificDraft", true, true, CreationMode.SpecificDraft)]
        [InlineData("Nonsense", false, false, CreationMode.None)]
        public void ParseCreationModeRejectsSpecificModesUnlessAllowed(string input, bool allowInvalid, bool expected, CreationMode mode)
        {
            Assert.Equal(expected, CreationModeEx.ParseCreationMode(input, out var parsed, allowInvalid));
            Assert.Equal(mode, parsed);
            Assert.Equal(CreationMode.Draft, CreationMode.PublishedDraft.GetModeForDependencies());
        }
    }
}
