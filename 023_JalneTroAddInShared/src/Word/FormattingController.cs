/*
 * Carries out formatting commands on the current Word selection and reports their state. A
 * FormatConfiguration built from the given formatting part decides the path for each command: a
 * non-empty configured style name routes the command through ToggleStyle, and otherwise bold,
 * italic, underline and standard change the font or formatting directly. Paragraph-level commands
 * (standard, heading, list style) first widen the selection with RearrangeSelection and afterwards
 * put back the saved Start and End. The list numbering methods change list levels, restart or
 * continue numbering through the selection's ListFormat. Most of them trace exceptions and swallow
 * them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Shared.Word
{
    /// <summary>
    /// When the formatting part is null, configuration stays null: every *IsConfigured check
    /// returns false and every Is*Enabled check returns true. IsListStyle and ApplyListStyle read
    /// configuration without a null check, so call them only after a formatting part was supplied.
    /// </summary>
    public class FormattingController
    {
        /// <summary>
        /// Word's wdToggle value. Assigning it to Font.Bold or Font.Italic flips that attribute on
        /// the selection, so the direct paths need not read the current state first.
        /// </summary>
        private const int WdToggle = 9999998;
        readonly FormatConfiguration configuration;
        /// <summary>
        /// Allows SetListNumber to re-run itself at most once. It is true only while that nested
        /// call runs and is reset in a finally block, so the next command can retry again.
        /// </summary>
        private bool listNumberRetried;

        public FormatConfiguration Config
        {
            get { return configuration; }
        }

        /// <summary>
        /// Only the part's Configuration is used. The new FormatConfiguration wraps it, and a null
        /// part leaves configuration null.
        /// </summary>
        public FormattingController(JalneTroFormattingPart formattingPart)
        {
            if(formattingPart != null)
                configuration = new FormatConfiguration(formattingPart.Configuration);
        }

        /// <summary>
        /// Without a configuration, hotkeys count as off.
        /// </summary>
        public bool HotkeysEnabled
        {
            get { return configuration != null && configuration.HotkeysEnabled(); }
        }

        public bool CanBold()
        {
            return true;
        }
        /// <summary>
        /// A non-empty bold style name switches Bold and IsBold from the font attribute to the
        /// named style.
        /// </summary>
        public bool BoldIsConfigured()
        {
            return configuration != null && !string.IsNullOrEmpty(configuration.GetBoldStyle());
        }
        /// <summary>
        /// Bold is enabled by default. Only a configuration that marks bold as disabled turns it
        /// off.
        /// </summary>
        public bool IsBoldEnabled()
        {
            return configuration == null || !configuration.IsBoldDisabled();
        }
        /// <summary>
        /// With a configured style, this is true only when the selection's style has exactly that
        /// local name. Otherwise any nonzero Font.Bold reading counts as bold.
        /// </summary>
        public bool IsBold(Document document)
        {
            if(BoldIsConfigured())
                return IsStyleOf(document, configuration.GetBoldStyle());

            return document.Application.Selection.Font.Bold != 0;
        }
        /// <summary>
        /// The configured path returns ToggleStyle's result, which is false only when it caught an
        /// exception. The direct path always returns true.
        /// </summary>
        public bool Bold(Document document)
        {
            if(BoldIsConfigured())
                return ToggleStyle(document, configuration.GetBoldStyle());

            document.Application.Selection.Font.Bold = WdToggle;
            
            return true;
        }

        public bool CanItalic()
        {
            return true;
        }
        public bool ItalicIsConfigured()
        {
            return configuration != null && !string.IsNullOrEmpty(configuration.GetItalicStyle());
        }
        public bool IsItalicEnabled()
        {
            return configuration == null || !configuration.IsItalicDisabled();
        }
        /// <summary>
        /// Works like IsBold: a configured style name is checked by exact name, and otherwise any
        /// nonzero Font.Italic reading counts.
        /// </summary>
        public bool IsItalic(Document document)
        {
            if(ItalicIsConfigured())
                return IsStyleOf(document, configuration.GetItalicStyle());

            return document.Application.Selection.Font.Italic != 0;
        }
        /// <summary>
        /// Works like Bold, with the italic style name or a flip of Font.Italic.
        /// </summary>
        public bool Italic(Document document)
        {
            if(ItalicIsConfigured())
                return ToggleStyle(document, configuration.GetItalicStyle());

            document.Application.Selection.Font.Italic = WdToggle;
            
            return true;
        }

        public bool CanUnderline()
        {
            return true;
        }
        public bool UnderlineIsConfigured()
        {
            return configuration != null && !string.IsNullOrEmpty(configuration.GetUnderlineStyle());
        }
        public bool IsUnderlineEnabled()
        {
            return configuration == null || !configuration.IsUnderlineDisabled();
        }
        /// <summary>
        /// Any underline kind other than none counts, so a double or dotted underline reads as
        /// underlined.
        /// </summary>
        public bool IsUnderline(Document document)
        {
            if(UnderlineIsConfigured())
                return IsStyleOf(document, configuration.GetUnderlineStyle());

            return document.Application.Selection.Font.Underline != WdUnderline.wdUnderlineNone;
        }
        public bool Underline(Document document)
        {
            if(UnderlineIsConfigured())
                return ToggleStyle(document, configuration.GetUnderlineStyle());

            // Underline uses no toggle value. The current state is read and the opposite is
            // chosen: any underline becomes none, and none becomes single. So a double underline
            // is removed rather than turned into single.
            document.Application.Selection.Font.Underline = document.Application.Selection.Font.Underline != WdUnderline.wdUnderlineNone ?
                WdUnderline.wdUnderlineNone :
                WdUnderline.wdUnderlineSingle;
            
            return true;
        }

        public bool CanStandard()
        {
            return true;
        }
        public bool StandardIsConfigured()
        {
            return configuration != null && !string.IsNullOrEmpty(configuration.GetStandardStyle());
        }
        public bool IsStandardEnabled()
        {
            return configuration == null || !configuration.IsStandardDisabled();
        }
        /// <summary>
        /// Unlike bold, there is no font fallback here: without a configured standard style this is
        /// always false.
        /// </summary>
        public bool IsStandard(Document document)
        {
            return StandardIsConfigured() && IsStyleOf(document, configuration.GetStandardStyle());
        }
        /// <summary>
        /// Widens the selection when needed, then applies the standard style or clears formatting,
        /// and finally restores the original bounds.
        /// </summary>
        public bool Standard(Document document)
        {
            var result = true;
            using (var application = document.Application)
            using (var selection = application.Selection)
            {
                // The original bounds are saved before RearrangeSelection moves the selection,
                // because they are needed to restore it at the end.
                var pstart = selection.Start;
                var pend = selection.End;

                var rearanged = DoesSelectionNeedsToBeRearranged(pstart, pend, selection);
                if(rearanged)
                    RearrangeSelection(selection, pend);

                if(StandardIsConfigured())
                    result = ToggleStyle(document, configuration.GetStandardStyle());
                else
                    document.Application.Selection.ClearFormattingWithoutLanguage();

                // Putting back the saved Start and End leaves the user's selection where it was,
                // even though the style was applied to the widened range.
                if(rearanged)
                {
                    selection.Start = pstart;
                    selection.End = pend;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns false whenever no configuration exists, even though the style name is passed in
        /// directly. Otherwise it toggles that style like the configured commands do.
        /// </summary>
        public bool SetCustomStyle(Document document, string style)
        {
            if (configuration == null)
                return false;

            return ToggleStyle(document, style);
        }

        /// <summary>
        /// The image represents the type of the style.
        /// </summary>
        /// <param name="document">The document wherein the style operates</param>
        /// <param name="styleName">The name of the Style</param>
        public WdStyleType GetImageByStyle(Document document, string styleName)
        {
            // Any failure while resolving the style, such as an unknown name, yields the character
            // style type.
            try
            {
                using (var styles = document.Styles)
                using (var style = GetStyle(styles, styleName))
                    return style.Type;
            }
            catch
            {
                return WdStyleType.wdStyleTypeCharacter;
            }
        }

        public bool CanHeading(int level)
        {
            return true;
        }
        /// <summary>
        /// Used by Heading to choose between the configured name and the built-in fallback.
        /// </summary>
        public bool IsHeadingConfigured(int level)
        {
            return configuration != null && !string.IsNullOrEmpty(configuration.GetHeadingStyle(level));
        }
        public bool IsHeadingEnabled(int level)
        {
            return configuration == null || !configuration.IsHeadingDisabled(level);
        }
        public bool IsHeading(Document document, int level)
        {
            return IsHeadingConfigured(level) && IsStyleOf(document, configuration.GetHeadingStyle(level));
        }
        /// <summary>
        /// A configured heading style takes precedence. Otherwise a fixed name is chosen by level,
        /// and the result is applied through ToggleStyle to the widened selection.
        /// </summary>
        public bool Heading(Document document, int level)
        {
            var style = IsHeadingConfigured(level) ? configuration.GetHeadingStyle(level) : null;
            if(string.IsNullOrEmpty(style))
            {
                // The fallbacks are the German local names of the heading styles for levels 1 to
                // 4. Any other level leaves style null, so the selection is widened and restored
                // but result stays false.
                switch(level)
                {
                    case 1:
                        style = "Überschrift 1";
                        break;
                    case 2:
                        style = "Überschrift 2";
                        break;
                    case 3:
                        style = "Überschrift 3";
                        break;
                    case 4:
                        style = "Überschrift 4";
                        break;
                }
            }

            var result = false;
            using (var application = document.Application)
            using (var selection = application.Selection)
            {
                var pstart = selection.Start;
                var pend = selection.End;

                bool rearanged = DoesSelectionNeedsToBeRearranged(pstart, pend, selection);

                if (rearanged)
                    RearrangeSelection(selection, pend);

                // Short-circuiting keeps ToggleStyle from being called with no name.
                result = !string.IsNullOrEmpty(style) && ToggleStyle(document, style);
                
                if (rearanged)
                {
                    selection.Start = pstart;
                    selection.End = pend;
                }
            }

            return result;
        }

        /// <summary>
        /// Each Move call collapses the selection, so the start and the end are found separately.
        /// The start is the position reached by going to the start line and moving up by a
        /// paragraph. The end is found by moving down a paragraph from the original end pend.
        /// pStart must be saved before End is reset, because MoveDown collapses the selection and
        /// loses it.
        /// </summary>
        private static void RearrangeSelection(Selection selection, int pend)
        {
            selection.HomeKey(WdUnits.wdLine);

            // A count of 1 extends from the line start to the line end instead of moving.
            selection.EndKey(WdUnits.wdLine, 1);
            selection.MoveUp(WdUnits.wdParagraph, 1);

            var pStart = selection.Start;

            selection.End = pend;
            selection.MoveDown(WdUnits.wdParagraph, 1);

            // Setting Start last joins the saved start with the position MoveDown reached.
            selection.Start = pStart;
        }

        /// <summary>
        /// Inside a table the selection is never widened. Outside a table, only a caret at
        /// StoryLength-1 is left alone. For a story of length 121, a caret at 120 gives false, a
        /// caret at 50 gives true, and any non-empty selection gives true.
        /// </summary>
        private static bool DoesSelectionNeedsToBeRearranged(int pstart, int pend, Selection selection)
        {
            if(CheckIfInTable(selection.Range))
                return false;

            return pstart != pend || (selection.StoryLength - 1) != pend;
        }

        /// <summary>
        /// IsStyleOf returns false when the configured name for this list type is empty.
        /// </summary>
        public bool IsListStyle(Document document, ListStyleType listStyleType)
        {
            return IsStyleOf(document, configuration.GetListStyle(listStyleType));
        }

        /// <summary>
        /// The list style is applied to the widened selection like a toggle: if the style is
        /// already present, the standard style is applied instead.
        /// </summary>
        public void ApplyListStyle(Document document, ListStyleType listStyleType)
        {
            var configStyle = configuration.GetListStyle(listStyleType);
            // An empty configured name means this list type has no style, so the selection is not
            // touched.
            if (configStyle == string.Empty)
                return;

            try
            {
                using (var application = document.Application)
                using (var selection = application.Selection)
                {
                    var pstart = selection.Start;
                    var pend = selection.End;

                    var rearanged = DoesSelectionNeedsToBeRearranged(pstart, pend, selection);
                    if(rearanged)
                        RearrangeSelection(selection, pend);

                    // handle like toggle button
                    var selectedStyle = selection.Style as Style;
                    // Comparing local names means a second press on a paragraph that already has
                    // the list style switches it to the standard style.
                    if (selectedStyle != null && selectedStyle.NameLocal == configStyle)
                        configStyle = configuration.GetStandardStyle();

                    ToggleStyle(document, configStyle);

                    if (rearanged)
                    {
                        selection.Start = pstart;
                        selection.End = pend;
                    }
                }
            }
            catch(Exception ex)
            {
                // Unlike the other list methods, failures here are traced as information rather
                // than as errors.
                Trace.TraceInformation("Exception in ApplyListStyle:{0}", ex); 
            }
        }

        /// <summary>
        /// Depends only on whether the configuration defines an increment behavior. The document is
        /// not inspected.
        /// </summary>
        public bool CanIncNumber(Document document)
        {
            return configuration != null && configuration.NumberingBehaviorsExists(NumberingBehaviors.Increment);
        }

        public void IncNumber(Document document)
        {
            if(!CanIncNumber(document))
                return;

            // maxLevel caps the level stepping below, and configStyle supplies the list template
            // for text that has no numbering yet.
            var maxLevel = configuration.GetMaxListLevels();
            var configStyle = configuration.GetNumberingBehaviorStyle(NumberingBehaviors.Increment);
            try
            {
                using (var application = document.Application)
                using (var selection = application.Selection)
                {
                    using (var range = selection.Range)
                    {
                        // A bare caret outside a table is expanded to the word under it, so the
                        // range covers text. In a table the caret stays as it is.
                        if (range.Start == range.End && !CheckIfInTable(range))
                            selection.Words[1].Select();
                    }

                    using (var styles = document.Styles)
                    using (var style = GetStyle(styles, configStyle))
                    using (var selectRange = selection.Range)
                    using (var listFormat = selectRange.ListFormat)
                    using (var listTemplate = style.ListTemplate)
                    {
                        // Unnumbered text gets the style's list template at level 1. Numbered text
                        // steps one level deeper and wraps past maxLevel. With maxLevel 3, level 2
                        // becomes 3, and level 3 becomes 4, which wraps to 1.
                        if (listFormat.ListTemplate == null)
                        {
                            listFormat.ApplyListTemplate(listTemplate, false);
                            listFormat.ListLevelNumber = 1;
                        }
                        else
                        {
                            var iListLevel = listFormat.ListLevelNumber;
                            iListLevel++;

                            if (iListLevel > maxLevel)
                                iListLevel = 1;

                            listFormat.ListLevelNumber = iListLevel;
                        }
                    }
                    // A screen refresh is forced only on this path. DecNumber does not do this.
                    application.ScreenRefresh();
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError("Exception in IncNumber with style '{0}':{1}", configStyle, ex); 
            }
        }

        public bool CanDecNumber(Document document)
        {
            return configuration != null && configuration.NumberingBehaviorsExists(NumberingBehaviors.Decrement);
        }

        /// <summary>
        /// Needs no style. Numbered text moves one level shallower, and at level 1 the numbers are
        /// removed, because 1 - 1 = 0 is not positive. Text without a list template is left
        /// unchanged.
        /// </summary>
        public void DecNumber(Document document)
        {
            if(!CanDecNumber(document))
                return;

            try
            {
                using (var application = document.Application)
                using (var selection = application.Selection)
                {
                    using (var range = selection.Range)
                    {
                        if (range.Start == range.End && !CheckIfInTable(range))
                            selection.Words[1].Select();
                    }

                    using (var selectRange = selection.Range)
                    using (var listFormat = selectRange.ListFormat)
                    {
                        if (listFormat.ListTemplate != null)
                        {
                            var iListValue = listFormat.ListLevelNumber;
                            iListValue--;

                            if (iListValue > 0)
                                listFormat.ListLevelNumber = iListValue;
                            else
                                listFormat.RemoveNumbers();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError("Exception in DecNumber: {0}", ex);
            }
        }

        
        /// <summary>
        /// Reads one counter per level, from 1 up to the current level, by temporarily switching
        /// the range to each parent level and reading ListValue there. Parent readings are lowered
        /// by 1, and the current level's reading is kept as is. Readings of 3 and 5 at levels 1 and
        /// 2, and 2 at level 3, give [2, 4, 2]. The paragraph is switched back to its own level
        /// before the last reading.
        /// </summary>
        static System.Collections.Generic.List<short> GetListLevelValue(Selection selection)
        {
            int currentLevel = selection.Range.ListFormat.ListLevelNumber;
            var list         = new System.Collections.Generic.List<short>();
            for(short i = 1; i < currentLevel; i++)
            {
                selection.Range.SetListLevel(i);
                list.Add((short)(selection.Range.ListFormat.ListValue - 1));
            }
            selection.Range.SetListLevel((short)currentLevel);
            list.Add((short)selection.Range.ListFormat.ListValue);

            return list;
        }

        /// <summary>
        /// Passes the counters as positional level values. More than nine are cut to nine, and an
        /// empty list falls through the switch without any call. For example, [1, 3, 1] becomes
        /// ListAdvanceTo(1, 3, 1).
        /// </summary>
        static void ListAdvanceTo(Paragraph paragrah, System.Collections.Generic.List<short> listLevel)
        {
            int max = listLevel.Count;
            if(max > 9)
                max = 9;
            switch(max)
            {
                case 1:
                    paragrah.ListAdvanceTo(listLevel[0]);
                    break;
                case 2:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1]);
                    break;
                case 3:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2]);
                    break;
                case 4:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3]);
                    break;
                case 5:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3], listLevel[4]);
                    break;
                case 6:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3], listLevel[4], listLevel[5]);
                    break;
                case 7:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3], listLevel[4], listLevel[5], listLevel[6]);
                    break;
                case 8:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3], listLevel[4], listLevel[5], listLevel[6], listLevel[7]);
                    break;
                case 9:
                    paragrah.ListAdvanceTo(listLevel[0], listLevel[1], listLevel[2], listLevel[3], listLevel[4], listLevel[5], listLevel[6], listLevel[7], listLevel[8]);
                    break;
            }
        }

        /// <summary>
        /// Resets the first, outermost counter. RestartSubNumber resets the last, innermost one.
        /// </summary>
        public void RestartMainNumber(Document document)
        {
            SetListNumber(document, true);
        }

        public void RestartSubNumber(Document document)
        {
           SetListNumber(document, false);
        }

        /// <summary>
        /// Captures the counters at the selection, moves up by a paragraph and takes the list
        /// template there. It then either restarts the chosen counter at 1 or, when that counter is
        /// already at most 1, continues the previous list.
        /// </summary>
        private void SetListNumber(Document document, bool first)
        {
            try
            {
                using (var application = document.Application)
                {
                    var select = application.Selection;

                    using (var range = select.Range)
                    {
                        if (range.Start == range.End && !CheckIfInTable(range))
                            select.Words[1].Select();
                    }

                    // The counters must be read before the selection moves, because they describe
                    // the original paragraph.
                    var list = GetListLevelValue(select);
                    if(list.Count > 0)
                    {
                        select.MoveUp(WdUnits.wdParagraph);
                        var listFormat = select.Range.ListFormat;
                        if(listFormat.ListTemplate != null)
                        {
                            var template = listFormat.ListTemplate;
                            // A restart happens only when the targeted counter is above 1. With
                            // [3, 2], the main restart gives [1, 2] and the sub restart gives [3,
                            // 1]. With [1, 2], the main restart falls to the continue branch.
                            if((first && list.First() > 1) || (!first && list.Last() > 1))
                            {
                                if(first)
                                    list[0] = 1;
                                else
                                    list[list.Count - 1] = 1;
                                // The template is applied without continuing the previous list,
                                // and then ListAdvanceTo writes the adjusted counters explicitly.
                                listFormat.ApplyListTemplateWithLevel(template, false, WdListApplyTo.wdListApplyToSelection, WdDefaultListBehavior.wdWord10ListBehavior);
                                ListAdvanceTo(select.Paragraphs[1], list);
                            }
                            else
                            {
                                // The continue branch moves back down, clears any explicit advance
                                // values and reapplies the template with continuation on.
                                select.MoveDown(WdUnits.wdParagraph);
                                listFormat = select.Range.ListFormat;
                                select.Paragraphs[1].ResetAdvanceTo();
                                listFormat.ApplyListTemplateWithLevel(template, true, WdListApplyTo.wdListApplyToSelection, WdDefaultListBehavior.wdWord10ListBehavior);

                                // Dropping the current level's entry leaves only the parent
                                // counters. At level 1 nothing remains, so no re-run is attempted.
                                var tempList = GetListLevelValue(select);
                                tempList.RemoveAt(tempList.Count - 1);
                                if(tempList.Count > 0)
                                {
                                    // If every parent counter came out as 0 after continuing, the
                                    // numbering is run once more with the same flag. Each call reads
                                    // the document afresh.
                                    if(tempList.All(x => x == 0) && !listNumberRetried)
                                    {
                                        listNumberRetried = true;
                                        try
                                        {
                                            // The nested call catches its own exceptions, and the
                                            // finally block still clears the flag whatever
                                            // happens.
                                            SetListNumber(document, first);
                                        }
                                        finally
                                        {
                                            listNumberRetried = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError("Exception in SetListNumber: {0}", ex);
            }
        }

        /// <summary>
        /// ResetChapter and ResetList share one routine. The behavior key only chooses which style
        /// is applied when the selection has no list.
        /// </summary>
        public void ResetChapter(Document document)
        {
            ResetList(document,NumberingBehaviors.ResetChapter);
        }

        public void ResetList(Document document)
        {
            ResetList(document,NumberingBehaviors.ResetList);
        }

        private void ResetList(Document document, NumberingBehaviors numberingBehaviors)
        {
            try
            {
                using (var application = document.Application)
                using (var selection = application.Selection)
                {
                    // Without a list, the style is taken from the configuration, so a null
                    // configuration ends in the catch block below.
                    if(selection.Range.ListFormat.List == null)
                    {
                        // no list set -> apply configured style
                        var style = configuration.GetNumberingBehaviorStyle(numberingBehaviors);
                        using (var styles = document.Styles)
                            selection.Range.Style = GetStyle(styles, style);
                        return;
                    }

                    // Selects the list number of the first selected paragraph, so the following
                    // ListFormat reads refer to that number.
                    selection.Paragraphs[1].SelectNumber();

                    // get pattern list
                    var patternList = selection.Range.ListFormat.ListTemplate;

                    // reset listnumber
                    var listFormat = selection.Range.ListFormat;
                    // Acts as a toggle. An item numbered above 1, such as 4, restarts the whole
                    // list at 1. An item numbered 1 continues the previous list when Word allows
                    // it. Otherwise nothing changes.
                    if(listFormat.ListValue > 1)
                    {
                        // restart list
                        listFormat.ApplyListTemplate(patternList, false, WdListApplyTo.wdListApplyToWholeList, WdDefaultListBehavior.wdWord10ListBehavior);
                    }
                    else if(listFormat.CanContinuePreviousList(patternList) != WdContinue.wdContinueDisabled)
                    {
                        // continue list
                        listFormat.ApplyListTemplate(patternList, true, WdListApplyTo.wdListApplyToWholeList, WdDefaultListBehavior.wdWord10ListBehavior);
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError("Exception in ResetList: {0}", ex);
            }
        }

        public bool CanIndent()
        {
            return true;
        }
        /// <summary>
        /// Indenting counts as configured only when the configuration defines list levels.
        /// </summary>
        public bool IsIndentConfigured()
        {
            return configuration != null && configuration.HasListLevels();
        }
        public bool IsIndentEnabled()
        {
            return configuration == null || !configuration.IsIndentDisabled();
        }
        /// <summary>
        /// Paragraphs that are not in a list are indented through NetOfficeBugfix.TabIndentBugfix.
        /// List paragraphs are indented only while the deepest level in the range is below the
        /// limit. With a limit of 4, a range spanning levels 2 and 4 is not indented. The method
        /// always returns true.
        /// </summary>
        public bool Indent(Document document)
        {
            using (var application = document.Application)
            {
                var range        = application.Selection.Range;
                var listFormat   = range.ListFormat;
                if(listFormat.ListTemplate == null)
                    NetOfficeBugfix.TabIndentBugfix(range.ParagraphFormat, 1);
                else
                {
                    // Without a configuration, the limit is nine levels.
                    int nrListLevels = configuration != null ? configuration.GetMaxListLevels() : 9;
                    if(this.GetMaxListLevelValue(range) < nrListLevels)
                        listFormat.ListIndent();
                }
            }
            return true;
        }

        public bool CanOutdent()
        {
            return true;
        }
        public bool IsOutdentConfigured()
        {
            return configuration != null && configuration.HasListLevels();
        }
        /// <summary>
        /// Mirrors Indent, but list paragraphs are outdented without any level check. The method
        /// always returns true.
        /// </summary>
        public bool Outdent(Document document)
        {
            using (var application = document.Application)
            using (var range       = application.Selection.Range)
            {
                var listFormat   = range.ListFormat;
                if(listFormat.ListTemplate == null)
                    NetOfficeBugfix.TabIndentBugfix(range.ParagraphFormat, -1);
                else
                    listFormat.ListOutdent();
            }
            return true;
        }

        /// <summary>
        /// Returns the list level of the range. When the range reads 9999999, which the code treats
        /// as a range spanning several levels, the highest level among its paragraphs is used
        /// instead.
        /// </summary>
        private int GetMaxListLevelValue(Range range)
        {
            int level = range.ListFormat.ListLevelNumber;
            if(level == 9999999)
            {
                // special case there are more than one level in the range
                level = range.Paragraphs.Max(p => p.Range.ListFormat.ListLevelNumber);
            }

            return level;
        }

        /// <summary>
        /// Toggles the named style on the selection. A non-empty selection first loses its direct
        /// formatting. A differing or unreadable current style is replaced by the configured one.
        /// When the style already matches and there is only a caret, the word under it is selected
        /// (outside tables) and its formatting is cleared. Returns false only when an exception was
        /// caught.
        /// </summary>
        bool ToggleStyle(Document document, string configStyle)
        {
            using(var application = document.Application)
            {
                var styles = document.Styles;
                try
                {
                    var selection     = application.Selection;
                    var configedStyle = GetStyle(styles, configStyle);
                    // The current style is read before any clearing. When Selection.Style is not a
                    // Style object, this is null, and the configured style is applied.
                    var selectedStyle = selection.Style as Style;

                    var range = selection.Range;

                    if (range.Start != range.End)
                        selection.ClearFormattingWithoutLanguage();

                    // A non-empty selection that already has the style keeps it and has only lost
                    // its direct formatting at the step above.
                    if (selectedStyle == null || selectedStyle.NameLocal != configedStyle.NameLocal)
                        selection.Style = configedStyle;
                    else
                    {
                        if (range.Start == range.End)
                        {
                            if (!CheckIfInTable(range))
                                selection.Words[1].Select();

                            selection.ClearFormattingWithoutLanguage();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Exception in ToggleStyle with config style '{0}':{1}", configStyle, ex); 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A range counts as in a table when reading Cells succeeds and returns non-null. Any
        /// exception from that read is swallowed and counts as false.
        /// </summary>
        private static bool CheckIfInTable(Range range)
        {
            var result = false;
            try
            {
                if (range.Cells != null)
                {
                    result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Compares the selection's style with the configured name by exact, case-sensitive
        /// equality of the local name. An empty or null name always gives false.
        /// </summary>
        bool IsStyleOf(Document document, string configStyle)
        {
            using (var range      = document.Application.Selection.Range)
            {
                var selectedStyle = range.Style as Style;
            
                return !string.IsNullOrEmpty(configStyle) && selectedStyle != null && selectedStyle.NameLocal == configStyle;
            }
        }

        /// <summary>
        /// Names known to BuiltInStyleDictionary are looked up through their built-in identifier.
        /// Any other name indexes Styles by the name itself. A failed lookup surfaces as an
        /// exception, which callers such as ToggleStyle and GetImageByStyle catch.
        /// </summary>
        Style GetStyle(Styles styles, string nameLocal)
        {
            var builtinStyle = BuiltInStyleDictionary.GetStyleByNameLocal(nameLocal, false);
            if(builtinStyle != null)
                return styles[builtinStyle.WdBuiltinStyle];
            return styles[nameLocal];
        }

        /// <summary>
        /// Sets the font name directly on the current selection, with no configuration or style
        /// involved.
        /// </summary>
        public static void SetFont(Document document, string name)
        {
            document.Application.Selection.Font.Name = name;
        }

        /// <summary>
        /// Sets a theme text color directly on the current selection, with no configuration check.
        /// </summary>
        public static void SetColor(Document document, WdThemeColorIndex wdThemeColor)
        {
            document.Application.Selection.Font.TextColor.ObjectThemeColor = wdThemeColor;
        }
    }
}
