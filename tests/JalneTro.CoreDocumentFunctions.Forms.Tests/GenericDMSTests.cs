using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using JalneTro.CoreDocumentFunctions.GenericDMS;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.CoreDocumentFunctions.Forms.Tests
{
    public class GenericDMSTests
    {
        private const string Archive = "<Configuration><SaveLocation DisplayName=\"Archive\"><Path>\\\\dms\\archive</Path>" +
                                       "<FileNameElement>Forms.Customer.Name</FileNameElement><Icon>f187</Icon><Description>Case files</Description></SaveLocation></Configuration>";

        private static IFunctionModule Module => new CompositionContainer(new TypeCatalog(typeof(GenericDMSModule))).GetExportedValues<IFunctionModule>().Single();

        private static void AssertValidAgainstSchema(string schema, string configuration)
        {
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, XmlReader.Create(new StringReader(schema)));
            using (var reader = XmlReader.Create(new StringReader(configuration), settings))
                while (reader.Read())
                {
                }
        }

        [Fact]
        public void TheClientFindsTheSaveTargetsInTheModulesConfiguration()
        {
            var module = Module;
            Assert.Equal(GenericDMSModule.ModuleId, module.Id);

            var locations = GenericDMSModule.ParseConfiguration(Archive).Value.SaveLocations;

            var archive = locations.Single();
            Assert.Equal(("Archive", @"\\dms\archive", "Forms.Customer.Name", "f187", "Case files"), (archive.DisplayName, archive.Path, archive.FileNameElement, archive.Icon, archive.Description));
            Assert.Null(archive.FileName);
            AssertValidAgainstSchema(module.ConfigurationSchema, Archive);
            AssertValidAgainstSchema(module.ConfigurationSchema, module.DefaultConfiguration);
            var written = XElement.Parse(XmlHelper.Serialize(GenericDMSModule.ParseConfiguration(Archive).Value));
            Assert.Equal(new[] { "Path", "FileNameElement", "Icon", "Description" }, written.Element("SaveLocation").Elements().Select(e => e.Name.LocalName));
        }

        [Theory]
        [InlineData("<SaveLocation DisplayName=\" \"><Icon>f187</Icon></SaveLocation>", "GenericDMSModule.Config.DisplayName", LogMessageType.Error)]
        [InlineData("<SaveLocation DisplayName=\"a\"><FileName>x.docx</FileName><FileNameElement>y</FileNameElement><Icon>f187</Icon></SaveLocation>", "GenericDMSModule.Config.FileName", LogMessageType.Error)]
        [InlineData("<SaveLocation DisplayName=\"a\"><Path>c:\\a</Path><PathElement>y</PathElement><Icon>f187</Icon></SaveLocation>", "GenericDMSModule.Config.Path", LogMessageType.Error)]
        [InlineData("<SaveLocation DisplayName=\"a\"><Path>c:\\a</Path></SaveLocation>", "GenericDMSModule.Config.Icon", LogMessageType.Warning)]
        public void EachSaveLocationIsChecked(string location, string message, LogMessageType type)
        {
            var result = ((GenericDMSModule)Module).ModuleSpecificValidation("<Configuration>" + location + "<SaveLocation DisplayName=\"ok\"><Icon>f187</Icon></SaveLocation></Configuration>");

            Assert.Equal(type == LogMessageType.Error ? ExecutionResultType.Error : ExecutionResultType.OK, result.GetResultType());
            Assert.Equal(new[] { message }, result.GetMessages(type).Select(m => m.InternalMessage));
        }
    }
}
