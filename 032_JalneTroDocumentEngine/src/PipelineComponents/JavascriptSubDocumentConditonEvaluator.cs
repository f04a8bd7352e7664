/*
 * Evaluates sub-template conditions written in JavaScript. The JalneTroDocumentPart is taken from
 * the current template's custom XML store and wrapped in an API object. That object's getValue
 * lets a script look up node values by key. A JavaScriptException turns into a false result plus a
 * warning, not a failure.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Scripting;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Diagnostics;


namespace JalneTro.DocumentEngine.PipelineComponents
{
    class JavascriptSubDocumentConditonEvaluator : ISubTemplateConditionEvaluator
    {
        public Shared.NetStandard.Infrastructure.ExecutionResult<bool> Evaluate(CreationContext context, ContentContainer content, string condition)
        {
            // The part must already be in the store, as AddOODocPart puts it there; an
            // unconvertible store throws.
            var documentPart = content.GetCurrentTemplateData<ICustomXmlStore>(throwOnConversionError: true).GetCustomXmlPart<JalneTroDocumentPart>();

            documentPart.CreateSections();

            try
            {
                var expression = JavascriptEnvironment.ParseExpression(condition);

                // The Boolean result of the script is wrapped in an OK result.
                return Shared.NetStandard.Infrastructure.ExecutionResult<bool>.OK(JavascriptEnvironment.EvaluateCondition(new JavascriptSubDocumentConditonApiv1(documentPart), expression));
            }
            catch(JavaScriptException jse)
            {
                Trace.TraceError($"JS-Condition Engine fails with: {jse.Message}.");
                return Shared.NetStandard.Infrastructure.ExecutionResult<bool>.OK(false).AddWarning("Subtemplate.JSConditionFailed", $"SubTemplate: {jse.Message}");
            }
       }

        public bool Supports(string conditionType)
        {
            // Handles only conditions whose type text equals the Javascript enum name.
            return conditionType == TemplateRelationConditionTypeEnum.Javascript.ToString();
        }
    }

    /// <summary>
    /// This is the object that scripts evaluate against; getValue is marked as its default
    /// JavaScript method.
    /// </summary>
    class JavascriptSubDocumentConditonApiv1
    {
        private JalneTroDocumentPart docPart;

        public JavascriptSubDocumentConditonApiv1(JalneTroDocumentPart docPart)
        {
            this.docPart = docPart;
        }

        [DefaultJavascriptMethod]
        public string getValue(string key)
        {
            var node = docPart.FindNode(key);
            // An unknown key returns an empty string, not null, so scripts see "" for missing
            // nodes.
            if(node          == null)
            {
                return string.Empty;
            }

            return node.GetValue();
        }
    }
}
