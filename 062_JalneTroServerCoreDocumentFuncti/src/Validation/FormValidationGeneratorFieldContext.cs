/*
 * Collects, for one field, its validation conditions keyed by condition key, together with the set
 * of ids it depends on.
 */
using System.Collections.Generic;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    public class FormValidationGeneratorFieldContext
    {
        public FormValidationGeneratorFieldContext(string fieldId)
        {
            FieldId = fieldId;
        }

        public string FieldId { get; }

        private readonly Dictionary<string, Condition> _conditions = new Dictionary<string, Condition>();
        /// <summary>
        /// Because this is a set, adding the same dependency twice keeps only one entry.
        /// </summary>
        private readonly HashSet<string> _dependencies = new HashSet<string>();

        internal void AddCondition(string conditionKey, string conditionJs, bool builtIn)
        {
            // Dictionary.Add throws when the key is already present, so callers should check
            // ContainsValidationCondition before adding.
            _conditions.Add(conditionKey, new Condition(conditionKey, builtIn, conditionJs));
        }

        internal void AddDependencies(IEnumerable<string> dependencies)
        {
            foreach (var d in dependencies)
            {
                _dependencies.Add(d);
            }
        }

        internal bool ContainsValidationCondition(string key)
        {
            return _conditions.ContainsKey(key);
        }

        internal IEnumerable<Condition> GetAllConditions()
        {
            return _conditions.Values;
        }

        internal bool HasConditions()
        {
            return _conditions.Count > 0;
        }

        /// <summary>
        /// Exposes the live set, so it reflects any later AddDependencies calls.
        /// </summary>
        internal IEnumerable<string> Dependencies => _dependencies;
    }
}
