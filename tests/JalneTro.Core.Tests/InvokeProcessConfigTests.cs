using JalneTro.Core.Connect.Commands;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class InvokeProcessConfigTests
    {
        private const string Config = "<Processes><Process name=\"Notes\" executablePath=\"%WINDIR%\\notepad.exe\" /><Process name=\"Broken\" /></Processes>";

        [Theory]
        [InlineData("Notes", Config, true, "%WINDIR%\\notepad.exe", ExecutionResultType.OK)]
        [InlineData("notes", Config, false, "", ExecutionResultType.OK)]
        [InlineData("Broken", Config, false, "", ExecutionResultType.Error)]
        [InlineData("Notes", "<Processes>", false, "", ExecutionResultType.Error)]
        [InlineData("Notes", "", false, "", ExecutionResultType.Error)]
        public void FindsTheConfiguredExecutable(string name, string config, bool found, string path, ExecutionResultType type)
        {
            var result = InvokeProcessConfig.TryGetExecutablePath(name, config, out var executable);

            Assert.Equal(found, result.Value);
            Assert.Equal(path, executable);
            Assert.Equal(type, result.GetResultType(true));
        }
    }
}
