/*
 * Immutable rectangle in millimetres, produced from pixel rectangles by ToMillimeterRectangle.
 */
namespace De.Lantavo.Common.Model
{
    using System.Globalization;
    public class LantavoMillimeterRectangle
    {
        public LantavoMillimeterRectangle(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
        public override string ToString()
        {
            // The invariant culture keeps the decimal point: (0, 0, 105, 297) prints "0,0 105x297
            // mm", with the comma separating left from top.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3} mm", Left, Top, Width, Height);
        }
    }
}
