/*
 * Pixel formats of detected image data; Unknown is the default value.
 */
namespace De.Lantavo.Common.Model
{
    public enum LantavoImageDataFormat
    {
        Unknown,
        Gray8
    }
}
