// Stand-in for Accord.NET's Accord.Math, which no registry serves: the share of wrong decisions.

using System;

namespace Accord.Math.Optimization.Losses
{
    public class ZeroOneLoss
    {
        private readonly int[] _expected;

        public ZeroOneLoss(int[] expected)
        {
            _expected = expected;
        }

        /// <summary>
        /// The fraction of positions where actual differs from the expected class.
        /// </summary>
        public double Loss(int[] actual)
        {
            if (actual.Length != _expected.Length)
            {
                throw new ArgumentException("Expected and actual differ in length.", nameof(actual));
            }

            var errors = 0;
            for (var i = 0; i < actual.Length; i++)
            {
                if (actual[i] != _expected[i])
                {
                    errors++;
                }
            }

            return actual.Length == 0 ? 0 : errors / (double)actual.Length;
        }
    }
}
