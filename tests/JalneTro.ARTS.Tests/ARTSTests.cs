using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.ARTS.Tests
{
    public class ARTSTests
    {
        private static JalneTroDocumentPart DocumentPart(string pumUrl = "") => new JalneTroDocumentPart
        {
            Content = new XElement("DataModel", new XElement("Case",
                new XElement("Text", new XAttribute("id", "Case.Number"), "Muster \"AG\" 17"),
                new XElement("Text", new XAttribute("id", "Case.Folder"), @"C:\dir\"),
                new XElement("Text", new XAttribute("id", "Case.Pum"), pumUrl)))
        };

        /// <summary>The module's own steps beneath its wait dialog, called as Execute calls them.</summary>
        private static T Call<T>(string step, params object[] args) =>
            (T)typeof(ARTSModule).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(ClientPipeline.Module, args);

        [Theory]
        [InlineData("InitialData", null, 0)]
        [InlineData(DocumentFunctionCommands.ARTSUpdateCommand, "<Configuration", 1)]
        public void OtherCommandsAndABrokenConfigurationEndBeforeTheUpdate(string command, string configuration, int warnings)
        {
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(ClientPipeline.Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep((IDocumentFunction)ClientPipeline.Module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });

            chain.Execute(context);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType());
            Assert.Equal(warnings, context.Result.GetMessages(LogMessageType.Warning).Count());
        }

        [Fact]
        public async Task TheUpdateHandsTheSavedDocumentToTheArchiveProgramAndPostsToPum()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var program = Path.Combine(folder, "arts.sh");
            File.WriteAllText(program, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$(dirname \"$0\")/args.txt\"\n");
            Process.Start("chmod", "+x " + program).WaitForExit();

            var pumUrl = $"http://127.0.0.1:{Loopback.FreePort()}/pum/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(pumUrl);
                listener.Start();
                var posted = Task.Run(() =>
                {
                    var request = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(request.Request.InputStream))
                        body = reader.ReadToEnd();
                    request.Response.Close(new byte[] { 0x4F, 0x4B }, false);
                    return body.Split('&').Select(WebUtility.UrlDecode).ToArray();
                });
                var configuration = XDocument.Parse($@"<Configuration>
  <ARTSConfiguration><Command><Uri>{program}</Uri>
    <Argument name='-file' quotes='true'>{{file}}</Argument>
    <Argument elementId='Case.Missing' />
    <Argument name='-case' elementId='Case.Number' />
  </Command></ARTSConfiguration>
  <PUMConfiguration><Command><Uri elementId='Case.Pum'>http://127.0.0.1:1/unused</Uri>
    <Argument name='case' connector='=' elementId='Case.Number' />
    <Argument name='year' connector='='>{{date:yyyy}}</Argument>
    <Argument name='pair' connector='='>a=b</Argument>
    <Argument name='spaced'>x</Argument>
  </Command></PUMConfiguration>
</Configuration>");
                var content = new ContentContainer(ClientPipeline.Docx(), "Word Template");

                var file = Call<ExecutionResult<string>>("SaveTemporaryFile", content).Value;
                Assert.True(Call<bool>("CallARTS", file, configuration, DocumentPart(pumUrl)));
                Assert.True(Call<bool>("UpdatePUM", file, configuration, DocumentPart(pumUrl)));

                Assert.Equal(content.GetCurrentTemplateData<byte[]>(), File.ReadAllBytes(file));
                Assert.Equal(new[] { "-file", file, "-case", "Muster \"AG\" 17" }, File.ReadAllLines(Path.Combine(folder, "args.txt")));
                Assert.Equal(new[] { "case=Muster \"AG\" 17", "year=" + DateTime.Now.Year }, await posted);
            }
        }

        [Theory]
        [InlineData("<Argument name=' /user ' connector='='>anna</Argument>", true, "/user=anna")]
        [InlineData("<Argument name='-t' quotes='true'>say \"hi\"</Argument>", true, "-t \"say \\\"hi\\\"\"")]
        [InlineData("<Argument name='-d' elementId='Case.Folder' />", true, "-d \"C:\\dir\\\\\"")]
        [InlineData("<Argument name='d' connector='=' elementId='Case.Folder' />", false, "d=C:\\dir\\")]
        [InlineData("<Argument name='-d' elementId='Case.Folder'>x</Argument>", true, "-d x")]
        [InlineData("<Argument name='flag' connector=':' elementId='Case.Missing' />", true, "flag:")]
        [InlineData("<Argument name='-f' quotes='true'>{file}</Argument>", true, "-f \"/tmp/a b.docx\"")]
        [InlineData("<Argument>x{date:yyyyMMdd}y</Argument>", true, " x<today>y")]
        [InlineData("<Argument name='-d' connector='='>{date}</Argument>", false, "-d=<short>")]
        [InlineData("<Argument name='-d' connector='='>{date:}</Argument>", false, "-d={date:}")]
        public void ArgumentsAreFormedFromNameConnectorAndValue(string argument, bool commandLine, string expected)
        {
            var formatted = Call<string>("FormatArgument", XElement.Parse(argument), DocumentPart(), "/tmp/a b.docx", commandLine);

            Assert.Equal(expected.Replace("<today>", DateTime.Now.ToString("yyyyMMdd")).Replace("<short>", DateTime.Now.ToShortDateString()), formatted);
        }

        [Theory]
        [InlineData("CallARTS", null, true)]
        [InlineData("UpdatePUM", null, true)]
        [InlineData("CallARTS", "<Configuration />", false)]
        [InlineData("CallARTS", "<Configuration><ARTSConfiguration><Command active='false'><Uri>/missing/arts</Uri></Command></ARTSConfiguration></Configuration>", true)]
        [InlineData("CallARTS", "<Configuration><ARTSConfiguration><Command><Uri /></Command></ARTSConfiguration></Configuration>", false)]
        [InlineData("UpdatePUM", "<Configuration><PUMConfiguration><Command active='False' /></PUMConfiguration></Configuration>", true)]
        [InlineData("UpdatePUM", "<Configuration><PUMConfiguration><Command /></PUMConfiguration></Configuration>", false)]
        [InlineData("UpdatePUM", "<Configuration><PUMConfiguration><Command><Uri>http://127.0.0.1:1/</Uri></Command></PUMConfiguration></Configuration>", false)]
        public void AMissingOrFailingStepReportsFailureAndAnInactiveOneSuccess(string step, string configuration, bool expected)
        {
            // Without a configuration the module's default one is used: both steps inactive.
            Assert.Equal(expected, Call<bool>(step, "/tmp/a.docx", XDocument.Parse(configuration ?? ClientPipeline.Module.DefaultConfiguration), DocumentPart()));
        }
    }
}
