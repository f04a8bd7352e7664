/*
 * Template states numbered Unknown 0, InProgress 1, ReadyForExamination 2 and Released 3.
 */
using System;

namespace JalneTro.Shared.Enum
{
    
    [Serializable]
    public enum TemplateState
    {
        Unknown = 0,
        InProgress,
        ReadyForExamination,
        Released
    }
}
