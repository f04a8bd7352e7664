using System;
using System.Windows;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    ///     English Metric Unit.
    /// </summary>
    public static class EmuUnit
    {
        /// <summary>
        ///     Converts pixels to EMUs (English Metric Units).
        ///     This function is used by DrawingML (Drawing), VML (Collaboration) and VML (Presentation) constructs.
        ///     1 pixel = 9525 EMUs.
        /// </summary>
        /// <param name="pixels">Pixel value to convert.</param>
        /// <returns>EMU value for the specified pixel.</returns>
        public static int PixelsToEmu(int pixels)
        {
            // One pixel is 9525 EMU at 96 DPI, so 10 px gives 95250 EMU; decimal math keeps the
            // product exact before rounding.
            return (int) Math.Round(pixels * 9525m, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        ///     Convert EMU (English Metric Units) to pixels.
        /// </summary>
        /// <param name="emu">EMU value to convert.</param>
        /// <returns>Pixel value for specified EMU.</returns>
        /// <remarks>This function is used by DrawingML (Drawing), VML (Collaboration) and VML (Presentation) constructs.</remarks>
        public static int EmuToPixels(int emu)
        {
            // Rounds half away from zero, so 14288 EMU (about 1.5 px) gives 2 px.
            return emu != 0 ? (int) Math.Round(emu / 9525m, MidpointRounding.AwayFromZero) : 0;
        }

        /// <summary>
        ///     Convert EMU (English Metric Units) to points.
        /// </summary>
        /// <param name="emu">EMU value to convert.</param>
        /// <returns>Point value for specified EMU.</returns>
        /// <remarks>This function is used by DrawingML (Drawing), VML (Collaboration) and VML (Presentation) constructs.</remarks>
        public static double EmuToPoint(int emu)
        {
            // One point is 12700 EMU, so 25400 EMU gives 2.0 pt; the result is not rounded.
            return emu != 0 ? emu / 12700.0 : 0.0;
        }

        /// <summary>
        ///     Convert points to EMU (English Metric Units).
        /// </summary>
        /// <param name="points">Point value to convert.</param>
        /// <returns>EMU value for the specified point.</returns>
        /// <remarks>This function is used by DrawingML (Drawing), VML (Collaboration) and VML (Presentation) constructs.</remarks>
        public static int PointToEmu(double points)
        {
            // The casts throw OverflowException for values outside the decimal or int range, such
            // as NaN or huge points.
            return (int) Math.Round((decimal) points * 12700m, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        ///     Convert EMU (English Metric Units) to points.
        /// </summary>
        /// <param name="emu">EMU value to convert.</param>
        /// <returns>point value for specified EMU.</returns>
        public static Point EmuToPoint(Point emu)
        {
            // The coordinates are truncated to int before conversion, so fractional EMU values are
            // dropped.
            return new Point(EmuToPoint((int)emu.X), EmuToPoint((int)emu.Y));
        }

        /// <summary>
        ///     Convert points to EMU (English Metric Units).
        /// </summary>
        /// <param name="points">Point value to convert.</param>
        /// <returns>EMU value for specified point.</returns>
        public static Point PointToEmu(Point points)
        {
            return new Point(PointToEmu(points.X), PointToEmu(points.Y));
        }
    }
}
