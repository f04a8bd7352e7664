using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using JalneTro.Shared.Connect;
using Xunit;

namespace JalneTro.Shared.Tests
{
    public class ConnectTests
    {
        private const string TemplateId = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";

        private const string Batch =
            "<JalneTroConnectBatch xmlns=\"http://schema.connect.example/JalneTroConnectBatch/1\">" +
            "<Settings><Add key=\"Mode\">Silent</Add></Settings>" +
            "<Entries><JalneTroConnect>" +
            "<Arguments><TemplateId>" + TemplateId + "</TemplateId></Arguments>" +
            "<Commands><Command Name=\"ConvertToPdf\"><Parameters><Add key=\"Target\">a.pdf</Add></Parameters></Command></Commands>" +
            "<Function name=\"Contacts\" id=\"" + TemplateId + "\"><Settings><Value key=\"ShowDialog\">false</Value></Settings><Person>Anna</Person></Function>" +
            "</JalneTroConnect>" +
            "<JalneTroConnect><Arguments><LanguageLcid>1036</LanguageLcid><DocumentLocation>C:\\a.docx</DocumentLocation></Arguments></JalneTroConnect>" +
            "</Entries></JalneTroConnectBatch>";

        private static JalneTroConnectAnalyser Analyser() => new JalneTroConnectAnalyser(new HttpClient());

        [Fact]
        public void BatchIsAnalysedIntoEntriesFunctionsAndArguments()
        {
            var analysis = Analyser().FromXml(Batch, 2055);

            Assert.Equal(JalneTroConnectAnalyser.ConnectBatchAnalysis.KnownVersions.V1BatchConnect, analysis.DetectedVersion);
            Assert.Equal("Silent", analysis.BatchSettings.Single(s => s.Key == "Mode").Value);
            var first = analysis.ConnectAnalyses[0];
            Assert.Equal(JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.CreateNewDocument, first.Action);
            Assert.Equal(2055, first.Connect.Arguments.LanguageLcid);
            Assert.Equal("a.pdf", first.Connect.Commands.Single().Parameters.Single().Value);
            var function = first.Connect.DocumentFunctions.Single();
            Assert.Equal(Guid.Parse(TemplateId), function.Id);
            Assert.Equal("false", function.Settings.Single(s => s.Key == "ShowDialog").Value);
            Assert.Equal("Anna", function.Arguments.Value);
            var second = analysis.ConnectAnalyses[1];
            Assert.Equal(JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.UpdateExistingDocument, second.Action);
            Assert.Equal(1036, second.Connect.Arguments.LanguageLcid);
            Assert.Empty(second.Connect.Commands);
        }

        [Fact]
        public void SingleConnectFileGetsTheDefaultUpdateCommands()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<JalneTroConnect><Arguments><DocumentLocation>C:\\a.docx</DocumentLocation></Arguments></JalneTroConnect>");
            try
            {
                var analysis = Analyser().FromFileAsync(file, false, null, null, null, 1031).Result;

                Assert.Equal(JalneTroConnectAnalyser.ConnectBatchAnalysis.KnownVersions.LegacyConnect, analysis.DetectedVersion);
                Assert.Equal(file, analysis.InputFilePath);
                Assert.Equal(new[] { "SaveAs", "DefaultProcess" }, analysis.ConnectAnalyses.Single().Connect.Commands.Select(c => c.Name));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ValidationAndSyntaxErrorsAreReported()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Batch);
                Assert.Equal("", Analyser().FromFileAsync(file, true, null, null, null, 1031).Result.ValidationError);

                File.WriteAllText(file, Batch.Replace("<TemplateId>" + TemplateId, "<TemplateId>nope"));
                Assert.Contains("TemplateId", Analyser().FromFileAsync(file, true, null, null, null, 1031).Result.ValidationError);
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Throws<ArgumentException>(() => Analyser().FromXml("<Other />", 1031));
            Assert.Throws<AggregateException>(() => Analyser().FromFileAsync(file, false, null, null, null, 1031).Result);
        }

        [Theory]
        [InlineData(" { key = value } ", "key", "value")]
        [InlineData("{a=b=c}", "", "")]
        [InlineData("key=value", "", "")]
        public void ConnectQueryIsSplitIntoKeyAndValue(string input, string key, string value)
        {
            Assert.Equal((key, value), JalneTroConnectAnalyser.AnalyseConnectQuery(input));
        }

        [Fact]
        public void InterfaceStylesheetConvertsForeignInput()
        {
            const string configuration =
                "<Interfaces><Interface name=\"Crm\" version=\"2\">" +
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                "<xsl:template match=\"/Root\"><JalneTroConnect><Arguments><TemplateId><xsl:value-of select=\"Tpl\" /></TemplateId></Arguments></JalneTroConnect></xsl:template>" +
                "</xsl:stylesheet></Interface></Interfaces>";

            var converted = new JalneTroConnectConverter("Crm", "2", configuration).Convert(System.Xml.Linq.XElement.Parse("<Root><Tpl>" + TemplateId + "</Tpl></Root>"));

            Assert.Equal(TemplateId, (string)converted.Element("Arguments").Element("TemplateId"));
        }
    }
}
