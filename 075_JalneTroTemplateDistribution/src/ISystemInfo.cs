/*
 * Exposes one OfficeApplication entry each for Excel, Outlook, PowerPoint and Word.
 */
namespace JalneTro.TemplateDistribution
{
    public interface ISystemInfo
    {
        SystemInfo.OfficeApplication Excel { get; }
        SystemInfo.OfficeApplication Outlook { get; }
        SystemInfo.OfficeApplication PowerPoint { get; }
        SystemInfo.OfficeApplication Word { get; }
    }
}
