/*
 * Extends the basic file description with whether the file exists.
 */
namespace De.Lantavo.Common.FileSystem
{
    public interface ILantavoFileInfo : ILantavoFileInfoBasic
    {
        bool Exists { get; }
    }
}
