using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using JalneTro.AddIn.Shared.AddInCommunication;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.InputFields.ViewModel;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Microsoft.Win32;
using NetOffice;
using NetOffice.OfficeApi;
using Xunit;
using WordApplication = NetOffice.WordApi.Application;

namespace JalneTro.AddIn.Shared.Tests
{
    /// <summary>
    /// Drives the add-in base as Office would, on the NetOffice stand-in. Registry values (Mono keeps the registry in
    /// files) get names of their own and are removed afterwards.
    /// </summary>
    public class AddInSharedTests : IDisposable
    {
        private readonly string valueName = "AddInSharedTests" + Guid.NewGuid().ToString("N");

        public AddInSharedTests()
        {
            WpfPlaceholders.Register();
        }

        public void Dispose()
        {
            foreach (var path in new[] { KnownRegistryKeys.PathToJalneTroKey, KnownRegistryKeys.PathToJalneTroGpoPoliciesKey })
                using (var key = Registry.CurrentUser.OpenSubKey(path, true))
                    key?.DeleteValue(valueName, false);
        }

        [Theory]
        [InlineData(new int[0], false)]
        [InlineData(new[] { 0, 2 }, true)]
        [InlineData(new[] { 0, 1 }, false)]
        public void StartChainHandsTheApplicationOnAndLoadsTheRibbon(int[] customValues, bool oleMode)
        {
            var addIn = new TestAddIn(valueName);
            var application = new WordApplication();
            Array custom = customValues;

            addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            Assert.Equal("<customUI id=\"Microsoft.Word.Document\"/>", addIn.GetCustomUI("Microsoft.Word.Document"));
            addIn.GetCustomUI("Microsoft.Word.Document");
            var ribbon = new TestRibbon();
            addIn.RibbonLoad(ribbon);
            var viewModel = new TestViewModel();
            addIn.RegisterCustomTaskPanes(viewModel, new COMObject());

            Assert.Equal(oleMode, addIn.IsRunningInOleMode);
            Assert.Equal(new object[] { application }, addIn.Applications);
            Assert.Same(ribbon, addIn.Ribbon);
            Assert.Same(ribbon, viewModel.RibbonUi);
        }

        [Theory]
        [InlineData("TabInsert", "TabHome", true, "TabInsert")]
        [InlineData(null, "", true, "")]
        [InlineData(null, null, false, null)]
        public void RibbonPositionComesFromThePolicyBeforeTheUsersKey(string policy, string user, bool overwritten, string expected)
        {
            SetValue(KnownRegistryKeys.PathToJalneTroGpoPoliciesKey, policy);
            SetValue(KnownRegistryKeys.PathToJalneTroKey, user);

            Assert.Equal(overwritten, new TestAddIn(null).HasOverwrittenRibbonPosition(out var position, valueName));
            Assert.Equal(expected, position);
        }

        [Theory]
        [InlineData("Btn", "GetEnabled", false)]
        [InlineData("Hidden", "GetEnabled", false)]
        [InlineData("Hidden", "GetVisible", false)]
        [InlineData("Other", "GetEnabled", true)]
        [InlineData("Other", "GetVisible", true)]
        [InlineData("Help", "GetVisible", true)]
        public void RibbonQueriesGoToTheInvokerOfTheView(string id, string method, bool expected)
        {
            var (addIn, viewModel, view, _) = Connect();
            viewModel.Invoker().AddCallback("Btn", "GetEnabled", a => false)
                .AddCallback("Hidden", "GetEnabled", a => true)
                .AddCallback("Hidden", "GetVisible", a => true);
            var control = new TestControl(id, view);

            Assert.Equal(expected, method == "GetEnabled" ? addIn.GetEnabled(control) : addIn.GetVisible(control));
        }

