/*
 * Resolves If elements inside an XML configuration in place. The tree is walked depth-first, and
 * each If condition is evaluated against the API object. When the condition holds, the If's
 * content moves up into its parent and is processed in turn. The If element itself is removed
 * whether or not the condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Scripting.Infrastructure;

namespace JalneTro.Scripting.ScriptableConfiguration
{
    public class ScriptableConfigProcessor
    {
        public void Process(XElement input, 
            object apiObject, Action<object> resetApi = null)
        {
            ProcessInternal(input, apiObject, resetApi);
        }

        private void ProcessInternal(XElement input, object apiObject, Action<object> resetApi)
        {
            switch (input.Name.LocalName)
            {
                case "If":
                    ProcessIf(input, apiObject, resetApi);
                    break;
                default:
                    // Children are snapshotted with ToArray because processing an If child removes
                    // and adds nodes under this element.
                    foreach (var child in input.Nodes().OfType<XElement>().ToArray())
                    {
                        ProcessInternal(child, apiObject, resetApi);
                    }
                    
                    break;
            }
        }

        private void ProcessIf(XElement input,  object apiObject, Action<object> resetApi)
        {
            var condition = input.ReadProperty("Condition", out var condElem);
            if (EvaluateCondition(condition, apiObject, resetApi))
            {
                var children = input.Nodes().ToArray();
                input.RemoveNodes();
                // Moved nodes are appended at the end of the parent, not where the If stood, and
                // the condition's own element, if ReadProperty returned one, is left out.
                input.Parent.Add(children.Where(x => x != condElem));
                foreach (var child in children.OfType<XElement>().ToArray())
                {
                    ProcessInternal(child, apiObject, resetApi);
                }
            }
            input.Remove();
        }

        private bool EvaluateCondition(string condition, object apiObject, Action<object> resetApi)
        {
            // resetApi is invoked on the API object before every condition, and the condition text
            // is parsed afresh each time.
            resetApi?.Invoke(apiObject);
            var parsed = JavascriptEnvironment.ParseExpression(condition);
            return JavascriptEnvironment.EvaluateCondition(apiObject, parsed);
        }
    }
}
