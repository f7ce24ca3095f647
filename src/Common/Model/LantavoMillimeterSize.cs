/*
 * Immutable page size in millimetres that converts to pixels at a given resolution.
 */
namespace De.Lantavo.Common.Model
{
    using System;
    public class LantavoMillimeterSize
    {
        public LantavoMillimeterSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
        public double Width { get; }
        public double Height { get; }
        public LantavoPixelSize ToPixelSize(LantavoResolution resolution)
        {
            // Each side is mm × dpi ÷ 25.4 rounded to the nearest integer, midpoints to even: 297
            // mm at 300 dpi is 3507.87, giving 3508.
            return new LantavoPixelSize((long)Math.Round(Width * resolution.Horizontal / LantavoMillimeterExtensions.MillimetersPerInch),
                (long)Math.Round(Height * resolution.Vertical / LantavoMillimeterExtensions.MillimetersPerInch));
        }
    }
}
