using System;

namespace JalneTro.Shared.NetStandard.Collections.Extensions
{
    /// <summary>
    ///      Provides a number of extension methods for <see cref="Nullable{T}"/>.
    /// </summary>
    public static class NullableExtensions
    {
        /// <summary>
        ///     Tries to return the hidden value.
        /// </summary>
        /// <param name="nullable"> The object. </param>
        /// <param name="result"> The value. </param>
        /// <typeparam name="T"> The type. </typeparam>
        /// <returns> Whether value is not null and the value is returned. </returns>
        public static bool TryGetValue<T>(this T? nullable, out T result) where T : struct
        {
            if (nullable.HasValue)
            {
                result = nullable.Value;
                return true;
            }

            // The out parameter must be assigned on every path, so a missing value yields
            // default(T), for example 0 for int.
            result = default(T);
            return false;
        }
    }
}
