using System;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class ProgramArgsTests
    {
        private static readonly Guid Template = new Guid("5b7c4c1e-6a7d-4d0e-9a3b-1f2e3d4c5b6a");
        private static readonly Guid Profile = new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");

        [Theory]
        [InlineData("/New 5b7c4c1e-6a7d-4d0e-9a3b-1f2e3d4c5b6a /DLCID 1031 /ProfileId 0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0")]
        [InlineData("-new:5b7c4c1e-6a7d-4d0e-9a3b-1f2e3d4c5b6a /dlcid=1031 /ProfileId0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0")]
        [InlineData("jalnetro:new=5b7c4c1e-6a7d-4d0e-9a3b-1f2e3d4c5b6a&dlcid=1031&profileid=0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0")]
        public void NewDocumentInEveryForm(string commandLine)
        {
            var cmds = ProgramArgs.Commands(commandLine.Split(' '));

            Assert.Equal(Template, cmds.New);
            Assert.Equal(1031, cmds.DLCID);
            Assert.Equal(Profile, cmds.ProfileId);
        }

        [Fact]
        public void SwitchesConnectorAndProtocol()
        {
            var cmds = ProgramArgs.Commands(new[]
            {
                "/ForceRestart", "4242", "/DatasourceId", Profile.ToString(), "/ActivateAddIn\"JalneTro.Word.Addin\"",
                "/Connector", @"C:\in\connect.xml", "/KeepConnector", "/CreateConnectorResultOnError", "/InterfaceType", "Cobra",
                "/OutputUrl", "https://dms.example/doc", "jalnetro:hidden&silent", "/Clean", "/Shutdown", "/?"
            });

            Assert.Equal(4242, cmds.ForceRestart);
            Assert.Equal(Profile, cmds.DatasourceId);
            Assert.Equal("JalneTro.Word.Addin", cmds.ActivateAddIn);
            Assert.Equal(@"C:\in\connect.xml", cmds.Connector);
            Assert.True(cmds.KeepConnector && cmds.CreateConnectorResultOnError);
            Assert.False(cmds.CreateConnectorResult || cmds.ValidateConnector || cmds.SilentConnectorError);
            Assert.Equal("Cobra", cmds.InterfaceType);
            Assert.Equal("https://dms.example/doc", cmds.OutputUrl);
            Assert.True(cmds.Hidden && cmds.Silent && cmds.Clean && cmds.Shutdown && cmds.Help);
            Assert.Null(cmds.New);
        }

        [Fact]
        public void ForeignArgumentsAreIgnoredButMissingValuesFail()
        {
            var cmds = ProgramArgs.Commands(new[] { "jalnetro-oidc://callback?code=1&state=2", "document.docx" });
            Assert.False(cmds.Hidden || cmds.Help);
            Assert.Null(cmds.New);

            Assert.Throws<FormatException>(() => ProgramArgs.Commands(new[] { "/DLCID" }));
            Assert.Throws<FormatException>(() => ProgramArgs.Commands(new[] { "/New", "not-a-guid" }));
        }
    }
}
