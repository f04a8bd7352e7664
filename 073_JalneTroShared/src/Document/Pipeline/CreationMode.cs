/*
 * Specific, Draft and Published are single bits and the other members are their sums, for example
 * SpecificPublished is 1 | 4 = 5.
 */
using System;

namespace JalneTro.Shared.Document.Pipeline
{
    [Flags]
    public enum CreationMode
    {
        None = 0,
        Specific = 1,
        Draft = 2,
        SpecificDraft = 3,
        Published = 4,
        SpecificPublished = 5,
        PublishedDraft = 6
    }
}
