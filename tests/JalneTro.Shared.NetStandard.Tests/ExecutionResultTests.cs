using System;
using System.Linq;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Shared.NetStandard.Tests
{
    public class ExecutionResultTests
    {
        [Fact]
        public void ResultType_FollowsMessagesAndFlags()
        {
            var result = ExecutionResult.OK().AddInfo("i", "info").AddWarning("w", "warn");
            Assert.Equal(ExecutionResultType.OK, result.GetResultType());
            Assert.Equal(ExecutionResultType.Error, result.GetResultType(true));
            Assert.StartsWith("OK (Error)", result.ToString());

            result.AddError("e", "error");
            Assert.Equal(ExecutionResultType.Error, result.GetResultType());
            Assert.Equal(LogMessageType.Error, result.GetMaxMessageSeverity());
            Assert.True(result.HasError("e"));

            // Cancelled outranks errors, Unknown outranks Cancelled.
            Assert.Equal(ExecutionResultType.Cancelled, result.Cancel().GetResultType());
            Assert.Equal(ExecutionResultType.Unknown, result.Merge(ExecutionResult.Unknown()).GetResultType());
        }

        [Fact]
        public void TreatWarningsAsErrors_CountsWarnings()
        {
            var flagged = ExecutionResult.OK().AddWarning("w", "warn");
            flagged.SetTreatWarningsAsErrors();
            Assert.Equal(ExecutionResultType.Error, flagged.GetResultType(false));

            var promoted = ExecutionResult.OK().AddWarning("w", "warn");
            promoted.PromoteWarningsAsErrors();
            Assert.Empty(promoted.GetMessages(LogMessageType.Warning));
            Assert.Equal(LogMessageType.Error, promoted.GetMessages(LogMessageType.Error).Single().Type);
        }

        [Fact]
        public void Merge_CarriesMessagesFlagsAndValue()
        {
            var other = ExecutionResult.Cancelled().AddWarning("w", "warn", context: "step");
            var merged = ExecutionResult.OK(5).Merge(other, "sub.");

            Assert.Equal(5, merged.Value);
            Assert.True(merged.IsCancelled);
            Assert.Equal("sub.step", merged.GetMessages(LogMessageType.Warning).Single().Context);

            var target = ExecutionResult.OK();
            Assert.Equal("v", target.MergeAndReturnValue(ExecutionResult.OK("v").AddError("e", "error")));
            Assert.Equal(ExecutionResultType.Error, target.GetResultType());
            Assert.Throws<ArgumentNullException>(() => target.Merge(null));
        }

        [Fact]
        public void ThrowOnError_ThrowsWithRenderedMessages()
        {
            ExecutionResult.OK().AddWarning("w", "warn").ThrowOnError();
            Assert.Throws<ExecutionResultException>(() => ExecutionResult.OK().AddWarning("w", "warn").ThrowOnError(true));
            Assert.Throws<ExecutionResultException>(() => ExecutionResult.Cancelled().ThrowOnError());

            var result = ExecutionResult<int>.Error("e", "failed");
            var ex = Assert.Throws<ExecutionResultException>(() => result.ThrowOnError());
            Assert.Same(result, ex.ExecutionResult);
            Assert.Equal(result.RenderAsEasyText(), ex.Message);
        }

        [Fact]
        public void RenderAsEasyText_ListsErrorsBeforeWarningsAndSkipsInfo()
        {
            var result = ExecutionResult.OK()
                .AddInfo("i", "info")
                .AddWarning("w", "warn", context: "ctx")
                .AddError("e", "line1\nline2");

            var expected = "Error\nline1\nline2\n\nctx - Warning\nwarn\n\n".Replace("\n", Environment.NewLine);
            Assert.Equal(expected, result.RenderAsEasyText());
        }

        [Theory]
        [InlineData("", "message")]
        [InlineData("internal", " ")]
        public void AddError_RequiresBothTexts(string internalMessage, string message)
        {
            Assert.Throws<ArgumentException>(() => ExecutionResult.OK().AddError(internalMessage, message));
        }
    }
}
