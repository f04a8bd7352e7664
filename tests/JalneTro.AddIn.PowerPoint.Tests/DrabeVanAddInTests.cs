using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.AddIn.Shared;
using NetOffice.OfficeApi;
using NetOffice.PowerPointApi;
using Xunit;

namespace JalneTro.AddIn.PowerPoint.Tests
{
    /// <summary>
    /// Office loads the add-in once per process, so all tests share the one instance. WPF's
    /// Application (AddInBase.Initialize, after CTPFactoryAvailable) does not load under Mono:
    /// the start is followed up to RibbonLoad.
    /// </summary>
    public class DrabeVanAddInTests
    {
        private static readonly Lazy<DrabeVanAddIn> Loaded = new Lazy<DrabeVanAddIn>(() => OfficeAddIn.Connect(() => new DrabeVanAddIn(), new Application(), "PowerPoint"));


        /// <summary>
        /// The add-in's own PresentationAction builds the WPF binding pane (and needs the Office version
        /// Initialize sets), so the provider is followed with the plain wrapper beneath it.
        /// </summary>
        private class Wrapper : PresentationWrapper
        {
            public Wrapper(Presentation presentation) : base(presentation) { }
            public bool Destructed { get; private set; }
            public override void Destruct() => Destructed = true;
        }

        [Fact]
        public void OfficeGetsTheRibbonOfItsVersionAndLoadsIt()
        {
            var addIn = Loaded.Value;

            var ribbon = XDocument.Parse(addIn.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            Assert.Equal("http://schemas.microsoft.com/office/2009/07/customui", ribbon.Root.Name.NamespaceName);
            var ids = ribbon.Descendants().Select(e => (string)e.Attribute("id")).ToList();
            Assert.Contains("DesignBindingPaneSlideMaster", ids);
            Assert.Contains("SaveDocumentPreview", ids);
            Assert.Contains("OpenJalneTroHome", ids);
            // Office calls back by these names: each must be a public method of the add-in.
            var callbacks = ribbon.Descendants().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get"));
            Assert.All(callbacks, a => Assert.NotNull(typeof(DrabeVanAddIn).GetMethod(a.Value)));

            addIn.PowerPointApplication.Version = "12.0";
            Assert.Equal("http://schemas.microsoft.com/office/2006/01/customui", XDocument.Parse(addIn.GetCustomUI("Microsoft.PowerPoint.Presentation")).Root.Name.NamespaceName);
            addIn.PowerPointApplication.Version = "16.0";

            var ribbonUi = new OfficeAddIn.Ribbon();
            addIn.RibbonLoad(ribbonUi);
            Assert.Same(ribbonUi, addIn.Ribbon);
        }

        [Fact]
        public void EachWindowOfAPresentationGetsAWrapperUntilItCloses()
        {
            var addIn = Loaded.Value;
            addIn.GetCustomUI("Microsoft.PowerPoint.Presentation");
            addIn.RibbonLoad(new OfficeAddIn.Ribbon());
            var application = addIn.PowerPointApplication;
            var wrappers = new List<Wrapper>();
            var provider = new PowerPointViewProvider(application, null, (presentation, window) =>
            {
                var wrapper = new Wrapper(presentation);
                wrappers.Add(wrapper);
                return wrapper;
            });
            provider.Initialize();

            var opened = new Presentation(application);
            opened.Windows.InnerList.Add(new DocumentWindow(opened));
            application.Presentations.InnerList.Add(opened);
            application.RaiseEvent("PresentationOpenEvent", opened);
            Assert.Equal(2, wrappers.Count);

            application.RaiseEvent("WindowActivateEvent", opened, opened.Windows[2]);
            Assert.Equal(2, wrappers.Count);
            Assert.DoesNotContain(wrappers, w => w.Destructed);

            opened.Close();
            application.RaiseEvent("NewPresentationEvent", new Presentation(application));
            Assert.All(wrappers, w => Assert.True(w.Destructed));
        }
    }
}
