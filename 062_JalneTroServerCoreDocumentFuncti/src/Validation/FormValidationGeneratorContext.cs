/*
 * Keeps one field context per field id while validation JavaScript is generated, creating contexts
 * on demand through GetOrAdd.
 */
using System.Collections.Generic;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    public class FormValidationGeneratorContext
    {
        private readonly Dictionary<string, FormValidationGeneratorFieldContext> _fieldContexts =
            new Dictionary<string, FormValidationGeneratorFieldContext>();

        internal IEnumerable<FormValidationGeneratorFieldContext> GetAllContexts()
        {
            return _fieldContexts.Values;
        }

        internal FormValidationGeneratorFieldContext GetContextFor(string id)
        {
            // The factory receives the id as its argument, so each new context is bound to the id
            // it is stored under.
            return _fieldContexts.GetOrAdd(id, i => new FormValidationGeneratorFieldContext(i));
        }
    }
}
