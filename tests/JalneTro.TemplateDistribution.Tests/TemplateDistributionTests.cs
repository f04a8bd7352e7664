using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using JalneTro.Core.Classes;
using JalneTro.TemplateDistribution.Cleanup;
using Microsoft.Win32;
using Xunit;

namespace JalneTro.TemplateDistribution.Tests
{
    public class TemplateDistributionTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "jt-distribution-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private string Write(string relativePath, string text = "")
        {
            var path = Path.Combine(_root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string[] Names(string relativeFolder) =>
            Directory.GetFiles(Path.Combine(_root, relativeFolder)).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        private static byte[] Zip(params (string Name, string Text)[] entries)
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                foreach (var (name, text) in entries)
                {
                    zip.AddEntry(name, Encoding.UTF8.GetBytes(text));
                }

                zip.Save(stream);
                return stream.ToArray();
            }
        }

        [Fact]
        public void DeployerCopiesFilesFoldersAndPatternsWritesRegistryTextAndGoesOnAfterAFailure()
        {
            Write("src/Normal.dotm", "normal");
            Write("src/Letters/A.dotx", "a");
            Write("src/Letters/B.dotx", "b");
            Write("src/Letters/readme.txt");
            Write("src/Letters/Sub/C.dotx");
            Environment.SetEnvironmentVariable("JT_DISTRIBUTION_TARGET", Path.Combine(_root, "dst"));
            var sep = Path.DirectorySeparatorChar;

            new FileDeployer().Deploy(Path.Combine(_root, "src"), new List<(string, string, string)>
            {
                ("Missing.dotm", Path.Combine(_root, "dst", "Failed"), null),
                ("Normal.dotm", "%JT_DISTRIBUTION_TARGET%" + sep + "Word", null),
                ("Letters", Path.Combine(_root, "dst", "All"), null),
                ("Letters" + sep + "*.dotx", Path.Combine(_root, "dst", "Dotx"), null),
                (null, Path.Combine(_root, "dst", "Reg", "office.reg"), "\r\n  [HKEY_CURRENT_USER\\Software\\X]\r\n\"a\"=\"b\"  \r\n"),
                ("Normal.dotm", " ", null),
            });

            Assert.Equal("normal", File.ReadAllText(Path.Combine(_root, "dst", "Word", "Normal.dotm")));
            Assert.Equal(new[] { "A.dotx", "B.dotx", "readme.txt" }, Names("dst/All"));
            Assert.Equal(new[] { "A.dotx", "B.dotx" }, Names("dst/Dotx"));
            Assert.Equal("[HKEY_CURRENT_USER\\Software\\X]\r\n\"a\"=\"b\"", File.ReadAllText(Path.Combine(_root, "dst", "Reg", "office.reg")));
            Assert.Empty(Names("dst/Failed"));
        }

        [Fact]
        public void ReceivedZipIsExtractedInTheFolderAndRemovedOtherFilesStayAsSaved()
        {
            var target = Path.Combine(_root, "in");

            PackageReceiver.SavePackageContentIn(target, "../templates.zip", Zip(("Word/Normal.dotm", "n")));
            PackageReceiver.SavePackageContentIn(target, "fake.zip", Encoding.UTF8.GetBytes("no zip"));

            Assert.Equal("n", File.ReadAllText(Path.Combine(target, "Word", "Normal.dotm")));
            Assert.Equal(new[] { "fake.zip" }, Names("in"));
            Assert.False(File.Exists(Path.Combine(_root, "templates.zip")));
        }

        [Fact]
        public void ZipWithAnEntryOutsideTheFolderIsRejectedBeforeAnythingIsExtracted()
        {
            var target = Path.Combine(_root, "in");

            Assert.Throws<InvalidDataException>(() => PackageReceiver.SavePackageContentIn(target, "p.zip", Zip(("ok.txt", "ok"), ("../evil.txt", "e"))));

            Assert.Equal(new[] { "p.zip" }, Names("in"));
            Assert.False(File.Exists(Path.Combine(_root, "evil.txt")));
        }

        [Fact]
        public void RegistryFileGetsTheNewKeyInPlaceOfTheFirstSectionsKey()
        {
            var content = "REGEDIT4\r\n[HKEY_CURRENT_USER\\Software\\Old]\r\n\"a\"=\"1\"\r\n[HKEY_CURRENT_USER\\Software\\Old\\Sub]\r\n";

            Assert.Equal(
                "REGEDIT4\r\n[HKEY_CURRENT_USER\\Software\\New]\r\n\"a\"=\"1\"\r\n[HKEY_CURRENT_USER\\Software\\New\\Sub]\r\n",
                RegistryFileContentManipulator.ChangeRegistryKeyTo("HKEY_CURRENT_USER\\Software\\New", content));
            Assert.Equal("\"a\"=\"1\"", RegistryFileContentManipulator.ChangeRegistryKeyTo("HKEY_CURRENT_USER\\Software\\New", "\"a\"=\"1\""));
        }

