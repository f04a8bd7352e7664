using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Scripting.ScriptableConfiguration;
using Xunit;

namespace JalneTro.Scripting.Tests
{
    public class JavascriptEnvironmentTests
    {
        public class Recorder
        {
            public List<string> Seen { get; } = new List<string>();

            public void record(string id) => Seen.Add(id);
        }

        private static BaseApiObject Api(params (string key, object value)[] values)
        {
            var api = new BaseApiObject();
            api.SetUpSource(new DictionarySource(values.ToDictionary(v => v.key, v => v.value)));
            return api;
        }

        [Fact]
        public void EvaluateCondition_ReadsApiObject()
        {
            var expression = JavascriptEnvironment.ParseExpression("oo('n') > 1 && OO('missing') === undefined");

            Assert.True(JavascriptEnvironment.EvaluateCondition(Api(("n", 2)), expression));
            Assert.False(JavascriptEnvironment.EvaluateCondition(Api(("n", 1)), expression));
        }

        [Theory]
        [InlineData("false", false)]
        [InlineData("null", false)]
        [InlineData("0", false)]
        [InlineData("''", true)]
        public void EvaluateCondition_NarrowTruthiness(string script, bool expected)
        {
            Assert.Equal(expected, JavascriptEnvironment.EvaluateCondition(Api(), JavascriptEnvironment.ParseExpression(script)));
        }

        [Fact]
        public void EvaluateExpression_UsesMainOrLastStatement()
        {
            var withMain = JavascriptEnvironment.ParseExpression("function main() { return oo('a') * 2; } 99");
            var withoutMain = JavascriptEnvironment.ParseExpression("var x = oo('a'); x + 1");

            Assert.Equal(6, JavascriptEnvironment.EvaluateExpression<int>(Api(("a", 3)), withMain));
            Assert.Equal(4.0, JavascriptEnvironment.EvaluateExpression(Api(("a", 3)), withoutMain));
        }

        [Fact]
        public void EvaluateExpression_RejectsUndefinedAndNullForValueType()
        {
            Assert.Throws<NotSupportedException>(() =>
                JavascriptEnvironment.EvaluateExpression(Api(), JavascriptEnvironment.ParseExpression("oo('missing')")));
            Assert.Throws<NotSupportedException>(() =>
                JavascriptEnvironment.EvaluateExpression<int>(Api(), JavascriptEnvironment.ParseExpression("null")));
        }

        [Fact]
        public void CallMethodAndCallAction_InvokeNamedFunction()
        {
            var script = JavascriptEnvironment.ParseExpression(
                "function check(v) { return v > oo('min'); } function onchange(id) { rec.record(id); }");
            var recorder = new Recorder();

            Assert.True(JavascriptEnvironment.CallMethod<bool>("check", Api(("min", 3)), script, null, 5));
            JavascriptEnvironment.CallAction("onchange", Api(), script, new (string, object)[] { ("rec", recorder) }, "field1");
            Assert.Equal(new[] { "field1" }, recorder.Seen);
        }

        [Fact]
        public void ScriptableConfigProcessor_KeepsTrueIfChildrenAndDropsFalseIf()
        {
            var config = XElement.Parse("<Root><If Condition=\"oo('x') == 1\"><A/></If><If><If.Condition>false</If.Condition><B/></If></Root>");

            new ScriptableConfigProcessor().Process(config, Api(("x", 1)));

            Assert.Equal(new[] { "A" }, config.Elements().Select(e => e.Name.LocalName));
        }
    }
}
