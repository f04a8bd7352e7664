using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using JalneTro.Core.Classes;
using JalneTro.DocumentEngine.Documents.Outlook;
using Microsoft.Win32;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class OutlookSignatureTests
    {
        private static readonly Guid Unit = Guid.NewGuid();
        private const string AccountKey = @"Software\Microsoft\Office\16.0\Outlook\Profiles\Test\9375CFF0413111d3B88A00104B2A6676\00000002";

        [Fact]
        public void PublishesAndRemovesTheFilesOfASignaturePackage()
        {
            TestEnvironment.Init();
            var id = Guid.NewGuid();

            // what OutlookSignatureDistributor does with a built signature
            var package = OutlookSignatureUtility.Rename("Sales", OutlookSignatureUtility.SplitRealFilesAndCXmlPartFiles(CreatePackage()));
            OutlookSignatureUtility.ExtractTo(OutlookSignatureConstants.OutlookSignaturePath, package);
            var config = OutlookSignatureConfigHandler.AddOrUpdateConfiguredSignatures(new OutlookSignatureConfiguredSignatures(), id, "Sales",
                new List<OutlookSignatureConfiguredSignaturesOrganizationUnit> { new OutlookSignatureConfiguredSignaturesOrganizationUnit { Id = Unit } },
                "1031;1033", "<Config><Domains>example.com</Domains><IsDefault>true</IsDefault></Config>", out _);
            Assert.True(OutlookSignatureConfigHandler.TryToSaveConfigFile(config));

            var folder = OutlookSignatureConstants.OutlookSignaturePath;
            Assert.Contains("src=\"Sales_files/image001.png\"", File.ReadAllText(Path.Combine(folder, "Sales.htm")));
            Assert.True(File.Exists(Path.Combine(folder, "Sales_files", "image001.png")));
            Assert.True(File.Exists(Path.Combine(OutlookSignatureConfigHandler.GetSignaturePartFolder("Sales"), "data.xml")));
            var loaded = OutlookSignatureConfigHandler.LoadConfigFile();
            Assert.Equal(id, OutlookSignatureConfigHandler.GetTemplateIdFromDefaultSignature(loaded, 1031, Unit, "other.org;example.com", true));
            Assert.Equal(Guid.Empty, OutlookSignatureConfigHandler.GetTemplateIdFromDefaultSignature(loaded, 1036, Unit, "example.com", true));

            new OutlookSignatureRegistryAndFolderHandler(new RegistryHelper()).RemoveObsoleteSignaturesButPreserveFollowing(new List<Guid>(), new List<string>());

            Assert.False(File.Exists(Path.Combine(folder, "Sales.htm")) || Directory.Exists(Path.Combine(folder, "Sales_files")));
            Assert.Empty(OutlookSignatureConfigHandler.LoadConfigFile().ConfiguredSignatureFiles);
        }

        [Fact]
        public void SetsTheDefaultSignaturesOfMatchingAccounts()
        {
            var newMail = Guid.NewGuid();
            var reply = Guid.NewGuid();
            var config = new OutlookSignatureConfiguredSignatures();
            config.ConfiguredSignatureFiles.Add(Entry(newMail, "New", "EXC", "1031", true, false));
            config.ConfiguredSignatureFiles.Add(Entry(reply, "Reply", "EXC", "1031", false, true));
            config.ConfiguredSignatureFiles.Add(Entry(Guid.NewGuid(), "French", "EXC", "1036", true, true));
            using (var key = Registry.CurrentUser.CreateSubKey(AccountKey))
            {
                key.SetValue("Account Name", "anna@example.com");
                key.SetValue("clsid", "{ED475414-B0D6-11D2-8C3B-00104B2A6676}");
            }

            try
            {
                new OutlookSignatureRegistryAndFolderHandler(new RegistryHelper()).SetDefaultSignature(Unit, 1031, config);

                using (var key = Registry.CurrentUser.OpenSubKey(AccountKey))
                {
                    Assert.Equal("New", key.GetValue("New Signature"));
                    Assert.Equal("Reply", key.GetValue("Reply-Forward Signature"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office\16.0\Outlook\Profiles\Test", false);
            }
        }

        private static OutlookSignatureConfiguredSignaturesFileEntry Entry(Guid id, string name, string accounts, string languages, bool isDefault, bool isDefaultReply)
        {
            return new OutlookSignatureConfiguredSignaturesFileEntry
            {
                Id = id, Name = name, Accounts = accounts, Languages = languages, Domains = "*", IsDefault = isDefault, IsDefaultReply = isDefaultReply,
                OrganizationUnits = new List<OutlookSignatureConfiguredSignaturesOrganizationUnit> { new OutlookSignatureConfiguredSignaturesOrganizationUnit { Id = Unit } }
            };
        }

        /// <summary>
        /// A signature package as the repository holds it: the three formats, the config, an
        /// image and a data file of the signature.
        /// </summary>
        private static byte[] CreatePackage()
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                zip.AddEntry("Template.htm", "<html><body><img src=\"Template_files/image001.png\"></body></html>", Encoding.UTF8);
                zip.AddEntry("Template.rtf", "{\\rtf1 Anna}");
                zip.AddEntry("Template.txt", "Anna");
                zip.AddEntry("Template.config", "<Root><Files><File>image001.png</File></Files></Root>");
                zip.AddEntry("Template_files/image001.png", new byte[] { 137, 80, 78, 71 });
                zip.AddEntry("Template_files/data.xml", "<data/>");
                zip.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
