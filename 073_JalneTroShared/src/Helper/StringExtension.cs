namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Conversions of configuration text.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// The number the text holds, or null where it holds none.
        /// </summary>
        public static int? ParseNullableInt(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? (int?)result : null;
        }
    }
}
