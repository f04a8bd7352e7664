/*
 * Flags in which each member is a power of two so they combine, for example Word | Excel = 6.
 */
using System;

namespace JalneTro.Shared.Enum
{
    [Flags]


    public enum Feature
    {
        None = 0,
        JalneTro = 1,
        Word = 2,

        Excel = 4,

        PowerPoint = 8,

        Outlook = 16,

        Law = 32,

        Booklet = 64
    }
}
