using System.IO;
using System.Linq;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using Xunit;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    public class MimeTypeDetectorTests
    {
        [Fact]
        public void DocxFromStreamIsZipAndPositionIsKept()
        {
            var stream = new MemoryStream(Docs.Docx("x")) { Position = 7 };

            Assert.Same(KnownMimeTypes.ZIP, MimeTypeDetector.Detect(stream));
            Assert.Equal(7, stream.Position);
        }

        [Theory]
        [InlineData(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00 }, "image/png")]
        [InlineData(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, null)]
        [InlineData(new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }, "application/pdf")]
        [InlineData(new byte[] { 0x25, 0x50, 0x44, 0x47 }, null)]
        public void DetectsByFullMagicPrefix(byte[] content, string expectedMimeType)
        {
            Assert.Equal(expectedMimeType, MimeTypeDetector.Detect(content)?.MimeType);
        }

        [Fact]
        public void LooksUpByExtensionAndMimeType()
        {
            Assert.Same(KnownMimeTypes.JPEG, KnownMimeTypes.FromExtension(".JPEG").Single());
            Assert.Same(KnownMimeTypes.PNG, KnownMimeTypes.GetMimeType("Image/PNG").Single());
            Assert.Empty(KnownMimeTypes.FromExtension(".txt"));
        }
    }
}
