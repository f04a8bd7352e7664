using System;
using System.IO;
using System.Text;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using Xunit;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    public class ContentContainerTests
    {
        public static TheoryData<string, byte[]> Packages => new TheoryData<string, byte[]>
        {
            { "Word Template", Docs.Docx("x") },
            { "Excel Template", Docs.Xlsx() },
            { "PowerPoint Template", Docs.Pptx() },
        };

        [Theory]
        [MemberData(nameof(Packages))]
        public void CustomXmlPartSurvivesConversionToBytes(string contentType, byte[] package)
        {
            var content = new ContentContainer(package, contentType);
            content.UpdateOrCreateCustomXmlPart(new TestPart { Value = "stored" });

            var reopened = new ContentContainer(content.GetCurrentTemplateData<byte[]>(), contentType);
            var store = reopened.GetCurrentTemplateData<ICustomXmlStore>();

            Assert.True(store.TryGetCustomXmlPart<TestPart>(out var part));
            Assert.Equal("stored", part.Value);
        }

        [Fact]
        public void WordContainerOpenedFromAStreamKeepsItsContent()
        {
            var container = new WordProcessingDocContainer(new MemoryStream(Docs.Docx("kept")));

            Assert.Equal("kept", Docs.BodyText(container.ToArray()));
        }

        [Fact]
        public void NullOutlookContentGivesInMemoryStore()
        {
            var store = new ContentContainer(null, "Outlook Content").GetCurrentTemplateData<ICustomXmlStore>();

            Assert.IsType<InMemoryOpenXmlStore>(store);
            Assert.Null(store.GetCustomXmlPart<TestPart>().Value);
            Assert.False(store.UpdateOrCreateCustomXmlPart(new TestPart { Value = "1" }));
            Assert.True(store.UpdateOrCreateCustomXmlPart(new TestPart { Value = "2" }));
            Assert.Equal("2", store.GetCustomXmlPart<TestPart>().Value);
            Assert.Throws<ArgumentException>(() => store.UpdateOrCreateCustomXmlPart(null, new MemoryStream(Encoding.UTF8.GetBytes("<a/>"))));
        }

        [Fact]
        public void ImpossibleConversionsThrowOrGiveDefault()
        {
            var word = new ContentContainer(Docs.Docx("x"), "Word Template");

            Assert.Throws<InvalidOperationException>(() => word.GetCurrentTemplateData<ExcelDocContainer>());
            Assert.Null(word.GetCurrentTemplateData<ExcelDocContainer>(false));
            Assert.Throws<NotSupportedException>(() => new ContentContainer(null, "Word Template").GetCurrentTemplateData<int>());
            Assert.Throws<InvalidOperationException>(() => new InMemoryOpenXmlStore().GetCustomXmlPart<object>());
        }
    }
}
