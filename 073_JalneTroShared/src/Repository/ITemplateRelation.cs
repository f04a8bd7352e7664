/*
 * A directed, ordered link between two templates, which may carry a condition and be switched off.
 */
using System;

namespace JalneTro.Shared.Repository
{
    public interface ITemplateRelation
    {
        Guid TemplateId { get; }

        Guid TargetTemplateId { get; }

        string Condition { get; }

        string ConditionType { get; }

        string RelationType { get; }

        int Sort { get; }

        bool IsActive { get; }
    }
}
