/*
 * Converts the XML-level mapping tree into executable form once, parsing each JavaScript condition
 * and expression up front so Mapper can run the same mapping repeatedly without re-parsing. Nested
 * If elements are converted recursively, keeping their order.
 */
using System;
using System.Collections.Generic;
using JalneTro.Scripting.Mapping.Parsed;

namespace JalneTro.Scripting.Mapping
{
    public class ParsedMapping
    {
        private readonly List<ParsedMappingElement> _mappings;

        public ParsedMapping(Mappings mapping)
        {
            _mappings = ParseMaps(mapping.Maps);
        }

        private static List<ParsedMappingElement> ParseMaps(IEnumerable<MappingElement> maps)
        {
            List<ParsedMappingElement> target = new List<ParsedMappingElement>();
            foreach (var map in maps)
            {
                switch (map)
                {
                    case SingleMapping singleMapping:
                        JavaScriptExpression parsedWhen = null;
                        // An empty or missing When or SourceExpression stays null, which Mapper
                        // treats as no condition or no expression respectively.
                        if (!string.IsNullOrEmpty(singleMapping.When))
                        {
                            // Script syntax errors therefore surface when the ParsedMapping is
                            // built, not when it runs.
                            parsedWhen = JavascriptEnvironment.ParseExpression(singleMapping.When);
                        }
                        JavaScriptExpression parsedSource = null;
                        if (!string.IsNullOrEmpty(singleMapping.SourceExpression))
                        {
                            parsedSource = JavascriptEnvironment.ParseExpression(singleMapping.SourceExpression);
                        }
                        var newMapping = new SingleParsedMapping(parsedWhen, parsedSource, singleMapping.Source, singleMapping.SourceValue, singleMapping.Target);
                        target.Add(newMapping);
                        
                        break;
                    case IfCondition ifCondition:
                        {
                            // An If condition is parsed without the emptiness check that When
                            // gets.
                            var parsedCondition = JavascriptEnvironment.ParseExpression(ifCondition.Condition);
                            var children = ParseMaps(ifCondition.Maps);
                            var newIfCond = new ParsedIfCondition(parsedCondition, children);
                            target.Add(newIfCond);
                        }
                        break;
                    default:
                        // Unknown element types throw here as well.
                        throw new NotSupportedException();
                }
            }

            return target;
        }

        public IEnumerable<ParsedMappingElement> Maps => _mappings;
    }
}
