using System;
using System.IO;
using System.Linq;
using JalneTro.Shared.NetStandard.Helper;
using JalneTro.Shared.NetStandard.Infrastructure.Progress;
using Xunit;

namespace JalneTro.Shared.NetStandard.Tests
{
    public class ProgressAndFileTests
    {
        [Fact]
        public void CombinedProgress_WeighsSubProgresses()
        {
            var first = new ThreadSafeProgress(10);
            var second = new ThreadSafeProgress(10);
            var combined = new CombinedProgress((1d, first), (3d, second));
            var changes = 0;
            combined.ProgressChanged += () => changes++;

            first.Report(10);
            second.Report(5);
            Assert.Equal(0.625, combined.NormalizedValue, 6);

            combined.UpdateWeight(second, 1);
            Assert.Equal(0.75, combined.NormalizedValue, 6);

            // A zero weight leaves the sub-progress out.
            combined.UpdateWeight(first, 0);
            Assert.Equal(0.5, combined.NormalizedValue, 6);
            Assert.True(changes >= 3);
        }

        [Fact]
        public void ThreadSafeProgress_CountsTicksUpToMaximum()
        {
            var progress = new ThreadSafeProgress(2);
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2 }.ReportProgress(progress).ToArray());
            Assert.Equal(1.0, progress.NormalizedValue);
            Assert.Throws<InvalidOperationException>(() => progress.Tick());

            Assert.Equal(0, new ThreadSafeProgress().NormalizedValue);
        }

        [Fact]
        public void TemporaryFile_DeletesFileOnDispose()
        {
            string path;
            using (var file = new TemporaryFile(Guid.NewGuid() + ".txt"))
            {
                path = file.PathAndFileName;
                Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(path) + Path.DirectorySeparatorChar);
                Assert.False(file.Exists());
                File.WriteAllText(path, "x");
                Assert.True(file.Exists());
            }
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void TemporaryFile_RejectsUseBeforeAndSecondInitialization()
        {
            var file = new TemporaryFile();
            Assert.Throws<InvalidOperationException>(() => file.PathAndFileName);
            file.Dispose();

            var other = new TemporaryFile("a.txt");
            file.Initialize(other);
            Assert.Equal("a.txt", file.FileName);
            Assert.Throws<InvalidOperationException>(() => file.Initialize(other));
        }
    }
}
