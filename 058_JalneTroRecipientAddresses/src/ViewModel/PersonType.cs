namespace JalneTro.RecipientAddresses.ViewModel
{
    /// <Summary>
    /// The type of persons.
    /// </Summary>
    public enum PersonType
    {
        /// <Summary>
        /// The main person.
        /// </Summary>
        MainPerson,

        /// <Summary>
        /// The additional person.
        /// </Summary>
        AdditionalPerson
    }
}