        [Fact]
        public void ClickRunsItsCallbackOnceUntilTheViewIsUnregistered()
        {
            var (addIn, viewModel, view, ribbon) = Connect();
            var calls = new List<string>();
            viewModel.Invoker().AddCallback("Btn", "OnAction", a => { calls.Add(a.Tag); return null; })
                .AddCallback("List", "DropDownOnAction", a => { calls.Add(((IDictionary<string, object>)a.Parameter)["Index"].ToString()); return null; });
            var button = new TestControl("Btn", view, "tag");

            addIn.OnAction(button);
            addIn.OnAction(button);
            addIn.DropDownOnAction(new TestControl("List", view), "item", 2);
            addIn.UnregisterCustomTaskPanes(viewModel);
            Thread.Sleep(600);
            addIn.OnAction(button);

            Assert.Equal(new[] { "tag", "2" }, calls);
            Assert.Equal(1, ribbon.Invalidated);
        }

        [Fact]
        public void ViewTakenOverByAnotherViewModelKeepsItsCallbacksWhenTheFormerIsUnregistered()
        {
            var (addIn, former, view, _) = Connect();
            var successor = new TestViewModel();
            addIn.RegisterCustomTaskPanes(successor, view);
            var calls = new List<string>();
            successor.Invoker().AddCallback("Btn", "OnAction", a => { calls.Add(a.Tag); return null; });

            addIn.UnregisterCustomTaskPanes(former);
            addIn.OnAction(new TestControl("Btn", view, "tag"));

            Assert.Equal(new[] { "tag" }, calls);
            // a list that no view model answers shows its first entry
            Assert.Equal(0, addIn.GetSelectedIndex(new TestControl("List", view)));
        }

        [Fact]
        public void EntryOfADynamicMenuReachesTheCallbackOfItsNameWithItsTag()
        {
            var (addIn, viewModel, view, _) = Connect();
            var tags = new List<string>();
            viewModel.Invoker().AddCallback("CustomStyles", "OnAction", a => { tags.Add(a.Tag); return null; });

            // as the styles menu builds its entries: "CustomStyles-{n}"
            addIn.OnAction(new TestControl("CustomStyles-12", view, "customStyle:Quote"));
            addIn.OnAction(new TestControl("CustomStylesMenu", view, "menu"));

            Assert.Equal(new[] { "customStyle:Quote" }, tags);
        }

        [Theory]
        [InlineData("word")]
        [InlineData("excel")]
        [InlineData("powerpoint")]
        public void SettingAPartReplacesTheOneOfItsNamespace(string program)
        {
            var document = new WordApplication().Documents.Add();
            var workbook = new NetOffice.ExcelApi.Workbook(new NetOffice.ExcelApi.Application());
            var presentation = new NetOffice.PowerPointApi.Presentation(new NetOffice.PowerPointApi.Application());
            var (parts, file) = program == "word" ? (document.CustomXMLParts, (OfficeBase)new Document(document))
                : program == "excel" ? (workbook.CustomXMLParts, new Workbook(workbook))
                : (presentation.CustomXMLParts, new Presentation(presentation));

            parts.Add("<Other xmlns='urn:other'/>");
            file.SetJalneTroDocumentPart(Snippets("cs_1"));
            file.SetJalneTroDocumentPart(Snippets("cs_2"));

            Assert.Equal(2, parts.Count);
            Assert.Equal("cs_2", file.GetJalneTroCustomXmlPart<JalneTroSnippetsPart>().Snippets.Single().Bookmark);
            Assert.False(file.IsJalneTroDocument());
        }

        [Fact]
        public void DeletingAPartDropsItsOwnWrapperAmongPartsOfTheSameNamespace()
        {
            var document = new WordApplication().Documents.Add();
            var binding = new Document(document);
            var first = document.CustomXMLParts.Add($"<JalneTroDocumentPart xmlns='{JalneTroDocumentPart.Namespace}'/>");
            var second = document.CustomXMLParts.Add($"<JalneTroDocumentPart xmlns='{JalneTroDocumentPart.Namespace}'/>");

            second.Delete();

            Assert.Same(first, binding.GetJalneTroCustomXmlPart().OfficeCustomXmlPart);
        }

