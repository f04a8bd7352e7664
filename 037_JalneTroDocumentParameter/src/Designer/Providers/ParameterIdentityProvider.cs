/*
 * Hands out ids built from DocParam, the type name and a per-type counter, joined by dots; the
 * counters live in a static dictionary for the life of the process.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.DocumentParameter.Designer.Providers
{
    public static class ParameterIdentityProvider
    {
        private const string IdPrefix = "DocParam";

        private static readonly Dictionary<Type, int> Dictionary = new Dictionary<Type, int>();

        public static string CreateId(Type type)
        {
            if (Dictionary.ContainsKey(type))
            {
                // Counts start at 1, so two calls for DesignerTextNode yield
                // DocParam.DesignerTextNode.1 and then DocParam.DesignerTextNode.2.
                Dictionary[type] = ++Dictionary[type];
            }
            else
            {
                Dictionary.Add(type, 1);
            }

            return $"{IdPrefix}.{type.Name}.{Dictionary[type]}";
        }
    }
}
