/*
 * Reads key/value argument pairs for a function module from an XML element registered in the
 * creation context, yielding nothing when no element is found.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.DocumentEngine.Helpers
{
    public static class Misc
    {
        public static IEnumerable<(string, string)> GetConnectArgumentsFor(this Pipeline.TemplatePipeline.CreationContext creationContext, IFunctionModule functionModule)
        {
            // The service key joins "Arguments_" with the module id, so a module with id 7 is
            // looked up as "Arguments_7".
            var connectElement = creationContext.GetService<XElement>(String.Format("Arguments_{0}", functionModule.Id));
            if (connectElement != null)
            {
                foreach (var argument in connectElement.Elements("Value"))
                {
                    // Each direct Value child gives its key attribute as the first item and its
                    // text as the second, in document order.
                    yield return (argument.Attribute("key").Value, argument.Value);
                }
            }
            yield break;
        }
    }
}
