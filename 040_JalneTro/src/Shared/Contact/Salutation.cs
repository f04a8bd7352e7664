namespace JalneTro.Shared.Contact
{
    public class Salutation : Field
    {
        /// <summary>
        /// DisplayName with its placeholders filled in for the current person; set at run time.
        /// </summary>
        public string ParsedDisplayName { get; set; }
    }
}
