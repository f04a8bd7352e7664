using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.InputFields.ViewModel;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word.Misc;
using JalneTro.Core.Extensions;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using NetOffice.OfficeApi;
using NetOffice.WordApi;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.AddIn.Word.Tests
{
    public class WordAddInTests
    {

        private class Control : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }

        /// <summary>Stands for a document action: counts what the provider hands it.</summary>
        private class RecordingWrapper : IDocumentWrapper
        {
            public bool Disposed;
            public bool CancelClose;
            public HotkeyBindings HotkeyBindings => null;
            public bool SupportJalneTroSave() => true;
            public void DocumentBeforePrint(ref bool cancel) { }
            public void DocumentBeforeClose(ref bool cancel) => cancel = CancelClose;
            public void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel) { }
            public void DocumentBeforeAutoSave(ref bool saveAsUi, ref bool cancel) { }
            public void DocumentBeforeSecondSave(ref bool cancel) { }
            public void OpenDocument() { }
            public void Dispose() => Disposed = true;
            public void MailMergeBeforeMergeEvent(int startRecord, int endRecord, ref bool cancel) { }
            public void MailMergeAfterMergeEvent(Document result) { }
            public void DocumentAfterSave(ref bool requiresSecondSave) { }
            public void DocumentAfterSecondSave() { }
        }

        [Fact]
        public void StartsThroughAddInBaseUpToTheRibbon()
        {
            var addIn = WordAddIn.Connected;

            var xml = addIn.GetCustomUI("Microsoft.Word.Document");
            addIn.RibbonLoad(new OfficeAddIn.Ribbon());

            var customUi = XDocument.Parse(xml);
            var tabs = customUi.Descendants().Where(e => e.Name.LocalName == "tab").ToList();
            Assert.Equal(new[] { "tabJalneTroWord", "tabJalneTroWordDesign", "tabJalneTroMinimalWord" }, tabs.Select(t => (string)t.Attribute("id")));
            Assert.All(tabs, tab => Assert.Equal("TabHome", (string)tab.Attribute("insertBeforeQ")));
            // Office calls the callbacks the ribbon names on the add-in, so each one must be there.
            var callbacks = customUi.Descendants().SelectMany(e => e.Attributes())
                .Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on")).Select(a => a.Value).Distinct();
            Assert.All(callbacks, callback => Assert.NotNull(addIn.GetType().GetMethod(callback)));
            Assert.NotNull(addIn.Ribbon);
            Assert.Equal("JalneTro E&xtended", addIn.GetLabel(new Control { Id = "tabJalneTroWord" }));
        }

        [Theory]
        [InlineData("5a8f3c1e-2b4d-4e6f-8a9b-0c1d2e3f4a5b", true)]
        [InlineData("no guid", false)]
        [InlineData(null, false)]
        public void TemplateIdInTheDocumentPropertiesMakesAJalneTroDocument(string value, bool found)
        {
            var document = WordAddIn.Connected.WordApplication.Documents.Add();
            if (value != null)
            {
                ((DocumentProperties)document.CustomDocumentProperties).Add("JalneTro-TemplateId", false, null, value);
            }

            Assert.Equal(found, DefaultDocumentAction.TryGetTemplateIdFromDocumentProperties(document, out var id));
            Assert.Equal(found ? Guid.Parse(value) : Guid.Empty, id);
        }

        [Fact]
        public void ViewProviderWrapsOpenDocumentsAndDropsClosedOnes()
        {
            var addIn = WordAddIn.Connected;
            var wrappers = new List<RecordingWrapper>();
            var enabled = true;
            var provider = new WordViewProvider(addIn.WordApplication, addIn, (doc, window) =>
            {
                var wrapper = new RecordingWrapper();
                wrappers.Add(wrapper);
                return wrapper;
            }, () => enabled);
            provider.Initialize();
            try
            {
                var open = addIn.WordApplication.Documents.Count;
                var first = addIn.WordApplication.Documents.Add();
                Assert.Equal(open + 1, wrappers.Count);

                // A wrapper may keep its document open; once closed, the wrapper goes.
                wrappers.Last().CancelClose = true;
                first.Close();
                Assert.Contains(first, addIn.WordApplication.Documents);
                wrappers.Last().CancelClose = false;
                first.Close();
                Assert.True(wrappers.Last().Disposed);

                // Without the client host the wrappers are dropped until the user opens JalneTro again.
                provider.OnHostNotAvailable();
                Assert.All(wrappers, w => Assert.True(w.Disposed));
                var count = wrappers.Count;
                provider.ObserveDocuments();
                Assert.Equal(count, wrappers.Count);
                Assert.True(provider.ResetDisabledWrappersList());
                Assert.False(provider.ResetDisabledWrappersList());
                provider.ObserveDocuments();
                Assert.Equal(count + open, wrappers.Count);

                enabled = false;
                provider.ObserveDocuments();
                Assert.All(wrappers, w => Assert.True(w.Disposed));
            }
            finally
            {
                provider.Dispose();
            }
        }

        [Theory]
        [InlineData(512 + 83, 0, true, "^{s}")]
        [InlineData(256 + 1024 + 112, 0, true, "%+{F1}")]
        [InlineData(512 + 103, 512 + 68, false, null)]
        [InlineData(0, 0, false, null)]
        public void WordKeyBindingsBecomeKeystrokes(int keyCode, int keyCode2, bool converted, string sendKeys)
        {
            var bindings = new KeysBoundTo();
            bindings.InnerList.Add(new KeyBinding { KeyCode = keyCode, KeyCode2 = keyCode2 });

            var keys = bindings.GetKeysFromBinding();

            Assert.Equal(converted, keys.canBeConverted);
            if (converted)
            {
                Assert.Equal(sendKeys, WordSendKeys.GetSendKeyString(keys.alt, keys.ctrl, keys.shift, keys.keycode));
            }
        }

        [Fact]
        public void InputFieldsAreTheMappedContentControlsAndMissingWhileEmpty()
        {
            var wordDocument = WordAddIn.Connected.WordApplication.Documents.Add();
            var mapped = wordDocument.ContentControls.Add(NetOffice.WordApi.Enums.WdContentControlType.wdContentControlText, wordDocument.Content);
            mapped.XMLMapping.SetMapping("/JalneTroDocumentPart/Content/Name");
            wordDocument.ContentControls.Add(NetOffice.WordApi.Enums.WdContentControlType.wdContentControlText, wordDocument.Content);

            var fields = new InputFieldsViewModel { Document = new JalneTro.AddIn.Shared.Binding.Document(wordDocument) };

            Assert.Equal(new[] { mapped }, fields.Nodes);
            Assert.True(fields.HasMissingFields);
            mapped.Range.Text = "Muster";
            fields.RefreshNodes();
            Assert.True(fields.HasFields);
            Assert.False(fields.HasMissingFields);
        }

        /// <summary>
        /// The arguments as the Word add-in makes them for the client (DefaultDocumentAction: Sender Client, the document
        /// as Word gives it), over a document with a data part and a contact: the client reads the parts through them.
        /// </summary>
        [Fact]
        public void TheArgumentsOfTheAddInGiveTheDocumentsParts()
        {
            var documentPart = new JalneTroDocumentPart { Id = Guid.NewGuid() };
            var contacts = new JalneTroContactsPart();
            contacts.Contacts.Add(new ContactItem { Id = "1" });
            var wordDocument = new Document(new Application());
            using (var docx = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body());
                var container = new WordProcessingDocContainer(docx.ToArray());
                container.UpdateOrCreateCustomXmlPart(documentPart);
                container.UpdateOrCreateCustomXmlPart(contacts);
                wordDocument.WordOpenXML = container.Package.OpcToFlatOpc().ToString();
            }

            var args = new DocumentFunctionArgs { Sender = SenderType.Client, DocumentData = wordDocument.WordOpenXMLAsByteArray() };

            Assert.Equal(documentPart.Id, args.GetCxml<JalneTroDocumentPart>().Id);
            Assert.Equal("1", args.GetCxml<JalneTroContactsPart>().Contacts.Single().Id);
        }
    }
}
