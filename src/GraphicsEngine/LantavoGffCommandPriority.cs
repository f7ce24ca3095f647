/*
 * PreferredHighPriority is declared last, so it compares greater than Normal.
 */
namespace De.Lantavo.GraphicsEngine
{
    public enum LantavoGffCommandPriority
    {
        Normal,
        PreferredHighPriority
    }
}
