using System;
using System.Collections.Generic;

namespace JalneTro.Shared.NetStandard.Infrastructure.Progress
{
    public static class IEnumerableProgressExtensions
    {
        /// <summary>
        /// Reports a simple <c>1</c> tick into the passed <see cref="IProgress{T}"/> per iteration
        /// with T being <c>int</c>
        /// </summary>
        public static IEnumerable<T> ReportProgress<T>(this IEnumerable<T> enumerable, IProgress<int> reportOn)
        {
            // The tick is reported after the consumer has handled the item, when iteration
            // resumes; an early break skips the last tick.
            foreach (var item in enumerable)
            {
                yield return item;
                reportOn.Report(1);
            }
        }
    }
}
