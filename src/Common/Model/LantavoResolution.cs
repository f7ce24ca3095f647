/*
 * Immutable dots-per-inch pair used by every conversion between pixels and millimetres here.
 */
namespace De.Lantavo.Common.Model
{
    /// <summary>
    /// Dots per inch, horizontal and vertical.
    /// </summary>
    public class LantavoResolution
    {
        /// <summary>
        /// One value for both axes: new LantavoResolution(72) sets horizontal and vertical to 72.
        /// </summary>
        public LantavoResolution(double dpi)
            : this(dpi, dpi)
        {
        }
        public LantavoResolution(double horizontal, double vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }
        public double Horizontal { get; }
        public double Vertical { get; }
    }
}