        [Fact]
        public void OfficeIsDetectedFromItsCurrentVersionAndAnExistingInstallFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_root, "Office")).FullName;
            var registry = new FakeRegistry()
                .Add(RegistryHive.ClassesRoot, @"Word.Application\CurVer", RegistryView.Default, null, "Word.Application.16")
                .Add(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot", RegistryView.Registry32, "Path", folder)
                .Add(RegistryHive.ClassesRoot, @"Excel.Application\CurVer", RegistryView.Default, null, "Excel.Application.15")
                .Add(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Office\15.0\Excel\InstallRoot", RegistryView.Registry64, "Path", folder)
                .Add(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\15.0\Excel\InstallRoot", RegistryView.Registry32, "Path", folder)
                .Add(RegistryHive.ClassesRoot, @"Powerpoint.Application\CurVer", RegistryView.Default, null, "Powerpoint.Application.16")
                .Add(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\16.0\Powerpoint\InstallRoot", RegistryView.Registry64, "Path", Path.Combine(_root, "Gone"))
                .Add(RegistryHive.ClassesRoot, @"Outlook.Application\CurVer", RegistryView.Default, null, "Outlook.Application.16")
                .Add(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\16.0\Outlook\InstallRoot", RegistryView.Default, "Path", folder);

            ISystemInfo info = new SystemInfo(registry);

            Assert.True(info.Word.IsDetected && info.Word.Is32Bit && info.Word.Version == 16);
            Assert.True(info.Excel.IsDetected && info.Excel.Is64Bit && info.Excel.Version == 15);
            Assert.False(info.PowerPoint.IsDetected);
            Assert.False(info.Outlook.IsDetected);
            Assert.Equal(0, info.Outlook.Version);
        }

        [Fact]
        public void FileCleanupDeletesFoldersFilesAndPatternMatchesOfTheFolderOnly()
        {
            Write("c/Dir/x/y.txt");
            Write("c/one.dotx");
            Write("c/a.tmp");
            Write("c/b.tmp");
            Write("c/keep.txt");
            Write("c/Sub/c.tmp");
            Environment.SetEnvironmentVariable("JT_DISTRIBUTION_ROOT", _root);

            foreach (var path in new[] { "Dir", "one.dotx", "*.tmp" })
            {
                new FileCleanupAction { Path = Path.Combine("%JT_DISTRIBUTION_ROOT%", "c", path) }.Cleanup();
            }

            Assert.False(Directory.Exists(Path.Combine(_root, "c", "Dir")));
            Assert.Equal(new[] { "keep.txt" }, Names("c"));
            Assert.Equal(new[] { "c.tmp" }, Names("c/Sub"));
        }

        [Fact]
        public void RegistryCleanupRemovesTheValueAndThenTheWholeKeyAndSkipsMissingOnes()
        {
            var key = @"Software\JalneTro.Tests\" + Guid.NewGuid().ToString("N");
            using (var created = Registry.CurrentUser.CreateSubKey(key + @"\Sub"))
            {
                created.SetValue("x", "1");
            }

            using (var created = Registry.CurrentUser.CreateSubKey(key))
            {
                created.SetValue("Drop", "1");
                created.SetValue("Keep", "2");
            }

            new RegistryValueCleanup { Key = key, Name = "Drop" }.Cleanup();
            new RegistryValueCleanup { Key = key + @"\Missing", Name = "Drop" }.Cleanup();
            using (var opened = Registry.CurrentUser.OpenSubKey(key))
            {
                Assert.Equal(new[] { "Keep" }, opened.GetValueNames());
            }

            new RegistryKeyCleanup { Key = key }.Cleanup();
            new RegistryKeyCleanup { Key = key }.Cleanup();
            Assert.Null(Registry.CurrentUser.OpenSubKey(key));
        }

        private sealed class FakeRegistry : IRegistryHelper
        {
            private readonly Dictionary<string, FakeKey> _keys = new Dictionary<string, FakeKey>(StringComparer.OrdinalIgnoreCase);

            public FakeRegistry Add(RegistryHive hive, string subKey, RegistryView view, string name, string value)
            {
                _keys[hive + "\\" + subKey] = new FakeKey(view, name, value);
                return this;
            }

            public IRegistryKey OpenKey64BitOr32Bit(RegistryHive hive, string subKey, bool writable = false) =>
                _keys.TryGetValue(hive + "\\" + subKey, out var key) ? key : null;

            public string ReadStringFromRegistry(IRegistryKey key, string valueName) => throw new NotSupportedException();
        }

        private sealed class FakeKey : IRegistryKey
        {
            private readonly string _name;
            private readonly string _value;

            public FakeKey(RegistryView view, string name, string value)
            {
                View = view;
                _name = name;
                _value = value;
            }

            public RegistryView View { get; }

            public object GetValue(string name) => name == _name ? _value : null;

            public RegistryValueKind GetValueKind(string name) => throw new NotSupportedException();

            public void SetValue(string name, object value, RegistryValueKind kind) => throw new NotSupportedException();

            public IEnumerable<string> GetValueNames() => throw new NotSupportedException();

            public void DeleteValue(string name) => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}
