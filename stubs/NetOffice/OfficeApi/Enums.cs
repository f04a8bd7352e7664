// Stand-in for NetOffice OfficeApi.dll: the Office enums the tree uses (values as in Office's type library).
namespace NetOffice.OfficeApi.Enums
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3
    }

    public enum MsoCustomXMLNodeType
    {
        msoCustomXMLNodeElement = 1,
        msoCustomXMLNodeAttribute = 2,
        msoCustomXMLNodeText = 3
    }

    public enum MsoDocProperties
    {
        msoPropertyTypeNumber = 1,
        msoPropertyTypeBoolean = 2,
        msoPropertyTypeDate = 3,
        msoPropertyTypeString = 4,
        msoPropertyTypeFloat = 5
    }

    public enum MsoFileDialogType
    {
        msoFileDialogSaveAs = 2
    }

    public enum MsoHyperlinkType
    {
        msoHyperlinkRange = 0
    }

    public enum MsoShapeType
    {
        msoGroup = 6,
        msoPicture = 13
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1
    }

    public enum MsoThemeColorSchemeIndex
    {
        msoThemeDark1 = 1,
        msoThemeLight1 = 2,
        msoThemeDark2 = 3,
        msoThemeLight2 = 4,
        msoThemeAccent1 = 5,
        msoThemeAccent2 = 6,
        msoThemeAccent3 = 7,
        msoThemeAccent4 = 8,
        msoThemeAccent5 = 9,
        msoThemeAccent6 = 10,
        msoThemeHyperlink = 11,
        msoThemeFollowedHyperlink = 12
    }

    /// <summary>Used as a type only (parsed from LCIDs); values are language ids.</summary>
    public enum MsoLanguageID
    {
        msoLanguageIDNone = 0
    }

    /// <summary>Used as a type only (Word's document Sync event).</summary>
    public enum MsoSyncEventType
    {
        msoSyncEventDownloadInitiated = 0
    }
}
