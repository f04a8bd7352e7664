/*
 * Runs a parsed mapping against a source and writes each resolved value to a caller-supplied
 * target through an apply callback. Elements are processed in document order. If elements gate
 * their children on a script condition, and single mappings may carry their own When condition.
 * Each resolved value is also stored in a per-run TargetDictionary, so scripts evaluated later in
 * the same run can read earlier results through the target global, while the API object reads from
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JalneTro.Scripting.Mapping.Parsed;
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Scripting.Mapping.Targets;

namespace JalneTro.Scripting.Mapping
{
    public static class Mapper
    {
        public static void Map<T>(
            ParsedMapping mapping,
            IMappingSource source,
            T target,
            Action<string, object, T> apply,
            IApiObject ooApiObject = null,
            bool throwOnNotFound = false)
        {
            // Without a caller API object, a BaseApiObject supplies getValue over the source.
            ooApiObject = ooApiObject ?? new BaseApiObject();
            // A fresh TargetDictionary per call means target lookups never see values from a
            // previous Map run.
            var targetDictionary = new TargetDictionary();
            var context = new MappingContext<T>(source, target, apply, ooApiObject, targetDictionary, throwOnNotFound);
            ExecuteMappings(mapping.Maps, context);
        }

        private static void ExecuteMappings<T>(IEnumerable<ParsedMappingElement> maps, MappingContext<T> context)
        {
            foreach (var parsedMap in maps)
            {
                switch (parsedMap)
                {
                    case SingleParsedMapping parsedSingle:
                        ExecuteSingleParsedMapping(parsedSingle, context);
                        break;
                    case ParsedIfCondition parsedIf:
                        ExecuteParsedIf(parsedIf, context);
                        break;
                    default:
                        // Only the two parsed element kinds are handled. Anything else stops the
                        // run with an exception, after earlier mappings have already been applied.
                        throw new NotSupportedException();
                }
            }
        }

        private static void ExecuteParsedIf<T>(ParsedIfCondition parsedIf, MappingContext<T> context)
        {
            // The API object is rebound to this run's source before every script evaluation, so an
            // API object shared between runs reads from the current source.
            context.OoApiObject.SetUpSource(context.Source);
            if (JavascriptEnvironment.EvaluateCondition(context.OoApiObject, parsedIf.Condition,
                ("source", context.OoApiObject), ("target", context.TargetDictionary)))
            {
                ExecuteMappings(parsedIf.Maps, context);
            }
        }

        private static void ExecuteSingleParsedMapping<T>(SingleParsedMapping parsedSingleMapping,
            MappingContext<T> context)
        {
            var conditionTrue = true;
            if (parsedSingleMapping.Condition != null)
            {
                context.OoApiObject.SetUpSource(context.Source);

                conditionTrue = JavascriptEnvironment.EvaluateCondition(context.OoApiObject, parsedSingleMapping.Condition,
                    ("source", context.OoApiObject), ("target", context.TargetDictionary));
            }

            if (conditionTrue)
            {
                object value;
                // Value precedence: a SourceExpression wins. Otherwise a literal SourceValue is
                // used only when Source is blank (Source empty and SourceValue "X" gives "X").
                // Otherwise Source is looked up as a key.
                if (parsedSingleMapping.SourceExpression != null)
                {
                    context.OoApiObject.SetUpSource(context.Source);
                    value = JavascriptEnvironment.EvaluateExpression(context.OoApiObject,
                        parsedSingleMapping.SourceExpression,
                        ("source", context.OoApiObject), ("target", context.TargetDictionary));
                }
                else if (string.IsNullOrWhiteSpace(parsedSingleMapping.Source) &&
                    !string.IsNullOrWhiteSpace(parsedSingleMapping.SourceValue))
                {
                    value = parsedSingleMapping.SourceValue;
                }
                else
                {
                    // When the key is missing and throwing is off, the mapping still goes ahead
                    // with whatever value TryGetValue left in its out parameter.
                    if (!context.Source.TryGetValue(parsedSingleMapping.Source, out value))
                    {
                        if (context.ThrowOnNotFound)
                        {
                            throw new KeyNotFoundException("Mapping failed: The value with the key " + parsedSingleMapping.Source + " was not found.");
                        }
                        else
                        {
                            Trace.TraceInformation("Mapping failed: The value with the key " + parsedSingleMapping.Source + " was not found but throwOnNotFound is false.");
                        }
                    }
                }

                // The dictionary is updated before apply runs, and a repeated Target name
                // overwrites the earlier value that later scripts see.
                context.TargetDictionary.SetValue(parsedSingleMapping.Target, value);
                context.Apply(parsedSingleMapping.Target, value, context.Target);
            }
        }

        public static ParsedMapping ToParsedMapping(this Mappings mapping)
        {
            return new ParsedMapping(mapping);
        }
    }
}
