using System;
using System.Text;
using JalneTro.Core.Helper;
using Microsoft.Win32;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// Runs against the registry of the machine (Mono keeps it in files) and removes its keys
    /// afterwards.
    /// </summary>
    public class AddInHelperTests : IDisposable
    {
        private const string InprocServer = @"CLSID\" + AddInHelper.WordCLSID + @"\InprocServer32";
        private const string AddInKey = @"Software\Microsoft\Office\Word\AddIns\" + AddInHelper.WordProgId;
        private const string DisabledItemsKey = @"Software\Microsoft\Office\15.0\Word\Resiliency\DisabledItems";
        private const string CodeBase = @"C:\Program Files\JalneTro\JalneTro.AddIn.Word.dll";

        public AddInHelperTests()
        {
            TestEnvironment.Init();
            using (var key = Registry.ClassesRoot.CreateSubKey(InprocServer))
                key.SetValue(string.Empty, CodeBase);
            using (var key = Registry.CurrentUser.CreateSubKey(AddInKey))
                key.SetValue("LoadBehavior", 2, RegistryValueKind.DWord);
        }

        public void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + AddInHelper.WordCLSID, false);
            Registry.CurrentUser.DeleteSubKeyTree(AddInKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(DisabledItemsKey, false);
        }

        [Fact]
        public void SwitchesTheWordAddInOnAndOff()
        {
            Assert.Equal(AddInState.SoftDeactivated, AddInHelper.GetAddInState(AddInHelper.WordProgId));

            Assert.Equal(AddInState.Activated, AddInHelper.TryActivateAddIn(AddInHelper.WordProgId));
            using (var key = Registry.CurrentUser.OpenSubKey(AddInKey))
                Assert.Equal(3, key.GetValue("LoadBehavior"));

            AddInHelper.Deactivate(AddInHelper.WordProgId);
            Assert.Equal(AddInState.SettingsDeactivated, AddInHelper.GetAddInState(AddInHelper.WordProgId));
        }

        [Fact]
        public void OfficeResiliencyEntryWinsAndActivationClearsIt()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(DisabledItemsKey))
                key.SetValue("4F1A2B", Encoding.Unicode.GetBytes("\u0001\u0000" + CodeBase.ToUpperInvariant() + "\0word addin\0"), RegistryValueKind.Binary);

            Assert.Equal(AddInState.HardDeactivated, AddInHelper.GetAddInState(AddInHelper.WordProgId));
            Assert.Equal(AddInState.Activated, AddInHelper.TryActivateAddIn(AddInHelper.WordProgId));
            using (var key = Registry.CurrentUser.OpenSubKey(DisabledItemsKey))
                Assert.Empty(key.GetValueNames());
        }

        [Fact]
        public void ActivationClearsEveryResiliencyEntryOfOneOfficeVersion()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(DisabledItemsKey))
            {
                key.SetValue("4F1A2B", Encoding.Unicode.GetBytes("\u0001\u0000" + CodeBase + "\0word addin\0"), RegistryValueKind.Binary);
                key.SetValue("5C3D4E", Encoding.Unicode.GetBytes("\u0002\u0000" + CodeBase + "\0word addin\0"), RegistryValueKind.Binary);
            }

            Assert.Equal(AddInState.Activated, AddInHelper.TryActivateAddIn(AddInHelper.WordProgId));
            using (var key = Registry.CurrentUser.OpenSubKey(DisabledItemsKey))
                Assert.Empty(key.GetValueNames());
            using (var key = Registry.CurrentUser.OpenSubKey(AddInKey))
                Assert.Equal(3, key.GetValue("LoadBehavior"));
        }

        [Fact]
        public void UnregisteredAddInIsNotRegistered()
        {
            Assert.Equal(AddInState.NotRegistered, AddInHelper.GetAddInState(AddInHelper.ExcelProgId));
            Assert.False(AddInHelper.IsJalneTroProgId("Other.Addin"));
        }
    }
}
