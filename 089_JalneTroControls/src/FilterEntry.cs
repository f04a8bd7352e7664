namespace JalneTro.Controls
{
    /// <summary>
    /// One entry of a file dialog's filter: the text shown and its patterns, e.g. "*.jpg;*.jpeg".
    /// </summary>
    public class FilterEntry
    {
        public FilterEntry(string description, string pattern)
        {
            Description = description;
            Pattern = pattern;
        }

        public string Description { get; }

        public string Pattern { get; }

        public override string ToString() => Description + "|" + Pattern;
    }
}
