/*
 * Times named operations and keeps running statistics for each category and name in a shared
 * static dictionary. MeasureTime returns a disposable that takes a Stopwatch timestamp when
 * created. Disposing it turns the elapsed ticks into a TimeSpan, folds that into the dictionary
 * and then calls the optional callback. GetStatistics hands out the live containers, and
 * ResetSamples clears only their sampled window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

using static JalneTro.Shared.NetStandard.Collections.Extensions.GenericIEnumerableExtensions;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
	public static class PerformanceStatistics
	{
		static ConcurrentDictionary<string, StatisticsContainer> s_runningStatistics = new ConcurrentDictionary<string, StatisticsContainer>();

		public static TimeSpan SampleDuration { get; set; } = TimeSpan.FromDays(0.5);

		public static void ResetSamples()
		{
			s_runningStatistics.Values.ForEach(s => s.ResetSampled());
		}

		public static IDisposable MeasureTime(string category, string name, Action<string, string, TimeSpan> onMeasurement = null)
		{
			return new Measurement(category, name, onMeasurement);
		}

		public static IEnumerable<StatisticsContainer> GetStatistics()
		{
			return s_runningStatistics.Values;
		}

		private static void UpdateStatistics(string category, string name, TimeSpan timeSpan)
		{
			// Category and name are joined into the key, so category Render and name Page share
			// the entry RenderPage. The first sample creates the container, and later samples are
			// added to it.
			s_runningStatistics.AddOrUpdate(category + name,
				 n => new StatisticsContainer(category, name, timeSpan.TotalMilliseconds),
				 (n, existing) =>
				 {
					 return existing.AddSample(timeSpan.TotalMilliseconds);
				 });
		}

		private struct Measurement : IDisposable
		{
			string _name;
			string _category;
			Action<string, string, TimeSpan> _onMeasurement;
			long _startTime;

			public Measurement(string category, string name, Action<string, string, TimeSpan> onMeasurement)
			{
				_name = name;
				_category = category;
				_onMeasurement = onMeasurement;
				_startTime = Stopwatch.GetTimestamp();
			}
			public void Dispose()
			{
				// Elapsed ticks divided by Stopwatch.Frequency give seconds: 5,000,000 ticks at
				// 10,000,000 per second is 0.5 s.
				var span = TimeSpan.FromSeconds((double)(Stopwatch.GetTimestamp() - _startTime) / Stopwatch.Frequency);

				PerformanceStatistics.UpdateStatistics(_category, _name, span);

				_onMeasurement?.Invoke(_category, _name, span);
			}
		}
	}
}
