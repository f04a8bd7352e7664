using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// Geometry, font and file helpers of the stamp. Stamp rectangles and spacings are stored in
    /// WPF units (96 per inch) on an A4 page, measured from the corner named by PositionOrigin.
    /// </summary>
    public static class StampingUtilities
    {
        public static Color GetFontColor(StampInfo info)
        {
            var color = System.Drawing.Color.FromArgb(info.FontColor);
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static FontStyle GetFontStyle(StampInfo info)
        {
            return (info.FontStyle & StampFontStyle.Italic) != 0 ? FontStyles.Italic : FontStyles.Normal;
        }

        public static FontWeight GetFontWeight(StampInfo info)
        {
            return (info.FontStyle & StampFontStyle.Bold) != 0 ? FontWeights.Bold : FontWeights.Normal;
        }

        public static Typeface GetFont(StampInfo info)
        {
            return new Typeface(new FontFamily(info.FontFamily), GetFontStyle(info), GetFontWeight(info), FontStretches.Normal);
        }

        /// <summary>
        /// The kind of file, by its extension.
        /// </summary>
        public static StampFileType GetFileType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".pdf":
                    return StampFileType.Pdf;
                case ".png":
                case ".bmp":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".tif":
                case ".tiff":
                    return StampFileType.Image;
                case ".doc":
                case ".docx":
                case ".rtf":
                    return StampFileType.Word;
                case ".xls":
                case ".xlsx":
                    return StampFileType.Excel;
                default:
                    return StampFileType.None;
            }
        }

        /// <summary>
        /// The image is read at once, so the file is not kept open and can be replaced.
        /// </summary>
        public static BitmapImage LoadImage(string file)
        {
            return LoadImage(File.ReadAllBytes(file));
        }

        public static BitmapImage LoadImage(byte[] bytes)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// PDFsharp's core build reads images from streams, so the bitmap is passed to it as PNG.
        /// </summary>
        public static XImage ToXImage(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return XImage.FromStream(stream);
        }

        /// <summary>
        /// WPF units (1/96 inch) to PDF points (1/72 inch).
        /// </summary>
        public static double FromWPFToPoint(double value)
        {
            return value * 72 / 96;
        }

        /// <summary>
        /// Share of the width that is left for the content between the side spacings.
        /// </summary>
        public static double GetXScale(double leftSideSpacing, double rightSideSpacing, double width)
        {
            return (width - leftSideSpacing - rightSideSpacing) / width;
        }

        public static double GetYScale(double bottomSideSpacing, double topSideSpacing, double height)
        {
            return (height - topSideSpacing - bottomSideSpacing) / height;
        }

        /// <summary>
        /// Scale for a PDF page whose width is given in points.
        /// </summary>
        public static double GetXScale(StampInfo info, double pageWidth)
        {
            return GetXScale(FromWPFToPoint(info.LeftSideSpacing), FromWPFToPoint(info.RightSideSpacing), pageWidth);
        }

        public static double GetYScale(StampInfo info, double pageHeight)
        {
            return GetYScale(FromWPFToPoint(info.BottomSideSpacing), FromWPFToPoint(info.TopSideSpacing), pageHeight);
        }

        /// <summary>
        /// Shifts and scales a picture of the given size so that the spacings stay free.
        /// </summary>
        public static Matrix GetMatrix(StampInfo info, double width, double height)
        {
            return new Matrix(GetXScale(info.LeftSideSpacing, info.RightSideSpacing, width), 0, 0,
                GetYScale(info.BottomSideSpacing, info.TopSideSpacing, height), info.LeftSideSpacing, info.TopSideSpacing);
        }

        /// <summary>
        /// Places the stamp rectangle on a page of the given size in points, counting from the
        /// corner named by origin.
        /// </summary>
        public static Rect GetRect(PositionOrigin origin, Rect rect, Rect size)
        {
            var result = new Rect(FromWPFToPoint(rect.X), FromWPFToPoint(rect.Y), FromWPFToPoint(rect.Width), FromWPFToPoint(rect.Height));
            if (origin == PositionOrigin.TopRight || origin == PositionOrigin.BottomRight)
            {
                result.X = size.Width - result.X - result.Width;
            }
            if (origin == PositionOrigin.BottomLeft || origin == PositionOrigin.BottomRight)
            {
                result.Y = size.Height - result.Y - result.Height;
            }
            result.Offset(size.X, size.Y);
            return result;
        }

        /// <summary>
        /// Evidence text keeps its line breaks as vertical tabs; every kind of break starts a line.
        /// </summary>
        public static IEnumerable<string> GetLines(string text)
        {
            return text.Split(new[] { "\r\n", "\n", "\r", "\v" }, StringSplitOptions.None);
        }
    }
}
