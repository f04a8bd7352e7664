/*
 * Defines Word list styles, numbering behaviors and margin placement. In the first two enums, each
 * StringValue text matches its member name exactly.
 */
using JalneTro.Shared.Enum;

namespace JalneTro.AddIn.Shared.Word
{
    #region Enums

    public enum ListStyleType
    {
        [StringValue("Numeric")]
        Numeric,
        [StringValue("Alphabetic")]
        Alphabetic,
        [StringValue("Bullet")]
        Bullet,
        [StringValue("Line")]
        Line,
    }

    public enum NumberingBehaviors
    {
        [StringValue("Increment")]
        Increment,
        [StringValue("Decrement")]
        Decrement,
        [StringValue("RestartMain")]
        RestartMain,
        [StringValue("RestartSub")]
        RestartSub,
        [StringValue("ResetChapter")]
        ResetChapter,
        [StringValue("ResetList")]
        ResetList,
    }
    /// <summary>
    /// Unlike the two enums above, MarginPosition members carry no StringValue attributes.
    /// </summary>
    public enum MarginPosition
    {
        Left,
        Right,
        LeftRightPageAlternate,
        RightLeftPageAlternate
    }
    #endregion Enums
}
