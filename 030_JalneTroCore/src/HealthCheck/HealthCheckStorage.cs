using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace JalneTro.Core.HealthCheck
{
    /// <summary>
    /// Plain-file storage of the health-check test cases under the configured TestCaseDirectory.
    /// A test case is the folder &lt;TestCaseDirectory&gt;\&lt;template id&gt;\&lt;name&gt; holding its
    /// Connect XML (Connect.xml) and its reference page images (Page1.png, Page2.png, ...).
    /// A run stores its images under &lt;TestCaseDirectory&gt;\&lt;run id&gt;\&lt;template id&gt;\&lt;name&gt;.
    /// </summary>
    public static class HealthCheckStorage
    {
        private const string ConnectFileName = "Connect.xml";
        private const string PageFilePrefix = "Page";
        private const string PageFileExtension = ".png";

        /// <summary>
        /// A run id is a time stamp, so it never parses as a template id and run folders are not
        /// listed as test cases.
        /// </summary>
        public static string GetNewRunId()
        {
            return "Run_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        }

        public static string GetTestCaseDirectory()
        {
            return JalneTroEnvironment.ConfigValueForTestCaseDirectory;
        }

        public static IEnumerable<(Guid templateId, string testCaseName)> GetTestCases()
        {
            var directory = GetTestCaseDirectory();
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                yield break;
            }

            foreach (var templateDirectory in Directory.GetDirectories(directory))
            {
                if (!Guid.TryParse(Path.GetFileName(templateDirectory), out var templateId))
                {
                    continue;
                }

                foreach (var testCaseDirectory in Directory.GetDirectories(templateDirectory))
                {
                    if (File.Exists(Path.Combine(testCaseDirectory, ConnectFileName)))
                    {
                        yield return (templateId, Path.GetFileName(testCaseDirectory));
                    }
                }
            }
        }

        public static (string xtt, Bitmap[] images) LoadTestCase(Guid templateId, string testCaseName)
        {
            var testCaseDirectory = GetTestCasePath(templateId, testCaseName);
            var xtt = File.ReadAllText(Path.Combine(testCaseDirectory, ConnectFileName));
            var images = Directory.GetFiles(testCaseDirectory, PageFilePrefix + "*" + PageFileExtension)
                .Select(f => (file: f, page: int.TryParse(Path.GetFileNameWithoutExtension(f).Substring(PageFilePrefix.Length), out var page) ? page : -1))
                .Where(p => p.page > 0)
                .OrderBy(p => p.page)
                .Select(p => LoadBitmap(p.file))
                .ToArray();
            return (xtt, images);
        }

        /// <summary>
        /// Null entries (pages without an image) are not written.
        /// </summary>
        public static void StoreRun(string runId, Guid templateId, string testCaseName, Bitmap[] images)
        {
            var runDirectory = Path.Combine(GetTestCaseDirectory(), runId, templateId.ToString(), testCaseName);
            Directory.CreateDirectory(runDirectory);
            for (var i = 0; i < images.Length; i++)
            {
                images[i]?.Save(Path.Combine(runDirectory, PageFilePrefix + (i + 1) + PageFileExtension), ImageFormat.Png);
            }
        }

        public static void DeleteTestCase(Guid templateId, string testCaseName)
        {
            var testCaseDirectory = GetTestCasePath(templateId, testCaseName);
            if (Directory.Exists(testCaseDirectory))
            {
                Directory.Delete(testCaseDirectory, true);
            }
        }

        private static string GetTestCasePath(Guid templateId, string testCaseName)
        {
            return Path.Combine(GetTestCaseDirectory(), templateId.ToString(), testCaseName);
        }

        /// <summary>
        /// The bitmap is copied so the file is not kept locked while the image is in use.
        /// </summary>
        private static Bitmap LoadBitmap(string file)
        {
            using (var image = Image.FromFile(file))
            {
                return new Bitmap(image);
            }
        }
    }
}
