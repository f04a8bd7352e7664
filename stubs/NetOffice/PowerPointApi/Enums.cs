// Stand-in for NetOffice PowerPointApi.dll: the PowerPoint enums the tree uses (values as in PowerPoint's type library).
namespace NetOffice.PowerPointApi.Enums
{
    public enum PpViewType
    {
        ppViewSlide = 1,
        ppViewSlideMaster = 2,
        ppViewHandoutMaster = 4,
        ppViewNotesMaster = 5,
        ppViewTitleMaster = 8
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsXPS = 33
    }
}
