using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.NetStandard.Collections;
using JalneTro.Shared.Repository;
using System;
using System.Diagnostics;
using System.Linq;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// Graph of all template relations making it easier to find all linked templates. For performance reasons during resolving
    /// we do not build a graph but rely on the relations the repository provides using this class.
    ///
    /// As the graph is completely built while resolving it is very fast to resolve the template tree from the graph, but thats
    /// the only thing we can do with it. For all other tasks we should rely on the repository, especially when we need
    /// information like the current root template of a tree that will change in future mow after the pipeline is already built.
    /// </summary>
    public class TemplateGraph : Graph<Guid, ITemplate, RelationType>
    {
        private TemplateGraph() : base(t => t.Id)
        {
        }

        public static TemplateGraph Create(ITemplateRepository<ITemplate, ITemplateRelation> repository)
        {
            var graph = new TemplateGraph();

            // The placeholder node has the empty Guid as its Id, so edges to Guid.Empty for
            // missing base templates have a node to point to.
            graph.AddNode(new UnknownTemplate());

            var templates = repository.GetAllAvailableTemplates().ToList();

            // Keyed by TemplateId over published templates only; ToDictionary throws if two
            // published templates share a TemplateId.
            var templateIdToInternalId = templates
                .Where(t=>t.IsPublished)
                .ToDictionary(t => t.TemplateId, t => t.Id);

            // All nodes are added before any edge, so an edge never refers to a template that has
            // not been added yet.
            foreach (var template in templates)
            {
                graph.AddNode(template);
            }

            // BaseTemplates
            foreach (var template in templates)
            {
                if (template.BaseTemplateId != Guid.Empty)
                {
                    if (templateIdToInternalId.ContainsKey(template.BaseTemplateId))
                    {
                        var baseTemplateInternalId = templateIdToInternalId[template.BaseTemplateId];
                        graph.AddEdge(template.Id, baseTemplateInternalId, RelationType.BaseTemplate, CombineRelationType);
                        graph.AddEdge(baseTemplateInternalId, template.Id, RelationType.UsedAsBaseTemplate, CombineRelationType);
                    }
                    else
                    {
                        // A missing base template is recorded as an edge to the placeholder node
                        // flagged NotFound, instead of being dropped.
                        graph.AddEdge(template.Id, Guid.Empty, RelationType.BaseTemplate | RelationType.NotFound, CombineRelationType);
                        Trace.TraceWarning($"TemplateGraph: Template with internal Id '{template.Id}' is using a unkown/missing BaseTemplateId '{template.BaseTemplateId}'.");
                    }
                }

                if (!template.IsPublished)
                {
                    // An unpublished template is linked both ways to the published template with
                    // the same TemplateId; this lookup throws if no such published template
                    // exists.
                    var templateInternalId = templateIdToInternalId[template.TemplateId];
                    graph.AddEdge(template.Id, templateInternalId, RelationType.VersionOf, CombineRelationType);
                    graph.AddEdge(templateInternalId, template.Id, RelationType.Version, CombineRelationType);
                }
            }

            foreach (var relation in repository.GetAllRelations())
            {
                // Throws if the relation targets a TemplateId that has no published template.
                var templateInternalId = templateIdToInternalId[relation.TargetTemplateId];

                graph.AddEdge(relation.TemplateId, templateInternalId, RelationType.SubTemplate, CombineRelationType);
                graph.AddEdge(templateInternalId, relation.TemplateId, RelationType.UsedAsSubTemplate, CombineRelationType);
            }

            return graph;
        }

        /// <summary>
        /// Several relations between the same two nodes are OR-ed together, so a pair can be both
        /// base template and sub-template.
        /// </summary>
        private static RelationType CombineRelationType((Guid fromNode, Guid toNode) key, RelationType original, RelationType additional)
        {
            return original | additional;
        }
    }
}
