// Stand-in for NetOffice WordApi.dll: the namespace NetOffice.WordApi.Events of Word's event sink interfaces,
// imported by the Word add-in. The stand-in raises its events without sinks.
namespace NetOffice.WordApi.Events
{
    /// <summary>Word's document event interface; nothing here implements or calls it.</summary>
    public interface DocumentEvents2
    {
    }
}
