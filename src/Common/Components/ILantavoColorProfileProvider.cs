/*
 * Resolves a colour profile name, with a rich-paper flag, to a path string.
 */
namespace De.Lantavo.Common.Components
{
    public interface ILantavoColorProfileProvider
    {
        string GetColorProfilePath(string profileName, bool richPaper);
    }
}
