/*
 * Relations between templates as flags. Each value is its own bit, so relations combine: for
 * example, SubTemplate | DraftSubTemplate is 130.
 */
using System;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    [Flags]
    public enum RelationType
    {
        BaseTemplate = 1,
        SubTemplate = 2,
        UsedAsSubTemplate = 4,
        UsedAsBaseTemplate = 8,
        VersionOf = 16,
        Version = 32,
        NotFound = 64,
        DraftSubTemplate = 128
    }
}
