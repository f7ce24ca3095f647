/*
 * Immutable pixel rectangle built from four numbers, convertible to millimetres at a resolution.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPixelRectangle
    {
        public LantavoPixelRectangle(long left, long top, long width, long height)
        {
            Position = new LantavoPixelPosition(left, top);
            Size = new LantavoPixelSize(width, height);
        }
        public LantavoPixelPosition Position { get; }
        public LantavoPixelSize Size { get; }
        public LantavoMillimeterRectangle ToMillimeterRectangle(LantavoResolution resolution)
        {
            const double mm = LantavoMillimeterExtensions.MillimetersPerInch;
            // Each value is pixels × 25.4 ÷ dpi on its own axis: a width of 2480 at 300 dpi gives
            // 209.97 mm; a zero resolution yields infinity or NaN instead of throwing.
            return new LantavoMillimeterRectangle(Position.Left * mm / resolution.Horizontal, Position.Top * mm / resolution.Vertical,
                Size.Width * mm / resolution.Horizontal, Size.Height * mm / resolution.Vertical);
        }
    }
}
