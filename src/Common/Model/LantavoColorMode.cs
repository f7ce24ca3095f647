/*
 * Colour modes of pages and previews; adaptive black and white points skip BlackWhite.
 */
namespace De.Lantavo.Common.Model
{
    public enum LantavoColorMode
    {
        BlackWhite,
        Grayscale,
        Color
    }
}
