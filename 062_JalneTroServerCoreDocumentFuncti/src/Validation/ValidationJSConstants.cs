/*
 * Fixed JavaScript identifiers and prefixes kept as constants, so every piece of code that uses
 * them agrees on the same names.
 */
namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    public class ValidationJSConstants
    {
        public const string JS_VALIDATEALL = "oo_validateAll";
        public const string JS_VALIDATIONPREFIX = "oo_validation";
        public const string JS_ISVALIDPREFIX = "oo_isvalid";
        public const string JS_OOAPI = "oo";
        public const string JS_OOAPI_ALIAS = "OO";
        public const string JS_ONCHANGE = "oo_onchange";
        public const string JS_ONCHANGE_FIELD = "oo_changedField";
        public const string JS_OOAPI_SETVALID = "setValid";
    }
}
