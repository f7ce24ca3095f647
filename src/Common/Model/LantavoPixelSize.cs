/*
 * Immutable width and height in pixels, as returned by LantavoMillimeterSize.ToPixelSize.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPixelSize
    {
        public LantavoPixelSize(long width, long height)
        {
            Width = width;
            Height = height;
        }
        public long Width { get; }
        public long Height { get; }
    }
}
