/*
 * Name-to-value store of values already mapped in the current run, exposed to scripts as target.
 */
using System.Collections.Generic;
using JalneTro.Scripting;

namespace JalneTro.Scripting.Mapping.Targets
{
    public class TargetDictionary
    {
        internal void Clear()
        {
            _targetValues.Clear();
        }

        private readonly Dictionary<string, object> _targetValues = new Dictionary<string, object>();

        /// <summary>
        /// Missing names return JavaScript undefined rather than null, so scripts can tell an unset
        /// name from a null value.
        /// </summary>
        [DefaultJavascriptMethod]
        public object getValue(string name) => _targetValues.TryGetValue(name, out var value)
            ? value
            : Jint.Native.Undefined.Instance;

        internal void SetValue(string name, object value)
        {
            _targetValues[name] = value;
        }
    }
}
