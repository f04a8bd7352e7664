using System;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using JalneTro.Core.Connect;
using JalneTro.Core.Repository;
using JalneTro.Shared;
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.Core.HealthCheck
{
    /// <summary>
    /// Creates documents from stored Connect XML and compares their page images with the
    /// reference images of a test case.
    /// </summary>
    public static class HealthCheck
    {
        private const int PageWidth = 794;
        private const int PageHeight = 1123;

        public static Bitmap[] GenerateImagesFromConnect(string xtt, int lcid, IntPtr windowHandle)
        {
            // Stand-in rendering: no renderer of documents to page images can be had here (the
            // Syncfusion DocToPDFConverter and NetOffice Word are stand-ins that render nothing).
            // The document is created through the client's own Connect path, and each created
            // document gives one blank A4 page image (96 dpi).
            var analysis = new JalneTroConnectAnalyser((HttpClient)null).FromXml(xtt, lcid);
            var executer = new ClientSideConnectExecuter(ServiceLocator.Current.GetInstance<IRepositoryProxy>(), windowHandle);
            var context = AsyncHelpers.RunSync(() => executer.HandleConnectAsync(analysis));
            var result = executer.CreateResult(context);
            if (result.Result == JalneTroConnectResult.ResultType.Error)
            {
                throw new InvalidOperationException(ExecutionResult.RenderMessages(result.Messages, true));
            }

            return analysis.ConnectAnalyses.Select(a => CreateBlankPage()).ToArray();
        }

        /// <summary>
        /// Returns one entry per page: null where the page matched, else an image of the page with
        /// the differing pixels marked red. A page that is missing on one side counts as differing
        /// throughout.
        /// </summary>
        public static Bitmap[] CompareImages(Bitmap[] expected, Bitmap[] actual)
        {
            expected = expected ?? new Bitmap[0];
            actual = actual ?? new Bitmap[0];
            var result = new Bitmap[Math.Max(expected.Length, actual.Length)];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = ComparePage(i < expected.Length ? expected[i] : null, i < actual.Length ? actual[i] : null);
            }

            return result;
        }

        private static Bitmap ComparePage(Bitmap expected, Bitmap actual)
        {
            var width = Math.Max(expected?.Width ?? 0, actual?.Width ?? 0);
            var height = Math.Max(expected?.Height ?? 0, actual?.Height ?? 0);
            var diff = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
            var hasDifference = expected == null || actual == null;
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var inExpected = expected != null && x < expected.Width && y < expected.Height;
                    var inActual = actual != null && x < actual.Width && y < actual.Height;
                    var expectedPixel = inExpected ? expected.GetPixel(x, y) : Color.Empty;
                    var actualPixel = inActual ? actual.GetPixel(x, y) : Color.Empty;
                    if (inExpected && inActual && expectedPixel.ToArgb() == actualPixel.ToArgb())
                    {
                        diff.SetPixel(x, y, expectedPixel);
                    }
                    else
                    {
                        hasDifference = true;
                        diff.SetPixel(x, y, Color.Red);
                    }
                }
            }

            if (!hasDifference)
            {
                diff.Dispose();
                return null;
            }

            return diff;
        }

        private static Bitmap CreateBlankPage()
        {
            var page = new Bitmap(PageWidth, PageHeight);
            using (var graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
            }

            return page;
        }
    }
}
