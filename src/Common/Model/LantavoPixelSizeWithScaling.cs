/*
 * Pairs a target pixel size with the ratio of original to target size; the example program passes
 * ratio 1 for an unscaled tile preview.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoPixelSizeWithScaling
    {
        public LantavoPixelSizeWithScaling(LantavoPixelSize targetSize, double originalSizeToTargetSizeRatio)
        {
            TargetSize = targetSize;
            OriginalSizeToTargetSizeRatio = originalSizeToTargetSizeRatio;
        }
        public LantavoPixelSize TargetSize { get; }
        public double OriginalSizeToTargetSizeRatio { get; }
    }
}
