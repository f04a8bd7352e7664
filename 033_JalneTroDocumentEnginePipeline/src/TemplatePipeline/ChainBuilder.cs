/*
 * Turns a template tree into a CreationChain of steps. CreateChain loads the root template as the
 * chain's source and then walks the tree depth first. Each nested Template becomes a
 * MergeTemplateStep, and each composition sub-template becomes a nested chain wrapped in a
 * MergeSubTemplateStep. DocumentFunctions met along the way go into two shared dictionaries: one
 * holds each function's loaded module, the other collects its configuration strings in visit
 * order. After the walk, one DocumentFunctionStep per function is appended in ExecutionOrder,
 * carrying its merged configuration. In V2 the top-level sub-template steps are then moved to the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalneTro.Shared.NetStandard.Infrastructure;

using JalneTro.DocumentEngine.Pipeline.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public static class ChainBuilder
    {
        public static CreationChain CreateChain(TemplateTree tree, ChainBuildingContext context, bool addDocumentFunctions = true,
            ContentContainer initialData = null, bool attachSubdocuments = true)
        {
            // Sub-chains created below take their version from this chain, so the whole tree runs
            // under one pipeline version.
            var chain = new CreationChain(context.Version);

            using (PerformanceStatistics.MeasureTime("Chain", "Entire creation.")) {

                // Both dictionaries are shared by every recursive call below. The first maps each
                // function to its module. The second gathers the function's configuration strings;
                // a function with no Configuration children never gets an entry there.
                var documentFunctions = new Dictionary<DocumentFunction, IDocumentFunction>();
                var dfConfigs = new Dictionary<DocumentFunction, List<string>>();
                // Merge steps are only added when no initial data is given. With initial data the
                // chain starts from that data instead, although document functions are still
                // collected.
                bool emptyInitialData = initialData == null;

                chain.SourceTemplate = LoadTemplate(context, tree.Root);

                using (PerformanceStatistics.MeasureTime("Chain", "hierarchy"))
                {
                    // Only Template children are handled here; root-level functions and
                    // sub-templates follow in the next blocks. As a result, configurations from
                    // nested templates are appended before those of the root.
                    foreach (Template t in tree.Root.Children.OfType<Template>())
                    {
                        MergeTemplateIntoChain(chain, documentFunctions, dfConfigs, context, t, emptyInitialData, true, attachSubdocuments);
                    }
                }

                using (PerformanceStatistics.MeasureTime("Chain", "df"))
                {
                    foreach (DocumentFunction df in tree.Root.Children.OfType<DocumentFunction>())
                    {
                        MergeDf(df, documentFunctions, dfConfigs, context);
                    }
                }

                using (PerformanceStatistics.MeasureTime("Chain", "subs"))
                {
                    if (attachSubdocuments)
                    {
                        // Root-level sub-templates are attached last, after all nested templates
                        // and root functions have been registered.
                        MergeSubTemplateIntoChain(chain, documentFunctions, dfConfigs, context, tree.Root.Children.OfType<SubTemplate>().ToArray(), emptyInitialData, attachSubdocuments);
                    }
                }

                if (addDocumentFunctions)
                {
                    // OrderBy is stable, so functions with the same ExecutionOrder keep the
                    // dictionary's enumeration order.
                    foreach (DocumentFunction df in documentFunctions.Keys.OrderBy(df => df.ExecutionOrder))
                    {
                        chain.Steps.Add(GetDFStep(documentFunctions, dfConfigs, context, df));
                    }
                }

                if (!emptyInitialData)
                {
                    // When no initial data is given, SourceData stays unset and its getter falls
                    // back to the source template's own data.
                    chain.SourceData = initialData;
                }
            }

            if (context.Version == PipelineVersion.V2)
            {
                // In V2 the data are only merged into the main document, therefore we have to make sure that any data-giving step is
                // executed before merging subtemplates
                var mergeSubTemplateSteps = chain.Steps.Where(ccs => ccs is MergeSubTemplateStep).ToArray();
                // Only the chain's own top-level steps are reordered, and the moved steps keep
                // their relative order. For example, [Merge A, MergeSub S, DF x] becomes [Merge A,
                // DF x, MergeSub S].
                chain.Steps.RemoveAll(ccs => ccs is MergeSubTemplateStep);
                chain.Steps.AddRange(mergeSubTemplateSteps);
            }

            return chain;
        }

        /// <summary>
        /// Builds a chain whose only step is CancelStep, so executing it stops at once with a
        /// cancelled result. The given data is kept as the source template.
        /// </summary>
        public static CreationChain CreateChainForDocumentWithUnkownTemplate(TemplateData data, PipelineVersion version)
        {
            return new CreationChain(version)
            {
                SourceTemplate = data,
                Steps = { new CancelStep() },
            };
        }

        /// <summary>
        /// Prefers the configurations collected during the walk. If the function had none, or
        /// merging them yielded null, the dependency loader's default configuration is used
        /// instead. The lookup in dfs needs df to be a key, which holds because callers take df
        /// from that dictionary's keys.
        /// </summary>
        private static DocumentFunctionStep GetDFStep(IDictionary<DocumentFunction, IDocumentFunction> dfs, IDictionary<DocumentFunction, List<string>> dfConfigs, ChainBuildingContext context, DocumentFunction df)
        {
            string defaultConfiguration = null;

            if (dfs.ContainsKey(df) && dfConfigs.ContainsKey(df))
            {
                defaultConfiguration = MergeDocumentFunctionConfigurations(context, dfs[df], df, dfConfigs[df]);
            }

            if (defaultConfiguration == null)
            {
                using (PerformanceStatistics.MeasureTime("Chain", "factory.GetDefaultConfiguration for " + df.Id))
                {
                    defaultConfiguration = context.DependencyLoader.GetDefaultConfiguration(df, context);
                }
            }

            return new DocumentFunctionStep(dfs[df], defaultConfiguration);
        }

        /// <summary>
        /// Folds all collected configuration strings of one function into a single string. How the
        /// fold works depends on the pipeline version; the outcome of each merge goes into
        /// configResult, which is checked before returning.
        /// </summary>
        private static string MergeDocumentFunctionConfigurations(ChainBuildingContext context, IDocumentFunction module, DocumentFunction df, List<string> list)
        {
            var configResult = ExecutionResult.OK();
            string defaultConfiguration = null;
            var contextPrefix = module.Name + ".MergeConfiguration";

            switch (context.Version)
            {
                case PipelineVersion.V1:
                    // The entry appended last is moved to the front. For example, [a, b, c]
                    // becomes [c, a, b], and the result is merge(merge(c, a), b). With one entry
                    // nothing moves.
                    if (list.Count > 1)
                    {
                        // move default config to front
                        list.Insert(0, list[list.Count - 1]);
                        list.RemoveAt(list.Count - 1);
                    }

                    // Aggregate with a single entry returns that entry without calling
                    // MergeConfiguration. Each merge passes through
                    // configResult.MergeAndReturnValue with the module-name prefix.
                    defaultConfiguration = list.Aggregate((existing, configToMerge) => configResult.MergeAndReturnValue(module.MergeConfiguration(existing, configToMerge, context), contextPrefix));
                    break;

                case PipelineVersion.V2:
                    var transformer = new Transformation.Transformator();
                    try
                    {
                        // The fold runs in list order, and each later entry is applied onto the
                        // result so far. An entry is applied either as an XML-Document-Transform
                        // or through the module's own merge.
                        defaultConfiguration = list.Aggregate((lowerLevel, higherLevel) =>
                        {
                            // The check is a plain substring match on the exact namespace
                            // declaration text, including the closing bracket. A declaration
                            // written any other way goes to MergeConfiguration.
                            if (higherLevel?.Contains("xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\">") == true)
                            {
                                return configResult.MergeAndReturnValue(transformer.Transform(lowerLevel, higherLevel), contextPrefix);
                            }

                            return configResult.MergeAndReturnValue(module.MergeConfiguration(lowerLevel, higherLevel, context), contextPrefix);
                        });
                    }

                    catch (Exception ex)
                    {
                        // Any exception ends the fold. It is recorded as an error under the module
                        // id, for the result check below to act on.
                        configResult.AddError("ConfigMergeFor" + module.Id, "Failed to merge config for " + module.Name + ". Reason: " + ex.Message, null, ex, "Create Tree");

                    }

                    break;

                default:
                    // Any version other than V1 and V2 is rejected here.
                    throw new InvalidOperationException($"Pipeline version {context.Version} not known or not supported anymore.");
            }

            if (configResult.GetResultType(false) != configResult.GetResultType(true))
            {
                // if there are both warnings and errors -> promote all warnings to errors
                configResult.PromoteWarningsAsErrors();
            }

            configResult.ThrowOnError();
            return defaultConfiguration;
        }

        /// <summary>
        /// Builds one nested CreationChain for each sub-template whose RelationType is exactly
        /// "Composition"; other relation types are skipped. Each sub-chain takes the sub-template
        /// as its source, plus merge steps for its templates and its own nested sub-templates. It
        /// also keeps the link's condition, condition type, id and order. All sub-chains of one
        /// level share a single MergeSubTemplateStep in the parent chain. Sub-chains never receive
        /// function steps of their own, because functions found inside go into the shared
        /// dictionaries.
        /// </summary>
        private static void MergeSubTemplateIntoChain(CreationChain chain, IDictionary<DocumentFunction, IDocumentFunction> dfs, IDictionary<DocumentFunction, List<string>> dfConfigs, ChainBuildingContext context, SubTemplate[] subTemplates, bool addMergingStep, bool attachSubdocuments)
        {
            var subChains = new List<MergeSubTemplateStep.SubTemplateChain>();
            foreach (var sub in subTemplates.Where(s => s.RelationType == "Composition"))
            {
                var subTemplate = sub.Template;
                var subChain = new CreationChain(chain.Version);

                subChain.SourceTemplate = LoadTemplate(context, subTemplate);

                // In V1 a sub-template's functions are registered in the shared dictionaries and
                // so run in the main chain. In V2 neither these nor those of its nested templates
                // are collected.
                if (context.Version == PipelineVersion.V1)
                {
                    foreach (var subDf in subTemplate.Children.OfType<DocumentFunction>())
                    {
                        MergeDf(subDf, dfs, dfConfigs, context);
                    }
                }

                // The mergeDocFunctions argument is true only in V1.
                foreach (Template childTemplate_InSubtemplate in subTemplate.Children.OfType<Template>())
                    MergeTemplateIntoChain(subChain, dfs, dfConfigs, context, childTemplate_InSubtemplate, addMergingStep, context.Version == PipelineVersion.V1, attachSubdocuments);

                // Recurses for sub-templates that sit directly below this sub-template, attaching
                // them to the sub-chain rather than to the parent.
                MergeSubTemplateIntoChain(subChain, dfs, dfConfigs, context, subTemplate.Children.OfType<SubTemplate>().ToArray(), addMergingStep, attachSubdocuments);

                subChains.Add(new MergeSubTemplateStep.SubTemplateChain()
                {
                    Condition = sub.Condition,
                    ConditionType = sub.ConditionType,
                    SubTemplateId = sub.Id,
                    Chain = subChain,
                    Order = sub.Order
                });
            }

            // No step is added when there are no composition sub-templates or when initial data
            // was supplied.
            if (subChains.Count > 0 & addMergingStep)
            {
                chain.Steps.Add(new MergeSubTemplateStep(context.ConditionEvaluators, subChains.ToArray()));
            }
        }

        /// <summary>
        /// Adds this template's merge step before those of its descendants, so a parent is merged
        /// before its children. It then recurses into child templates, attaches sub-templates, and
        /// finally registers the template's own functions. For example, template A with child B
        /// gives steps [Merge A, Merge B], with B's function configurations listed before A's.
        /// </summary>
        private static void MergeTemplateIntoChain(CreationChain chain, IDictionary<DocumentFunction, IDocumentFunction> dfs, IDictionary<DocumentFunction, List<string>> dfConfigs, ChainBuildingContext context, Template template, bool addMergingStep, bool mergeDocFunctions, bool attachSubdocuments)
        {
            if (addMergingStep)
            {
                chain.Steps.Add(new MergeTemplateStep(LoadTemplate(context, template)));
            }

            foreach (Template childTemplate in template.Children.OfType<Template>())
            {
                MergeTemplateIntoChain(chain, dfs, dfConfigs, context, childTemplate, addMergingStep, mergeDocFunctions, attachSubdocuments);
            }

            if (attachSubdocuments)
            {
                MergeSubTemplateIntoChain(chain, dfs, dfConfigs, context, template.Children.OfType<SubTemplate>().ToArray(), addMergingStep, attachSubdocuments);
            }

            if (mergeDocFunctions)
            {
                foreach (DocumentFunction df in template.Children.OfType<DocumentFunction>())
                {
                    MergeDf(df, dfs, dfConfigs, context);
                }
            }
        }

        /// <summary>
        /// Fetches template data from the dependency loader, timed under the template id.
        /// </summary>
        private static TemplateData LoadTemplate(ChainBuildingContext context, Template template)
        {
            using (PerformanceStatistics.MeasureTime("Chain", "factory.GetTemplateData for " + template.Id))
                return context.DependencyLoader.GetTemplateData(template);
        }

        /// <summary>
        /// A function's module is loaded only the first time the function is seen; later
        /// occurrences reuse it. Every Configuration child is fetched through the loader and
        /// appended to the function's list. A function used in several templates therefore
        /// accumulates all their configurations.
        /// </summary>
        private static void MergeDf(DocumentFunction df, IDictionary<DocumentFunction, IDocumentFunction> dfs, IDictionary<DocumentFunction, List<string>> dfConfigs, ChainBuildingContext context)
        {
            var factory = context.DependencyLoader;
            IDocumentFunction module;
            if (!dfs.ContainsKey(df)) {
                using (PerformanceStatistics.MeasureTime("Chain", "factory.GetDocumentFunction for " + df.Id))
                    module = factory.GetDocumentFunction(df);

                dfs.Add(df, module);
            } else
            {
                module = dfs[df];
            }

            foreach (Configuration config in df.Children.OfType<Configuration>())
            {
                // The list is created on first use and stored back after each addition. Functions
                // without Configuration children therefore stay absent from dfConfigs.
                List<string> list = dfConfigs.ContainsKey(df) ? dfConfigs[df] : new List<string>();
                string result;
                using (PerformanceStatistics.MeasureTime("Chain", "factory.GetConfiguration " + config.Id + " for " + module.Id))
                {
                    result = factory.GetConfiguration(config, context);
                }

                list.Add(result);
                dfConfigs[df] = list;
            }
        }
    }
}
