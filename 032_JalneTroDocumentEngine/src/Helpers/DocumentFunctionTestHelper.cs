/*
 * Builds a ContentContainer and a CreationContext for running one IDocumentFunction in isolation.
 * Create registers the document function args with a single command and empty settings, and fluent
 * methods then add connect arguments, configuration, custom XML parts and settings before Test
 * executes the function. Every builder method mutates the same instance and returns it, so calls
 * can be chained in any order before Test.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Helpers
{
    public class DocumentFunctionTestHelper
    {
        public ContentContainer Content { get; private set; }
        public string Configuration { get; private set; }

        public CreationContext Context { get; private set; }

        public static DocumentFunctionTestHelper Create(string command, byte[] content, string contentType)
        {
            DocumentFunctionTestHelper result = new DocumentFunctionTestHelper
            {
                Content = new ContentContainer(content, contentType)
            };

            // The template data has null for its first two arguments, an all-zero GUID string, and
            // a resolver that returns null for every id, giving the function a context with no
            // real template behind it.
            result.Context = new CreationContext(new TemplateData(null,
                                                                  null,
                                                                  Guid.Empty.ToString(),
                                                                  id => null),
                                                 PipelineVersion.V1);

            result.Context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs
                                                             {
                                                                 Commands = new[] {command}
                                                             });

            result.Context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());

            return result;
        }

        public DocumentFunctionTestHelper AddConnectArgs(Guid id, string argumentsInnerXml)
        {
            // The element is registered under the key "Arguments_" plus the id; XElement.Parse
            // throws on text that is not well-formed XML.
            Context.AddService($"Arguments_{id}", XElement.Parse(argumentsInnerXml));

            return this;
        }

        public ContentContainer Test(IDocumentFunction sut, ExecutionResult assertExpectedResult)
        {
            // Configuration stays null unless WithConfiguration was called first.
            ExecutionResult res = sut.Execute(Context, Content, Configuration);

            // Only the result types are compared, ignoring messages; a mismatch throws a plain
            // Exception instead of returning.
            if (assertExpectedResult.GetResultType(false) != res.GetResultType(false))
                throw new Exception("Test of df did not return expected result");

            // The same container passed to Execute is returned, so the caller sees whatever
            // changes the function made to it.
            return Content;
        }

        public DocumentFunctionTestHelper WithConfiguration(string config)
        {
            Configuration = config;

            return this;
        }

        public DocumentFunctionTestHelper ModifyDocArgs(Action<IDocumentFunctionArgs> modifier)
        {
            modifier(Context.GetService<IDocumentFunctionArgs>());

            return this;
        }

        public DocumentFunctionTestHelper WithDocumentPart<T>(T part)
        {
            // The store is read, updated with the part and written back, so the part is present
            // for later GetCurrentTemplateData calls.
            ICustomXmlStore store = Content.GetCurrentTemplateData<ICustomXmlStore>(true);
            store.UpdateOrCreateCustomXmlPart(part);
            Content.SetCurrentTemplateData(store, null);

            return this;
        }

        public DocumentFunctionTestHelper WithSettings(Guid moduleId, params (string Name, string Value)[] settings)
        {
            Context.GetService<DocumentFunctionSettings>()
                   .AddViewFor(moduleId.ToString(), 
                               settings.ToDictionary(t => t.Name,
                                                     t => t.Value));
            return this;
        }

    }
}
