namespace JalneTro.Shared.Enum
{
    
    /// <summary>
    /// Inheritating of values for fields.
    /// </summary>
    public enum FieldInheritationType
    {
        /// <summary>
        /// Contact takes the value from it's parent OU, recursive.
        /// </summary>
        Parent = 0,
        /// <summary>
        /// Takes the value according to the profile's language
        /// </summary>
        Language = 1
    }
}
