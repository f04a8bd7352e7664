using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.AddIn.Shared;
using NetOffice.OfficeApi;
using NetOffice.WordApi;
using Xunit;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Tests
{
    public class OfferOfEvidenceAddInTests
    {

        private class Control : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }

        [Fact]
        public void StartsThroughAddInBaseUpToTheRibbon()
        {
            WpfPlaceholders.Register();
            // Office creates the add-in once per process.
            var addIn = OfficeAddIn.Connect(() => OfferOfEvidenceAddIn.Singleton ?? new OfferOfEvidenceAddIn(), new Application(), "Law");

            var xml = addIn.GetCustomUI("Microsoft.Word.Document");
            addIn.RibbonLoad(new OfficeAddIn.Ribbon());

            var customUi = XDocument.Parse(xml);
            Assert.Equal("http://schemas.microsoft.com/office/2009/07/customui", customUi.Root.Name.NamespaceName);
            Assert.Equal("TabOfferOfEvidence", (string)customUi.Descendants(customUi.Root.Name.Namespace + "tab").Single().Attribute("id"));
            // Office calls the callbacks the ribbon names on the add-in, so each one must be there.
            var callbacks = customUi.Descendants().SelectMany(e => e.Attributes())
                .Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on")).Select(a => a.Value).Distinct();
            Assert.All(callbacks, callback => Assert.NotNull(addIn.GetType().GetMethod(callback)));
            Assert.NotNull(addIn.Ribbon);
            Assert.Equal("LAW", addIn.GetLabel(new Control { Id = "TabOfferOfEvidence" }));
            Assert.Equal("Synchronization w/ Knowledge Base", addIn.GetLabel(new Control { Id = "SyncOfferOfEvidence" }));
        }
    }
}
