/*
 * Turns a forms configuration into one JavaScript validation script. Each visible field of a
 * supported type first gets built-in conditions from its settings. Then all conditions are checked
 * by rule visitors, which also collect what each field's conditions depend on. The script defines
 * one oo_validation_ function per field with conditions. It also defines
 * oo_onchange(changedField), which revalidates the fields that depend on a changed field, and
 * oo_validateAll(), which validates every such field. The generated code reads values and reports
 * results only through an object called oo.
 */
using JalneTro.Scripting;
using JalneTro.Scripting.Analyzer;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jint.Parser.Ast;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Validation
{
    public class FormsValidationGenerator
    {
        /// <summary>
        /// The steps run in this order because conditions must exist before their dependencies can
        /// be gathered, and dependencies must exist before BuildOnChange groups them. If a
        /// condition breaks a rule, this throws InvalidOperationException instead of returning a
        /// script.
        /// </summary>
        public string Generate(FormsConfiguration formsConfiguration)
        {
            var context = new FormValidationGeneratorContext();
            VisitElements(formsConfiguration.GetAllBaseElements(), context);
            ValidateAllConditionsAndGatherDependencies(context);
            var resultingScript = new StringBuilder();

            BuildConditions(resultingScript, context);
            BuildOnChange(resultingScript, context);
            BuildValidateAll(resultingScript, context);

            return resultingScript.ToString();
        }

        /// <summary>
        /// Each field's result goes into its own variable and is reported through oo.setValid
        /// before the final return. So every field is validated and reported even after an earlier
        /// one fails. For fields whose identifier forms are a and b, it ends with return
        /// oo_isvalid_a &amp;&amp; oo_isvalid_b; if no field has conditions, it returns true.
        /// </summary>
        private void BuildValidateAll(StringBuilder resultingScript, FormValidationGeneratorContext context)
        {
            resultingScript.AppendLine("function oo_validateAll() {");
            var ids = new List<string>();
            foreach (var id in context.GetAllContexts().Where(f => f.HasConditions()).Select(f => f.FieldId))
            {
                var idVariable = "oo_isvalid_" + id.ToJSIdentifier();
                resultingScript.AppendLine($"var {idVariable} = oo_validation_{id.ToJSIdentifier()}();");
                resultingScript.AppendLine($"oo.setValid('{id}', {idVariable});");
                ids.Add(idVariable);
            }
            if (ids.Any())
            {
                resultingScript.AppendLine($"return {String.Join(" && ", ids)};");
            }
            else
            {
                resultingScript.AppendLine("return true;");
            }

            resultingScript.AppendLine("}");

        }
        /// <summary>
        /// Inverts the gathered dependencies so that each dependency becomes a switch case naming
        /// the fields whose conditions depend on it. A change then revalidates only those fields.
        /// If fields b and c both depend on a, case 'a': calls oo.setValid for b and c and then
        /// breaks. With no dependencies, the function body is empty.
        /// </summary>
        private void BuildOnChange(StringBuilder resultingScript, FormValidationGeneratorContext context)
        {
            var dependencies = from field in context.GetAllContexts()
                from dependency in field.Dependencies
                select new
                {
                    field.FieldId,
                    dependency
                };
            var mappings = dependencies.GroupBy(g => g.dependency, g => g.FieldId);

            resultingScript.AppendLine($"function oo_onchange(oo_changedField) {{");
            if (mappings.Any())
            {
                resultingScript.AppendLine("switch(oo_changedField){");
                foreach (var grouping in mappings)
                {
                    resultingScript.AppendLine($"case '{grouping.Key}':");
                    foreach (var fieldId in grouping)
                    {
                        resultingScript.AppendLine($"oo.setValid('{fieldId}', oo_validation_{fieldId.ToJSIdentifier()}());");
                    }
                    resultingScript.AppendLine("break;");
                }
                resultingScript.AppendLine("}");
            }
            resultingScript.AppendLine("}");

        }

        private void BuildConditions(StringBuilder resultingScript, FormValidationGeneratorContext context)
        {
            foreach (var fieldContext in context.GetAllContexts())
            {
                BuildFieldCondition(resultingScript, fieldContext);
            }
        }

        /// <summary>
        /// Only fields with conditions get a function, named from the field's ToJSIdentifier form.
        /// Each condition becomes a nested function numbered from 0. The results are joined with
        /// &amp;&amp;, so evaluation stops at the first failing condition.
        /// </summary>
        private void BuildFieldCondition(StringBuilder resultingScript, FormValidationGeneratorFieldContext fieldContext)
        {
            if (fieldContext.HasConditions())
            {
                resultingScript.AppendLine("function oo_validation_" + fieldContext.FieldId.ToJSIdentifier() + "() {");
                var counter = 0;
                var conditionNames = new List<string>();
                foreach (var condition in fieldContext.GetAllConditions())
                {
                    var conditionName = $"oo_validation_{fieldContext.FieldId.ToJSIdentifier()}_{counter}";
                    conditionNames.Add(conditionName);
                    resultingScript.AppendLine($"function {conditionName}() {{");
                    // A condition that declares main is emitted unchanged and main's return value
                    // is passed back, as JavascriptEnvironment does for a script with main.
                    if (condition.Parsed.ContainsMain)
                    {


                        resultingScript.Append(condition.RawJs);
                        resultingScript.AppendLine();

                        resultingScript.AppendLine("return main();");

                    }
                    else
                    {
                        // The expression is parenthesized so that an expression spanning several
                        // lines or operators is returned as one value, for example return (oo('x')
                        // === true);
                        resultingScript.Append("return (");
                        resultingScript.Append(condition.RawJs);
                        resultingScript.AppendLine(");");
                    }

                    resultingScript.AppendLine("}");
                    counter++;
                }

                // For a field with two conditions whose identifier form is name, this emits return
                // oo_validation_name_0() && oo_validation_name_1();
                resultingScript.AppendLine($"return {string.Join(" && ", conditionNames.Select(s => s + "()"))};");
                resultingScript.AppendLine("}");
            }
        }

        /// <summary>
        /// A fresh rule and dependency gatherer are created for each field, so a field's
        /// dependencies come only from its own conditions. All of a field's conditions are visited
        /// before errors are checked, so one exception lists every error for that field.
        /// Dependencies are added even then, but the throw ends generation.
        /// </summary>
        private void ValidateAllConditionsAndGatherDependencies(FormValidationGeneratorContext context)
        {
            foreach (var fieldContext in context.GetAllContexts())
            {

                var prefixRule = new IdentifierPrefixRule("oo_");
                var dependencyGatherer = new ApiDependencyGatherer("oo", "OO");
                var visitor = new RuleVisitor(prefixRule, dependencyGatherer);
                foreach (var condition in fieldContext.GetAllConditions())
                {
                    visitor.Visit(condition.Parsed.ParsedAst);
                }

                fieldContext.AddDependencies(dependencyGatherer.Dependencies);

                if (visitor.GetAllErrors().Any())
                {
                    throw new InvalidOperationException(string.Join(Environment.NewLine, visitor.GetAllErrors()));
                }

            }
        }

        /// <summary>
        /// Only BaseField elements are visited; other BaseElement kinds get no built-in conditions.
        /// </summary>
        private void VisitElements(IEnumerable<BaseElement> elements, FormValidationGeneratorContext context)
        {
            foreach (var element in elements.OfType<BaseField>())
            {
                VisitElement(element, context);
            }
        }

        /// <summary>
        /// Hidden field types get no built-in conditions. Any field type not listed throws
        /// NotSupportedException, so a new field type must be added here before a configuration
        /// that uses it can generate a script.
        /// </summary>
        private void VisitElement(BaseField element, FormValidationGeneratorContext context)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            switch (element)
            {
                case HiddenText _:
                case HiddenYesNo _:
                case HiddenChoice _:
                case HiddenDate _:
                    // Hidden elements are not possible to validate here, because their fields are initialized later
                    break;
                case Text text:
                    AddValidation(text, context);
                    break;
                case YesNo yesNo:
                    AddValidation(yesNo, context);
                    break;
                case Choice choice:
                    AddValidation(choice, context);
                    break;
                case Date date:
                    AddValidation(date, context);
                    break;
                default:
                    throw new NotSupportedException("Unknown forms element type " + element.GetType());
            }
        }

        private void AddValidation(Date date, FormValidationGeneratorContext context)
        {
            var fieldContext = context.GetContextFor(date.Id);
            // The key check stops a second Required condition from being added when the field
            // context already holds one. Loose != null rejects both null and undefined, so a
            // missing value or an empty string fails.
            if (date.Required && !fieldContext.ContainsValidationCondition("Required"))
            {
                fieldContext.AddCondition("Required", $"oo('{date.Id}') != null && oo('{date.Id}') != ''", true);

            }
        }

        private void AddValidation(Choice choice, FormValidationGeneratorContext context)
        {
            var fieldContext = context.GetContextFor(choice.Id);
            if (choice.Required && !fieldContext.ContainsValidationCondition("Required"))
            {
                // The negated form accepts any value except null, undefined (through loose ==) and
                // the empty string.
                fieldContext.AddCondition("Required", $"!(oo('{choice.Id}') == null || oo('{choice.Id}') === '')", true);
            }
        }

        private void AddValidation(YesNo yesNo, FormValidationGeneratorContext context)
        {
            var fieldContext = context.GetContextFor(yesNo.Id);
            if (yesNo.RequiredValue.HasValue && !fieldContext.ContainsValidationCondition("RequiredValue"))
            {
                // bool.ToString gives True or False, which is lowered here to a JavaScript
                // literal. For RequiredValue false, the condition is oo('id') === false, and
                // strict equality rejects values that are only falsy, such as null.
                fieldContext.AddCondition("RequiredValue", $"oo('{yesNo.Id}') === {yesNo.RequiredValue.Value.ToString().ToLowerInvariant()}", true);
            }
        }

        private void AddValidation(Text text, FormValidationGeneratorContext context)
        {
            var fieldContext = context.GetContextFor(text.Id);
            if (text.Required && !fieldContext.ContainsValidationCondition("Required"))
            {
                // /\S/ needs at least one non-whitespace character, so a value of only spaces
                // fails Required. The null check comes first because test would turn null into the
                // text null and pass it.
                fieldContext.AddCondition("Required", $"oo('{text.Id}') != null && /\\S/.test(oo('{text.Id}'))", true);
            }
        }
    }
}
