using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ionic.Zip;
using JalneTro.AddIn.Outlook.Class;
using JalneTro.AddIn.Outlook.Wrapper;
using JalneTro.AddIn.Shared;
using JalneTro.Core.Classes;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.MailSignature;
using JalneTro.Shared.Document;
using Microsoft.Win32;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Xunit;

namespace JalneTro.AddIn.Outlook.Tests
{
    /// <summary>
    /// Office loads the add-in once per process, connected to the one Outlook. WPF's Application
    /// (AddInBase.Initialize, after CTPFactoryAvailable) does not load under Mono: the start is followed
    /// up to RibbonLoad, and the mail jobs through the logic beneath the WPF-typed mail wrappers.
    /// </summary>
    public class OutlookAddInTests
    {
        private const string Thread = "01D9A1B2C3D4E5F60718293A4B5C6D7E8F9001020304";

        private static readonly Application Outlook;

        private static readonly JalneTroOutlookAddIn AddIn;

        static OutlookAddInTests()
        {
            AddIn = OfficeAddIn.Connect(() => new JalneTroOutlookAddIn(), new Application(), "Outlook");
            // Outlook asks for the explorer's ribbon first, which hands the add-in its application.
            AddIn.GetCustomUI("Microsoft.Outlook.Explorer");
            Outlook = AddIn.OutlookApplication;
        }


        private class Control : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }

        [Theory]
        [InlineData("Microsoft.Outlook.Explorer", "16.0", "TabMail tabJalneTroMail tabJalneTroDesign")]
        [InlineData("Microsoft.Outlook.Explorer", "14.0", "TabMail")]
        [InlineData("Microsoft.Outlook.Mail.Compose", "15.0", "tabJalneTroMail tabJalneTroDesign")]
        [InlineData("Microsoft.Outlook.Mail.Read", "16.0", null)]
        public void StartsThroughAddInBaseUpToTheRibbonOfEachWindow(string ribbonId, string version, string tabs)
        {
            Outlook.Version = version;
            var xml = AddIn.GetCustomUI(ribbonId);
            AddIn.RibbonLoad(new OfficeAddIn.Ribbon());
            Outlook.Version = "16.0";

            Assert.NotNull(AddIn.Ribbon);
            if (tabs == null)
            {
                Assert.Null(xml);
                return;
            }

            var customUi = XDocument.Parse(xml);
            Assert.Equal(tabs, string.Join(" ", customUi.Descendants().Where(e => e.Name.LocalName == "tab")
                .Select(t => (string)t.Attribute("id") ?? (string)t.Attribute("idMso"))));
            // A mail window's tabs go before Outlook's message tab.
            Assert.All(customUi.Descendants().Where(e => (string)e.Attribute("insertBeforeQ") != null),
                tab => Assert.Equal("TabNewMailMessage", (string)tab.Attribute("insertBeforeQ")));
            // Office calls back by these names: each must be a public method of the add-in.
            var callbacks = customUi.Descendants().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get"));
            Assert.All(callbacks, a => Assert.NotNull(typeof(JalneTroOutlookAddIn).GetMethod(a.Value)));
            Assert.Equal("JalneTro Mail templates", AddIn.GetLabel(new Control { Id = "JalneTroMailTemplates" }));
        }

