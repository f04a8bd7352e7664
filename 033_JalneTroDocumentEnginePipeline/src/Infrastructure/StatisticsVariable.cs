using System;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
	/// <summary>
	/// Running statistics using Welford's online update, with no stored samples.
	/// </summary>
	public struct StatisticsVariable
	{
		/// <summary>
		/// Number of valid samples (measurements)    
		/// </summary>
		public ulong NumberOfSamples;
		/// <summary>
		/// Mean average of samples (measurements)    
		/// </summary>
		public double Mean;
		/// <summary>
		/// Minimum sample (measurement)
		/// </summary>
		public double Min;
		/// <summary>
		/// Maximum sample (measurement)
		/// </summary>
		public double Max;
		/// <summary>
		/// Sum of square difference    
		/// </summary>
		public double SquaredSumOfDifferences;

		/// <summary>
		/// Standard deviation    
		/// </summary>
		public double StandardDeviation
		{
			get
			{
				// Population deviation, dividing by n. With zero samples this is 0/0, giving NaN.
				return Math.Sqrt(SquaredSumOfDifferences / NumberOfSamples);
			}
		}

		public double Sum
		{
			get
			{
				// For example, a mean of 2.5 over 4 samples gives a sum of 10.
				return Mean * NumberOfSamples;
			}
		}

		public void AddSample(double measurement)
		{
			NumberOfSamples++;
			double delta = measurement - Mean;
			Mean += delta / NumberOfSamples;

			double delta2 = measurement - Mean;
			// Multiplying the deltas before and after the mean update keeps the sum exact. For
			// samples 2 then 4, the sum is 2 and the deviation is 1.
			SquaredSumOfDifferences += delta * delta2;

			// Min and Max start at 0, so the first sample must overwrite them regardless of sign.
			if (measurement < Min || NumberOfSamples == 1)
			{
				Min = measurement;
			}

			if (measurement > Max || NumberOfSamples == 1)
			{
				Max = measurement;
			}
		}

		public void Reset()
		{
			NumberOfSamples = 0;
			Mean = 0;
			Min = 0;
			Max = 0;
			SquaredSumOfDifferences = 0;
		}

		public string Print(DateTime timeStamp = new DateTime(), string name = "", string unit = "")
		{
			return $"Performance Measurement {name} - UtcTimestamp: {timeStamp}; Count: {NumberOfSamples}; Mean: {Mean}; Min: {Min}; Max: {Max}; Unit:{unit}";
		}
	}
}
