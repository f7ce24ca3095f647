/*
 * Raster page detail that adds resolution, colour mode and bits per sample to the base.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoRasterPageDetail : LantavoPageDetail
    {
        public LantavoResolution Resolution { get; set; }
        public LantavoColorMode ColorMode { get; set; }
        public int BitsPerSample { get; set; }
    }
}
