/*
 * Carries what chain building needs: the dependency loader that supplies templates, functions and
 * configurations, and the pipeline version. It also holds any extra services given at construction
 * and the condition evaluators passed to each MergeSubTemplateStep.
 */
using System;
using System.Collections.Generic;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class ChainBuildingContext : ServiceContainer
    {
        private readonly List<ISubTemplateConditionEvaluator> _conditionEvaluators = new List<ISubTemplateConditionEvaluator>();

        public ChainBuildingContext(ITemplateChainDependencyLoader loader, PipelineVersion version, params Tuple<Type, object>[] services)
        {
            DependencyLoader = loader;
            Version = version;

            // Each tuple registers its object under the paired service type.
            foreach (var service in services)
            {
                AddService(service.Item1, service.Item2);
            }
        }

        public void AddSubTemplateConditionEvaluator(ISubTemplateConditionEvaluator evaluator)
        {
            _conditionEvaluators.Add(evaluator);
        }

        public IEnumerable<ISubTemplateConditionEvaluator> ConditionEvaluators => _conditionEvaluators;
        public ITemplateChainDependencyLoader DependencyLoader { get; }
        public PipelineVersion Version { get; }
    }
}
