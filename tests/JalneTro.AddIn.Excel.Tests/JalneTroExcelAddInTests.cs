using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.AddIn.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using Xunit;

namespace JalneTro.AddIn.Excel.Tests
{
    /// <summary>
    /// Office loads the add-in once per process, so all tests share the one instance. WPF's
    /// Application (AddInBase.Initialize, after CTPFactoryAvailable) does not load under Mono:
    /// the start is followed up to RibbonLoad.
    /// </summary>
    public class JalneTroExcelAddInTests
    {
        private static readonly Lazy<JalneTroExcelAddIn> Loaded = new Lazy<JalneTroExcelAddIn>(() => OfficeAddIn.Connect(() => new JalneTroExcelAddIn(), new Application(), "Excel"));


        [Fact]
        public void OfficeGetsTheRibbonOfItsVersionAndLoadsIt()
        {
            var addIn = Loaded.Value;

            var ribbon = XDocument.Parse(addIn.GetCustomUI("Microsoft.Excel.Workbook"));
            Assert.Equal("http://schemas.microsoft.com/office/2009/07/customui", ribbon.Root.Name.NamespaceName);
            var ids = ribbon.Descendants().Select(e => (string)e.Attribute("id")).ToList();
            Assert.Contains("DesignBindingPane", ids);
            Assert.Contains("SaveDocumentPreview", ids);
            Assert.Contains("OpenJalneTroHome", ids);
            // Office calls back by these names: each must be a public method of the add-in.
            var callbacks = ribbon.Descendants().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get"));
            Assert.All(callbacks, a => Assert.NotNull(typeof(JalneTroExcelAddIn).GetMethod(a.Value)));

            addIn.ExcelApplication.Version = "12.0";
            Assert.Equal("http://schemas.microsoft.com/office/2006/01/customui", XDocument.Parse(addIn.GetCustomUI("Microsoft.Excel.Workbook")).Root.Name.NamespaceName);
            addIn.ExcelApplication.Version = "16.0";

            var ribbonUi = new OfficeAddIn.Ribbon();
            addIn.RibbonLoad(ribbonUi);
            Assert.Same(ribbonUi, addIn.Ribbon);
        }

        [Fact]
        public void TheJalneTroPartIsReadFromTheActiveWorkbook()
        {
            var addIn = Loaded.Value;
            addIn.GetCustomUI("Microsoft.Excel.Workbook");
            var workbook = new Workbook(addIn.ExcelApplication);
            workbook.CustomXMLParts.Add("<other xmlns=\"urn:other\" />");
            addIn.ExcelApplication.ActiveWorkbook = workbook;
            Assert.Null(JalneTroExcelAddIn.GetJalneTroCustomXml());

            workbook.CustomXMLParts.Add(XmlHelper.Serialize(new JalneTroDocumentPart { BindingMode = JalneTroDocumentModeEnum.EditTemplate }));

            Assert.Equal(JalneTroDocumentModeEnum.EditTemplate, JalneTroExcelAddIn.GetJalneTroCustomXml().BindingMode);
        }
    }
}
