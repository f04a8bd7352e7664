namespace JalneTro.AddIn.Shared.RibbonFactory
{
    /// <summary>
    /// What a ribbon callback receives: the control's id and tag and the callback's parameters
    /// (Index, Id, Pressed, IsChecked, Internal as AddInBase sets them).
    /// </summary>
    public class RibbonFactoryActionArgs
    {
        public string Id { get; set; }

        public string Method { get; set; }

        public string Tag { get; set; }

        public dynamic Parameter { get; set; }
    }
}
