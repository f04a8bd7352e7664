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
