/*
 * Runs the selectors of each configured data source against a parameter section, picking selectors
 * by the load behaviors that apply to the current command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents
{
    public class DataSourceLoader
    {
        /// <summary>
        /// Sources run in config order, and each selector result replaces result. Every call still
        /// receives the original input, so the return value is the last executed selector's
        /// section, or input when none match.
        /// </summary>
        public static CustomContentSection LoadDataQueries(CustomContentSection input, DatasourceConfig config, List<LoadBehavior> loadbehavior, XElement viewDataNodes)
        {
            List<IDataSource> dataSources = config.DataSources.ToList<IDataSource>();
            var result = input;
            foreach (var source in dataSources)
            {
                var tasks = new List<Selector>();
                tasks.AddRange(source.GetSelectorsByLoadBehavior(loadbehavior));
                tasks.ForEach(x =>
                {
                    result = source.ExecuteSelector(x, input, viewDataNodes);
                });
            }
            return result;
        }

        public static List<LoadBehavior> GetCurrentLoadBehavior(IDocumentFunctionArgs arguments)
        {
            var result = new List<LoadBehavior>();

            // InitialData or SilentInitialData puts OnlyOnce ahead of Always, so those selectors
            // run first; otherwise only Always applies, and OnDemand is never chosen here.
            if (arguments.Commands.Contains("InitialData") || arguments.Commands.Contains("SilentInitialData"))
            {
                result.Add(LoadBehavior.OnlyOnce);
            }

            result.Add(LoadBehavior.Always);

            return result;
        }

    }
}
