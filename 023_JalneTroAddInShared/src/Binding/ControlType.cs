namespace JalneTro.AddIn.Shared.Binding
{
    /// <summary>
    /// The kind of control the data binding pane proposes for a node of the data model.
    /// </summary>
    public abstract class ControlType
    {
        protected ControlType(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; }

        public string Description { get; }
    }
}
