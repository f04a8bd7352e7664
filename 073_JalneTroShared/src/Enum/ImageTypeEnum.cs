namespace JalneTro.Shared.Enum
{

    /// <summary>
    /// None is 0 and means no image.
    /// </summary>
    public enum ImageTypeEnum
    {
        /// <summary>
        /// Image
        /// </summary>
        None = 0,
        Image = 1,
        /// <summary>
        /// Profile Picture
        /// </summary>
        ProfileImage = 2,
        /// <summary>
        /// Signature Image
        /// </summary>
        SignatureImage = 3,
        Machine = 4,
        Freelance = 5
    }
}
