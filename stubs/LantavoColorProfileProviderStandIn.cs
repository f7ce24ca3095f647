// Stand-in for the client program's colour profiles: ICC files in a folder, the rich-paper
// variants in its RichPaper subfolder.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Common.Components;
    using System.IO;
    public class LantavoColorProfileProviderStandIn : ILantavoColorProfileProvider
    {
        private readonly string _folder;
        public LantavoColorProfileProviderStandIn(string folder)
        {
            _folder = folder;
        }
        public string GetColorProfilePath(string profileName, bool richPaper)
        {
            return Path.Combine(_folder, richPaper ? "RichPaper" : string.Empty, profileName);
        }
    }
}
