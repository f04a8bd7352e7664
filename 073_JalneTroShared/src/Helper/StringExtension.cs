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

        /// <summary>
        /// The text, or null where it is empty or white space.
        /// </summary>
        public static string NullIfWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
    }
}
