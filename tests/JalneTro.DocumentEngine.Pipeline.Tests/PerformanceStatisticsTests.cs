using System;
using System.Linq;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using Xunit;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    public class PerformanceStatisticsTests
    {
        [Fact]
        public void MeasurementsAreCollectedPerCategoryAndName()
        {
            var category = Guid.NewGuid().ToString();
            TimeSpan reported = TimeSpan.MinValue;

            using (PerformanceStatistics.MeasureTime(category, "step")) { }
            using (PerformanceStatistics.MeasureTime(category, "step", (c, n, span) => reported = span)) { }

            var statistics = PerformanceStatistics.GetStatistics().Single(s => s.Category == category);
            Assert.Equal(2UL, statistics.Global.NumberOfSamples);
            Assert.True(reported >= TimeSpan.Zero);
            Assert.True(statistics.Global.Max >= statistics.Global.Min);
        }

        [Fact]
        public void VariableKeepsRunningFigures()
        {
            var variable = new StatisticsVariable();
            variable.AddSample(5);
            variable.AddSample(7);

            Assert.Equal(5, variable.Min);
            Assert.Equal(7, variable.Max);
            Assert.Equal(6, variable.Mean);
            Assert.Equal(1, variable.StandardDeviation);
            Assert.Equal(12, variable.Sum);
        }
    }
}
