/*
 * Immutable top-left pixel offset; long allows coordinates beyond the int range.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPixelPosition
    {
        public LantavoPixelPosition(long left, long top)
        {
            Left = left;
            Top = top;
        }
        public long Left { get; }
        public long Top { get; }
    }
}
