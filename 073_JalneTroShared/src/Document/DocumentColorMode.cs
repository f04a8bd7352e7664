/*
 * Flag values in which Color, GrayScale and BlackWhite are separate bits that can be combined.
 */
using System;

namespace JalneTro.Shared.Document
{
    [Flags]
    
    public enum DocumentColorMode
    {
        None = 0,
        Color = 1,
        GrayScale = 2,
        BlackWhite = 4
    }
}
