using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.AddIn.Excel;
using JalneTro.AddIn.Outlook;
using JalneTro.AddIn.PowerPoint;
using JalneTro.AddIn.Word;
using JalneTro.AddIn.Word.OfferOfEvidence;
using NetOffice.OfficeApi;
using Xunit;

namespace JalneTro.AddIn.Shared.Tests
{
    /// <summary>
    /// The ribbons each add-in hands Office for every version it knows: a control that asks AddInBase for its label or
    /// image finds it in the add-in's or the shared resources.
    /// </summary>
    public class RibbonResourcesTests
    {
        private const string Features = "Word, Outlook, Excel, PowerPoint, Law";

        [Fact]
        public void EveryControlFindsTheLabelAndImageItAsksFor()
        {
            WpfPlaceholders.Register();
            var word = OfficeAddIn.Connect(() => new JalneTroWordAddIn(), new NetOffice.WordApi.Application(), Features);
            var outlook = OfficeAddIn.Connect(() => new JalneTroOutlookAddIn(), new NetOffice.OutlookApi.Application(), Features);
            var excel = OfficeAddIn.Connect(() => new JalneTroExcelAddIn(), new NetOffice.ExcelApi.Application(), Features);
            var powerPoint = OfficeAddIn.Connect(() => new DrabeVanAddIn(), new NetOffice.PowerPointApi.Application(), Features);
            var law = OfficeAddIn.Connect(() => OfferOfEvidenceAddIn.Singleton ?? new OfferOfEvidenceAddIn(), new NetOffice.WordApi.Application(), Features);
            var ribbons = new (AddInBase, string)[] { (word, "Microsoft.Word.Document"), (outlook, "Microsoft.Outlook.Explorer"), (outlook, "Microsoft.Outlook.Mail.Compose"),
                (excel, "Microsoft.Excel.Workbook"), (powerPoint, "Microsoft.PowerPoint.Presentation"), (law, "Microsoft.Word.Document") };
            // Office asks for a ribbon first, which hands each add-in its application.
            foreach (var (addIn, ribbonId) in ribbons)
                addIn.GetCustomUI(ribbonId);

            var missing = new List<string>();
            foreach (var version in new[] { "12.0", "14.0", "15.0", "16.0" })
            {
                word.WordApplication.Version = outlook.OutlookApplication.Version = excel.ExcelApplication.Version =
                    powerPoint.PowerPointApplication.Version = law.WordApplication.Version = version;
                foreach (var (addIn, ribbonId) in ribbons)
                {
                    var xml = addIn.GetCustomUI(ribbonId);
                    foreach (var element in XDocument.Parse(xml).Descendants())
                    {
                        var control = new Control { Id = (string)element.Attribute("id") };
                        if ((string)element.Attribute("getLabel") == "GetLabel" && addIn.GetLabel(control) == "NOT FOUND")
                            missing.Add($"{addIn.Name} {ribbonId} {version}: {control.Id}Label");
                        // Mono has no COM pictures: GetImage fails converting an image it found, and hands a missing one on as null.
                        object picture = null;
                        if ((string)element.Attribute("getImage") == "GetImage" && !(Record.Exception(() => picture = addIn.GetImage(control)) is NotImplementedException) && picture == null)
                            missing.Add($"{addIn.Name} {ribbonId} {version}: {control.Id}Image");
                    }
                }
            }

            Assert.True(missing.Count == 0, string.Join("\n", missing.Distinct()));
        }

        private class Control : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }
    }
}