        [Fact]
        public void BookmarkOfANodeIsRecordedInTheSnippetsPart()
        {
            var document = JalneTroDocument("<Text id='Name'>Ann</Text>");
            var binding = new Document(document);

            binding.InsertBookmark("Name", "//Text[@id='Name']");
            binding.InsertBookmark("Name", "//Text[@id='Name']");
            binding.InsertBookmark("Missing", "//Text[@id='Missing']");

            var snippets = binding.GetJalneTroCustomXmlPart<JalneTroSnippetsPart>().Snippets;
            Assert.Equal(new[] { "Name", "Name" }, snippets.Select(s => s.NodeId));
            Assert.Equal(snippets.Select(s => s.Bookmark), document.Bookmarks.Select(b => b.Name));
            Assert.All(document.Bookmarks, b => Assert.Equal("Name", b.Range.Text));
        }

        [Fact]
        public void PictureOfANodeMissingInTheDataModelInsertsNothing()
        {
            var document = JalneTroDocument("<Text id='Name'>Ann</Text>");

            new Document(document).InsertImage("//Image[@id='Logo']");

            Assert.Empty(document.Shapes);
        }

        [Theory]
        [InlineData("", "Profile Address City Mark Name ProfileNo Salutation Mister")]
        [InlineData("city", "Profile Address City")]
        public void BindingPaneListsTheDataModelAsFoldersAndFields(string search, string expected)
        {
            var document = JalneTroDocument("<Text id='Profile.Name'/><Text id='Profile.Address.City'/><Text id='ProfileNo'/>" +
                "<ComboBox id='Profile.Salutation'><Item id='m' displayText='Mister'/></ComboBox><Bookmark id='Profile.Mark'><Text id='Inner'/></Bookmark>");
            var viewModel = new DataBindingPaneViewModel { Document = new Document(document) };

            viewModel.SearchCommand.Execute(search);

            Assert.Equal(expected.Split(' ').OrderBy(x => x), viewModel.Nodes.Select(n => n.DisplayText).OrderBy(x => x));
            Assert.Equal("Folder", viewModel.Nodes.Single(n => n.DisplayText == "Address").NodeType);
        }

        [Theory]
        [InlineData("Text", false, true, "Grüße")]
        [InlineData("Text", true, false, null)]
        [InlineData("Video", false, false, null)]
        public void SnippetGoesIntoTheRangeUnlessItLiesInAContentControl(string type, bool inContentControl, bool inserted, string text)
        {
            var document = new WordApplication().Documents.Add();
            var connector = new TestConnector { Range = new NetOffice.WordApi.Range(document, 0, 0) };
            if (inContentControl)
                connector.Range.ParentContentControl = connector.Range.ContentControls.Add();
            var snippets = new SnippetAppConnector(connector);

            if (type == "Video")
                Assert.Throws<ArgumentException>(() => snippets.Insert(type, null, "utf-8", new byte[0]));
            else
                Assert.Equal(inserted, snippets.Insert(type, null, "utf-8", Encoding.UTF8.GetBytes("Grüße")));
            Assert.Equal(text, connector.Range.Text);
        }

        /// <summary>
        /// Next and previous select the mapped field after or before the selection, round from the last to the first.
        /// </summary>
        [Fact]
        public void NextAndPreviousSelectTheNeighbouringInputField()
        {
            var word = new WordApplication().Documents.Add();
            foreach (var start in new[] { 10, 30, 50, 70 })
            {
                var control = word.ContentControls.Add(Range: new NetOffice.WordApi.Range(word, start, start + 5));
                if (start != 50)
                    control.XMLMapping.SetMapping("/data/field" + start);
            }
            var viewModel = new InputFieldsViewModel { Document = new Document(word) };
            var selection = word.Application.Selection;
            selection.SetRange(20, 20);

            var visited = new List<int>();
            foreach (var command in new[] { viewModel.NextCommand, viewModel.NextCommand, viewModel.NextCommand, viewModel.PrevCommand, viewModel.PrevCommand })
            {
                command.Execute();
                visited.Add(selection.Start);
            }

            Assert.Equal(new[] { 30, 70, 10, 70, 30 }, visited);
        }

