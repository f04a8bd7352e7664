using System;
using System.Threading;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Calls back when the next sync is due: one interval after the last successful sync, but
    /// after a program start no later than a random delay of at most the max delay, so that clients
    /// started together do not all sync at once. Times are in minutes.
    /// </summary>
    public class SynchronizationTimer : IDisposable
    {
        private static readonly Random s_random = new Random();
        private readonly Timer _timer;
        private double _intervalMinutes;

        public SynchronizationTimer(Action elapsed)
        {
            _timer = new Timer(_ => elapsed(), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// A non-positive interval stops the timer.
        /// </summary>
        public void SetIntervalAndMaxDelay(double intervalMinutes, double? maxDelayAfterStartMinutes, DateTime lastSucceededSyncTime)
        {
            _intervalMinutes = intervalMinutes;
            if (intervalMinutes <= 0)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }

            var dueMinutes = Math.Max(0, (lastSucceededSyncTime.AddMinutes(intervalMinutes) - DateTime.Now).TotalMinutes);
            if (maxDelayAfterStartMinutes.HasValue)
            {
                dueMinutes = Math.Min(dueMinutes, s_random.NextDouble() * Math.Max(0, maxDelayAfterStartMinutes.Value));
            }
            Schedule(TimeSpan.FromMinutes(dueMinutes));
        }

        /// <summary>
        /// The next sync is due one interval from now.
        /// </summary>
        public void Restart()
        {
            if (_intervalMinutes > 0)
            {
                Schedule(TimeSpan.FromMinutes(_intervalMinutes));
            }
        }

        /// <summary>
        /// The next sync is due at the given UTC time, at once if it has passed.
        /// </summary>
        public void SetTimeToRetrySync(DateTime retryTimeUtc)
        {
            Schedule(retryTimeUtc - DateTime.UtcNow);
        }

        private void Schedule(TimeSpan due)
        {
            var milliseconds = (long)Math.Min(Math.Max(0, due.TotalMilliseconds), int.MaxValue - 1);
            _timer.Change(milliseconds, Timeout.Infinite);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
