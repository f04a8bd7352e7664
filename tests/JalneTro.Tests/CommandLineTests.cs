using System;
using JalneTro.Core;
using Xunit;

namespace JalneTro.Tests
{
    public class CommandLineTests
    {
        private static readonly Guid Datasource = new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");

        /// <summary>
        /// The command lines the program starts itself with: the jump list's exit task, the autostart entry of
        /// the options page, the restart into another data source and the elevated add-in activation.
        /// </summary>
        [Theory]
        [InlineData("/shutdown true", "Shutdown")]
        [InlineData("/hidden /silent", "Hidden Silent")]
        [InlineData("/ForceRestart 4242 /DatasourceId 0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0", "ForceRestart=4242 DatasourceId")]
        [InlineData("/ActivateAddIn\"JalneTro.Word.Addin\"", "ActivateAddIn=JalneTro.Word.Addin")]
        public void TheProgramsOwnCommandLines(string commandLine, string expected)
        {
            var cmds = ProgramArgs.Commands(commandLine.Split(' '));

            var found = (cmds.Shutdown ? " Shutdown" : "") + (cmds.Hidden ? " Hidden" : "") + (cmds.Silent ? " Silent" : "")
                + (cmds.ForceRestart != null ? " ForceRestart=" + cmds.ForceRestart : "") + (cmds.DatasourceId == Datasource ? " DatasourceId" : "")
                + (cmds.ActivateAddIn != null ? " ActivateAddIn=" + cmds.ActivateAddIn : "");
            Assert.Equal(expected, found.Trim());
            Assert.False(cmds.Help || cmds.Clean || cmds.New.HasValue);
        }

        /// <summary>
        /// InvokeViaUriArgs starts the client with /uri and the protocol form as the next argument; the form sets the
        /// switches it carries.
        /// </summary>
        [Fact]
        public void TheUriSwitchCarriesTheProtocolForm()
        {
            var template = Guid.NewGuid();

            var cmds = ProgramArgs.Commands(new[] { "/uri", $"jalnetro:new={template}&dlcid=1031" });

            Assert.Equal(template, cmds.New);
            Assert.Equal(1031, cmds.DLCID);
        }
    }
}
