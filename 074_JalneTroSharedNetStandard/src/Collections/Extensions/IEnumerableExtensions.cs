using System.Collections;

namespace JalneTro.Shared.NetStandard.Collections.Extensions
{
    /// <summary>
    ///     Provides a number of extension methods for <see cref="IEnumerable"/>.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        ///     Returns the fist item of the specified <see cref="IEnumerable"/>.
        /// </summary>
        /// <param name="enumerable"> The enumerable. </param>
        /// <returns> The item. </returns>
        public static object First(this IEnumerable enumerable)
        {
            var enumerator = enumerable.GetEnumerator();
            // The result of MoveNext is ignored, so an empty sequence does not throw here; Current
            // is then undefined and may throw or return a stale value. The enumerator is never
            // disposed.
            enumerator.MoveNext();
            return enumerator.Current;
        }
    }
}
