/*
 * Kind of file found by detection; Unknown is the default value.
 */
namespace De.Lantavo.Common.Model
{
    public enum LantavoFileType
    {
        Unknown,
        Raster,
        Dwg
    }
}
