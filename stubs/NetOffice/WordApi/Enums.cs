// Stand-in for NetOffice WordApi.dll: the Word enums the tree uses (values as in Word's type library).
namespace NetOffice.WordApi.Enums
{
    public enum WdAlertLevel { wdAlertsNone = 0 }

    public enum WdBookmarkSortBy { wdSortByLocation = 1 }

    public enum WdBreakType { wdSectionBreakNextPage = 2, wdPageBreak = 7 }

    public enum WdBuiltinStyle
    {
        wdStyleNormal = -1,
        wdStyleHeading1 = -2,
        wdStyleHeading2 = -3,
        wdStyleHeading3 = -4,
        wdStyleHeading4 = -5,
        wdStyleHeading5 = -6,
        wdStyleHeading6 = -7,
        wdStyleHeading7 = -8,
        wdStyleHeading8 = -9,
        wdStyleHeading9 = -10,
        wdStyleListBullet = -49,
        wdStyleListBullet2 = -55,
        wdStyleListBullet3 = -56,
        wdStyleListBullet4 = -57
    }

    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }

    public enum WdCompatibilityMode { wdWord2007 = 12, wdWord2010 = 14 }

    public enum WdContentControlDateStorageFormat { wdContentControlDateStorageDate = 1 }

    public enum WdContentControlType { wdContentControlRichText = 0, wdContentControlText = 1, wdContentControlPicture = 2, wdContentControlComboBox = 3, wdContentControlDropdownList = 4, wdContentControlDate = 6 }

    public enum WdContinue { wdContinueDisabled = 0 }

    public enum WdDefaultListBehavior { wdWord10ListBehavior = 2 }

    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateWordBookmarks = 2 }

    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }

    public enum WdExportItem { wdExportDocumentContent = 0 }

    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0, wdExportOptimizeForOnScreen = 1 }

    public enum WdExportRange { wdExportAllDocument = 0, wdExportFromTo = 3 }

    public enum WdFieldType { wdFieldRef = 3, wdFieldAddin = 81 }

    public enum WdGoToDirection { wdGoToAbsolute = 1, wdGoToNext = 2 }

    public enum WdGoToItem { wdGoToPage = 1 }

    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2 }

    public enum WdInformation
    {
        wdActiveEndPageNumber = 3,
        wdHorizontalPositionRelativeToPage = 5,
        wdVerticalPositionRelativeToPage = 6,
        wdHorizontalPositionRelativeToTextBoundary = 7,
        wdVerticalPositionRelativeToTextBoundary = 8,
        wdWithInTable = 12,
        wdInFootnoteEndnotePane = 25,
        wdInCommentPane = 26,
        wdInHeaderFooter = 28,
        wdInMasterDocument = 34,
        wdInFootnote = 35,
        wdInEndnote = 36,
        wdInWordMail = 37,
        wdInClipboard = 38,
        wdInCoverPage = 41,
        wdInBibliography = 42,
        wdInCitation = 43,
        wdInFieldCode = 44,
        wdInFieldResult = 45,
        wdInContentControl = 46
    }

    public enum WdInlineShapeType { wdInlineShapePicture = 3 }

    public enum WdKey { wdKeyF11 = 122, wdNoKey = 255 }

    public enum WdKeyCategory { wdKeyCategoryCommand = 1 }

    /// <summary>Used as a type only (parsed from LCIDs); values are language ids.</summary>
    public enum WdLanguageID { wdLanguageNone = 0 }

    public enum WdListApplyTo { wdListApplyToWholeList = 0, wdListApplyToSelection = 2 }

    public enum WdOriginalFormat { wdOriginalDocumentFormat = 1 }

    public enum WdPaperTray { wdPrinterDefaultBin = 0 }

    public enum WdParagraphAlignment { wdAlignParagraphRight = 2 }

    public enum WdPrintOutRange { wdPrintRangeOfPages = 4 }

    /// <summary>wdTrackedOnly: protection that allows tracked changes only (as wdAllowOnlyRevisions).</summary>
    public enum WdProtectionType
    {
        wdNoProtection = -1,
        wdAllowOnlyRevisions = 0,
        wdTrackedOnly = 0,
        wdAllowOnlyComments = 1,
        wdAllowOnlyReading = 3
    }

    public enum WdReferenceKind { wdContentText = -1 }

    public enum WdReferenceType { wdRefTypeBookmark = 2 }

    public enum WdRelativeHorizontalPosition { wdRelativeHorizontalPositionPage = 1 }

    public enum WdRelativeVerticalPosition { wdRelativeVerticalPositionMargin = 0, wdRelativeVerticalPositionPage = 1 }

    public enum WdRevisionsMarkup { wdRevisionsMarkupNone = 0, wdRevisionsMarkupSimple = 1, wdRevisionsMarkupAll = 2 }

    public enum WdRevisionsView { wdRevisionsViewFinal = 0, wdRevisionsViewOriginal = 1 }

    public enum WdRevisionType { wdRevisionDelete = 2 }

    public enum WdSaveFormat
    {
        wdFormatDocument97 = 0,
        wdFormatTemplate97 = 1,
        wdFormatText = 2,
        wdFormatRTF = 6,
        wdFormatHTML = 8,
        wdFormatWebArchive = 9,
        wdFormatFilteredHTML = 10,
        wdFormatXML = 11,
        wdFormatXMLDocument = 12,
        wdFormatXMLDocumentMacroEnabled = 13,
        wdFormatXMLTemplate = 14,
        wdFormatXMLTemplateMacroEnabled = 15,
        wdFormatDocumentDefault = 16,
        wdFormatPDF = 17,
        wdFormatXPS = 18,
        wdFormatOpenDocumentText = 23,
        wdFormatStrictOpenXMLDocument = 24
    }

    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }

    public enum WdStoryType
    {
        wdMainTextStory = 1,
        wdTextFrameStory = 5,
        wdPrimaryHeaderStory = 7,
        wdPrimaryFooterStory = 9
    }

    public enum WdStyleType
    {
        wdStyleTypeParagraph = 1,
        wdStyleTypeCharacter = 2,
        wdStyleTypeTable = 3,
        wdStyleTypeList = 4,
        wdStyleTypeParagraphOnly = 5,
        wdStyleTypeLinked = 6
    }

    public enum WdTabAlignment { wdAlignTabRight = 2 }

    public enum WdThemeColorIndex
    {
        wdNotThemeColor = -1,
        wdThemeColorMainDark1 = 0,
        wdThemeColorMainLight1 = 1,
        wdThemeColorMainDark2 = 2,
        wdThemeColorMainLight2 = 3,
        wdThemeColorAccent1 = 4,
        wdThemeColorAccent2 = 5,
        wdThemeColorAccent3 = 6,
        wdThemeColorAccent4 = 7,
        wdThemeColorAccent5 = 8,
        wdThemeColorAccent6 = 9,
        wdThemeColorHyperlink = 10,
        wdThemeColorHyperlinkFollowed = 11,
        wdThemeColorText1 = 13,
        wdThemeColorText2 = 15
    }

    public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1 }

    public enum WdUnits { wdCharacter = 1, wdParagraph = 4, wdLine = 5, wdSection = 8 }

    public enum WdViewType { wdNormalView = 1, wdPrintView = 3, wdWebView = 6, wdReadingView = 7 }

    public enum WdWordDialog { wdDialogFileSaveAs = 84 }

    public enum WdWrapSideType { wdWrapRight = 2 }

    public enum WdWrapType { wdWrapFront = 3 }
}
