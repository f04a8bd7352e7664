/*
 * Keeps two StatisticsVariable aggregates for one measured operation: a lifetime one, and one for
 * the current window of PerformanceStatistics.SampleDuration, which AddSample restarts once the
 * window has run out.
 */
using System;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
	public class StatisticsContainer
	{
		StatisticsVariable _sampled;
		DateTime _sampledStarted;
		StatisticsVariable _global;
		public readonly string Name;
		public readonly string Category;

		public StatisticsContainer(string category, string name, double initialMeasurement)
		{
			Category = category;
			Name = name;
			_sampledStarted = DateTime.UtcNow;
			_sampled.AddSample(initialMeasurement);
			_global.AddSample(initialMeasurement);
		}

		public void ResetSampled()
		{
			_sampled.Reset();
		}

		public StatisticsContainer AddSample(double sample)
		{
			var now = DateTime.UtcNow;
			// With the default half day, a sample arriving 13 hours after the window started
			// resets the window first, so Sampled then holds only that sample.
			if (now - _sampledStarted > PerformanceStatistics.SampleDuration)
			{
				_sampledStarted = now;
				_sampled.Reset();
			}

			_sampled.AddSample(sample);
			_global.AddSample(sample);

			return this;
		}

		/// <summary>
		/// Lifetime measurements for this Statistics
		/// </summary>
		public StatisticsVariable Global => _global;

		/// <summary>
		/// Time(s) measurements for the current SampleDuration
		/// </summary>
		public StatisticsVariable Sampled => _sampled;
	}
}
