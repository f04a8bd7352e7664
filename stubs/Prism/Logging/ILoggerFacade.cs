// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: ILoggerFacade, Category, Priority.
namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// A logger the application hands to Prism and to its parts.
    /// </summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    /// <summary>
    /// The kind of a log entry.
    /// </summary>
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    /// <summary>
    /// The priority of a log entry.
    /// </summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}
