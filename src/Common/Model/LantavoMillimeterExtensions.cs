namespace De.Lantavo.Common.Model
{
    public static class LantavoMillimeterExtensions
    {
        public const double MillimetersPerInch = 25.4;
        /// <summary>
        /// The resolution at which the given pixels span these millimetres.
        /// </summary>
        public static double FromMillimeterToDpi(this double millimeters, long pixels)
        {
            return pixels / (millimeters / MillimetersPerInch);
        }
    }
}
