/*
 * Colour spaces that a print quality setting selects for colour management.
 */
namespace De.Lantavo.Common.Model
{
    public enum LantavoColorManagementColorSpace
    {
        Standard,
        InoHDR
    }
}
