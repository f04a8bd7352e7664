/*
 * Holds one validation condition for a field: its key, whether it is built in, and its JavaScript
 * source. The source is parsed once on construction so later steps reuse the parsed form.
 */
using JalneTro.Scripting;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    public class Condition
    {
        public Condition(string key, bool builtIn, string rawJs)
        {
            Key = key;
            BuiltIn = builtIn;
            RawJs = rawJs;
            Parsed = JavascriptEnvironment.ParseExpression(rawJs);
        }
        public string Key { get; }
        public bool BuiltIn { get; }
        public string RawJs { get; }
        public JavaScriptExpression Parsed { get; }
    }
}
