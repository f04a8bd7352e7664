/*
 * Compiles and runs JavaScript snippets with Jint against .NET API objects. ParseExpression parses
 * text once into a JavaScriptExpression, which can then be run many times. Each evaluation builds
 * a fresh strict-mode engine, registers the API objects as globals and executes the program, so no
 * script state carries over between calls. Results come back as a truth decision, a plain .NET
 * value, or the return value of a named function.
 */
using System;
using System.Linq;
using Jint;
using Jint.Native;
using Jint.Parser;
using Jint.Parser.Ast;
using Program = Jint.Parser.Ast.Program;

namespace JalneTro.Scripting
{
    public class JavascriptEnvironment
    {
        public static JavaScriptExpression ParseExpression(string condition)
        {
            var parser = new JavaScriptParser(true);
            var program = parser.Parse(condition);
            // Only top-level function declarations are checked, so a function named main nested
            // inside another does not count.
            var mainExists =
                program.FunctionDeclarations.Any(f =>
                    f.Id.Name == "main");

            return new JavaScriptExpression(program, mainExists);
        }

        private static JsValue CreateValue(object ooApiObject, JavaScriptExpression expression,
            (string variableName, object apiObject)[] additionalObjects)
        {
            var engine = CreateEngineWithApiObjects(ooApiObject, additionalObjects);
#pragma warning disable CS0618
            // A program that declares main is run for its declarations, and then main is called
            // with no arguments. Otherwise the completion value of the last statement is the
            // result; for example, the text "a > 1" yields that boolean.
            if (expression.ContainsMain)
            {
                return engine.Execute(expression.ParsedAst).Invoke("main");
            }

            return engine.Execute(expression.ParsedAst).GetCompletionValue();
#pragma warning restore CS0618
        }

        private static Engine CreateEngineWithApiObjects(object ooApiObject,
            (string variableName, object apiObject)[] additionalObjects)
        {
            var engine = new Engine(o =>
            {
                o.Strict().LimitRecursion(0);
            });

            // Additional objects are registered before oo and OO, so an additional entry with
            // either of those names is overwritten by the main API object. The two names get
            // separate wrappers around the same object.
            var allObjects = additionalObjects.Concat(new[] {("oo", ooApiObject), ("OO", ooApiObject)});
            foreach (var (variableName, apiObject) in allObjects)
            {
                var wrapper = new JavascriptApiObjectWrapper(engine, apiObject);
                engine.SetValue(variableName, wrapper);
            }
            return engine;
        }

        public static bool EvaluateCondition(object ooApiObject, JavaScriptExpression condition,
            params (string variableName, object apiObject)[] additionalObjects)
        {
            var value = CreateValue(ooApiObject, condition, additionalObjects);
            // Truth rules differ from JavaScript's: null and 0 are false, but every other type,
            // including undefined and any string even when empty, is true. NaN is also true,
            // because NaN != 0.
            switch (value.Type)
            {
                case Jint.Runtime.Types.Boolean:
                    return value.AsBoolean();
                case Jint.Runtime.Types.Null:
                    return false;
                case Jint.Runtime.Types.Number:
                    return value.AsNumber() != 0;
                default:
                    return true;
            }
        }

        public static T EvaluateExpression<T>(object ooApiObject, JavaScriptExpression expression,
            params (string variableName, object apiObject)[] additionalObjects)
        {
            var resultingValue = CreateValue(ooApiObject, expression, additionalObjects);
            return GetDotNetValue<T>(resultingValue);
        }

        private static T GetDotNetValue<T>(JsValue resultingValue)
        {
            var value = GetDotNetValue(resultingValue);
            if (value == null)
            {
                // A null result can only become a reference type's default; for a value type such
                // as int it throws rather than returning 0.
                if (typeof(T).IsValueType)
                {
                    throw new NotSupportedException("Value is null and cannot be assigned to " + typeof(T).FullName);
                }

                return default;
            }

            // Convert.ChangeType does the final conversion, so a script number 3 (held as double)
            // requested as int comes back as 3, and a target type with no conversion throws.
            return (T) Convert.ChangeType(value, typeof(T));
        }

        public static object EvaluateExpression(object ooApiObject, JavaScriptExpression expression,
            params (string variableName, object apiObject)[] additionalObjects)
        {
            var resultingValue = CreateValue(ooApiObject, expression, additionalObjects);
            return GetDotNetValue(resultingValue);
        }

        private static object GetDotNetValue(JsValue resultingValue)
        {
            // Only booleans, null, numbers and strings cross back to .NET. Numbers always arrive
            // as double, and undefined, objects and arrays throw.
            switch (resultingValue.Type)
            {
                case Jint.Runtime.Types.Boolean:
                    return resultingValue.AsBoolean();
                case Jint.Runtime.Types.Null:
                    return null;
                case Jint.Runtime.Types.Number:
                    return resultingValue.AsNumber();
                case Jint.Runtime.Types.String:
                    return resultingValue.AsString();
                default:
                    throw new NotSupportedException(
                        $"Value is of type {resultingValue.Type} and cannot be passed from the script expression.");
            }
        }

        public static void CallAction(string methodName,
            object ooApiObject, JavaScriptExpression expression, (string variableName, object apiObject)[] additionalObjects = null,
            params object[] arguments)
        {
            // The engine is set up the same way as for evaluation; a null additionalObjects
            // becomes an empty array because Concat throws on a null sequence.
            var engine = CreateEngineWithApiObjects(ooApiObject, additionalObjects ?? new (string variableName, object apiObject)[]{});
            engine.Execute(expression.ParsedAst).Invoke(methodName, arguments);
        }

        public static T CallMethod<T>(string methodName,
            object ooApiObject, JavaScriptExpression expression, (string variableName, object apiObject)[] additionalObjects = null,
            params object[] arguments)
        {
            var engine = CreateEngineWithApiObjects(ooApiObject, additionalObjects ?? new (string variableName, object apiObject)[]{});
            var value = engine.Execute(expression.ParsedAst).Invoke(methodName, arguments);
            return GetDotNetValue<T>(value);
        }
    }

    public class JavaScriptExpression
    {
        public JavaScriptExpression(Program parsedAst, bool containsMain)
        {
            ParsedAst = parsedAst;
            ContainsMain = containsMain;
        }

        public Program ParsedAst { get; }
        public bool ContainsMain { get; }
    }
}