        [Theory]
        [InlineData(false, "", 1, KnownMailTypes.NewMail)]
        [InlineData(false, Thread + "0000F2A1B3", 1, KnownMailTypes.ReplyMail)]
        [InlineData(false, Thread + "0000F2A1B3", 0, KnownMailTypes.ForwardMail)]
        [InlineData(true, Thread + "0000F2A1B3", 1, KnownMailTypes.SavedMail)]
        public void KindOfAnOpenedMail(bool saved, string conversationIndex, int recipients, KnownMailTypes kind)
        {
            var mail = (MailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.ConversationIndex = conversationIndex;
            mail.Recipients.InnerList.AddRange(Enumerable.Range(0, recipients).Select(i => Outlook.Session.CreateRecipient("anna@example.com")));
            if (saved)
                mail.Save();

            Assert.Equal(kind, KnownMailTypeEvaluater.FromMailItem(mail));
        }

        [Fact]
        public void SubjectPatternStaysOnTheMailAndIsEvaluatedAgainstEachNewDocumentPart()
        {
            var mail = (MailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = "Offer {OfferNumber} for {Customer}";
            mail.To = "anna@example.com";

            // as the mail wrapper updates the fields whenever the JalneTro document part changes
            void Update(string offerNumber)
            {
                var part = new JalneTroDocumentPart { Content = XElement.Parse($"<DataModel><Parameter><Text id=\"OfferNumber\">{offerNumber}</Text></Parameter></DataModel>") };
                part.CreateSections();
                mail.Subject = MailItemPatternEvaluator.EvaluatePattern(part, MailItemPatternEvaluator.StoreOrLoad(mail.Subject, mail, MailItemKnownUserPropertyKeys.SubjectPattern));
                mail.To = MailItemPatternEvaluator.EvaluatePattern(part, MailItemPatternEvaluator.StoreOrLoad(mail.To, mail, MailItemKnownUserPropertyKeys.ToPattern));
            }

            Update("42");
            Assert.Equal("Offer 42 for {Customer}", mail.Subject);
            Update("43");
            Assert.Equal("Offer 43 for {Customer}", mail.Subject);
            Assert.Equal("anna@example.com", mail.To);
            Assert.Null(mail.TryToGetProperty(MailItemKnownUserPropertyKeys.ToPattern));
        }

        [Fact]
        public void RecipientsOfTheContactsPartGoIntoTheAddressLinesOfTheMail()
        {
            var part = new JalneTroContactsPart();
            part.Contacts.Add(JalneTroContactsPartHelper.CreateJalneTroContactItem("anna@example.com", "Muster (Sales)", OlMailRecipientType.olTo));
            // a person of an address provider with a first name only
            var bob = JalneTroContactsPartHelper.CreateJalneTroContactItem("bob@example.com", null, OlMailRecipientType.olCC);
            bob.Person.FirstName = "Bob";
            part.Contacts.Add(bob);

            var recipients = JalneTroContactsPartHelper.TransfromFrom(part);

            Assert.Equal(("Muster <anna@example.com>", "Bob <bob@example.com>", ""), (recipients.To, recipients.Cc, recipients.Bcc));
        }

        [Fact]
        public void NewMailOfAnAccountGetsTheDefaultSignaturePublishedForIt()
        {
            var unit = Guid.NewGuid();
            const string accountKey = @"Software\Microsoft\Office\16.0\Outlook\Profiles\Default\9375CFF0413111d3B88A00104B2A6676\00000002";
            // The signature as the client publishes it: files and parts extracted, settings of 049's function step in the config.
            OutlookSignatureUtility.ExtractTo(OutlookSignatureConstants.OutlookSignaturePath,
                OutlookSignatureUtility.Rename("Sales", OutlookSignatureUtility.SplitRealFilesAndCXmlPartFiles(SignaturePackage())));
            var settings = XElement.Parse(new MailSignatureModule().DefaultConfiguration);
            settings.Add(new XElement("Domains", "example.com"), new XElement("IsDefault", true));
            var config = OutlookSignatureConfigHandler.AddOrUpdateConfiguredSignatures(new OutlookSignatureConfiguredSignatures(), Guid.NewGuid(), "Sales",
                new List<OutlookSignatureConfiguredSignaturesOrganizationUnit> { new OutlookSignatureConfiguredSignaturesOrganizationUnit { Id = unit } }, "1031", settings.ToString(), out _);
            Assert.True(OutlookSignatureConfigHandler.TryToSaveConfigFile(config));
            using (var key = Registry.CurrentUser.CreateSubKey(accountKey))
            {
                key.SetValue("Account Name", "anna@example.com");
                key.SetValue("clsid", "{ED475414-B0D6-11D2-8C3B-00104B2A6676}");
            }
            new OutlookSignatureRegistryAndFolderHandler(new RegistryHelper()).SetDefaultSignature(unit, 1031, config);

            // Initialize, which Mono can't compile (WPF), takes the version from Outlook.
            typeof(AddInBase).GetProperty(nameof(AddInBase.OfficeVersion)).SetValue(null, new OfficeVersion(Outlook.Version));
            var mail = (MailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.SendUsingAccount = new Account { SmtpAddress = "anna@example.com" };
            var word = new NetOffice.WordApi.Application();
            mail.GetInspector.WordEditor = word.Documents.Add();
            var signature = new InternalOutlookSignatureHandler(new InspectorWrapper(mail.GetInspector), new RegistryHelper());
            signature.Update(force: true);

            Assert.Equal("Sales", word.EmailOptions.EmailSignature.NewMessageSignature);
            Assert.Equal(new[] { "Sales" }, OutlookSignatureConfigHelper.GetConfiguredSignatureNameMappingFor(OutlookSignatureConfigHandler.LoadConfigFile(), unit, 1031)["example.com"]);
            Assert.NotNull(OutlookSignatureConfigHelper.GetDocumentPartFromSignature(signature.NewMessageSignature, nameof(JalneTroFormattingPart)));
        }

        [Fact]
        public void ThemePackageLeavesOutTheUsersViewSettings()
        {
            var exported = "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\16.0\\Common\\MailSettings]\r\n" +
                "\"CurrentZoomLevel\"=dword:00000064\r\n\"ComposeFontComplex\"=hex:3c,68,74,\\\r\n  6d,6c,3e\r\n" +
                "\"MarkComments\"=hex:01,00,\\\r\n  00,00\r\n\"ThemeFont\"=dword:00000002\r\n\r\n";

            var package = ThemeEditorItemWrapper.EditMailSettingsRegistryFile(exported);

            Assert.Equal("Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\16.0\\Common\\MailSettings]\r\n" +
                "\"ComposeFontComplex\"=hex:3c,68,74,\\\r\n  6d,6c,3e\r\n\"ThemeFont\"=dword:00000002\r\n\r\n", package);
            Assert.Throws<InvalidOperationException>(() => ThemeEditorItemWrapper.EditMailSettingsRegistryFile("REGEDIT4\r\n"));
        }

        /// <summary>A signature package as the repository holds it, with the formatting part of the signature.</summary>
        private static byte[] SignaturePackage()
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                zip.AddEntry("Template.htm", "<html><body>Anna</body></html>", Encoding.UTF8);
                zip.AddEntry("Template.txt", "Anna");
                zip.AddEntry("Template.config", "<Root />");
                zip.AddEntry("Template_files/formatting.xml", "<JalneTroFormattingPart xmlns=\"http://schema.jalnetro.com/JalneTroFormattingPart/1\" />");
                zip.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
