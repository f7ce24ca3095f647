/*
 * Creates file descriptions from paths; the example program binds a local implementation.
 */
namespace De.Lantavo.Common.FileSystem
{
    public interface ILantavoFileSystemFactory
    {
        ILantavoFileInfo CreateFileInfo(string path);
    }
}
