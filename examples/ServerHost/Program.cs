using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using JalneTro.Shared.Connect;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.Examples.ServerHost
{
    /// <summary>
    /// The host's part of the JalneTro server, and no more: composes the server function modules
    /// with MEF, builds a template from a .docx and its module configuration, runs a Connect request
    /// through the pipeline and writes the generated document.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: JalneTro.Examples.ServerHost.exe <template.docx> <config.xml> <connect.xml> <output.docx>");
                return 2;
            }

            // The modules are the JalneTro.Server.*.dll assemblies beside the program, each exporting
            // IServerFunctionModule.
            using (var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "JalneTro.Server.*.dll"))
            using (var container = new CompositionContainer(catalog))
            {
                var modules = container.GetExportedValues<IServerFunctionModule>().ToArray();
                foreach (var module in modules)
                {
                    Console.WriteLine($"Module {module.Name} {module.Id}");
                }

                var template = HostTemplate.Create(File.ReadAllBytes(args[0]), XElement.Load(args[1]));
                var pipeline = new HostPipelineHelper(modules, template);

                // The meta templates follow the installed features; without Word there is none for
                // the template.
                if (pipeline.GetMetaTemplate(template.MetaTemplateId) == null)
                {
                    Console.Error.WriteLine(@"The Word meta template is not enabled: the installation's features (HKLM\SOFTWARE\JalneTro, Features) lack Word.");
                    return 1;
                }

                var analysis = new JalneTroConnectAnalyser((HttpClient)null).FromXml(File.ReadAllText(args[2]), HostRepository.Instance.DefaultDocumentLcid);
                var executer = new HostConnectExecuter(pipeline);
                ConnectCommandContext context = null;
                JalneTroConnectResult result;
                try
                {
                    context = executer.HandleConnectAsync(analysis).GetAwaiter().GetResult();
                    result = executer.CreateResult(context);
                }
                catch (Exception ex)
                {
                    result = executer.CreateResultOnException(ex, args[2]);
                }

                Console.WriteLine($"Connect: {result.Result}");
                foreach (var message in result.Messages)
                {
                    Console.WriteLine($"  {message.Type}: {message.Message}");
                }

                if (result.Result == JalneTroConnectResult.ResultType.Error)
                {
                    return 1;
                }

                File.WriteAllBytes(args[3], context.Data.GetCurrentTemplateData<byte[]>());
                Console.WriteLine($"Written: {args[3]}");
                return 0;
            }
        }
    }
}
