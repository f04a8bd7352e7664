using System;

namespace JalneTro.Shared.Helper.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Midnight of the first day of the month after the date's month.
        /// </summary>
        public static DateTime FirstOfNextMonth(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, 1, 0, 0, 0, value.Kind).AddMonths(1);
        }
    }
}
