/*
 * Gives each thread its own Random, seeded from one shared Random under a lock because Random is
 * not thread-safe.
 */
using System;
using System.Threading;

namespace JalneTro.Shared.Utilities
{
    public static class RandomEx
    {
        private static Random CreateNewRandom()
        {
            lock (initializerRandom)
                return new Random(initializerRandom.Next());
        }

        private static Random initializerRandom = new Random();
        private static ThreadLocal<Random> randomInstances =
            new ThreadLocal<Random>(CreateNewRandom);

        public static Random R => randomInstances.Value;
    }
}
