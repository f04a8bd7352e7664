using System.Globalization;
using System.Threading;
using Xunit;

namespace System.Xml.Xsl.CompiledQuery.Tests
{
    public class Script1Tests
    {
        private readonly Script1 script = new Script1();

        [Fact]
        public void ToLowerCase_LowersText()
        {
            Assert.Equal("äbc", script.ToLowerCase("ÄbC"));
        }

        [Fact]
        public void FormatedDate_FormatsInCultureOfLcid()
        {
            Assert.Equal("05. März 2024", script.FormatedDate("2024-03-05", "dd. MMMM yyyy", "1031"));
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("no date", "no date")]
        public void FormatedDate_EmptyOrUnparsable_ReturnsInput(string date, string expected)
        {
            Assert.Equal(expected, script.FormatedDate(date, "dd.MM.yyyy", "1031"));
        }

        [Theory]
        [InlineData("1234.5", "", "1033", "1,234.50")]
        [InlineData("1234,5", "0.0", "1031", "1234,5")]
        [InlineData("abc", "", "1033", "abc")]
        public void FormattingNumeric_ParsesAndFormatsInLcidCulture(string value, string format, string lcid, string expected)
        {
            Assert.Equal(expected, script.FormattingNumeric(value, format, lcid));
        }

        [Fact]
        public void FormattingNumeric_UnparsableLcid_UsesCurrentCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.234,50", script.FormattingNumeric("1234,5", "", "x"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Theory]
        [InlineData("079 123 45 67", "000 000 00 00", "", "079 123 45 67")]
        [InlineData("079 123 45 67", "+00 00 000 00 00", "true", "+41 79 123 45 67")]
        [InlineData("+4179 123 45 67", "+00 00 000 00 00", "true", "+41 79 123 45 67")]
        [InlineData("117", "0", "true", "117")]
        [InlineData("+41 79 123 45 67", "000 000 00 00", "false", "079 123 45 67")]
        [InlineData("044 123 45 67", "0", "+41", "41441234567")]
        [InlineData("", "0", "", "")]
        [InlineData("1.5", "0", "", "Formated number error (XSL: ScriptToCustomDatePart, number:1.5, format:0)")]
        public void FormatedNumber_HandlesSwissPrefixAndDiallingPrefix(string number, string format, string international, string expected)
        {
            Assert.Equal(expected, script.FormatedNumber(number, format, international));
        }

        [Theory]
        [InlineData(true, "a/b/c/f.txt", "2", @"a\b")]
        [InlineData(false, "a/b/c/f.txt", "2", @"b\c")]
        [InlineData(true, @"a\b\f.txt", "3", @"a\b")]
        [InlineData(false, "a/b/f.txt", "2", "a/b")]
        public void UrlDirs_SplitLeftAndRight(bool left, string url, string count, string expected)
        {
            Assert.Equal(expected, left ? script.getLeftURLDirs(url, count) : script.getRightURLDirs(url, count));
        }

        [Theory]
        [InlineData("http://host/docs/f.docx", "f.docx")]
        [InlineData(@"C:\docs\x.docx", "x.docx")]
        [InlineData("x.docx", "x.docx")]
        public void GetFilename_TakesLastSegment(string url, string expected)
        {
            Assert.Equal(expected, script.getFilename(url));
        }
    }
}
