using System.Linq;
using JalneTro.Scripting.Analyzer;
using Xunit;

namespace JalneTro.Scripting.Tests
{
    public class AnalyzerTests
    {
        [Fact]
        public void RuleVisitor_ReportsPrefixViolationAndGathersDependencies()
        {
            var prefixRule = new IdentifierPrefixRule("oo_");
            var gatherer = new ApiDependencyGatherer("oo", "OO");
            var visitor = new RuleVisitor(prefixRule, gatherer);

            visitor.Visit(JavascriptEnvironment.ParseExpression(
                "var oo_x = oo('Name'); if (OO('Street')) { x.oo('Ignored'); }").ParsedAst);

            var error = Assert.Single(visitor.GetAllErrors());
            Assert.Contains("oo_x", error.Message);
            Assert.Equal(new[] { "Name", "Street" }, gatherer.Dependencies.OrderBy(d => d));
        }

        [Fact]
        public void RuleVisitor_WalksSwitchCasesAndReportsOnlyLeadingPrefixes()
        {
            var prefixRule = new IdentifierPrefixRule("oo_");
            var gatherer = new ApiDependencyGatherer("oo", "OO");
            var visitor = new RuleVisitor(prefixRule, gatherer);

            visitor.Visit(JavascriptEnvironment.ParseExpression(
                "switch (oo('Kind')) { case 'a': var foo_x = OO('Street'); break; default: oo_y = 1; }").ParsedAst);

            var error = Assert.Single(visitor.GetAllErrors());
            Assert.Contains("oo_y", error.Message);
            Assert.Equal(new[] { "Kind", "Street" }, gatherer.Dependencies.OrderBy(d => d));
        }

        [Theory]
        [InlineData("oo(name)", "string literals")]
        [InlineData("oo('a', 'b')", "single parameter")]
        public void ApiDependencyGatherer_RejectsNonLiteralOrExtraArguments(string script, string message)
        {
            var gatherer = new ApiDependencyGatherer("oo");
            new RuleVisitor(gatherer).Visit(JavascriptEnvironment.ParseExpression(script).ParsedAst);

            Assert.Contains(message, Assert.Single(gatherer.GetErrors()).Message);
            Assert.Empty(gatherer.Dependencies);
        }
    }
}
