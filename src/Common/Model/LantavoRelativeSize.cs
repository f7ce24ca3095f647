/*
 * Immutable width and height held as doubles, unlike the pixel types' long values.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoRelativeSize
    {
        public LantavoRelativeSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
        public double Width { get; }
        public double Height { get; }
    }
}
