using System;
using System.Collections.Generic;
using System.IO;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Cache;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class RepositoryCacheTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-cache-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
            if (File.Exists(_folder))
            {
                File.Delete(_folder);
            }
        }

        [Fact]
        public void ValuesSurviveReopeningTheCacheFolder()
        {
            var recent = new List<Tuple<Guid, DateTime>> { Tuple.Create(Guid.NewGuid(), new DateTime(2024, 5, 1, 8, 30, 0, DateTimeKind.Utc)) };
            using (var cache = new ObjectFileCache(_folder, false))
            {
                Assert.True(cache.IsNewCache);
                cache.Insert("Recent", recent);
                cache.Insert("CacheVersion", 3);
            }

            using (var reopened = new ObjectFileCache(_folder, false))
            {
                Assert.False(reopened.IsNewCache);
                Assert.False(reopened.Failover);
                Assert.Equal(recent, reopened.GetOrDefault<List<Tuple<Guid, DateTime>>>("Recent"));
                Assert.True(CacheVersionValidator.Validate(reopened));
                Assert.Null(reopened.GetOrDefault<string>("Missing"));

                reopened.Reset();
                Assert.True(reopened.IsNewCache);
                Assert.False(reopened.ContainsKey("Recent"));
                Assert.False(CacheVersionValidator.Validate(reopened));
            }
        }

        [Fact]
        public void DamagedValueReadsAsMissing()
        {
            using (var cache = new ObjectFileCache(_folder, false))
            {
                cache.Insert("Value", "text");
                foreach (var file in Directory.GetFiles(_folder, "*.bin"))
                {
                    File.WriteAllBytes(file, new byte[] { 0xc1, 0xff });
                }

                Assert.True(cache.ContainsKey("Value"));
                Assert.Null(cache.GetOrDefault<string>("Value"));
                Assert.Equal(0, cache.GetOrDefaultStruct<int>("Value"));
            }
        }

        [Fact]
        public void UnusableFolderFallsBackToMemory()
        {
            File.WriteAllText(_folder, "a file where the folder should be");

            using (var cache = new ObjectFileCache(_folder, false))
            {
                Assert.True(cache.Failover);
                cache.Insert("Key", 42);
                Assert.Equal(42, cache.GetOrDefaultStruct<int>("Key"));
            }
        }
    }
}