        [Fact]
        public void AddInsOfOneHostShareTheirMemoryAndCountThemselves()
        {
            var first = new SharedAddInMemory(new IntPtr(4711), out var firstCreated);
            var second = new SharedAddInMemory(new IntPtr(4711), out var secondCreated);
            var other = new SharedAddInMemory(new IntPtr(4712), out var otherCreated);
            using (first.AcquireLock())
            {
                first.CloseState = 3;
                first.ClosePending = true;
            }

            Assert.Equal((true, false, true), (firstCreated, secondCreated, otherCreated));
            using (second.AcquireLock())
                Assert.Equal((2, 3, true), (second.AddInCount, second.CloseState, second.ClosePending));
            Assert.Equal((1, 0), (other.AddInCount, other.CloseState));
        }

        [Fact]
        public void SaveStylesheetComputesItsAttributeValueTemplates()
        {
            var part = new DocumentFunctionSavePart
            {
                Filename = @"C:\Briefe\",
                StyleSheet = System.Xml.Linq.XElement.Parse(@"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
                    <xsl:param name='path'/>
                    <xsl:template match='/'><Save><FolderBrowser defaultPath='{$path}' showNewFolderButton='{1 = 1}'/></Save></xsl:template>
                  </xsl:stylesheet>")
            };

            var folderBrowser = System.Xml.Linq.XElement.Parse(SaveFileHelper.TransformBody("<Document/>", part)).Element("FolderBrowser");

            Assert.Equal((@"C:\Briefe\", "true"), ((string)folderBrowser.Attribute("defaultPath"), (string)folderBrowser.Attribute("showNewFolderButton")));
        }

        [Theory]
        [InlineData(null, 1, true, "Heading 1")]
        [InlineData("Briefkopf", 1, true, "Briefkopf")]
        [InlineData(null, 5, false, null)]
        public void HeadingTakesTheConfiguredElseWordsBuiltInStyle(string configured, int level, bool applied, string expected)
        {
            var document = new WordApplication().Documents.Add();
            document.Styles.Add("Briefkopf");
            var part = configured == null ? null : new JalneTroFormattingPart { Configuration = System.Xml.Linq.XElement.Parse(
                $"<Config><Group name='Headings'><Definition type='Heading' level='{level}' style='{configured}'/></Group></Config>") };

            Assert.Equal(applied, new FormattingController(part).Heading(document, level));
            Assert.Equal(expected, (document.Application.Selection.Style as NetOffice.WordApi.Style)?.NameLocal);
        }

        [Fact]
        public void SelectionCountsAsFormattedWithMarginsWhenOnlyAnEmptyParagraphLacksOne()
        {
            var document = new WordApplication().Documents.Add();
            var controller = new TestMarginController(document);
            var body = document.Styles.Add("Body");
            document.Paragraphs.InnerList.AddRange(new[] { Paragraph(document, 0, "Claim\r", body, controller), Paragraph(document, 6, "\r", body) });
            document.Application.Selection.SetRange(0, 7);

            Assert.True(controller.IsSelectionFormattedWithMargins());
        }

        [Fact]
        public void AdjacentDeletedMarginsDoNotStopFormattingTheSelection()
        {
            var document = new WordApplication().Documents.Add();
            var controller = new TestMarginController(document);
            foreach (var start in new[] { 0, 6 })
            {
                var deleted = new NetOffice.WordApi.Revision(document.Revisions, Paragraph(document, start, "Claim\r", null, controller).Range) { Type = NetOffice.WordApi.Enums.WdRevisionType.wdRevisionDelete };
                document.Revisions.InnerList.Add(deleted);
            }

            Assert.Equal(0, controller.FormatSelectionWithMargins());
        }

        /// <summary>A paragraph at start with its text; given a controller, with that controller's margin shape.</summary>
        private static NetOffice.WordApi.Paragraph Paragraph(NetOffice.WordApi.Document document, int start, string text, NetOffice.WordApi.Style style, TestMarginController margin = null)
        {
            var range = new NetOffice.WordApi.Range(document, start, start + text.Length) { Text = text, Style = style };
            if (margin != null)
            {
                var shape = document.Shapes.AddTextbox(NetOffice.OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 35, 20, range);
                shape.Name = shape.AlternativeText = margin.MarginShapeNamePrefix + start;
                range.ShapeRange.InnerList.Add(shape);
            }
            return new NetOffice.WordApi.Paragraph(range);
        }

        private static JalneTroSnippetsPart Snippets(string bookmark)
        {
            var part = new JalneTroSnippetsPart();
            part.Snippets.Add(new Snippet { Bookmark = bookmark, NodeId = "Node" });
            return part;
        }

        private static NetOffice.WordApi.Document JalneTroDocument(string fields)
        {
            var document = new WordApplication().Documents.Add();
            document.CustomXMLParts.Add($"<JalneTroDocumentPart xmlns='{JalneTroDocumentPart.Namespace}'><ContentMap xmlns=''><DataModel><Profile>{fields}</Profile></DataModel></ContentMap></JalneTroDocumentPart>");
            return document;
        }

        private void SetValue(string path, string value)
        {
            if (value != null)
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                    key.SetValue(valueName, value);
        }

        /// <summary>An add-in past OnConnection, its ribbon loaded and one view registered, with "Hidden" hidden by the registry.</summary>
        private (TestAddIn, TestViewModel, COMObject, TestRibbon) Connect()
        {
            SetValue(KnownRegistryKeys.PathToJalneTroKey, "Other2; Hidden");
            var addIn = new TestAddIn(valueName);
            Array custom = new object[0];
            addIn.OnConnection(new WordApplication(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
            var ribbon = new TestRibbon();
            addIn.RibbonLoad(ribbon);
            addIn.InitializeCTP(null);
            var (viewModel, view) = (new TestViewModel(), new COMObject());
            addIn.RegisterCustomTaskPanes(viewModel, view);
            return (addIn, viewModel, view, ribbon);
        }

        private class TestAddIn : AddInBase
        {
            public TestAddIn(string hiddenElementsValueName) : base(null, hiddenElementsValueName) { }

            public List<object> Applications { get; } = new List<object>();
            public override string Name => "Test";

            protected override void OnApplicationAvailable(object application)
            {
                Applications.Add(application);
                OfficeApplication = (COMObject)application;
            }

            protected override string GetRibbonXml(string ribbonId) => $"<customUI id=\"{ribbonId}\"/>";
            protected override void OnInitializationComplete() => throw new InvalidOperationException("Initialize needs the task panes");
            protected override void OnShuttingDown() { }
        }

        private class TestMarginController : MarginController
        {
            public TestMarginController(NetOffice.WordApi.Document document) : base(document, MarginPosition.Left, "MarginLeft", "MarginRight", "Margin_", "MarginMark_") { }

            public override void PrepareParagraphMarginStyles()
            {
                foreach (var name in new[] { LeftMarginStyleName, RightMarginStyleName }.Where(n => !document.Styles.Any(s => s.NameLocal == n)))
                    document.Styles.Add(name);
            }
            protected override int GetParagraphNumberVerticalMargin() => 0;
            protected override void GetParagraphNumberHorizontalMargin(out int left, out int right) => (left, right) = (-40, -60);
            protected override string GetText(int number, NetOffice.WordApi.Paragraph p) => number.ToString();
            protected override string GetText(int currentParagraph, string oldValue) => oldValue;
            public override string GetUniqueBookmarkName() => "MarginMark_" + Guid.NewGuid().ToString("N");
        }

        private class TestViewModel : IRibbonViewModel, IRegisterRibbonViewModel
        {
            public IRibbonUI RibbonUi { get; set; }
            public System.Globalization.CultureInfo UICulture => null;
            public Invoker Invoker { get; private set; }
            public void RegisterTaskPanes(Register register) { }
            public void RegisterCallback(Invoker invoker) => Invoker = invoker;
        }

        private class TestRibbon : IRibbonUI
        {
            public int Invalidated { get; private set; }
            public void Invalidate() => Invalidated++;
            public void InvalidateControl(string ControlID) { }
            public void ActivateTab(string ControlID) { }
        }

        private class TestControl : IRibbonControl
        {
            public TestControl(string id, object context, string tag = null) => (Id, Context, Tag) = (id, context, tag);

            public string Id { get; }
            public object Context { get; }
            public string Tag { get; }
        }

        private class TestConnector : AppConnector
        {
            public NetOffice.WordApi.Range Range { get; set; }
            public override NetOffice.WordApi.Range GetRange() => Range;
        }
    }
}
