/*
 * Preview sizes for CreatePreview; the example program asks for Small.
 */
namespace De.Lantavo.Common.Model
{
    public enum LantavoStandardPreviewSize
    {
        Mini,
        Small,
        Large
    }
}
