using JalneTro.Scripting;
using System;
using Jint.Native;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    /// <summary>
    /// Scripts receive this object as oo; getValue is marked as the default method, so a call like
    /// oo('id') reads a field value.
    /// </summary>
    public class FormsApiObject
    {
        private readonly Func<string, (bool, object)> _getValue;
        private readonly Action<string, bool> _setValidationResult;
        /// <summary>
        /// Minimum <c>DateTime</c> which is expressible in a JavaScript `number`, ignoring time zone support.
        /// </summary>
        /// <remarks>
        /// JavaScript date times are encoded in 64 bits which includes a time zone information component.
        /// Since the .net runtime is operating in UTC, we can consider the entire 53-bit resolution of the mantissa
        /// for a possible EPOCH value. Values earlier than EPOCH are difficult to express InV8 (Jint) and are excluded.
        /// The given `DateTime` value should be the same in both JavaScript and .net.
        /// </remarks>
        public static readonly DateTime JSMinDateTime = new DateTime(1970, 1, 1);


        public FormsApiObject(Func<string, (bool, object)> getValue, Action<string, bool> setValidationResult)
        {
            _getValue = getValue ?? throw new ArgumentNullException(nameof(getValue));
            _setValidationResult = setValidationResult ?? throw new ArgumentNullException(nameof(setValidationResult));
        }

        /// <summary>
        /// The lowercase name is the one the generated script calls, as oo.setValid.
        /// </summary>
        public void setValid(string id, bool isValid)
        {
            _setValidationResult(id, isValid);
        }

        [DefaultJavascriptMethod]
        public object getValue(string id)
        {
            var (success, value) = _getValue(id);
            if (success)
            {
                if (value is DateTime dateTime)
                {
                    return SantizeForJs(dateTime);
                }
                return value;
            }
            // Unknown ids become undefined, so a Required rule such as oo(id) != null fails for
            // them.
            return JsValue.Undefined;
        }

        object SantizeForJs(DateTime dateTime)
        {
            // If this DateTime object is less than EPOCH, JavaScript
            // interpreter will throw an exception when attempting to
            // construct a new instance of Date, even if it is just a
            // temporary (V8/Jint does not have the concept of a temporary
            // default constructor). If the given value is understood to be
            // invalid, return null instead.
            if (dateTime >= JSMinDateTime)
            {
                return dateTime;
            }
            return null;
        }

    }
}
